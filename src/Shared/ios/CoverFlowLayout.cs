/*
 * Shows child views as a horizontally scrolling row of pages, with a dot indicator along the
 * bottom edge. The outer viewGroup holds the scroll view and the UIPageControl, and the scroll
 * view is exposed as realViewGroup. ReLocation lines up the scroll view's subviews after each add
 * or remove. PageIndex scrolls to a page and raises PageChange, and the scroll view's deceleration
 * handler works out the page from the offset and feeds it back through PageIndex. The nested
 * scroll view also passes touches on to the wrapper's TouchEvent.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using CoreGraphics;
using Foundation;
using UIKit;


namespace Shared
{
    public class CoverFlowLayout : ViewGroup
    {
        /// <summary>
        /// 用来滑动的
        /// </summary>
        readonly MyCoverFlowLayout iosUIScrolView;

        /// <summary>
        /// 小圆点指示器
        /// </summary>
        readonly UIPageControl iosUIPageControl;

        /// <summary>
        /// 页码改变时触发的事件
        /// </summary>
        public Action<CoverFlowLayout, int> PageChange;

        /// <summary>
        /// Scroll view that reports the page it settles on and forwards raw touches to its owner.
        /// </summary>
        private class MyCoverFlowLayout : UIScrollView
        {
            /// <summary>
            /// Weak so the native view does not keep its managed owner alive; the touch handlers
            /// use ?. because the reference may be gone.
            /// </summary>
            [Weak]
            CoverFlowLayout CoverFlowLayout;

            public MyCoverFlowLayout(CoverFlowLayout CoverFlowLayout)
            {
                this.CoverFlowLayout = CoverFlowLayout;
                /// 页面停止滚动
                this.DecelerationEnded += (s, e) =>
                {
                    // The page is the offset divided by the frame width minus _RowPadding, rounded
                    // by Convert.ToInt32 to the nearest integer with halves going to even. With a
                    // 375-point frame and a padding of 108 each step is 267, so an offset of 534
                    // gives page 2 and an offset of 400 gives page 1.
                    MyCoverFlowLayout scrollView = s as MyCoverFlowLayout;
                    /// x偏移量/一个页面的宽==页码
                    int index = Convert.ToInt32(scrollView.ContentOffset.X / (scrollView.Frame.Width - this.CoverFlowLayout._RowPadding));

                    // Assigning through PageIndex rather than the field also snaps the scroll view
                    // to the page's exact offset and raises PageChange.
                    if (this.CoverFlowLayout.PageIndex != index)
                    {
                        this.CoverFlowLayout.PageIndex = index;

                        RENVETOUtils.WriteLine($"pageIndex-------{index}");
                        this.CoverFlowLayout.iosUIPageControl.CurrentPage = index;
                    }
                };

            }

            public override void TouchesBegan(NSSet touches, UIEvent evt)
            {
                // Only one touch from the set is reported, located in the scroll view's own
                // coordinates, which include the scroll offset.
                CoverFlowLayout?.TouchEvent(EventActions.Down, (touches.AnyObject as UITouch).LocationInView(this));
            }

            public override void TouchesMoved(NSSet touches, UIEvent evt)
            {
                CoverFlowLayout?.TouchEvent(EventActions.Move, (touches.AnyObject as UITouch).LocationInView(this));
            }

            public override void TouchesEnded(NSSet touches, UIEvent evt)
            {
                CoverFlowLayout?.TouchEvent(EventActions.Up, (touches.AnyObject as UITouch).LocationInView(this));
            }

            public override void TouchesCancelled(NSSet touches, UIEvent evt)
            {
                CoverFlowLayout?.TouchEvent(EventActions.Cancel, (touches.AnyObject as UITouch).LocationInView(this));
            }

            /// <summary>
            /// Keeps UIKit's scroll indicator views, and UIImageViews of exactly that type whose
            /// Tag is not int.MinValue, out of Subviews, since ReLocation and PageIndex treat each
            /// entry of Subviews as a page by its position.
            /// </summary>
            public override void AddSubview(UIView view)
            {
                if (view.GetType() == typeof(UIImageView))
                {
                    if (view.Tag != int.MinValue)
                    {
                        return;
                    }
                }
                if (view.ToString().Contains("UIScrollViewScrollIndicator"))
                {
                    return;
                }
                base.AddSubview(view);
            }
        }


        /// <summary>
        /// Gap between neighbouring pages.
        /// </summary>
        private int _PagePadding;
        /// <summary>
        /// Inset before the first page and after the last; also subtracted when mapping offsets to
        /// pages and pages to offsets.
        /// </summary>
        private int _RowPadding;

        public CoverFlowLayout()
        {
            this.viewGroup = new UIView();
            // The dots are display only; they are disabled so taps on them do not change the page.
            iosUIPageControl = new UIPageControl()
            {
                Enabled = false
            };
            iosUIScrolView = new MyCoverFlowLayout(this);
            this.realViewGroup = iosUIScrolView;

            var frame = iosUIPageControl.Frame;
            // Fixed 16-point height; the Height setter uses it to place the control flush with the
            // bottom edge.
            frame.Height = 16;
            iosUIPageControl.Frame = frame;

            this.iosUIScrolView.ShowsHorizontalScrollIndicator = false;

            viewGroup.AddSubview(iosUIScrolView);
            viewGroup.AddSubview(iosUIPageControl);
            // Default paddings are scaled by Application.GetRealWidth; setting either property
            // later re-runs ReLocation.
            _PagePadding = Application.GetRealWidth( 41);
            _RowPadding = Application.GetRealWidth( 108);
        }

        public int PagePadding
        {
            get { return _PagePadding; }
            set
            {
                _PagePadding = value;
                ReLocation();
            }
        }

        public int RowPadding
        {
            get { return _RowPadding; }
            set
            {
                _RowPadding = value;
                ReLocation();
            }
        }

        /// <summary>
        /// 是否显示小点
        /// </summary>
        public bool IsShowPoint
        {
            get
            {
                return !iosUIPageControl.Hidden;
            }
            set
            {
                iosUIPageControl.Hidden = !value;
            }
        }

        public bool ScrollEnabled
        {
            get
            {
                return iosUIScrolView.ScrollEnabled;
            }
            set
            {
                iosUIScrolView.ScrollEnabled = value;
            }
        }

        private int pageIndex = 0;

        public int PageIndex
        {
            get
            {
                return pageIndex;
            }
            set
            {
                // Out-of-range values, including any value while there are no children, are
                // ignored and leave the index unchanged.
                if (value < 0 || ChildrenCount <= value)
                {
                    return;
                }
                var CurPageIndex = pageIndex;
                this.pageIndex = value;
                // The index is stored even when refresh is off, but then no scroll, dot update or
                // PageChange happens.
                if (!IsCanRefresh)
                {
                    return;
                }
                CGSize pageSize = iosUIScrolView.Frame.Size;

                CGRect showRect = new CGRect(pageIndex * pageSize.Width, 0, pageSize.Width, pageSize.Height);

                // Page 0 scrolls to x 0; other pages scroll so that the page's left edge sits
                // _RowPadding from the view's left, matching the layout made by ReLocation.
                if (pageIndex != 0)
                {
                    var offsetX = iosUIScrolView.Subviews[pageIndex].Frame.X - _RowPadding;
                    showRect = new CGRect(offsetX, 0, pageSize.Width, pageSize.Height);
                    RENVETOUtils.WriteLine($"CGRect xx-------{offsetX}");
                }
                RENVETOUtils.WriteLine($"pageIndex xx-------{pageIndex}");

                /// 让滚轮显示到rect区域
                iosUIScrolView.ScrollRectToVisible(showRect, false);

                // PageChange is raised only when the index actually changes.
                if (CurPageIndex != pageIndex)
                {
                    iosUIPageControl.CurrentPage = pageIndex;
                    this.PageChange?.Invoke(this, pageIndex);
                }
            }
        }

        public override void AddChidren(View view)
        {
            base.AddChidren(view);
            iosUIPageControl.Pages = this.ChildrenCount;
            ReLocation();
        }

        /// <summary>
        /// Places the first subview at _RowPadding and each next one _PagePadding after the
        /// previous one's right edge, keeping widths; the content then ends _RowPadding past the
        /// last page. For example, three 200-wide pages with paddings 108 and 41 sit at 108, 349
        /// and 590, giving a content width of 898.
        /// </summary>
        public virtual void ReLocation()
        {
            if (iosUIScrolView.Subviews.Length == 0)
            {
                return;
            }
            /// 设置第一个view的坐标
            var Frame = iosUIScrolView.Subviews[0].Frame;
            Frame.X = _RowPadding;
            iosUIScrolView.Subviews[0].Frame = Frame;
            /// 设置第图片的坐标，目的是为了子view滚动显示
            for (int i = 1; i < iosUIScrolView.Subviews.Length; i++)
            {
                var f = iosUIScrolView.Subviews[i].Frame;
                f.X = iosUIScrolView.Subviews[i - 1].Frame.Right + _PagePadding;
                iosUIScrolView.Subviews[i].Frame = f;
            }
            iosUIScrolView.ContentSize = new CGSize(iosUIScrolView.Subviews[iosUIScrolView.Subviews.Length - 1].Frame.Right + _RowPadding, iosUIScrolView.Frame.Height);
        }

        public override int Width
        {
            get
            {
                return base.Width;
            }
            set
            {
                base.Width = value;

                if (!IsCanRefresh)
                {
                    return;
                }
                var frame = iosUIPageControl.Frame;
                frame.Width = Width;
                iosUIPageControl.Frame = frame;
            }
        }

        public override int Height
        {
            get
            {
                return base.Height;
            }
            set
            {
                base.Height = value;
                if (!IsCanRefresh)
                {
                    return;
                }
                var frame = iosUIPageControl.Frame;
                frame.Y = Height - frame.Height;
                iosUIPageControl.Frame = frame;
            }
        }
        internal override void Remove(View view)
        {
            base.Remove(view);
            ReLocation();
            // Jumps to the last remaining page; with no children left, -1 is rejected by PageIndex
            // and the old index stays.
            PageIndex = ChildrenCount - 1;
            iosUIPageControl.Pages = this.ChildrenCount;
            iosUIPageControl.CurrentPage = PageIndex;
        }
        public override void RemoveAll()
        {
            base.RemoveAll();
            ReLocation();
            iosUIPageControl.Pages = 0;
            // With no children this assignment is rejected by the PageIndex range check, so only
            // the dots are reset to 0, directly below.
            PageIndex = 0;
            iosUIPageControl.CurrentPage = 0;
        }
        public override void RemoveAt(int index)
        {
            // Looks up the child in viewList and goes through Remove, so the layout and page reset
            // there apply.
            Remove(this.viewList[index]);
        }
    }
}
