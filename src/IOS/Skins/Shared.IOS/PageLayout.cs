/*
 * Provides a paged horizontal container. A plain UIView holds a paging UIScrollView subclass,
 * which is the realViewGroup that receives the children, plus a 16-point-high page control pinned
 * to the bottom. ReLocation chains the scroll view's actual subviews end to end. The page index
 * changes in two ways: the PageIndex setter scrolls from code, and DecelerationEnded derives the
 * page from the content offset after a swipe. Both update the page control and raise PageChange
 * only when the index actually changes.
 */
using System;
using UIKit;
using CoreGraphics;
using Foundation;

namespace Shared
{
	public class PageLayout : ViewGroup
	{	
		private MyPageLayout iosUIScrolView;
		private UIPageControl iosUIPageControl;

		public System.Action<PageLayout,int> PageChange;
		public PageLayout ()
		{
			viewGroup = new UIView ();
			iosUIScrolView = new MyPageLayout (this);
			realViewGroup = iosUIScrolView;
			iosUIPageControl = new UIPageControl ();
			// The page control is disabled, so it only shows the dots and never changes pages
			// itself.
			iosUIPageControl.Enabled = false;
			var pageControlFrame = iosUIPageControl.Frame;
			pageControlFrame.Height = 16;
			iosUIPageControl.Frame = pageControlFrame;
			iosUIScrolView.PagingEnabled = true;
			iosUIScrolView.Bounces = false;//去掉弹跳,能避免一进去就滚动一点点的bug
			iosUIScrolView.ShowsHorizontalScrollIndicator = false;

			viewGroup.AddSubview (iosUIScrolView);
			viewGroup.AddSubview (iosUIPageControl);

		}

		public bool IsShowPoint {
			get {
				return !iosUIPageControl.Hidden;
			}

			set {
				iosUIPageControl.Hidden = !value;
			}
		}

		public bool ScrollEnabled{
			get{ 
				return iosUIScrolView.ScrollEnabled;
			}
			set{ 
				iosUIScrolView.ScrollEnabled = value;
			}
		}

		private int pageIndex;
		public int PageIndex {
			get {
				return pageIndex;
			}
			set {
				// Out-of-range values are ignored, which includes every value when there are no
				// children.
				if (value < 0 || ChildrenCount <= value) {
					return;
				}
				var oldPageIndex = pageIndex;
				pageIndex = value;
				// When refresh is not allowed, the index is stored without scrolling, updating the
				// dots or raising PageChange.
				if (IsCanRefresh == false) {
					return;
				}
				var size = iosUIScrolView.Frame.Size;
				// Example: with a scroll view 320 wide, page 2 shows the rect starting at x = 640.
				CGRect rect = new CGRect (pageIndex*size.Width, 0, size.Width, size.Height);
				iosUIScrolView.ScrollRectToVisible (rect, false);
				if (oldPageIndex != pageIndex) {
					iosUIPageControl.CurrentPage = pageIndex;
					PageChange?.Invoke (this, pageIndex);
				}

			}
		}

		public override void AddChidren (View view)
		{
			base.AddChidren (view);
			// The dot count follows the child count after each add.
			iosUIPageControl.Pages = ChildrenCount;
			ReLocation ();
		}

		public virtual void ReLocation(){//关于scrollview布局
			// Works on the scroll view's Subviews rather than viewList; the AddSubview filter
			// keeps rejected views out of this list. The content height equals the scroll view's
			// height, and with no subviews the ContentSize is left unchanged.
			var iosScrollView = realViewGroup as UIScrollView;

			if (iosScrollView.Subviews.Length == 0) {
				return;
			}

			var firstRect = iosScrollView.Subviews[0].Frame;
			firstRect.X = 0;
			iosScrollView.Subviews[0].Frame = firstRect;
			for (var i = 1; i < iosScrollView.Subviews.Length; i++) {
				var rect = iosScrollView.Subviews[i].Frame;
				rect.X = iosScrollView.Subviews [i-1].Frame.Right;
				iosScrollView.Subviews[i].Frame = rect;
			}

			iosScrollView.ContentSize = new CGSize(iosScrollView.Subviews [iosScrollView.Subviews.Length-1].Frame.Right, iosScrollView.Frame.Height);
		}

