/*
 * A vertical slider made of three disabled UIButtons inside a custom UIView: a 1-point-wide track,
 * a progress bar running from the thumb's center down to the bottom, and a 24x24 round thumb.
 * Touches on the view move the thumb to the finger's Y position, clamped to the track. Progress is
 * worked out back from the thumb position, so the top edge means Max and the bottom means 0.
 * During a drag, ProgressChanged fires at most once per SleepTime milliseconds and again on
 * release. Programmatic Progress assignments are ignored for DelayTime milliseconds after any
 * touch movement. Color and size setters store their value first and apply it to the buttons only
 * when IsCanRefresh allows; Refresh reapplies them.
 */
using CoreGraphics;
using System;
using UIKit;

namespace Shared
{
    public class VerticalSeekBar : View
    {
        /// <summary>
        /// The three buttons are disabled and only draw the slider; every touch is handled by the
        /// container view instead.
        /// </summary>
        UIButton btnThum;
        UIButton btnProgressColor;
        UIButton btnBackgroundColor;
        private class MyVerticalSeekBar : UIView
        {
            private WeakReference<VerticalSeekBar> weakVerticalSeekBar;
            /// <summary>
            /// Finger X at touch-down, used to tell a horizontal swipe from a vertical drag.
            /// </summary>
            private nfloat startPointX;

            public MyVerticalSeekBar(VerticalSeekBar verticalSeekBar)
            {
                weakVerticalSeekBar = new WeakReference<VerticalSeekBar>(verticalSeekBar);
            }

            public override UIView HitTest(CGPoint point, UIEvent uievent)
            {
                // Claims any point inside its bounds for itself, so the child buttons never
                // receive touches and return null outside.
                if (PointInside(point, uievent))
                {
                    return this;
                }
                return null;
            }

            public override void TouchesBegan(Foundation.NSSet touches, UIEvent evt)
            {
                // Turns off scrolling in enclosing scroll views at touch-down so that a vertical
                // drag moves the thumb instead of the page.
                parentScrolled(false);
                var tempPoint = (touches.AnyObject as UITouch).LocationInView(this);
                startPointX = tempPoint.X;
                weakVerticalSeekBar.TryGetTarget(out VerticalSeekBar verticalSeekBar);
                (verticalSeekBar)?.TouchEvent(EventActions.Down, (touches.AnyObject as UITouch).LocationInView(this));
            }
            public override void TouchesMoved(Foundation.NSSet touches, UIEvent evt)
            {
                var tempPoint = (touches.AnyObject as UITouch).LocationInView(this);

                // Once the finger drifts more than 20 points sideways, enclosing scrolling is
                // turned back on, though the thumb still follows the finger.
                if (Math.Abs(tempPoint.X - startPointX) > 20)
                {
                    parentScrolled(true);
                }
                weakVerticalSeekBar.TryGetTarget(out VerticalSeekBar verticalSeekBar);
                (verticalSeekBar)?.TouchEvent(EventActions.Move, (touches.AnyObject as UITouch).LocationInView(this));
            }
            public override void TouchesEnded(Foundation.NSSet touches, UIEvent evt)
            {
                parentScrolled(true);
                weakVerticalSeekBar.TryGetTarget(out VerticalSeekBar verticalSeekBar);
                (verticalSeekBar)?.TouchEvent(EventActions.Up, (touches.AnyObject as UITouch).LocationInView(this));
            }
            public override void TouchesCancelled(Foundation.NSSet touches, UIEvent evt)
            {
                parentScrolled(true);
                weakVerticalSeekBar.TryGetTarget(out VerticalSeekBar verticalSeekBar);
                (verticalSeekBar)?.TouchEvent(EventActions.Cancel, (touches.AnyObject as UITouch).LocationInView(this));
            }

