/*
 * Provides a vertical scrolling ViewGroup with a pull-to-refresh header from MJRefresh. One
 * UIScrollView subclass serves as both the outer and the inner view group, so children go straight
 * into the scroll view. ReLocation stacks them top to bottom after every add or removal. Pulling
 * the header runs its refreshing block, which calls BeginHeaderRefreshingAction;
 * EndHeaderRefreshing stops the header again. The scroll view forwards its offset changes and raw
 * touches to the layout.
 */
using CoreGraphics;
using Foundation;
using MJRefresh;
using System;
using UIKit;

namespace Shared
{
    public class VerticalRefreshLayout : ViewGroup
    {
        private MyRefreshScrolViewLayout mUIScrollView;
        /// <summary>
        /// Called from the header's refreshing block; EndHeaderRefreshing stops the header once the
        /// work is finished.
        /// </summary>
        public Action BeginHeaderRefreshingAction;
        /// <summary>
        /// Receives the scroll view's ContentOffset as X and Y on each Scrolled event.
        /// </summary>
        public EventHandler<MouseEventArgs> ScrolledEventHandler;

        private bool _isCanHeaderRefresh;

        public VerticalRefreshLayout()
        {
            mUIScrollView = new MyRefreshScrolViewLayout(this);
            // Both references point to the same scroll view, so ViewGroup children are placed
            // directly inside it.
            viewGroup = mUIScrollView;
            realViewGroup = mUIScrollView;

            _isCanHeaderRefresh = true;

            MJRefreshNormalHeader mrefreshHeader = new MJRefreshNormalHeader();
            // Hides the header's last-updated time label.
            mrefreshHeader.LastUpdatedTimeLabel.Hidden = true;
            mUIScrollView.SetMj_header(mrefreshHeader);
            mrefreshHeader.RefreshingBlock = () =>
            {
                BeginHeaderRefreshingAction?.Invoke();
            };
        }

        /// <summary>
        /// Both header methods return early while this is false; the constructor sets it to true.
        /// </summary>
        private bool IsCanHeaderRefresh
        {
            get { return _isCanHeaderRefresh; }
            set { _isCanHeaderRefresh = value; }
        }

        /// <summary>
        /// Starts the header only when it is not already refreshing, so repeated calls have no
        /// further effect.
        /// </summary>
        public void BeginHeaderRefreshing()
        {
            if (!IsCanHeaderRefresh)
                return;
            if (!mUIScrollView.Mj_header().Refreshing)
                mUIScrollView.Mj_header().BeginRefreshing();
        }

        /// <summary>
        /// Ends only an active refresh, so a call while idle does nothing.
        /// </summary>
        public void EndHeaderRefreshing()
        {
            if (!IsCanHeaderRefresh)
                return;
            if (mUIScrollView.Mj_header().Refreshing)
                mUIScrollView.Mj_header().EndRefreshing();
        }

        public bool VerticalScrollBarEnabled
        {
            get => mUIScrollView.ShowsVerticalScrollIndicator;
            set => mUIScrollView.ShowsVerticalScrollIndicator = value;
        }

        /// <summary>
        /// The child is added by the base class, then every child is re-stacked.
        /// </summary>
        public override void AddChidren(View view)
        {
            base.AddChidren(view);
            ReLocation();
        }


        /// <summary>
        /// Stacks children in list order, the first at Y 0; X and size are left untouched. An empty
        /// list returns early and leaves ContentSize as it was.
        /// </summary>
        public virtual void ReLocation()
        {
            if (viewList.Count == 0)
            {
                return;
            }

            CGRect tmpRect = viewList[0].RealView.Frame;
            tmpRect.Y = 0;
            viewList[0].RealView.Frame = tmpRect;

            // Each next child starts at the previous one's bottom. After the loop, the content
            // height becomes the last child's Bottom, or Height + 1 when that would not exceed the
            // view, so the content stays taller than the bounds and can still be dragged to pull
            // the header. For example, with Height 600 and children 100 and 200 tall, they sit at
            // Y 0 and 100, the last bottom is 300 and the content height is 601.
            for (int i = 1; i < viewList.Count; i++)
            {
                CGRect tmpRect2 = viewList[i].RealView.Frame;
                tmpRect2.Y = viewList[i - 1].RealView.Frame.Bottom;
                viewList[i].RealView.Frame = tmpRect2;
            }
            (realViewGroup as MyRefreshScrolViewLayout).ContentSize =
                new CGSize(0,
                    viewList[viewList.Count - 1].Bottom <= Height
                        ? Height + 1
                        : viewList[viewList.Count - 1].Bottom);
        }

        /// <summary>
        /// Each removal path re-stacks the remaining children so that no gap is left where a child
        /// was.
        /// </summary>
        public override void RemoveAll()
        {
            base.RemoveAll();
            ReLocation();
        }

        internal override void Remove(View view)
        {
            base.Remove(view);
            ReLocation();
        }

        public override void RemoveAt(int index)
        {
            base.RemoveAt(index);
            ReLocation();
        }

        private class MyRefreshScrolViewLayout : UIScrollView
        {
            [Weak] private VerticalRefreshLayout _view;

            public MyRefreshScrolViewLayout(VerticalRefreshLayout view)
            {
                _view = view;
                // Scrolled fires on each offset change; _view is weak, so the handler does nothing
                // once the layout is gone.
                Scrolled += (sender, e) =>
                {
                    _view?.ScrolledEventHandler?.Invoke(this, new MouseEventArgs
                    {
                        X = (float)(sender as MyRefreshScrolViewLayout).ContentOffset.X,
                        Y = (float)(sender as MyRefreshScrolViewLayout).ContentOffset.Y,
                    });
                };
            }

            /// <summary>
            /// Each touch phase is forwarded to the layout's TouchEvent with the location in
            /// scroll-view coordinates, which include the content offset.
            /// </summary>
            public override void TouchesBegan(NSSet touches, UIEvent evt)
            {
                _view?.TouchEvent(EventActions.Down, (touches.AnyObject as UITouch).LocationInView(this));
            }

            public override void TouchesMoved(NSSet touches, UIEvent evt)
            {
                _view?.TouchEvent(EventActions.Move, (touches.AnyObject as UITouch).LocationInView(this));
            }

            public override void TouchesEnded(NSSet touches, UIEvent evt)
            {
                _view?.TouchEvent(EventActions.Up, (touches.AnyObject as UITouch).LocationInView(this));
            }

            public override void TouchesCancelled(NSSet touches, UIEvent evt)
            {
                _view?.TouchEvent(EventActions.Cancel, (touches.AnyObject as UITouch).LocationInView(this));
            }

            /// <summary>
            /// Exact UIImageView instances are refused unless their Tag is int.MinValue; all other
            /// views are added normally.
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
    }
}
