/*
 * Wraps a UIKit picker in time mode inside a shared View and exposes the chosen hour and minute as
 * integers. The constructor builds the nested picker, handing it the owning view, and stores it in
 * the base uiView field. A private property casts it back when needed. Hour and Minute recompute
 * calendar components from the picker's Date on every read. Each touch phase is forwarded to the
 * owner's TouchEvent in picker coordinates.
 */
using Foundation;
using System;
using UIKit;

namespace Shared
{
    /// <summary>
    /// 时间视图
    /// </summary>
    public class TimeView : View
    {
        /// <summary>
        /// 小时
        /// </summary>
        public int Hour
        {
            // NSDateComponents gives the hour as 0–23, whatever clock style the picker displays.
            get { return (int)currentUITimePicker.current.Hour; }
        }

        /// <summary>
        /// 分钟
        /// </summary>
        public int Minute
        {
            get { return (int)currentUITimePicker.current.Minute; }
        }

        TimeView.MyUITimePicker currentUITimePicker
        {
            set
            {
                uiView = value;
            }
            get
            {
                // As-cast: this is null if uiView holds a view of another type.
                return uiView as MyUITimePicker;
            }
        }

        /// <summary>
        /// 创建新的时间视图
        /// </summary>
        public TimeView()
        {
            currentUITimePicker = new MyUITimePicker(this);
        }

        class MyUITimePicker : UIDatePicker
        {
            /// <summary>
            /// Weak reference back to the owner; when it is null, the ?. calls below skip
            /// forwarding.
            /// </summary>
            [Weak]
            TimeView timeView;

            nfloat x;

            public MyUITimePicker(TimeView timeView)
            {
                this.timeView = timeView;
                // Time mode shows only hour and minute columns. Date still carries a full date,
                // which the getters here ignore.
                Mode = UIDatePickerMode.Time;
            }

            public override void TouchesBegan(NSSet touches, UIEvent evt)
            {
                // Forwards one arbitrary touch from the set as the Down phase; base handling is
                // not invoked.
                timeView?.TouchEvent(EventActions.Down, (touches.AnyObject as UITouch).LocationInView(this));
            }

            public override void TouchesMoved(NSSet touches, UIEvent evt)
            {
                timeView?.TouchEvent(EventActions.Move, (touches.AnyObject as UITouch).LocationInView(this));
            }

            public override void TouchesEnded(NSSet touches, UIEvent evt)
            {
                timeView?.TouchEvent(EventActions.Up, (touches.AnyObject as UITouch).LocationInView(this));
            }

            public override void TouchesCancelled(NSSet touches, UIEvent evt)
            {
                timeView?.TouchEvent(EventActions.Cancel, (touches.AnyObject as UITouch).LocationInView(this));
            }

            /// <summary>
            /// 获取时间组件
            /// </summary>
            /// <value>The current.</value>
            public NSDateComponents current
            {
                // Splits Date into hour, minute and second using the device's current calendar.
                get { return Foundation.NSCalendar.CurrentCalendar.Components(NSCalendarUnit.Hour | NSCalendarUnit.Minute | NSCalendarUnit.Second, Date); }
            }
        }
    }
}
