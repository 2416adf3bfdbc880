/*
 * A scroll container that lets a child be held for one second, dragged and dropped. Dropping it on
 * another child reports the pair through ReplaceChanged, and dropping it on empty space reports it
 * through LongPressAction. Dropping it near its start, or a cancelled gesture, reports nothing.
 * The dragged view always animates back to its starting center, so any rearranging is left to the
 * handlers. State carried across gesture phases lives in selectedUIView, replaceUIView,
 * originPoint and isFirst, and touches are forwarded to TouchEvent.
 */
using CoreGraphics;
using Foundation;
using System;
using UIKit;

namespace Shared
{
    public class MusicVerticalScrolViewLayout : ViewGroup
    {
        public Action<View, View> ReplaceChanged;
        public Action<View> LongPressAction;
        CGPoint originPoint;
        public MusicVerticalScrolViewLayout()
            : base()
        {
            viewGroup = new MyMusicVerticalScrolViewLayout(this);

            viewGroup.AddGestureRecognizer(new MyUILongPressGestureRecognizer((sender) =>
            {
                (sender as MyUILongPressGestureRecognizer).musicVerticalScrolViewLayout?.uiViewLongPressed(sender);
            })
            {
                // The press must be held for one second before the Began state fires.
                MinimumPressDuration = 1,
                musicVerticalScrolViewLayout = this
            });

            realViewGroup = viewGroup;
        }

        private class MyUILongPressGestureRecognizer : UILongPressGestureRecognizer
        {
            [Weak]
            internal MusicVerticalScrolViewLayout musicVerticalScrolViewLayout;

            public MyUILongPressGestureRecognizer(Action<UILongPressGestureRecognizer> action) : base(action)
            {
            }
        }

        private class MyMusicVerticalScrolViewLayout : UIScrollView
        {
            [Weak]
            View view;
            public MyMusicVerticalScrolViewLayout(View view)
            {
                this.view = view;
            }
            public override void TouchesBegan(NSSet touches, UIEvent evt)
            {
                view?.TouchEvent(EventActions.Down, (touches.AnyObject as UITouch).LocationInView(this));
            }

            public override void TouchesMoved(NSSet touches, UIEvent evt)
            {
                view?.TouchEvent(EventActions.Move, (touches.AnyObject as UITouch).LocationInView(this));
            }
            public override void TouchesEnded(NSSet touches, UIEvent evt)
            {
                view?.TouchEvent(EventActions.Up, (touches.AnyObject as UITouch).LocationInView(this));
            }

            public override void TouchesCancelled(NSSet touches, UIEvent evt)
            {
                view?.TouchEvent(EventActions.Cancel, (touches.AnyObject as UITouch).LocationInView(this));
            }

            public override void AddSubview(UIView view)
            {
                if (view.GetType() == typeof(UIImageView) && view.Tag != int.MinValue)
                {
                    return;
                }
                base.AddSubview(view);
            }
        }

        public override void AddChidren(View view)
        {
            base.AddChidren(view);

            // Content height is the lowest child Bottom, but never less than the frame height plus
            // one. With a 600-point frame and children ending at 400, the height becomes 601, so
            // the view can always scroll.
            int height = 0;
            foreach (View itemView in viewList)
            {
                if (height < itemView.Bottom)
                {
                    height = itemView.Bottom;
                }
            }
            (realViewGroup as MyMusicVerticalScrolViewLayout).ContentSize = new CGSize(Width, height < realViewGroup.Frame.Height ? realViewGroup.Frame.Height + 1 : height);
        }

        UIView replaceUIViewOfPoint(CGPoint point, UIView uiview)
        {
            // Index 0 is never a drop target and the dragged view is skipped; the first frame
            // containing the point wins.
            for (int i = 1; i < realViewGroup.Subviews.Length; i++)
            {
                UIView temUIView = realViewGroup.Subviews[i];
                if (temUIView != uiview)
                {
                    if (temUIView.Frame.Contains(point))
                    {
                        return temUIView;
                    }
                }
            }
            return null;
        }

