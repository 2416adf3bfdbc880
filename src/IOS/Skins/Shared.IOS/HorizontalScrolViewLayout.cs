/*
 * Hosts child views in a horizontal strip inside a UIScrollView subclass. After every add or
 * remove, the children are chained end to end from x = 0 and the scroll content width is
 * recomputed. The nested scroll view sends raw touches back to the owning layout as Down, Move, Up
 * and Cancel events, and it filters which subviews it accepts. ScrollToX and ScrollToViewIndex
 * clamp the offset to the range 0 to (content width − view width), then jump there without
 * animation.
 */
using System;
using UIKit;
using CoreGraphics;
using Foundation;

namespace Shared
{
	public class HorizontalScrolViewLayout:ViewGroup
	{
		public HorizontalScrolViewLayout()
		{
			// The same scroll view instance is stored as both viewGroup and realViewGroup, so the
			// casts to MyHorizontalScrolViewLayout through either field succeed.
			viewGroup = new MyHorizontalScrolViewLayout(this);
			realViewGroup = viewGroup;
			HorizontalScrollBarEnabled = false;

		}


		public override void AddChidren (View view)
		{
			base.AddChidren (view);
			// Relayout runs after each add, and also after each remove override below, so the
			// positions and content width follow the current children.
			ReLocation ();
		}

		/// <summary>
		/// Only each child's X changes: child 0 goes to x = 0, and each later child starts at the
		/// previous child's right edge. For example, widths 50, 80 and 30 give X values 0, 50 and
		/// 130, with the last right edge at 160. The content width is the last right edge, or
		/// Width+1 if that edge is not past Width. With Width 200 this gives 201; with a last right
		/// edge of 300 it gives 300.
		/// </summary>
		public virtual void ReLocation(){//关于scrollview布局
			// With no children, the content is still made one point wider than the view, the same
			// value used when the children do not overflow.
			if (viewList.Count==0) {
				(realViewGroup as MyHorizontalScrolViewLayout).ContentSize = new CGSize(Width+1, 0);
				return;
			}

			var firstRect = viewList [0].RealView.Frame;
			firstRect.X = 0;
			viewList [0].RealView.Frame = firstRect;
			for (var i = 1; i < viewList.Count; i++) {

				var rect = viewList [i].RealView.Frame;
				rect.X = viewList [i-1].RealView.Frame.Right;
				viewList [i].RealView.Frame = rect;
			}
		
			(realViewGroup as MyHorizontalScrolViewLayout).ContentSize = new CGSize(viewList [viewList.Count - 1].Right<=Width ? Width+1 : viewList [viewList.Count - 1].Right, 0);
		}

		public override void RemoveAll ()
		{
			base.RemoveAll ();
			ReLocation ();
		}

		internal override void Remove (View view)
		{
			base.Remove (view);
			ReLocation ();
		}

		public override void RemoveAt (int index)
		{
			base.RemoveAt (index);
			ReLocation ();

		}

		public bool ScrollEnabled{
			get{
				return (viewGroup as MyHorizontalScrolViewLayout).ScrollEnabled;
			}
			set{
				(viewGroup as MyHorizontalScrolViewLayout).ScrollEnabled = value;
			}
		}

		public bool Decelerating {
			get{ 
				return (viewGroup as MyHorizontalScrolViewLayout).Decelerating;
			}
		}

		public bool HorizontalScrollBarEnabled {
			get{
				return (viewGroup as MyHorizontalScrolViewLayout).ShowsHorizontalScrollIndicator;
			}
			set{ 
				(viewGroup as MyHorizontalScrolViewLayout).ShowsHorizontalScrollIndicator = value;
			}
		}

		/// <summary>
		/// Clamps against the current content size. For example, with content 300 and Width 200,
		/// maxX is 100, so 150 becomes 100 and −5 becomes 0.
		/// </summary>
		public void ScrollToX (int viewX)
		{
			nfloat maxX = (realViewGroup as MyHorizontalScrolViewLayout).ContentSize.Width-Width;
			if (viewX > maxX) {
				viewX = (int)maxX;
			}
			if (viewX < 0) {
				viewX = 0;
			}
			(viewGroup as MyHorizontalScrolViewLayout).SetContentOffset (new CGPoint (viewX, 0), false);
		}

		/// <summary>
		/// Uses the child's X as last set by ReLocation, then clamps it the same way ScrollToX
		/// does.
		/// </summary>
		public void ScrollToViewIndex (int viewIndex)
		{
			if (viewList.Count == 0) {
				return;
			}
			int viewX = viewList [viewIndex].X;
			nfloat maxX = (realViewGroup as MyHorizontalScrolViewLayout).ContentSize.Width-Width;
			if (viewX > maxX) {
				viewX = (int)maxX;
			}
			if (viewX < 0) {
				viewX = 0;
			}
			(viewGroup as MyHorizontalScrolViewLayout).SetContentOffset (new CGPoint (viewX, 0), false);
		}

		class MyHorizontalScrolViewLayout : UIScrollView
		{
			/// <summary>
			/// This is a weak reference, so the owner is not kept alive by its scroll view; the ?.
			/// calls below drop touches once it is gone.
			/// </summary>
			[Weak] internal HorizontalScrolViewLayout horizontalScrolViewLayout;

			public MyHorizontalScrolViewLayout (HorizontalScrolViewLayout horizontalScrolViewLayout)
			{
				this.horizontalScrolViewLayout = horizontalScrolViewLayout;
			}
		

			public override void TouchesBegan (NSSet touches, UIEvent evt)
			{
				// The touch point is measured in the scroll view's own coordinates, which include
				// the content offset.
				horizontalScrolViewLayout?.TouchEvent (EventActions.Down, (touches.AnyObject as UITouch).LocationInView (this));
			}

			public override void TouchesMoved (NSSet touches, UIEvent evt)
			{ 
				horizontalScrolViewLayout?.TouchEvent (EventActions.Move, (touches.AnyObject as UITouch).LocationInView (this));
			}

			public override void TouchesEnded (NSSet touches, UIEvent evt)
			{ 
				horizontalScrolViewLayout?.TouchEvent (EventActions.Up, (touches.AnyObject as UITouch).LocationInView (this));

			}

			public override void TouchesCancelled (NSSet touches, UIEvent evt)
			{ 
				horizontalScrolViewLayout?.TouchEvent (EventActions.Cancel, (touches.AnyObject as UITouch).LocationInView (this));

			}


			public override void AddSubview (UIView view)
			{
				// Rejects subviews whose exact type is UIImageView unless their Tag is
				// int.MinValue; subclasses of UIImageView fail the exact-type test and are added.
				if (view.GetType () == typeof(UIImageView) && view.Tag != int.MinValue) {
					return;
				}
				base.AddSubview (view);
			}
		}
	}
}
