// Stand-in for UIKit's view layer (UIResponder, UIView, touches, colours, fonts, screen, device, gestures).
// Views keep their geometry, hierarchy and look as state; nothing is rendered.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreAnimation;
using CoreGraphics;
using Foundation;

namespace UIKit
{
	public enum UITouchPhase { Began, Moved, Stationary, Ended, Cancelled }
	public enum UIViewAnimationCurve { EaseInOut, EaseIn, EaseOut, Linear }
	public enum UIViewAnimationTransition { None, FlipFromLeft, FlipFromRight, CurlUp, CurlDown }
	[Flags] public enum UIViewAnimationOptions : ulong { CurveEaseInOut = 0, CurveLinear = 3 << 16 }
	[Flags] public enum UIViewAutoresizing : ulong { None = 0, FlexibleLeftMargin = 1, FlexibleWidth = 2, FlexibleRightMargin = 4, FlexibleTopMargin = 8, FlexibleHeight = 16, FlexibleBottomMargin = 32 }
	[Flags] public enum UIRectCorner : ulong { TopLeft = 1, TopRight = 2, BottomLeft = 4, BottomRight = 8, AllCorners = 15 }
	public enum UIUserInterfaceIdiom { Unspecified = -1, Phone = 0, Pad = 1 }
	public enum UIGestureRecognizerState { Possible, Began, Changed, Ended, Cancelled, Failed, Recognized = Ended }
	[Flags] public enum UISwipeGestureRecognizerDirection : ulong { Right = 1, Left = 2, Up = 4, Down = 8 }

	public struct UIEdgeInsets
	{
		public nfloat Top, Left, Bottom, Right;
		public UIEdgeInsets(nfloat top, nfloat left, nfloat bottom, nfloat right) { Top = top; Left = left; Bottom = bottom; Right = right; }
		public static readonly UIEdgeInsets Zero = default;
	}

	public class UIColor : NSObject
	{
		public UIColor(nfloat red, nfloat green, nfloat blue, nfloat alpha) { CGColor = new CGColor(red, green, blue, alpha); }
		public static UIColor FromRGBA(nfloat red, nfloat green, nfloat blue, nfloat alpha) => new UIColor(red, green, blue, alpha);
		public static UIColor FromRGBA(byte red, byte green, byte blue, byte alpha) => new UIColor(red / 255f, green / 255f, blue / 255f, alpha / 255f);
		public static UIColor FromRGBA(int red, int green, int blue, int alpha) => new UIColor(red / 255f, green / 255f, blue / 255f, alpha / 255f);
		public static UIColor Clear => new UIColor(0, 0, 0, 0);
		public static UIColor White => new UIColor(1, 1, 1, 1);
		public static UIColor Black => new UIColor(0, 0, 0, 1);
		public static UIColor Gray => new UIColor(0.5f, 0.5f, 0.5f, 1);
		public CGColor CGColor { get; }
		public void GetRGBA(out nfloat red, out nfloat green, out nfloat blue, out nfloat alpha)
		{
			red = CGColor.Components[0]; green = CGColor.Components[1]; blue = CGColor.Components[2]; alpha = CGColor.Components[3];
		}
		public void SetColor() => UIGraphics.CurrentColor = this;
		public override bool Equals(object obj) => obj is UIColor c && c.CGColor.Components.SequenceEqual(CGColor.Components);
		public override int GetHashCode() => CGColor.Components.Aggregate(17, (h, v) => h * 31 + v.GetHashCode());
		public override string ToString() => "UIColor(" + string.Join(",", CGColor.Components) + ")";
	}

	public class UIFont : NSObject
	{
		UIFont(string name, nfloat size) { Name = name; PointSize = size; }
		/// <summary>
		/// Any name gives a font, and a null name gives the system font. UIKit's FromName returns
		/// null for a name it has no font for.
		/// </summary>
		public static UIFont FromName(string name, nfloat size) => new UIFont(name ?? ".SFUI-Regular", size);
		public static UIFont SystemFontOfSize(nfloat size) => new UIFont(".SFUI-Regular", size);
		public string Name { get; }
		public nfloat PointSize { get; }
	}

