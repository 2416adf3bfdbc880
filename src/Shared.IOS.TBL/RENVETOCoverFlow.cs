/*
 * Horizontal cover flow. The item views are centred one third of the view's width apart, with the
 * selected one in the middle. On release, a swipe steps the selection and a tap picks the item
 * under it. Touch tracking and a pan recognizer both end in SelectByTouch, which clamps the new
 * index, lays the views out again, and calls the SelectItemDelegate only when the index changes.
 */
using System;
using CoreGraphics;
using Foundation;
using UIKit;

namespace Shared.IOS.TBL
{
    /// <summary>
    /// 封面流回调：选中项改变。
    /// </summary>
    public class SelectItemDelegate : NSObject
    {
        public virtual void OnSelectItem(nint mSelectIndex)
        {
        }
    }

    /// <summary>
    /// 封面流：选中项在中间，两边各相隔三分之一宽度。
    /// 左右滑动(在页面上也可)三分之一宽度切换一项，点击两边的空白选中那一项，松开时回调。
    /// </summary>
    public class RENVETOCoverFlow : UIView
    {
        /// <summary>
        /// Starts empty so that layout and touch handling work before any data is set.
        /// </summary>
        private UIView[] mItemViews = new UIView[0];
        private int mSelectIndex;
        private bool mTracking;
        private CGPoint mTouchDownPoint;

        public SelectItemDelegate MSelectItemDelegate { get; set; }

        public RENVETOCoverFlow()
        {
            // 在页面上滑动也要切换 (页面自己收点击)
            AddGestureRecognizer(new UIPanGestureRecognizer(pan =>
            {
                // Only the end of a pan is handled, using its total X translation, so one gesture
                // makes at most one selection change.
                if (pan.State == UIGestureRecognizerState.Ended)
                {
                    SelectByTouch(pan.LocationInView(this), pan.TranslationInView(this).X);
                }
            }));
        }

        public void InitWithFrameArc(CGRect frame)
        {
            Frame = frame;
            LayoutItemViews();
        }

        public void AddCoverFlowViewDatas(UIView[] views)
        {
            views = views ?? new UIView[0];
            // Views missing from the new array are detached. Views that stay keep their place in
            // the hierarchy, and only new ones are added.
            foreach (var view in mItemViews)
            {
                if (Array.IndexOf(views, view) < 0)
                {
                    view.RemoveFromSuperview();
                }
            }
            mItemViews = views;
            foreach (var view in mItemViews)
            {
                if (view.Superview != this)
                {
                    AddSubview(view);
                }
            }
            // Reapplies the old index so it is clamped to the new item count and the views are
            // positioned.
            SetCoverFlowSelectIndex(mSelectIndex);
        }

        public void SetCoverFlowSelectIndex(int index)
        {
            // With no items, the index is kept (not below 0) so it applies once items arrive.
            mSelectIndex = mItemViews.Length == 0 ? Math.Max(0, index) : Math.Max(0, Math.Min(mItemViews.Length - 1, index));
            LayoutItemViews();
        }

        private nfloat ItemSpacing
        {
            get { return Frame.Width / 3; }
        }

        private void LayoutItemViews()
        {
            for (int i = 0; i < mItemViews.Length; i++)
            {
                // Example: with width 300 and index 1 selected, item 0 is at x 50, item 1 at 150
                // and item 2 at 250.
                mItemViews[i].Center = new CGPoint(Frame.Width / 2 + (i - mSelectIndex) * ItemSpacing, Frame.Height / 2);
            }
        }

        public override void TouchesBegan(NSSet touches, UIEvent evt)
        {
            mTracking = true;
            mTouchDownPoint = (touches.AnyObject as UITouch).LocationInView(this);
        }

        public override void TouchesMoved(NSSet touches, UIEvent evt)
        {
        }

        public override void TouchesEnded(NSSet touches, UIEvent evt)
        {
            bool tracking = mTracking;
            mTracking = false;
            if (tracking)
            {
                var point = (touches.AnyObject as UITouch).LocationInView(this);
                SelectByTouch(point, point.X - mTouchDownPoint.X);
            }
        }

        private void SelectByTouch(CGPoint point, nfloat moveX)
        {
            double spacing = (double)ItemSpacing;
            if (mItemViews.Length == 0 || spacing <= 0)
            {
                return;
            }
            // A move under half a spacing counts as a tap at that position; a longer move is a
            // swipe, which steps opposite to the move. Width 300: a tap at x 260 gives
            // (260-150)/100 = 1.1, one step right. Swiping 160 to the left gives 1.6, which rounds
            // to 2.
            double itemOffset = Math.Abs((double)moveX) < spacing / 2
                ? (double)(point.X - Frame.Width / 2) / spacing // 点击
                : -(double)moveX / spacing;                      // 滑动
            int steps = (int)Math.Round(itemOffset, MidpointRounding.AwayFromZero);
            int index = Math.Max(0, Math.Min(mItemViews.Length - 1, mSelectIndex + steps));
            if (index == mSelectIndex)
            {
                return;
            }
            SetCoverFlowSelectIndex(index);
            MSelectItemDelegate?.OnSelectItem(mSelectIndex);
        }

        public override void TouchesCancelled(NSSet touches, UIEvent evt)
        {
            mTracking = false;
        }
    }
}
