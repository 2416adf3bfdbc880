/*
 * Wraps a native arc-shaped seek bar view as a BaseSeekBar, keeps it in the inherited uiView slot
 * and forwards each setting to it. The geometry setters rebuild the native frame from the current
 * X, Y, Width and Height. The colour setters unpack packed ARGB integers into UIColor values. User
 * input comes back through a nested delegate that the native view calls, and that delegate raises
 * the public progress and tracking handlers. Progress reports made during a drag can be dropped by
 * the base class's delay check, but the end-of-touch report invokes both the progress and stop
 * handlers.
 */
using CoreGraphics;
using Shared.IOS.TBL;
using System;
using UIKit;

namespace Shared
{
    public class ArcScaleSeekBar : BaseSeekBar
    {
        /// <summary>
        /// Typed view over the inherited uiView; the getter yields null if uiView holds a different
        /// type.
        /// </summary>
        private RENVETOArcScaleSeekBar mRENVETOArcScaleSeekBar
        {
            get { return uiView as RENVETOArcScaleSeekBar; }
            set { uiView = value; }
        }

        /// <summary>
        /// These are public delegate fields rather than events, so callers may assign or replace
        /// them directly; the nested listener raises them and passes itself as sender, not this
        /// seek bar.
        /// </summary>
        public EventHandler<int> OnProgressChangedEvent;
        public EventHandler<bool> OnStartTrackingTouchEvent;
        public EventHandler<int> OnStopTrackingTouchEvent;

        private OnProgressChangeListener mOnProgressChangeListener;

        /// <summary>
        /// minValue starts at 0 and maxValue at 100. Both are cached because the native setter
        /// takes the pair, so setting one must resend the other.
        /// </summary>
        private int minValue;
        private int maxValue = 100;

        public ArcScaleSeekBar()
        {
            // The listener becomes the native view's progress delegate here, and it is how native
            // touch and progress changes reach the public handlers.
            mRENVETOArcScaleSeekBar = new RENVETOArcScaleSeekBar
            {
                MProgressChangedDelegate = new OnProgressChangeListener(this)
            };
        }
        /// <summary>
        /// Called by each of the four geometry setters, so setting X, Y, Width and Height in turn
        /// rebuilds the native frame four times, each time from the values set so far.
        /// </summary>
        private void RefreshFrame()
        {
            mRENVETOArcScaleSeekBar.InitWithFrameSeekBar(new CGRect(X, Y, Width, Height));
        }

        public override int Width
        {
            get => base.Width;
            set
            {
                base.Width = value;
                RefreshFrame();
            }
        }

        public override int Height
        {
            get => base.Height;
            set
            {
                base.Height = value;
                RefreshFrame();
            }
        }

        public override int X
        {
            get => base.X;
            set
            {
                base.X = value;
                RefreshFrame();
            }
        }

        public override int Y
        {
            get => base.Y;
            set
            {
                base.Y = value;
                RefreshFrame();
            }
        }

        public string ProgressBarUnitSring
        {
            set { mRENVETOArcScaleSeekBar.SetProgressBarUnitSring(value); }
        }

        /// <summary>
        /// Write-only; sends the cached minimum with the new maximum. For example, MaxValue = 255
        /// with no MinValue set sends (0, 255).
        /// </summary>
        public int MaxValue
        {
            set
            {
                maxValue = value;
                mRENVETOArcScaleSeekBar.SetMinAndMaxValue(minValue, maxValue);
            }
        }

        public int MinValue
        {
            set
            {
                minValue = value;
                mRENVETOArcScaleSeekBar.SetMinAndMaxValue(minValue, maxValue);
            }
        }

        public int Progress
        {
            // Reads the native view's current progress, so the value includes changes made by
            // touch; writes go through the native setter.
            get => mRENVETOArcScaleSeekBar.MProgress;
            set => mRENVETOArcScaleSeekBar.SetProgress(value);
        }

