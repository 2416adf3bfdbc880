/*
 * Base seek bar holding an integer progress between a minimum and a maximum. A subclass only maps
 * a touch point to a 0–1 fraction. Touch began, moved and ended each run that fraction through
 * TrackTouch, which clamps it, scales it to the range, rounds it and reports any change to the
 * delegate. The delegate hears the start on touch down, and the stop with the final progress on
 * release or cancel. When IsClickable is false, touches go to the base UIView instead.
 */
using System;
using CoreGraphics;
using Foundation;
using UIKit;

namespace Shared.IOS.TBL
{
    /// <summary>
    /// 滑动条回调：按下、进度变化、松开。
    /// </summary>
    public class RENVETOSeekBarProgressChangedDelegate : NSObject
    {
        public virtual void OnProgressChanged(int mProgress)
        {
        }

        public virtual void OnStartTrackingTouch()
        {
        }

        public virtual void OnStopTrackingTouch(int mProgress)
        {
        }
    }

    /// <summary>
    /// 波浪滑动条回调，与滑动条回调相同。
    /// </summary>
    public class RENVETOWaveSeekbarProgressChangedDelegate : RENVETOSeekBarProgressChangedDelegate
    {
    }

    /// <summary>
    /// 滑动条的共同部分：最小值/最大值、当前进度、手指拖动时计算进度并回调。
    /// 子类只需给出触摸点在滑动条上的位置 (0~1)。
    /// </summary>
    public abstract class RENVETOBaseSeekBar : UIView
    {
        private int mMinValue;
        private int mMaxValue = 100;
        private bool mTracking;
        private string mProgressBarUnitString = "%";
        private bool mOffline;

        public RENVETOSeekBarProgressChangedDelegate MProgressChangedDelegate { get; set; }

        /// <summary>
        /// Changed only through SetProgress or touch tracking, and kept within the current range.
        /// </summary>
        public int MProgress { get; private set; }

        public UIColor MProgressTextColor { get; set; }

        public int MProgressTextSize { get; set; }

        public bool IsClickable { get; set; } = true;

        public bool IsProgressTextShow { get; set; }

        public void InitWithFrameSeekBar(CGRect frame)
        {
            Frame = frame;
            SetNeedsDisplay();
        }

        public void SetProgressBarUnitSring(string unitString)
        {
            mProgressBarUnitString = unitString;
            SetNeedsDisplay();
        }

        public void SetOffline(bool offline)
        {
            mOffline = offline;
            SetNeedsDisplay();
        }

        public void SetMinAndMaxValue(int minValue, int maxValue)
        {
            if (maxValue < minValue)
            {
                // An inverted range is ignored, leaving the old range and progress unchanged;
                // equal bounds are allowed.
                return;
            }
            mMinValue = minValue;
            mMaxValue = maxValue;
            // Re-clamps the current progress to the new range: for example, progress 80 with a new
            // range of 0..50 becomes 50.
            SetProgress(MProgress);
        }

        public void SetProgress(int progress)
        {
            MProgress = Math.Max(mMinValue, Math.Min(mMaxValue, progress));
            SetNeedsDisplay();
        }

        /// <summary>
        /// 当前进度在滑动条上的位置 (0~1)。
        /// </summary>
        protected nfloat ProgressFraction
        {
            // Equal bounds give 0 instead of dividing by zero. A range of 20..70 with progress 45
            // gives 0.5.
            get { return mMaxValue == mMinValue ? 0 : (nfloat)(MProgress - mMinValue) / (mMaxValue - mMinValue); }
        }

        /// <summary>
        /// 触摸点在滑动条上的位置 (0~1)。
        /// </summary>
        protected abstract nfloat FractionAt(CGPoint point);

        /// <summary>
        /// 水平：左边最小，右边最大 (两端各留 padding)。
        /// </summary>
        protected nfloat HorizontalFraction(CGPoint point, int padding = 0)
        {
            // If the padding is too large for the width, the result is 0. Points inside the
            // padding give values outside 0..1, which TrackTouch clamps.
            return Frame.Width <= 2 * padding ? 0 : (point.X - padding) / (Frame.Width - 2 * padding);
        }

        /// <summary>
        /// 垂直：上边最大，下边最小 (两端各留 padding)。
        /// </summary>
        protected nfloat VerticalFraction(CGPoint point, int padding = 0)
        {
            return Frame.Height <= 2 * padding ? 0 : 1 - (point.Y - padding) / (Frame.Height - 2 * padding);
        }

        public override void TouchesBegan(NSSet touches, UIEvent evt)
        {
            if (!IsClickable)
            {
                base.TouchesBegan(touches, evt);
                return;
            }
            // Tracking starts only on a clickable touch down, so moved, ended and cancelled events
            // for touches that never started here pass on to UIView.
            mTracking = true;
            MProgressChangedDelegate?.OnStartTrackingTouch();
            TrackTouch(touches);
        }

        public override void TouchesMoved(NSSet touches, UIEvent evt)
        {
            if (!mTracking)
            {
                base.TouchesMoved(touches, evt);
                return;
            }
            TrackTouch(touches);
        }

        public override void TouchesEnded(NSSet touches, UIEvent evt)
        {
            if (!mTracking)
            {
                base.TouchesEnded(touches, evt);
                return;
            }
            // The release point is tracked first, so the stop callback reports the final progress.
            TrackTouch(touches);
            mTracking = false;
            MProgressChangedDelegate?.OnStopTrackingTouch(MProgress);
        }

        public override void TouchesCancelled(NSSet touches, UIEvent evt)
        {
            if (!mTracking)
            {
                base.TouchesCancelled(touches, evt);
                return;
            }
            mTracking = false;
            MProgressChangedDelegate?.OnStopTrackingTouch(MProgress);
        }

        private void TrackTouch(NSSet touches)
        {
            var touch = touches.AnyObject as UITouch;
            if (touch == null)
            {
                return;
            }
            double fraction = Math.Max(0, Math.Min(1, (double)FractionAt(touch.LocationInView(this))));
            // Example: a range of 0..10 with fraction 0.45 gives 4.5, which rounds away from zero
            // to 5.
            int progress = (int)Math.Round(mMinValue + fraction * (mMaxValue - mMinValue), MidpointRounding.AwayFromZero);
            // No redraw or callback happens when the rounded value is unchanged, so small moves
            // within one step stay silent.
            if (progress == MProgress)
            {
                return;
            }
            MProgress = progress;
            SetNeedsDisplay();
            MProgressChangedDelegate?.OnProgressChanged(MProgress);
        }
    }
}