        UIView selectedUIViewOfPoint(CGPoint point)
        {
            foreach (UIView uiview in realViewGroup.Subviews)
            {
                // Only the exact UIImageView type is excluded; the first other subview whose frame
                // contains the point is picked up.
                if (uiview.GetType() != typeof(UIImageView))
                {
                    if (uiview.Frame.Contains(point))
                    {
                        return uiview;
                    }
                }
            }
            return null;
        }

        UIView selectedUIView;
        UIView replaceUIView;

        void uiViewLongPressed(UILongPressGestureRecognizer sender)
        {
            if (sender.State == UIGestureRecognizerState.Began)
            {
                selectedUIView = selectedUIViewOfPoint(sender.LocationInView(sender.View));
                if (selectedUIView == null) return;
                // Brought to front so the dragged view draws over the siblings it passes.
                viewGroup.BringSubviewToFront(selectedUIView);
                originPoint = selectedUIView.Center;
                // Reset for each gesture. isFirst turns true at the first target hit and stays
                // true, so only that first target gets the pulse animation.
                isFirst = false;
                UIView.Animate(1, () =>
                {
                    selectedUIView.Transform = CGAffineTransform.MakeScale(0.8f, 0.8f);
                    selectedUIView.Alpha = 0.7f;
                });
            }
            else if (sender.State == UIGestureRecognizerState.Changed)
            {
                if (selectedUIView == null) return;
                selectedUIView.Center = sender.LocationInView(sender.View);
                UIView temReplaceUIView = replaceUIViewOfPoint(selectedUIView.Center, selectedUIView);
                // Overwritten on every move, so at release it holds the target under the last
                // position, or null.
                replaceUIView = temReplaceUIView;
                if (temReplaceUIView != null)
                {
                    if (isFirst) return;
                    isFirst = true;
                    UIView.Animate(1, () =>
                    {
                        // Pulse: the target grows to 1.1 over one second, then its scale is set
                        // back to 1.
                        temReplaceUIView.Transform = CGAffineTransform.MakeScale(1.1f, 1.1f);
                    }, () =>
                    {
                        temReplaceUIView.Transform = CGAffineTransform.MakeScale(1f, 1f);
                    }) ;
                }
            }
            else if (sender.State == UIGestureRecognizerState.Ended || sender.State == UIGestureRecognizerState.Cancelled)
            {
                if (selectedUIView == null) return;
                View selectedView = null;
                foreach (View itemView in viewList)
                {
                    if (itemView.RealView == selectedUIView)
                    {
                        selectedView = itemView;
                        break;
                    }
                }
                // If the dragged frame still covers its old center, or the gesture was cancelled,
                // the view is only restored and no callback fires.
                if (selectedUIView.Frame.Contains(originPoint) || sender.State == UIGestureRecognizerState.Cancelled)
                {
                    UIView.Animate(1, () =>
                    {
                        selectedUIView.Transform = CGAffineTransform.MakeIdentity();
                        selectedUIView.Alpha = 1;
                        selectedUIView.Center = originPoint;
                    });
                    return;
                }
                // On a real drop the view also returns to its start; moving it anywhere else is up
                // to the handlers.
                UIView.Animate(1, () =>
                {
                    selectedUIView.Transform = CGAffineTransform.MakeIdentity();
                    selectedUIView.Alpha = 1;
                    selectedUIView.Center = originPoint;
                });
                if (replaceUIView == null)
                {
                    // No target under the last position: the drop on empty space is reported with
                    // the dragged View, which may be null if no child wraps it.
                    LongPressAction?.Invoke(selectedView);
                    return;
                }
                View replaceView = null;
                foreach (View itemView in viewList)
                {
                    if (itemView.RealView == replaceUIView)
                    {
                        replaceView = itemView;
                        break;
                    }
                }
                // The target is passed first and the dragged view second.
                ReplaceChanged?.Invoke(replaceView, selectedView);
            }
        }

        bool isFirst;
    }
}