	/// <summary>The stand-in phone's screen: fixed, 375 x 667 points.</summary>
	public class UIScreen : NSObject
	{
		public static UIScreen MainScreen { get; } = new UIScreen();
		public CGRect Bounds => new CGRect(0, 0, 375, 667);
		public nfloat Scale => 2;
	}

	public class UIDevice : NSObject
	{
		public static UIDevice CurrentDevice { get; } = new UIDevice();
		/// <summary>
		/// The version is fixed, as are Model and Name, where UIKit reports the device's own. So
		/// CheckSystemVersion(13, 0) is true and CheckSystemVersion(13, 1) is false.
		/// </summary>
		public string SystemVersion => "13.0";
		public string Model => "iPhone";
		public string Name => "iPhone";
		public UIUserInterfaceIdiom UserInterfaceIdiom => UIUserInterfaceIdiom.Phone;
		public bool CheckSystemVersion(int major, int minor)
		{
			var parts = SystemVersion.Split('.');
			var v = new Version(int.Parse(parts[0]), parts.Length > 1 ? int.Parse(parts[1]) : 0);
			return v >= new Version(major, minor);
		}
	}

	public class UITouch : NSObject
	{
		internal CGPoint windowPoint, previousWindowPoint;
		public UIView View { get; internal set; }
		public UIWindow Window { get; internal set; }
		public UITouchPhase Phase { get; internal set; }
		public CGPoint LocationInView(UIView view) => view == null ? windowPoint : view.ConvertPointFromView(windowPoint, null);
	}

	public class UIEvent : NSObject
	{
		internal UIEvent(UITouch touch) { AllTouches = new NSSet(touch); }
		public NSSet AllTouches { get; }
	}

	public class UIResponder : NSObject
	{
		public virtual UIResponder NextResponder => null;
		public virtual bool CanBecomeFirstResponder => false;
		public virtual bool IsFirstResponder => UIWindow.FirstResponder == this;

		public virtual bool BecomeFirstResponder()
		{
			if (!CanBecomeFirstResponder)
				return false;
			if (UIWindow.FirstResponder == this)
				return true;
			if (UIWindow.FirstResponder != null && !UIWindow.FirstResponder.ResignFirstResponder())
				return false;
			UIWindow.FirstResponder = this;
			DidBecomeFirstResponder();
			return true;
		}

		public virtual bool ResignFirstResponder()
		{
			if (UIWindow.FirstResponder == this)
			{
				UIWindow.FirstResponder = null;
				DidResignFirstResponder();
			}
			return true;
		}

		internal virtual void DidBecomeFirstResponder() { }
		internal virtual void DidResignFirstResponder() { }

		// As in UIKit, an unhandled touch goes up the responder chain.
		public virtual void TouchesBegan(NSSet touches, UIEvent evt) => NextResponder?.TouchesBegan(touches, evt);
		public virtual void TouchesMoved(NSSet touches, UIEvent evt) => NextResponder?.TouchesMoved(touches, evt);
		public virtual void TouchesEnded(NSSet touches, UIEvent evt) => NextResponder?.TouchesEnded(touches, evt);
		public virtual void TouchesCancelled(NSSet touches, UIEvent evt) => NextResponder?.TouchesCancelled(touches, evt);
	}

	public class UIView : UIResponder
	{
		readonly List<UIView> subviews = new List<UIView>();
		readonly List<UIGestureRecognizer> recognizers = new List<UIGestureRecognizer>();
		CGRect frame;
		CGPoint boundsOrigin;
		CGAffineTransform transform = CGAffineTransform.MakeIdentity();
		internal UIViewController viewController;

		public UIView() : this(CGRect.Empty) { }
		public UIView(CGRect frame)
		{
			this.frame = frame;
			Layer.Frame = frame;
		}

		public CALayer Layer { get; } = new CALayer();

		public virtual CGRect Frame
		{
			get => frame;
			set
			{
				frame = value;
				Layer.Frame = value;
			}
		}

		public virtual CGRect Bounds
		{
			get => new CGRect(boundsOrigin, frame.Size);
			set
			{
				boundsOrigin = value.Location;
				Frame = new CGRect(frame.X - (value.Width - frame.Width) / 2, frame.Y - (value.Height - frame.Height) / 2, value.Width, value.Height);
			}
		}