            /// <summary>
            /// Walks every ancestor up to the root. Only views whose exact type is UIScrollView are
            /// switched; subclasses are left as they are.
            /// </summary>
            private void parentScrolled(bool b)
            {
                var vt = Superview;
                while(vt!=null)
                {
                    if(vt.GetType()==typeof(UIScrollView))
                    {
                        (vt as UIScrollView).ScrollEnabled = b;
                    }
                    vt = vt.Superview;
                }
            }
        }

        MyVerticalSeekBar currentRealView;
        /// <summary>
        /// Time of the last ProgressChanged during a drag. DateTime.MinValue means the touch has
        /// ended, so the next position update reports at once.
        /// </summary>
        DateTime dateTime = DateTime.Now;
        public System.Action<View, int> ProgressChanged;

        int max = 100;
        public VerticalSeekBar()
        {
            btnThum = new UIButton(new CGRect(0, 0, 24, 24));
            btnThum.Enabled = false;

            // Track and progress bar are 1 point wide; their heights are set later by the Height
            // setter and by the thumb position.
            btnProgressColor = new UIButton(new CGRect(0, 0, 1, 0));
            btnProgressColor.Enabled = false;

            btnBackgroundColor = new UIButton(new CGRect(0, 0, 1, 0));
            btnBackgroundColor.Enabled = false;

            currentRealView = new MyVerticalSeekBar(this);
            uiView = currentRealView;
            uiView.AddSubview(btnBackgroundColor);
            // Order matters: the track is added first and the thumb last, so the thumb draws on
            // top of both bars.
            uiView.AddSubview(btnProgressColor);
            uiView.AddSubview(btnThum);
        }

        /// <summary>
        /// Fills a square with the thumb's width in the color, then redraws it clipped to a rounded
        /// rect with radius half the width, which gives a filled circle. The second context uses
        /// scale 0, the screen's scale.
        /// </summary>
        UIImage createImageWithColor(UIColor color)
        {
            var rect = new CGRect(0.0f, 0.0f, btnThum.Frame.Width, btnThum.Frame.Width);
            UIGraphics.BeginImageContext(rect.Size);
            CGContext context = UIGraphics.GetCurrentContext();

            context.SetFillColor(color.CGColor);
            context.FillRect(rect);
            UIImage TempUIImage = UIGraphics.GetImageFromCurrentImageContext();
            UIGraphics.EndImageContext();
            UIGraphics.BeginImageContextWithOptions(TempUIImage.Size, false, 0.0f);
            UIBezierPath.FromRoundedRect(rect, btnThum.Frame.Width / 2).AddClip();
            TempUIImage.Draw(rect);
            UIImage image = UIGraphics.GetImageFromCurrentImageContext();
            UIGraphics.EndImageContext();
            return image;
        }

        public override void Refresh()
        {
            base.Refresh();
            ProgressColor = progressColor;
            BackgroundColor = backgroundColor;
            ThumbColor = thumbColor;
            // The stored progress value is replayed, so a value assigned before the view could
            // refresh is applied now.
            Progress = progress;
        }
        public override int Height
        {
            get => base.Height;
            set
            {
                base.Height = value;
                if (!IsCanRefresh)
                {
                    return;
                }
                CGRect tempCGRect = btnBackgroundColor.Frame;
                // The track spans the whole height of the view.
                tempCGRect.Height = base.Height;
                btnBackgroundColor.Frame = tempCGRect;
            }
        }

        public override int Width
        {
            get => base.Width;
            set
            {
                base.Width = value;
                if (!IsCanRefresh)
                {
                    return;
                }
                CGRect tempCGRect = btnThum.Frame;
                // Centers all three parts horizontally; with Width 40 the thumb's X is (40 - 24) /
                // 2 = 8 and the 1-point bars sit at 19.5.
                tempCGRect.X = (base.Width - btnThum.Frame.Width) / 2;
                btnThum.Frame = tempCGRect;

                tempCGRect = btnBackgroundColor.Frame;
                tempCGRect.X = (base.Width - tempCGRect.Width) / 2;
                btnBackgroundColor.Frame = tempCGRect;

                tempCGRect = btnProgressColor.Frame;
                tempCGRect.X = (base.Width - tempCGRect.Width) / 2;
                btnProgressColor.Frame = tempCGRect;
            }
        }