        /// <summary>
        /// Each colour is a packed ARGB uint with alpha in the top byte, then red, green and blue.
        /// For 0xFF336699, /256/256%256 gives red 0x33, /256%256 gives green 0x66, %256 gives blue
        /// 0x99 and three divisions by 256 give alpha 0xFF. startColor becomes the left colour and
        /// endColor the right one.
        /// </summary>
        public void SetProgressBarColors(uint startColor, uint endColor)
        {
            byte startR = (byte)((startColor / 256 / 256) % 256);
            byte startG = (byte)((startColor / 256) % 256);
            byte startB = (byte)((startColor) % 256);
            byte startA = (byte)((startColor / 256 / 256 / 256) % 256);
            UIColor leftColor = UIColor.FromRGBA(startR, startG, startB, startA);

            byte endR = (byte)((endColor / 256 / 256) % 256);
            byte endG = (byte)((endColor / 256) % 256);
            byte endB = (byte)((endColor) % 256);
            byte endA = (byte)((endColor / 256 / 256 / 256) % 256);
            UIColor rightColor = UIColor.FromRGBA(endR, endG, endB, endA);

            mRENVETOArcScaleSeekBar.SetProgressBarColors(leftColor, rightColor);
            // Schedules a redraw so the new colours appear without waiting for some other change.
            mRENVETOArcScaleSeekBar.SetNeedsDisplay();

        }

        public bool IsOffline
        {
            set { mRENVETOArcScaleSeekBar.SetOffline(value); }
        }

        /// <summary>
        /// Same ARGB unpacking as SetProgressBarColors, but no redraw is requested here.
        /// </summary>
        public uint ProgressTextColor
        {
            set
            {
                byte r = (byte)((value / 256 / 256) % 256);
                byte g = (byte)((value / 256) % 256);
                byte b = (byte)((value) % 256);
                byte a = (byte)((value / 256 / 256 / 256) % 256);
                mRENVETOArcScaleSeekBar.MProgressTextColor = UIColor.FromRGBA(r, g, b, a);
            }
        }

        public int ProgressTextSize
        {
            set { mRENVETOArcScaleSeekBar.MProgressTextSize = value; }
        }

        public bool IsClickable
        {
            set { mRENVETOArcScaleSeekBar.IsClickable = value; }
        }

        public bool IsProgressTextShow
        {
            set { mRENVETOArcScaleSeekBar.IsProgressTextShow = value; }
        }

        public class OnProgressChangeListener : RENVETOSeekBarProgressChangedDelegate
        {
            /// <summary>
            /// [Weak] holds the owning seek bar weakly, so the delegate kept by the native view
            /// does not keep its owner alive through a reference cycle.
            /// </summary>
            [Weak] private ArcScaleSeekBar _ArcScaleSeekBar;

            public OnProgressChangeListener(ArcScaleSeekBar view)
            {
                _ArcScaleSeekBar = view;
            }

            public override void OnProgressChanged(int mProgress)
            {
                // While the base class's IsProgressChangeDelay reports true, reports made during a
                // drag are dropped; the final value still arrives through OnStopTrackingTouch.
                if (_ArcScaleSeekBar.IsProgressChangeDelay())
                {
                    return;
                }

                _ArcScaleSeekBar.OnProgressChangedEvent?.Invoke(this, mProgress);
            }

            /// <summary>
            /// The bool argument is always true and only marks that tracking began.
            /// </summary>
            public override void OnStartTrackingTouch()
            {
                _ArcScaleSeekBar.OnStartTrackingTouchEvent?.Invoke(this, true);
            }

            public override void OnStopTrackingTouch(int mProgress)
            {
                // Progress is raised again before the stop event, so handlers that listen only for
                // progress still get the final value even if earlier reports were dropped.
                _ArcScaleSeekBar.OnProgressChangedEvent?.Invoke(this, mProgress);
                _ArcScaleSeekBar.OnStopTrackingTouchEvent?.Invoke(this, mProgress);
            }
        }
    }
}
