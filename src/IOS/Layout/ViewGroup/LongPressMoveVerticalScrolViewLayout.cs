/*
 * A vertical scroll container whose children can be rearranged by long press. A press lifts the
 * child under the finger and dragging moves it. Passing over another child animates the two into
 * each other's slots and reports the pair through ReplaceChanged. Across gesture states the
 * handler keeps three fields: the lifted view, its current home slot (originPoint), and whether
 * the last move hit a target (contain). The backing UIScrollView forwards raw touches to
 * TouchEvent and content offsets to ScrolledEventHandler. Its content height follows the lowest
 * child after each AddChidren.
 */
using CoreGraphics;
using Foundation;
using System;
using UIKit;

namespace Shared
{
    public class LongPressMoveVerticalScrolViewLayout : ViewGroup
    {
        public Action<View, View> ReplaceChanged;
        CGPoint originPoint;
        bool contain;
        UIView selectedUIView;
        public EventHandler<MouseEventArgs> ScrolledEventHandler;


        public LongPressMoveVerticalScrolViewLayout()
            : base()
        {
            viewGroup = new MyLongPressMoveVerticalScrolViewLayout(this);
            realViewGroup = viewGroup;

            // The lambda reaches this layout only through the recognizer's weak field, so the
            // closure does not capture this layout itself.
            viewGroup.AddGestureRecognizer(new MyUILongPressGestureRecognizer((sender) =>
            {
                (sender as MyUILongPressGestureRecognizer).longPressMoveVerticalScrolViewLayout?.uiViewLongPressed(sender);
            })
            {
                longPressMoveVerticalScrolViewLayout = this,
            });
        }

        private class MyUILongPressGestureRecognizer : UILongPressGestureRecognizer
        {
            [Weak]
            internal LongPressMoveVerticalScrolViewLayout longPressMoveVerticalScrolViewLayout;

            public MyUILongPressGestureRecognizer(Action<UILongPressGestureRecognizer> action) : base(action)
            {
            }

        }

        private class MyLongPressMoveVerticalScrolViewLayout : UIScrollView
        {
            [Weak]
            LongPressMoveVerticalScrolViewLayout view;
            public MyLongPressMoveVerticalScrolViewLayout(LongPressMoveVerticalScrolViewLayout view)
            {
                this.view = view;

                Scrolled += (object sender, EventArgs e) =>
                {
                    // Reports the content offset as float coordinates, e.g. after scrolling down
                    // 120 points Y is 120.
                    this.view?.ScrolledEventHandler?.Invoke(this, new MouseEventArgs() { X= (float)(sender as MyLongPressMoveVerticalScrolViewLayout).ContentOffset.X, Y = (float)(sender as MyLongPressMoveVerticalScrolViewLayout).ContentOffset.Y });
                };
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
                // Only the exact UIImageView type is matched, so subclasses are added normally; a
                // plain UIImageView is dropped unless its Tag is int.MinValue.
                if(view.GetType() == typeof(UIImageView) && view.Tag != int.MinValue)
                {
                    return;
                }
                base.AddSubview(view);
            }
        }

        public override void AddChidren(View view)
        {
            base.AddChidren(view);

            // Content height is the largest child Bottom, e.g. children ending at 300 and 480 give
            // 480, and the width matches the layout's Width.
            int height = 0;
            foreach (View itemView in viewList)
            {
                if (height < itemView.Bottom)
                {
                    height = itemView.Bottom;
                }
            }
            (realViewGroup as MyLongPressMoveVerticalScrolViewLayout).ContentSize = new CGSize(Width, height);
        }

        UIView replaceUIViewOfPoint(CGPoint point, UIView uiview)
        {
            // Starts at index 1, so the first subview is never a swap target, and skips the
            // dragged view; the first frame containing the point wins.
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
            // Subviews are scanned in order and the first hit is returned; plain UIImageView
            // subviews can never be picked up.
            foreach (UIView uiview in realViewGroup.Subviews)
            {
                if(uiview.GetType()!= typeof(UIImageView))
                {
                    if (uiview.Frame.Contains(point))
                    {
                        return uiview;
                    }
                }
            }
            return null;
        }

        void uiViewLongPressed(UILongPressGestureRecognizer sender)
        {
            if (sender.State == UIGestureRecognizerState.Began)
            {
                // The lifted view's center becomes originPoint, the slot it returns to on release
                // or hands over on a swap.
                selectedUIView = selectedUIViewOfPoint(sender.LocationInView(sender.View));
                if (selectedUIView == null) return;
                originPoint = selectedUIView.Center;
                UIView.Animate(1, () =>
                {
                    selectedUIView.Transform = CGAffineTransform.MakeScale(1.1f, 1.1f);
                    selectedUIView.Alpha = 0.7f;
                });
            }
            else if (sender.State == UIGestureRecognizerState.Changed)
            {
                if (selectedUIView == null) return;
                // The view follows the finger, and this new center is the point tested against the
                // other children's frames.
                selectedUIView.Center = sender.LocationInView(sender.View);
                    UIView replaceUIView = replaceUIViewOfPoint(selectedUIView.Center, selectedUIView);
                    if (replaceUIView == null)
                    {
                        // Cleared so that releasing now snaps the view back to originPoint.
                        contain = false;
                        return;
                    }
                    UIView.Animate(1, () =>
                    {
                        // Example: a view lifted from (50,50) is dragged onto one centered at
                        // (50,150). The other moves to (50,50), the lifted one to (50,150), and
                        // originPoint becomes (50,150), so a later swap hands over this new slot.
                        CGPoint center = replaceUIView.Center;
                        replaceUIView.Center = originPoint;
                        selectedUIView.Center = center;
                        originPoint = selectedUIView.Center;
                        contain = true;
                    }, () =>
                    {
                        // Maps both UIViews back to their View wrappers through RealView; either
                        // can be null if no child in viewList owns that UIView. Handlers receive
                        // the lifted view first and the displaced one second.
                        View selectedView = null;
                        foreach (View itemView in viewList)
                        {
                            if (itemView.RealView == selectedUIView)
                            {
                                selectedView = itemView;
                                break;
                            }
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
                        ReplaceChanged?.Invoke(selectedView, replaceView);
                    });
            }
            else if (sender.State == UIGestureRecognizerState.Ended || sender.State == UIGestureRecognizerState.Cancelled)
            {
                if (selectedUIView == null) return;
                UIView.Animate(1, () =>
                {
                    selectedUIView.Transform = CGAffineTransform.MakeIdentity();
                    selectedUIView.Alpha = 1;
                    // Only when the last move found no target does the view snap back to its slot;
                    // otherwise it stays where it was released.
                    if (!contain)
                    {
                        selectedUIView.Center = originPoint;
                    }
                });
            }
        }

        /// <summary>
        /// Passes through to the backing scroll view; Decelerating below is read-only.
        /// </summary>
        public bool ScrollEnabled
        {
            get
            {
                return (viewGroup as MyLongPressMoveVerticalScrolViewLayout).ScrollEnabled;
            }
            set
            {
                (viewGroup as MyLongPressMoveVerticalScrolViewLayout).ScrollEnabled = value;
            }
        }

        public bool Decelerating
        {
            get
            {
                return (viewGroup as MyLongPressMoveVerticalScrolViewLayout).Decelerating;
            }
        }
    }
}
