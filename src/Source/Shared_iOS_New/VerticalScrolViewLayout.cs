/*
 * A ViewGroup backed by a private UIScrollView subclass that stacks its children top to bottom,
 * each one starting at the previous child's bottom edge. Every add or remove call goes through
 * ReLocation, which reassigns the Y positions and resizes the scrollable content. The native view
 * keeps only a weak reference to its wrapper. Through it, the native view forwards scroll offsets
 * to ScrolledEventHandler and touch phases to TouchEvent.
 */
using System;
using System.Collections.Generic;
using UIKit;

namespace Shared
{
    public class VerticalScrolViewLayout : ViewGroup
    {
        private class MyVerticalScrolViewLayout : UIScrollView
        {
            /// <summary>
            /// Held weakly so the native view does not keep the wrapper alive; once the wrapper is
            /// collected, scroll and touch events are dropped.
            /// </summary>
            private WeakReference<VerticalScrolViewLayout> weakLayout;
            public MyVerticalScrolViewLayout(VerticalScrolViewLayout verticalScrolViewLayout)
            {
                weakLayout = new WeakReference<VerticalScrolViewLayout>(verticalScrolViewLayout);

                // Reports the current content offset as X/Y on every scroll, with this native view
                // as the sender.
                Scrolled += (sender, e) =>
                {
                    weakLayout.TryGetTarget(out VerticalScrolViewLayout layout);
                    (layout)?.ScrolledEventHandler?.Invoke(this, new MouseEventArgs
                    {
                        X = (float)(sender as MyVerticalScrolViewLayout).ContentOffset.X,
                        Y = (float)(sender as MyVerticalScrolViewLayout).ContentOffset.Y
                    });
                };

            }
            public override void TouchesBegan(Foundation.NSSet touches, UIEvent evt)
            {
                // The touch point is taken in this scroll view's own coordinates, so it includes
                // the current content offset.
                weakLayout.TryGetTarget(out VerticalScrolViewLayout layout);
                (layout)?.TouchEvent(EventActions.Down, (touches.AnyObject as UITouch).LocationInView(this));
            }
            public override void TouchesMoved(Foundation.NSSet touches, UIEvent evt)
            {
                weakLayout.TryGetTarget(out VerticalScrolViewLayout layout);
                (layout)?.TouchEvent(EventActions.Move, (touches.AnyObject as UITouch).LocationInView(this));
            }
            public override void TouchesEnded(Foundation.NSSet touches, UIEvent evt)
            {
                weakLayout.TryGetTarget(out VerticalScrolViewLayout layout);
                (layout)?.TouchEvent(EventActions.Up, (touches.AnyObject as UITouch).LocationInView(this));
            }
            public override void TouchesCancelled(Foundation.NSSet touches, UIEvent evt)
            {
                weakLayout.TryGetTarget(out VerticalScrolViewLayout layout);
                (layout)?.TouchEvent(EventActions.Cancel, (touches.AnyObject as UITouch).LocationInView(this));
            }

            public override void AddSubview(UIView view)
            {
                // Views whose exact type is UIImageView, not subclasses, are dropped unless their
                // Tag is int.MinValue. All other views are added normally.
                if (view.GetType() == typeof(UIImageView) && view.Tag != int.MinValue)
                {
                    return;
                }
                base.AddSubview(view);
            }

        }
        public EventHandler<MouseEventArgs> ScrolledEventHandler;
        public VerticalScrolViewLayout()
        {
            // The same native view serves as both viewGroup and realViewGroup, and the properties
            // below cast viewGroup back to reach the UIScrollView members.
            viewGroup = new MyVerticalScrolViewLayout(this);
            realViewGroup = viewGroup;
        }

        public override void AddChidren(View view)
        {
            base.AddChidren(view);
            ReLocation();
        }
        /// <summary>
        /// Places the first child at Y = 0 and each following child at the previous one's bottom,
        /// keeping each child's X, width and height. For example, children 50 and 30 high land at Y
        /// 0 and 50, and the last bottom is 80.
        /// </summary>
        public virtual void ReLocation()
        {
            // With no children nothing is repositioned, and the content size keeps its previous
            // value.
            if (viewList.Count == 0)
            {
                return;
            }
            var frame = viewList[0].RealView.Frame;
            frame.Y = 0;
            viewList[0].RealView.Frame = frame;

            for (int i = 1; i < viewList.Count; i++)
            {
                frame = viewList[i].RealView.Frame;
                // Each position reads the frame just assigned to the previous child, so the loop
                // must run in list order.
                frame.Y = viewList[i - 1].RealView.Frame.Bottom;
                viewList[i].RealView.Frame = frame;
            }

            (viewGroup as MyVerticalScrolViewLayout).ContentSize = new CoreGraphics.CGSize(
                0,
                viewList[viewList.Count - 1].Bottom <= Height ? Height + 1 : viewList[viewList.Count - 1].Bottom);
        }

        public override void RemoveAll()
        {
            base.RemoveAll();
            ReLocation();
        }
        /// <summary>
        /// Like the other add and remove overrides, it lets the base class change the list first
        /// and then re-stacks what remains.
        /// </summary>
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

        /// <summary>获取或设置此滚动视图能否滚动。 </summary>
        public bool ScrollEnabled
        {
            get => (viewGroup as MyVerticalScrolViewLayout).ScrollEnabled;
            set => (viewGroup as MyVerticalScrolViewLayout).ScrollEnabled = value;
        }

        /// <summary>
        /// 获取滚动视图是否仍在滚动
        /// </summary>
        public bool Decelerating
        {
            get =>
                (viewGroup as MyVerticalScrolViewLayout).Decelerating;
        }

        /// <summary>
        /// Shows or hides the native vertical scroll indicator.
        /// </summary>
        public bool VerticalScrollBarEnabled
        {
            get => (viewGroup as MyVerticalScrolViewLayout).ShowsVerticalScrollIndicator;
            set => (viewGroup as MyVerticalScrolViewLayout).ShowsVerticalScrollIndicator = value;
        }
    }
}