		public override int Width {
			get {
				return base.Width;
			}
			set {
				base.Width = value;
				if (IsCanRefresh == false) {
					return;
				}
				var pageControlFrame = iosUIPageControl.Frame;
				// The page control is stretched to the full width.
				pageControlFrame.Width = Width;
				iosUIPageControl.Frame = pageControlFrame;
			}
		}


		public override int Height {
			get {
				return base.Height;
			}
			set {
				base.Height = value;
				if (IsCanRefresh == false) {
					return;
				}
				var pageControlFrame = iosUIPageControl.Frame;
				// Keeps the page control on the bottom edge; for example, Height 480 puts it at Y
				// = 464.
				pageControlFrame.Y = Height - pageControlFrame.Height;
				iosUIPageControl.Frame = pageControlFrame;
			}
		}

		internal override void Remove (View view)
		{
			base.Remove (view);
			ReLocation ();
			// After a removal, the layout jumps to the last page. If no children remain, the
			// setter rejects −1, so pageIndex keeps its previous value.
			PageIndex = ChildrenCount - 1;
			iosUIPageControl.Pages = ChildrenCount;
			iosUIPageControl.CurrentPage = PageIndex;
		}

		public override void RemoveAll ()
		{
			base.RemoveAll ();
			ReLocation ();
			iosUIPageControl.Pages = 0;
			// With no children, the setter rejects 0, so only the page control is reset here.
			PageIndex= 0;
			iosUIPageControl.CurrentPage = 0;
		}

		public override void RemoveAt (int index)
		{
			// Goes through Remove so the same relayout and page handling apply.
			Remove (viewList [index]);
		}
			


		class MyPageLayout : UIScrollView
		{
			[Weak] PageLayout pageLayout;

			public MyPageLayout (PageLayout pageLayout)
			{
				this.pageLayout = pageLayout;
				// Rounds the offset divided by the width to the nearest page; for example, an
				// offset of 640 at width 320 gives page 2. The handler writes the pageIndex field
				// directly, so it does not trigger the setter's extra scroll.
				this.DecelerationEnded += (s, e) => {
					var scrollView = (s as MyPageLayout);
					var pageIndex = Convert.ToInt32(scrollView.ContentOffset.X / scrollView.Frame.Width);
					if(this.pageLayout.pageIndex!=pageIndex){
						this.pageLayout.pageIndex = pageIndex;
						this.pageLayout.iosUIPageControl.CurrentPage = pageIndex;
						this.pageLayout.PageChange?.Invoke (this.pageLayout, this.pageLayout.pageIndex);
					}
				};
			}


			public override void TouchesBegan (NSSet touches, UIEvent evt)
			{
				pageLayout?.TouchEvent (EventActions.Down, (touches.AnyObject as UITouch).LocationInView (this));

			}

			public override void TouchesMoved (NSSet touches, UIEvent evt)
			{
				pageLayout?.TouchEvent (EventActions.Move, (touches.AnyObject as UITouch).LocationInView (this));

			}

			public override void TouchesEnded (NSSet touches, UIEvent evt)
			{
				pageLayout?.TouchEvent (EventActions.Up, (touches.AnyObject as UITouch).LocationInView (this));

			}

			public override void TouchesCancelled (NSSet touches, UIEvent evt)
			{
				pageLayout?.TouchEvent (EventActions.Cancel, (touches.AnyObject as UITouch).LocationInView (this));
			}

			public override void AddSubview (UIView view)
			{
				if (view.GetType () == typeof(UIImageView) && view.Tag != int.MinValue) {
					return;
				}
				// Also rejects views whose description contains "UIScrollViewScrollIndicator", so
				// they are not included in the Subviews that ReLocation lays out.
				if (view.ToString ().Contains ("UIScrollViewScrollIndicator")) {
					return;
				}
				base.AddSubview (view);
			}


		}
	}
}