        public int Max
        {
            get => max;
            set
            {
                // Changing Max does not move the thumb; the next Progress read or assignment uses
                // the new scale.
                max = value;
            }
        }

        bool isCanScrolled = true;
        /// <summary>
        /// When false, touches no longer move the thumb or raise ProgressChanged, but Progress can
        /// still be set from code.
        /// </summary>
        public bool IsCanScrolled { get => isCanScrolled; set => isCanScrolled = value; }

        private nfloat validHeight
        {
            // Travel range of the thumb's top edge: the view height minus the thumb height, so the
            // thumb never hangs past the bottom.
            get => uiView.Frame.Height - btnThum.Frame.Height;
        }
        /// <summary>
        /// Milliseconds after the last touch positioning during which assignments to Progress are
        /// ignored, so code updates do not fight the finger.
        /// </summary>
        public int DelayTime = 100;
        DateTime delayDateTime = DateTime.MinValue;

        int progress = 0;
        public int Progress
        {
            get
            {
                // Read from the thumb's position rather than from the stored field. With a
                // 224-point view (validHeight 200), thumb Y 50 and Max 100, it returns 100 * 150 /
                // 200 = 75.
                return (int)(Max * (validHeight - btnThum.Frame.Y) / validHeight);
            }
            set
            {
                // The value is stored even when the early returns below skip the layout, and
                // Refresh reapplies it later.
                progress = value;
                if (!IsCanRefresh)
                {
                    return;
                }
                if ((DateTime.Now - delayDateTime).TotalMilliseconds < DelayTime)
                {
                    return;
                }
                // Values above Max are clamped to Max; there is no lower clamp here.
                if (Max < progress)
                {
                    progress = Max;
                }

                var tempCGRect = btnThum.Frame;
                // Inverse of the getter: with progress 75, Max 100 and validHeight 200, the
                // thumb's Y becomes 0.25 * 200 = 50.
                tempCGRect.Y = (1f * (Max - progress) / Max) * validHeight;
                btnThum.Frame = tempCGRect;


                var progressFrame = btnProgressColor.Frame;
                // The progress bar starts at the thumb's vertical center and reaches the bottom of
                // the view.
                progressFrame.Y = tempCGRect.Y + tempCGRect.Height / 2;
                progressFrame.Height = uiView.Frame.Height - progressFrame.Y;
                btnProgressColor.Frame = progressFrame;
            }
        }

        private uint progressColor = 0x9915ADF9;
        public uint ProgressColor
        {
            get => progressColor;
            set
            {
                progressColor = value;
                if (!IsCanRefresh)
                {
                    return;
                }
                // Colors are packed as ARGB: the top byte is alpha, followed by red, green and
                // blue, each 0-255. For example, 0x80FF0000 gives alpha 128 and red 255.
                int red = (int)(progressColor >> 8 >> 8 & 0xFF);
                int green = (int)(progressColor >> 8 & 0xFF);
                int blue = (int)(progressColor & 0xFF);
                int alpha = (int)((progressColor >> 8 >> 8 >> 8) & 0xFF);
                btnProgressColor.BackgroundColor = UIColor.FromRGBA(red, green, blue, alpha);
            }
        }

        private uint backgroundColor = 0xFFFFFFFF;
        public uint BackgroundColor
        {
            get => backgroundColor;
            set
            {
                backgroundColor = value;
                if (!IsCanRefresh)
                {
                    return;
                }
                int red = (int)(backgroundColor >> 8 >> 8 & 0xFF);
                int green = (int)(backgroundColor >> 8 & 0xFF);
                int blue = (int)(backgroundColor & 0xFF);
                int alpha = (int)((backgroundColor >> 8 >> 8 >> 8) & 0xFF);
                btnBackgroundColor.BackgroundColor = UIColor.FromRGBA(red, green, blue, alpha);
            }
        }