		public virtual CGPoint Center
		{
			get => new CGPoint(frame.X + frame.Width / 2, frame.Y + frame.Height / 2);
			set => Frame = new CGRect(value.X - frame.Width / 2, value.Y - frame.Height / 2, frame.Width, frame.Height);
		}

		/// <summary>
		/// The transform is only stored: Frame, Center, hit-testing and point conversion all ignore
		/// it. In UIKit a transform changes the frame and where touches land.
		/// </summary>
		public virtual CGAffineTransform Transform { get => transform; set => transform = value; }
		public virtual bool Hidden { get; set; }
		public virtual nfloat Alpha { get; set; } = 1;
		public virtual UIColor BackgroundColor { get; set; }
		public virtual nint Tag { get; set; }
		public virtual bool UserInteractionEnabled { get; set; } = true;
		public virtual bool ClipsToBounds { get => Layer.MasksToBounds; set => Layer.MasksToBounds = value; }
		public virtual UIViewAutoresizing AutoresizingMask { get; set; }
		public virtual UIView Superview { get; private set; }
		public virtual UIView[] Subviews => subviews.ToArray();
		public virtual UIWindow Window => this as UIWindow ?? Superview?.Window;
		public override UIResponder NextResponder => (UIResponder)viewController ?? Superview;
		public UIGestureRecognizer[] GestureRecognizers => recognizers.ToArray();

		/// <summary>Bounds origin moves the content (a scroll view's offset).</summary>
		internal CGPoint BoundsOrigin { get => boundsOrigin; set => boundsOrigin = value; }

		public virtual void AddSubview(UIView view)
		{
			if (view == null || view == this)
				return;
			if (view.Superview == this)
			{
				subviews.Remove(view);
				subviews.Add(view);
				return;
			}
			view.RemoveFromSuperview();
			subviews.Add(view);
			view.Superview = this;
			view.MovedToSuperview();
		}

		public virtual void RemoveFromSuperview()
		{
			var parent = Superview;
			if (parent == null)
				return;
			if (UIWindow.FirstResponder is UIView responder && (responder == this || responder.IsDescendantOfView(this)))
				responder.ResignFirstResponder();
			parent.subviews.Remove(this);
			Superview = null;
			MovedToSuperview();
		}

		public virtual void BringSubviewToFront(UIView view)
		{
			if (subviews.Remove(view))
				subviews.Add(view);
		}

		public virtual void SendSubviewToBack(UIView view)
		{
			if (subviews.Remove(view))
				subviews.Insert(0, view);
		}

		public bool IsDescendantOfView(UIView view)
		{
			for (var v = this; v != null; v = v.Superview)
				if (v == view)
					return true;
			return false;
		}

		public UIView ViewWithTag(nint tag)
		{
			if (Tag == tag)
				return this;
			foreach (var v in subviews)
			{
				var found = v.ViewWithTag(tag);
				if (found != null)
					return found;
			}
			return null;
		}

		public virtual void MovedToSuperview() { }

		/// <summary>
		/// This does nothing, so Draw is never called for a view marked as needing display. UIKit
		/// calls Draw on the next drawing pass.
		/// </summary>
		public virtual void SetNeedsDisplay() { }
		public virtual void Draw(CGRect rect) { }

		public void AddGestureRecognizer(UIGestureRecognizer recognizer)
		{
			recognizer.View?.RemoveGestureRecognizer(recognizer);
			recognizers.Add(recognizer);
			recognizer.View = this;
		}

		public void RemoveGestureRecognizer(UIGestureRecognizer recognizer)
		{
			if (recognizers.Remove(recognizer))
				recognizer.View = null;
		}

		// Coordinates: a view's frame is in its superview's bounds space.
		internal CGPoint ToWindow(CGPoint p)
		{
			for (var v = this; v != null; v = v.Superview)
			{
				p = new CGPoint(p.X - v.boundsOrigin.X + v.frame.X, p.Y - v.boundsOrigin.Y + v.frame.Y);
				if (v is UIWindow)
					break;
			}
			return p;
		}

