/*
 * Adapts a native curtain-style seek bar to BaseSeekBar in the same way as the arc seek bar. The
 * native view lives in the inherited uiView slot, property setters forward to it, and geometry
 * setters rebuild its frame from all four current coordinates. Progress and touch-tracking
 * callbacks come back through the nested delegate, which raises the public handlers. Unlike the
 * arc version, every progress report is passed on with no delay check. The class also exposes
 * curtain padding settings and the native view's current progress X position.
 */
using System;
using CoreGraphics;
using Shared.IOS.TBL;
using UIKit;

namespace Shared
{
    public class CurtainSeekBar : BaseSeekBar
    {
        /// <summary>
        /// Typed view over the inherited uiView; the getter yields null if uiView holds a different
        /// type.
        /// </summary>
        private HDLOACCurtainSeekBar mHDLOACCurtainSeekBar
        {
            get { return uiView as HDLOACCurtainSeekBar; }
            set { uiView = value; }
        }

        /// <summary>
        /// Public delegate fields, not events, so callers can assign them directly; the nested
        /// listener raises them with itself as sender.
        /// </summary>
        public EventHandler<int> OnProgressChangedEvent;
        public EventHandler<bool> OnStartTrackingTouchEvent;
        public EventHandler<int> OnStopTrackingTouchEvent;

        private OnProgressChangeListener mOnProgressChangeListener;

        /// <summary>
        /// Both bounds are cached because the native setter takes them as a pair; the defaults are
        /// 0 and 100.
        /// </summary>
        private int minValue;
        private int maxValue = 100;

        public CurtainSeekBar()
        {
            mHDLOACCurtainSeekBar = new HDLOACCurtainSeekBar
            {
                MProgressChangedDelegate = new OnProgressChangeListener(this)
            };
        }


        /// <summary>
        /// Each geometry setter calls this, so the native frame always matches the four current
        /// coordinates, at the cost of one rebuild per setter.
        /// </summary>
        private void RefreshFrame()
        {
            mHDLOACCurtainSeekBar.InitWithFrameSeekBar(new CGRect(X, Y, Width, Height));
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
            set { mHDLOACCurtainSeekBar.SetProgressBarUnitSring(value); }
        }

        /// <summary>
        /// Write-only; resends the cached minimum with the new maximum, for example (0, 255) when
        /// only MaxValue = 255 has been set.
        /// </summary>
        public int MaxValue
        {
            set
            {
                maxValue = value;
                mHDLOACCurtainSeekBar.SetMinAndMaxValue(minValue, maxValue);
            }
        }

        public int MinValue
        {
            set
            {
                minValue = value;
                mHDLOACCurtainSeekBar.SetMinAndMaxValue(minValue, maxValue);
            }
        }

        /// <summary>
        /// The getter reads the native progress, so it includes values changed by touch.
        /// </summary>
        public int Progress
        {
            get => mHDLOACCurtainSeekBar.MProgress;
            set => mHDLOACCurtainSeekBar.SetProgress(value);
        }

        /// <summary>
        /// Horizontal padding goes to SetCurtainPadding and top padding to its own native setter;
        /// both properties are write-only.
        /// </summary>
        public int CurtainPaddingLeftRight
        {
            set { mHDLOACCurtainSeekBar.SetCurtainPadding(value); }
        }

        public int CurtainPaddingTop
        {
            set { mHDLOACCurtainSeekBar.SetCurtainPaddingTop(value); }
        }

        public bool IsOffline
        {
            set { mHDLOACCurtainSeekBar.SetOffline(value); }
        }

        /// <summary>
        /// Unpacks ARGB with alpha in the top byte. For example, 0x80FF0000 gives alpha 0x80, red
        /// 0xFF, and green and blue 0.
        /// </summary>
        public uint ProgressTextColor
        {
            set
            {
                byte r = (byte)((value / 256 / 256) % 256);
                byte g = (byte)((value / 256) % 256);
                byte b = (byte)((value) % 256);
                byte a = (byte)((value / 256 / 256 / 256) % 256);
                mHDLOACCurtainSeekBar.MProgressTextColor = UIColor.FromRGBA(r, g, b, a);
            }
        }

        public int ProgressTextSize
        {
            set { mHDLOACCurtainSeekBar.MProgressTextSize = value; }
        }

        public bool IsClickable
        {
            set { mHDLOACCurtainSeekBar.IsClickable = value; }
        }

        public bool IsProgressTextShow
        {
            set { mHDLOACCurtainSeekBar.IsProgressTextShow = value; }
        }

        /// <summary>
        /// The cast truncates the native ProgressX toward zero, so 120.7 reads as 120.
        /// </summary>
        public int NowProgressX
        {
            get => (int)mHDLOACCurtainSeekBar.ProgressX;
        }

        /// <summary>
        /// Derives from the same delegate type the arc seek bar uses, so both native views report
        /// through one interface.
        /// </summary>
        public class OnProgressChangeListener : RENVETOSeekBarProgressChangedDelegate
        {
            /// <summary>
            /// Weak reference to the owner, so the delegate held by the native view does not keep
            /// the seek bar alive.
            /// </summary>
            [Weak] private CurtainSeekBar _CurtainSeekBar;

            public OnProgressChangeListener(CurtainSeekBar view)
            {
                _CurtainSeekBar = view;
            }

            public override void OnProgressChanged(int mProgress)
            {
                // There is no delay filtering: every native progress report reaches
                // OnProgressChangedEvent.
                _CurtainSeekBar.OnProgressChangedEvent?.Invoke(this, mProgress);
            }

            public override void OnStartTrackingTouch()
            {
                _CurtainSeekBar.OnStartTrackingTouchEvent?.Invoke(this, true);
            }

            public override void OnStopTrackingTouch(int mProgress)
            {
                // The final value is raised as progress before the stop event, so progress-only
                // handlers still see where tracking ended.
                _CurtainSeekBar.OnProgressChangedEvent?.Invoke(this, mProgress);
                _CurtainSeekBar.OnStopTrackingTouchEvent?.Invoke(this, mProgress);
            }
        }
    }
}
