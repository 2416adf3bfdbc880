/*
 * Builds a drawer that slides in from the left on top of a ViewGroup. The native container holds
 * three layers in stacking order: the main content view that receives ordinary children, a
 * full-screen left panel parked one width off-screen to the left, and a mask view that never takes
 * touches and darkens the area to the right of the panel as it opens. The container claims touches
 * that start within 10 points of the left edge when closed, or of the right edge when open. It
 * forwards them to the base touch handling and then to MYTouchEvent, which drags the panel and, on
 * release, snaps it open, closed or back. Lock mode and open state are mirrored into the native
 * container so that its hit testing matches.
 */
using CoreGraphics;
using System;
using UIKit;
namespace Shared
{
    public class UIDrawerLayout : ViewGroup
    {
        /// <summary>
        /// Typed view over the inherited uiView, which holds the clipping container.
        /// </summary>
        private MyUIDrawerLayout mUIDrawerLayout
        {
            get { return uiView as MyUIDrawerLayout; }
            set { uiView = value; }
        }
        private UIView leftView;
        private UIView mainView;
        private MyMaskUIView maskUIView;

        /// <summary>
        /// The single View shown inside the drawer panel; AddLeftView replaces it.
        /// </summary>
        private View leftChildView;
        private bool isDrawerLockModei;
        private bool isDrawerOpen;

        /// <summary>
        /// Horizontal movement must exceed 3 points before a drag moves the panel; moveWithPoint
        /// compares squares to avoid a square root.
        /// </summary>
        private int mTouchSlop = 3;
        /// <summary>
        /// mLastX and mLastY are set only on touch down. deltaX is the latest move's horizontal
        /// offset from that point and is read again on release.
        /// </summary>
        private nfloat mLastX;
        private nfloat mLastY;
        private nfloat deltaX;

        public UIDrawerLayout()
        {
            // viewGroup is the clipping container and realViewGroup the inner main view, so
            // children added through ViewGroup land in mainView beneath the panel and mask added
            // afterwards.
            mUIDrawerLayout = new MyUIDrawerLayout(this);
            viewGroup = mUIDrawerLayout;
            mainView = new UIView();
            realViewGroup = mainView;
            viewGroup.AddSubview(realViewGroup);
            // Clipping keeps the panel out of sight while it sits at a negative X.
            viewGroup.Layer.MasksToBounds = true;

            leftView = new UIView();
            CGRect tmpRectLeft = leftView.Frame;
            tmpRectLeft.Y = 0;
            tmpRectLeft.X = 0;
            // The panel is sized to the application's current screen, not to this layout, and
            // placed at X = -width so it starts hidden.
            tmpRectLeft.Width = Application.CurrentWidth;
            tmpRectLeft.Height = Application.CurrentHeight;
            tmpRectLeft.X = -Application.CurrentWidth;
            leftView.Frame = tmpRectLeft;
            leftView.BackgroundColor = UIColor.FromRGBA(0, 0, 0, 99);
            viewGroup.AddSubview(leftView);

            // Added last so it sits above the panel; it starts transparent and is tinted only once
            // RefreshLeftViewFrame runs.
            maskUIView = new MyMaskUIView();
            CGRect tmpRectMask = maskUIView.Frame;
            tmpRectMask.Y = 0;
            tmpRectMask.X = 0;
            tmpRectMask.Width = Application.CurrentWidth;
            tmpRectMask.Height = Application.CurrentHeight;
            maskUIView.Frame = tmpRectMask;
            maskUIView.BackgroundColor = UIColor.FromRGBA(0, 0, 0, 0);
            viewGroup.AddSubview(maskUIView);
        }

        /// <summary>
        /// Every panel move goes through here so that the mask's tint and position follow the
        /// panel.
        /// </summary>
        private void RefreshLeftViewFrame(CGRect leftFrame)
        {
            leftView.Frame = leftFrame;
            RefreshMaskUIViewBackgroundColor(leftView.Frame.X);
        }

        private void RefreshMaskUIViewBackgroundColor(nfloat leftViewX)
        {
            // Alpha grows linearly from 0 when the panel is fully hidden (X = -width) to 180 when
            // it is fully open (X = 0). With a width of 400 and X = -100, -100/400*180 = -45, so
            // alpha is 135.
            int a = 180 + (int)((leftViewX / mUIDrawerLayout.Frame.Size.Width) * 180);
            maskUIView.BackgroundColor = UIColor.FromRGBA(0, 0, 0, a);
            CGRect tmpRectMask = maskUIView.Frame;
            // Puts the mask's left edge at the panel's right edge so that only the uncovered
            // content is tinted.
            tmpRectMask.X = leftView.Frame.X + leftView.Frame.Width;
            maskUIView.Frame = tmpRectMask;
        }