        private uint thumbColor = 0xFFFFFFFF;
        public uint ThumbColor
        {
            get => thumbColor;
            set
            {
                thumbColor = value;
                if (!IsCanRefresh)
                {
                    return;
                }
                int red = (int)(thumbColor >> 8 >> 8 & 0xFF);
                int green = (int)(thumbColor >> 8 & 0xFF);
                int blue = (int)(thumbColor & 0xFF);
                int alpha = (int)((thumbColor >> 8 >> 8 >> 8) & 0xFF);

                // The thumb image is set for the Disabled state because the button is always
                // disabled.
                btnThum.SetBackgroundImage(createImageWithColor(
                    UIColor.FromRGBA(red, green, blue, alpha)), UIControlState.Disabled);
            }
        }

        /// <summary>
        /// Minimum gap between ProgressChanged calls during a drag; integer division gives 33 ms,
        /// about 30 calls per second.
        /// </summary>
        public int SleepTime = 1000 / 30;
        /// <summary>
        /// Last value passed to ProgressChanged, so an unchanged value is not reported twice.
        /// </summary>
        int beforValue = 0;
        internal override bool TouchEvent(EventActions e, CGPoint point)
        {
            switch (e)
            {
                case EventActions.Down:
                    // Touch-down starts the throttle clock, so the first report waits SleepTime
                    // milliseconds.
                    dateTime = DateTime.Now;
                    setButtonLoaction(point.Y);
                    break;
                case EventActions.Move:
                    setButtonLoaction(point.Y);
                    break;
                case EventActions.Up:
                case EventActions.Cancel:
                    // Clearing the clock makes the final position report at once in
                    // setButtonLoaction.
                    dateTime = DateTime.MinValue;
                    setButtonLoaction(point.Y);
                    break;
            }
            return base.TouchEvent(e, point);
        }
        /// <summary>
        /// Moves the thumb so its top edge is at the finger's Y, clamped to 0..validHeight, drags
        /// the progress bar along with it, and raises ProgressChanged when the throttle and the
        /// value allow.
        /// </summary>
        private void setButtonLoaction(nfloat y)
        {
            if (!IsCanScrolled)
            {
                return;
            }
            // Marks the time of this touch so the Progress setter stays inactive for DelayTime
            // milliseconds.
            delayDateTime = DateTime.Now;
            if (y < 0)
            {
                y = 0;
            }
            if (validHeight < y)
            {
                y = validHeight;
            }

            CGRect TempFrame = btnThum.Frame;
            TempFrame.Y = y;
            btnThum.Frame = TempFrame;

            CGRect progressFrame = btnProgressColor.Frame;
            progressFrame.Y = TempFrame.Y + TempFrame.Height / 2;
            progressFrame.Height = uiView.Frame.Height - progressFrame.Y;
            btnProgressColor.Frame = progressFrame;

            if (dateTime == DateTime.MinValue)
            {
                // After release the change is reported without waiting; the clock is then
                // restarted so that later updates are throttled again.
                if (ProgressChanged != null
                    && beforValue != Progress)
                {
                    dateTime = DateTime.Now;
                    delayDateTime = DateTime.Now;
                    ProgressChanged(this, beforValue = Progress);
                }
            }
            else
            {
                // During a drag the clock and the Progress lock are renewed only once SleepTime
                // has passed, even when the value has not changed.
                if ((DateTime.Now - dateTime).TotalMilliseconds > SleepTime)
                {
                    dateTime = DateTime.Now;
                    delayDateTime = DateTime.Now;
                    if (ProgressChanged != null
                    && beforValue != Progress)
                    {
                        ProgressChanged(this, beforValue = Progress);
                    }
                }
            }
        }
    }
}
