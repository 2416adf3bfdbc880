/*
 * Wraps a UIKit date picker in a shared View so callers can read the chosen date as plain
 * integers. The constructor creates a nested UIDatePicker subclass, hands it the owning view, and
 * stores it in the base class's uiView field. A private property casts it back when needed. Year,
 * Month and Day each recompute calendar components from the picker's current Date on every read.
 * Touches on the picker go to the owner's TouchEvent, with the position given in the picker's own
 * coordinates.
 */
using System;
using Foundation;
using UIKit;

namespace Shared
{
    /// <summary>
    /// 日期视图
    /// </summary>
    public class DateView : View
    {
        /// <summary>
        /// 年
        /// </summary>
        public int Year
        {
            // The calendar component is an nint, so it is narrowed to int.
            get { return (int)myUIDatePicker.current.Year; }
        }

        /// <summary>
        /// 月
        /// </summary>
        public int Month
        {
            get { return (int)myUIDatePicker.current.Month; }
        }

        /// <summary>
        /// 日
        /// </summary>
        public int Day
        {
            get { return (int)myUIDatePicker.current.Day; }
        }


        /// <summary>
        /// Typed view onto uiView. The getter uses an as-cast, so it yields null if uiView holds
        /// any other kind of view.
        /// </summary>
        MyUIDatePicker myUIDatePicker
        {
            set
            {
                uiView = value;
            }
            get
            {
                return uiView as MyUIDatePicker;
            }
        }

        /// <summary>
        /// 创建新的时间视图
        /// </summary>
        public DateView()
        {
            myUIDatePicker = new MyUIDatePicker(this);
        }
        class MyUIDatePicker : UIDatePicker
        {
            /// <summary>
            /// Weak, so the picker does not keep its owner alive; the null-conditional calls below
            /// skip forwarding once the owner is gone.
            /// </summary>
            [Weak]
            DateView dateView;

            public MyUIDatePicker(DateView dateView)
            {
                this.dateView = dateView;
                Mode = UIDatePickerMode.Date;
            }

            public override void TouchesBegan(NSSet touches, UIEvent evt)
            {
                // Reports the location of one touch taken from the set, even if several fingers
                // are down. The base UIKit handling is not called.
                dateView?.TouchEvent(EventActions.Down, (touches.AnyObject as UITouch).LocationInView(this));
            }

            public override void TouchesMoved(NSSet touches, UIEvent evt)
            {
                dateView?.TouchEvent(EventActions.Move, (touches.AnyObject as UITouch).LocationInView(this));
            }

            public override void TouchesEnded(NSSet touches, UIEvent evt)
            {
                dateView?.TouchEvent(EventActions.Up, (touches.AnyObject as UITouch).LocationInView(this));
            }

            public override void TouchesCancelled(NSSet touches, UIEvent evt)
            {
                dateView?.TouchEvent(EventActions.Cancel, (touches.AnyObject as UITouch).LocationInView(this));
            }

            /// <summary>
            /// 获取时间组件
            /// </summary>
            /// <value>The current.</value>
            public NSDateComponents current
            {
                // Extracts only year, month and day from Date using the user's current calendar,
                // so the numbers follow that calendar rather than always the Gregorian one.
                get { return Foundation.NSCalendar.CurrentCalendar.Components(NSCalendarUnit.Year | NSCalendarUnit.Month | NSCalendarUnit.Day, Date); }
            }
        }
    }
}