		internal CGPoint FromWindow(CGPoint p)
		{
			var chain = new List<UIView>();
			for (var v = this; v != null; v = v.Superview)
			{
				chain.Add(v);
				if (v is UIWindow)
					break;
			}
			for (int i = chain.Count - 1; i >= 0; i--)
				p = new CGPoint(p.X - chain[i].frame.X + chain[i].boundsOrigin.X, p.Y - chain[i].frame.Y + chain[i].boundsOrigin.Y);
			return p;
		}

		public CGPoint ConvertPointToView(CGPoint point, UIView toView)
		{
			var w = ToWindow(point);
			return toView == null ? w : toView.FromWindow(w);
		}

		public CGPoint ConvertPointFromView(CGPoint point, UIView fromView)
		{
			var w = fromView == null ? point : fromView.ToWindow(point);
			return FromWindow(w);
		}

		public CGRect ConvertRectToView(CGRect rect, UIView toView) => new CGRect(ConvertPointToView(rect.Location, toView), rect.Size);

		public virtual bool PointInside(CGPoint point, UIEvent uievent) => Bounds.Contains(point);

		public virtual UIView HitTest(CGPoint point, UIEvent uievent)
		{
			if (Hidden || !UserInteractionEnabled || Alpha < 0.01f || !PointInside(point, uievent))
				return null;
			for (int i = subviews.Count - 1; i >= 0; i--)
			{
				var sub = subviews[i];
				var p = new CGPoint(point.X - sub.frame.X + sub.boundsOrigin.X, point.Y - sub.frame.Y + sub.boundsOrigin.Y);
				var hit = sub.HitTest(p, uievent);
				if (hit != null)
					return hit;
			}
			return this;
		}

		// Animations apply their changes at once; the completion runs later on the main loop.
		public static void Animate(double duration, Action animation) => Animate(duration, 0, UIViewAnimationOptions.CurveEaseInOut, animation, null);
		public static void Animate(double duration, Action animation, Action completion) => Animate(duration, 0, UIViewAnimationOptions.CurveEaseInOut, animation, completion);
		public static void Animate(double duration, double delay, UIViewAnimationOptions options, Action animation, Action completion)
		{
			animation?.Invoke();
			if (completion != null)
				MainLoop.RunLater(duration + delay, completion);
		}
		public static void AnimateNotify(double duration, double delay, UIViewAnimationOptions options, Action animation, UICompletionHandler completion)
		{
			animation?.Invoke();
			if (completion != null)
				MainLoop.RunLater(duration + delay, () => completion(true));
		}
		public static void AnimateNotify(double duration, Action animation, UICompletionHandler completion) => AnimateNotify(duration, 0, UIViewAnimationOptions.CurveEaseInOut, animation, completion);
		/// <summary>
		/// These do nothing. Changes made between BeginAnimations and CommitAnimations take effect
		/// at once with no animation, and the curve, duration and transition are ignored.
		/// </summary>
		public static void BeginAnimations(string animationID) { }
		public static void SetAnimationCurve(UIViewAnimationCurve curve) { }
		public static void SetAnimationDuration(double duration) { }
		public static void SetAnimationTransition(UIViewAnimationTransition transition, UIView forView, bool cache) { }
		public static void CommitAnimations() { }
	}

	public delegate void UICompletionHandler(bool finished);

	public abstract class UIGestureRecognizer : NSObject
	{
		readonly Action<UIGestureRecognizer> action;
		protected UIGestureRecognizer() { }
		protected UIGestureRecognizer(Action<UIGestureRecognizer> action) { this.action = action; }
		public UIView View { get; internal set; }
		public bool Enabled { get; set; } = true;
		public bool CancelsTouchesInView { get; set; } = true;
		public UIGestureRecognizerState State { get; protected set; }
		internal CGPoint location;
		public CGPoint LocationInView(UIView view) => view == null ? location : view.ConvertPointFromView(location, null);

		internal bool Recognizing => State == UIGestureRecognizerState.Began || State == UIGestureRecognizerState.Changed;

		protected void Fire(UIGestureRecognizerState state)
		{
			State = state;
			action?.Invoke(this);
		}

