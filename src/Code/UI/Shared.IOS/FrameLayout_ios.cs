/*
 * Backs a ViewGroup with a native UIView: either a new MyFrameLayout or an existing view passed
 * in. MyFrameLayout clips its content to its bounds and passes each touch phase to the owning
 * View. It also drops some image subviews before they are added.
 */
using System;

using Foundation;
using UIKit;
namespace Shared
{
    public static class LayoutParams{
        public static readonly int MatchParent = Int32.MinValue; 
    }
    
    /// <summary>
    /// 框架布局，可以用来弹出菜单等操作
    /// </summary>
    public class FrameLayout : ViewGroup
    {
        public FrameLayout() : base()
        {
            viewGroup = new MyFrameLayout(this);
            realViewGroup = viewGroup;
        }

        internal FrameLayout(UIView frameLayout) : base() {

            viewGroup = frameLayout;
 
            realViewGroup = viewGroup;
 
        }
    }

    public class MyFrameLayout : UIView
    {
        /// <summary>
        /// A weak reference, so the native view does not keep its owning View alive.
        /// </summary>
        [Weak] View view = null;
        public MyFrameLayout(View view) : base()
        {
            this.view = view;
            Layer.MasksToBounds = true;
        }

        public override void TouchesBegan(NSSet touches, UIEvent evt)
        {
            // AnyObject picks a single touch, so multi-touch reaches the View as one point in this
            // view's coordinates.
            if (view != null) view.TouchEvent(EventActions.Down, (touches.AnyObject as UITouch).LocationInView(this));
        }

        public override void TouchesMoved(NSSet touches, UIEvent evt)
        {
            if (view != null) view.TouchEvent(EventActions.Move, (touches.AnyObject as UITouch).LocationInView(this));
        }

        public override void TouchesEnded(NSSet touches, UIEvent evt)
        {
            if (view != null) view.TouchEvent(EventActions.Up, (touches.AnyObject as UITouch).LocationInView(this));
        }
        public override void TouchesCancelled(NSSet touches, UIEvent evt)
        {
            if (view != null) view.TouchEvent(EventActions.Cancel, (touches.AnyObject as UITouch).LocationInView(this));
        }

        public override void AddSubview(UIView view)
        {
            // Only exact UIImageView instances are filtered, not subclasses; those whose Tag is
            // int.MinValue are still added.
            if(view.GetType()==typeof(UIImageView) && view.Tag!= int.MinValue)
            {
                return;
            }
            base.AddSubview(view);
        }
    }
}