        /// <summary>
        /// Null input is ignored. Any previous child is detached first, and the new child is
        /// parented to this layout and framed to the panel's size at origin 0,0, because its frame
        /// is relative to the panel.
        /// </summary>
        public void AddLeftView(View view)
        {
            if (view == null) return;
            LeftViewRemoveAllViews();
            view.Parent = this;
            leftChildView = view;
            CGRect tmpRect = leftView.Frame;
            tmpRect.X = 0;
            tmpRect.Y = 0;
            leftChildView.RealView.Frame = tmpRect;
            leftView.AddSubview(leftChildView.RealView);
        }

        /// <summary>
        /// Does nothing if no child was ever added; otherwise detaches the child's native view when
        /// it is attached and clears its Parent.
        /// </summary>
        public void LeftViewRemoveAllViews()
        {
            if (leftChildView == null) return;
            if (leftChildView.RealView.Superview != null)
                leftChildView.RealView.RemoveFromSuperview();
            leftChildView.Parent = null;
        }

        /// <summary>
        /// Mirrored into the native container, whose HitTest stops claiming edge touches while
        /// locked; MYTouchEvent also ignores every touch while locked.
        /// </summary>
        public bool IsDrawerLockMode
        {
            get => isDrawerLockModei;
            set
            {
                isDrawerLockModei = value;
                mUIDrawerLayout.IsDrawerLockMode = isDrawerLockModei;
            }
        }
        /// <summary>
        /// Private. The open/close methods and touch release change it, and each change is mirrored
        /// to the native container for edge hit testing.
        /// </summary>
        private bool IsDrawerOpen
        {
            get => isDrawerOpen;
            set
            {
                isDrawerOpen = value;
                mUIDrawerLayout.IsDrawerOpen = isDrawerOpen;
            }
        }


        /// <summary>
        /// Does nothing when already open; otherwise it flips the state and sets the panel straight
        /// to X 0 with no animation.
        /// </summary>
        public void OpenLeftMenu()
        {
            if (!IsDrawerOpen)
            {
                IsDrawerOpen = true;
                ShowLeftView(IsDrawerOpen);
            }
        }

        public void CloseLeftMenu()
        {
            if (IsDrawerOpen)
            {
                IsDrawerOpen = false;
                ShowLeftView(IsDrawerOpen);
            }
        }

        /// <summary>
        /// Snaps to X 0 when shown and to minus the container width when hidden; this uses the
        /// container width, while the constructor used the screen width.
        /// </summary>
        private void ShowLeftView(bool bShow)
        {
            CGRect tmpRect = leftView.Frame;
            tmpRect.X = bShow ? 0 : -mUIDrawerLayout.Frame.Size.Width;
            RefreshLeftViewFrame(tmpRect);
        }

        /// <summary>
        /// moveX is the drag offset from the touch-down point. When open, only leftward (negative)
        /// drags move the panel from 0; when closed, only rightward drags move it from -width. For
        /// example, when closed with a width of 400, moveX 120 gives X -280.
        /// </summary>
        public void MoveLeftView(nfloat moveX)
        {
            if (IsDrawerOpen)
            {
                if (moveX < 0)
                {
                    CGRect tmpRect = leftView.Frame;
                    tmpRect.X = 0 + moveX;
                    RefreshLeftViewFrame(tmpRect);
                }
            }
            else
            {
                if (moveX > 0)
                {
                    CGRect tmpRect = leftView.Frame;
                    tmpRect.X = -mUIDrawerLayout.Frame.Size.Width + moveX;
                    RefreshLeftViewFrame(tmpRect);
                }
            }
        }

        /// <summary>
        /// Returns the panel to the position that matches the current state; used when a release
        /// falls short of the threshold or the touch is cancelled.
        /// </summary>
        public void ResetView()
        {
            CGRect tmpRect = leftView.Frame;
            if (IsDrawerOpen)
            {
                tmpRect.X = 0;
            }
            else
            {
                tmpRect.X = -mUIDrawerLayout.Frame.Size.Width;
            }
            RefreshLeftViewFrame(tmpRect);
        }