		internal abstract void Touch(UITouchPhase phase, CGPoint windowPoint, CGPoint startPoint);
	}

	public class UITapGestureRecognizer : UIGestureRecognizer
	{
		public UITapGestureRecognizer(Action action) : base(r => action()) { }

		internal override void Touch(UITouchPhase phase, CGPoint windowPoint, CGPoint startPoint)
		{
			location = windowPoint;
			if (phase == UITouchPhase.Began)
				State = UIGestureRecognizerState.Possible;
			else if (phase == UITouchPhase.Moved && Distance(windowPoint, startPoint) > 10)
				State = UIGestureRecognizerState.Failed;
			else if (phase == UITouchPhase.Ended && State == UIGestureRecognizerState.Possible)
				Fire(UIGestureRecognizerState.Ended);
		}

		internal static double Distance(CGPoint a, CGPoint b) => Math.Sqrt((double)((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y)));
	}

	/// <summary>Begins when the touch is held for MinimumPressDuration without moving away, then follows the finger.</summary>
	public class UILongPressGestureRecognizer : UIGestureRecognizer
	{
		int touchId;
		public UILongPressGestureRecognizer(Action<UILongPressGestureRecognizer> action) : base(r => action((UILongPressGestureRecognizer)r)) { }
		public double MinimumPressDuration { get; set; } = 0.5;
		public nfloat AllowableMovement { get; set; } = 10;

		internal override void Touch(UITouchPhase phase, CGPoint windowPoint, CGPoint startPoint)
		{
			location = windowPoint;
			switch (phase)
			{
				case UITouchPhase.Began:
					State = UIGestureRecognizerState.Possible;
					var id = ++touchId;
					MainLoop.RunLater(MinimumPressDuration, () =>
					{
						if (id == touchId && State == UIGestureRecognizerState.Possible && Enabled && View != null)
						{
							Fire(UIGestureRecognizerState.Began);
							View.Window?.RecognizerBegan(this);
						}
					});
					break;
				case UITouchPhase.Moved:
					if (Recognizing)
						Fire(UIGestureRecognizerState.Changed);
					else if (State == UIGestureRecognizerState.Possible && UITapGestureRecognizer.Distance(windowPoint, startPoint) > (double)AllowableMovement)
						State = UIGestureRecognizerState.Failed;
					break;
				case UITouchPhase.Ended:
				case UITouchPhase.Cancelled:
					touchId++;
					if (Recognizing)
						Fire(phase == UITouchPhase.Ended ? UIGestureRecognizerState.Ended : UIGestureRecognizerState.Cancelled);
					else
						State = UIGestureRecognizerState.Failed;
					break;
			}
		}
	}

	/// <summary>Begins once the touch has moved more than 10 points, then follows the finger.</summary>
	public class UIPanGestureRecognizer : UIGestureRecognizer
	{
		CGPoint start;
		public UIPanGestureRecognizer(Action<UIPanGestureRecognizer> action) : base(r => action((UIPanGestureRecognizer)r)) { }
		/// <summary>
		/// The view argument is ignored, and the translation is measured in window coordinates from
		/// where the touch began. UIKit converts it into the given view's space.
		/// </summary>
		public CGPoint TranslationInView(UIView view) => new CGPoint(location.X - start.X, location.Y - start.Y);

		internal override void Touch(UITouchPhase phase, CGPoint windowPoint, CGPoint startPoint)
		{
			location = windowPoint;
			start = startPoint;
			if (phase == UITouchPhase.Began)
				State = UIGestureRecognizerState.Possible;
			else if (Recognizing)
				Fire(phase == UITouchPhase.Moved ? UIGestureRecognizerState.Changed : phase == UITouchPhase.Ended ? UIGestureRecognizerState.Ended : UIGestureRecognizerState.Cancelled);
			else if (phase == UITouchPhase.Moved && State == UIGestureRecognizerState.Possible && UITapGestureRecognizer.Distance(windowPoint, startPoint) > 10)
			{
				Fire(UIGestureRecognizerState.Began);
				View.Window?.RecognizerBegan(this);
			}
			else if (phase != UITouchPhase.Moved)
				State = UIGestureRecognizerState.Failed;
		}
	}
}
