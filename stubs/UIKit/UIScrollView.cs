// Stand-in for UIKit's UIScrollView: content offset moved by the user's drag and a flick's momentum, paging and bounce-back, and its events.
using System;
using CoreGraphics;
using Foundation;

namespace UIKit
{
	public class DraggingEventArgs : EventArgs
	{
		public DraggingEventArgs(bool decelerate) { Decelerate = decelerate; }
		public bool Decelerate { get; }
	}

	public class UIScrollView : UIView
	{
		CGPoint contentOffset, flick;

		public UIScrollView() { ClipsToBounds = true; }

		public event EventHandler Scrolled, DraggingStarted, DecelerationStarted, DecelerationEnded, ScrollAnimationEnded;
		public event EventHandler<DraggingEventArgs> DraggingEnded;

		public virtual CGSize ContentSize { get; set; }
		public virtual UIEdgeInsets ContentInset { get; set; }
		public virtual bool PagingEnabled { get; set; }
		public virtual bool Bounces { get; set; } = true;
		public virtual bool AlwaysBounceVertical { get; set; }
		public virtual bool AlwaysBounceHorizontal { get; set; }
		public virtual bool ScrollEnabled { get; set; } = true;
		public virtual bool ShowsVerticalScrollIndicator { get; set; } = true;
		public virtual bool ShowsHorizontalScrollIndicator { get; set; } = true;
		public bool Dragging { get; private set; }
		public bool Tracking { get; private set; }
		public bool Decelerating { get; private set; }

		public virtual CGPoint ContentOffset
		{
			get => contentOffset;
			set
			{
				var changed = value.X != contentOffset.X || value.Y != contentOffset.Y;
				contentOffset = value;
				BoundsOrigin = value;
				if (changed)
					Scrolled?.Invoke(this, EventArgs.Empty);
			}
		}

		public virtual void SetContentOffset(CGPoint contentOffset, bool animated)
		{
			// The offset changes at once even when animated, unlike UIKit, which moves it over
			// time and raises Scrolled along the way. Only the end event is deferred.
			ContentOffset = contentOffset;
			if (animated)
				MainLoop.Post(() => ScrollAnimationEnded?.Invoke(this, EventArgs.Empty));
		}

		public virtual void ScrollRectToVisible(CGRect rect, bool animated)
		{
			var b = Bounds;
			nfloat x = contentOffset.X, y = contentOffset.Y;
			if (rect.X < x) x = rect.X;
			else if (rect.Right > x + b.Width) x = rect.Right - b.Width;
			if (rect.Y < y) y = rect.Y;
			else if (rect.Bottom > y + b.Height) y = rect.Bottom - b.Height;
			SetContentOffset(Clamp(new CGPoint(x, y)), animated);
		}

		nfloat MinX => -ContentInset.Left;
		nfloat MinY => -ContentInset.Top;
		nfloat MaxX => (nfloat)Math.Max((double)MinX, (double)(ContentSize.Width - Frame.Width + ContentInset.Right));
		nfloat MaxY => (nfloat)Math.Max((double)MinY, (double)(ContentSize.Height - Frame.Height + ContentInset.Bottom));
		internal bool CanScrollHorizontally => ContentSize.Width > Frame.Width || AlwaysBounceHorizontal;
		internal bool CanScrollVertically => ContentSize.Height > Frame.Height || AlwaysBounceVertical;

		CGPoint Clamp(CGPoint p) => new CGPoint((nfloat)Math.Clamp((double)p.X, (double)MinX, (double)MaxX), (nfloat)Math.Clamp((double)p.Y, (double)MinY, (double)MaxY));

		// Where the content comes to rest: carried on by the flick, inside its range, on a page when paging.
		CGPoint RestingOffset()
		{
			var p = new CGPoint(contentOffset.X + flick.X, contentOffset.Y + flick.Y);
			if (PagingEnabled && Frame.Width > 0 && Frame.Height > 0)
				return Clamp(new CGPoint((nfloat)Math.Round((double)(p.X / Frame.Width)) * Frame.Width, (nfloat)Math.Round((double)(p.Y / Frame.Height)) * Frame.Height));
			return Clamp(p);
		}

		internal void BeginDragging(UITouch touch)
		{
			Dragging = Tracking = true;
			Decelerating = false;
			DraggingStarted?.Invoke(this, EventArgs.Empty);
		}

		internal void Drag(UITouch touch)
		{
			var dx = touch.previousWindowPoint.X - touch.windowPoint.X;
			var dy = touch.previousWindowPoint.Y - touch.windowPoint.Y;
			var p = new CGPoint(CanScrollHorizontally ? contentOffset.X + dx : contentOffset.X, CanScrollVertically ? contentOffset.Y + dy : contentOffset.Y);
			// a flick: the content carries on as far again as the finger's last move (none when it was held still)
			if (touch.Phase == UITouchPhase.Moved || dx != 0 || dy != 0)
				flick = new CGPoint(p.X - contentOffset.X, p.Y - contentOffset.Y);
			// Beyond the edges the content follows the finger one for one, without the resistance
			// UIKit applies while bouncing.
			ContentOffset = Bounces ? p : Clamp(p);
		}

		internal void EndDragging(UITouch touch)
		{
			if (touch.Phase == UITouchPhase.Ended)
				Drag(touch);
			Dragging = Tracking = false;
			var target = RestingOffset();
			var decelerate = target.X != contentOffset.X || target.Y != contentOffset.Y;
			DraggingEnded?.Invoke(this, new DraggingEventArgs(decelerate));
			if (decelerate)
			{
				Decelerating = true;
				var offset = contentOffset;
				DecelerationStarted?.Invoke(this, EventArgs.Empty);
				// content its handlers moved stops the momentum; else it comes to rest (their insets may have changed: a refresh header opening)
				if (offset.X == contentOffset.X && offset.Y == contentOffset.Y)
					ContentOffset = RestingOffset();
				MainLoop.Post(() =>
				{
					if (!Decelerating)
						return;
					Decelerating = false;
					DecelerationEnded?.Invoke(this, EventArgs.Empty);
				});
			}
			flick = CGPoint.Empty;
		}
	}
}