        /// <summary>
        /// Runs for each touch phase after the base TouchEvent call; lock mode stops only this
        /// drawer handling, not the base call.
        /// </summary>
        private void MYTouchEvent(EventActions eventAction, CGPoint point)
        {
            if (isDrawerLockModei)
                return;
            switch (eventAction)
            {
                case EventActions.Down:
                    mLastX = point.X;
                    mLastY = point.Y;
                    break;
                case EventActions.Move:
                    moveWithPoint(point);
                    break;
                case EventActions.Up:
                    // On release, a drag of at least half the container width changes state
                    // according to its direction. With a width of 400, deltaX 250 opens, -250
                    // closes and 150 snaps back.
                    if (Math.Abs(deltaX) >= mUIDrawerLayout.Frame.Size.Width / 2)
                    {
                        if (deltaX > 0)
                        {
                            IsDrawerOpen = true;
                            ShowLeftView(IsDrawerOpen);
                        }
                        else
                        {
                            IsDrawerOpen = false;
                            ShowLeftView(IsDrawerOpen);
                        }
                    }
                    else
                    {
                        ResetView();
                    }
                    break;
                case EventActions.Cancel:
                    ResetView();
                    break;
            }
        }

        /// <summary>
        /// deltaX is stored on every move, even within the slop, so the release uses the last
        /// reported offset.
        /// </summary>
        private void moveWithPoint(CGPoint movePoint)
        {
            nfloat mCurrentX = movePoint.X;
            deltaX = mCurrentX - mLastX;
            if (deltaX * deltaX > mTouchSlop * mTouchSlop) //滑竿运动
            {
                if (IsDrawerOpen)
                {
                    MoveLeftView(deltaX);
                }
                else
                {
                    // When closed, only drags that start within 10 points of the left edge move
                    // the panel, which matches the edge zone in HitTest.
                    if (mLastX < 10)
                    {
                        MoveLeftView(deltaX);
                    }
                }
            }
        }

        private class MyUIDrawerLayout : UIView
        {
            [Weak] internal UIDrawerLayout mUIDrawerLayout;
            public bool IsDrawerOpen;
            public bool IsDrawerLockMode;
            public MyUIDrawerLayout(UIDrawerLayout mUIDrawerLayout)
            {
                this.mUIDrawerLayout = mUIDrawerLayout;
            }
            /// <summary>
            /// Within 10 points of the right edge when open, or of the left edge when closed, the
            /// container returns itself and so receives the touch sequence instead of a child;
            /// elsewhere, or when locked, normal hit testing picks the child.
            /// </summary>
            public override UIView HitTest(CGPoint point, UIEvent uievent)
            {
                if (!IsDrawerLockMode && PointInside(point, uievent))
                {
                    if (IsDrawerOpen)
                    {
                        if (point.X > Frame.Size.Width - 10)
                            return this;
                    }
                    else
                    {
                        if (point.X < 10)
                            return this;
                    }
                }
                return base.HitTest(point, uievent);
            }
            public override void TouchesBegan(Foundation.NSSet touches, UIEvent evt)
            {
                // For each phase the base TouchEvent runs before the drawer logic; the point comes
                // from any one touch in the set, in container coordinates.
                mUIDrawerLayout?.TouchEvent(EventActions.Down, (touches.AnyObject as UITouch).LocationInView(this));
                mUIDrawerLayout?.MYTouchEvent(EventActions.Down, (touches.AnyObject as UITouch).LocationInView(this));
            }

            public override void TouchesMoved(Foundation.NSSet touches, UIEvent evt)
            {
                mUIDrawerLayout?.TouchEvent(EventActions.Move, (touches.AnyObject as UITouch).LocationInView(this));
                mUIDrawerLayout?.MYTouchEvent(EventActions.Move, (touches.AnyObject as UITouch).LocationInView(this));
            }

            public override void TouchesEnded(Foundation.NSSet touches, UIEvent evt)
            {
                mUIDrawerLayout?.TouchEvent(EventActions.Up, (touches.AnyObject as UITouch).LocationInView(this));
                mUIDrawerLayout?.MYTouchEvent(EventActions.Up, (touches.AnyObject as UITouch).LocationInView(this));
            }

            public override void TouchesCancelled(Foundation.NSSet touches, UIEvent evt)
            {
                mUIDrawerLayout?.TouchEvent(EventActions.Cancel, (touches.AnyObject as UITouch).LocationInView(this));
                mUIDrawerLayout?.MYTouchEvent(EventActions.Cancel, (touches.AnyObject as UITouch).LocationInView(this));
            }

            /// <summary>
            /// Exact UIImageView instances (not subclasses) are refused unless their Tag is
            /// int.MinValue; every other view is added normally.
            /// </summary>
            public override void AddSubview(UIView view)
            {
                if (view.GetType() == typeof(UIImageView) && view.Tag != int.MinValue)
                {
                    return;
                }
                base.AddSubview(view);
            }
        }

        private class MyMaskUIView : UIView
        {
            public MyMaskUIView() : base()
            {
            }

            /// <summary>
            /// Returning null means the mask and its subviews are never hit, so touches reach the
            /// views below it.
            /// </summary>
            public override UIView HitTest(CGPoint point, UIEvent uievent)
            {
                return null;
            }
        }
    }
}
