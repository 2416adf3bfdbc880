/*
 * Wraps a native curtain-style seek bar, stored as the base view's uiView, behind the shared
 * BaseSeekBar API. Property setters push values straight to the native control, and geometry
 * changes rebuild its frame. A nested listener turns the native progress and touch callbacks back
 * into the wrapper's public events. Most properties are write-only, so the wrapper keeps only the
 * minimum and maximum, which it must resend as a pair.
 */
using System;
using CoreGraphics;
using Shared.IOS.TBL;
using UIKit;

namespace Shared
{
    public class CurtainRollSeekBar : BaseSeekBar
    {
        public EventHandler<int> OnProgressChangedEvent;
        public EventHandler<bool> OnStartTrackingTouchEvent;
        /// <summary>
        /// Raised after OnProgressChangedEvent when a drag ends, carrying the same final progress.
        /// </summary>
        public EventHandler<int> OnStopTrackingTouchEvent;

        /// <summary>
        /// Range defaults are 0 and 100; each bound's setter resends both, so setting MaxValue to
        /// 50 and then MinValue to 10 sends (0, 50) and then (10, 50).
        /// </summary>
        private int maxValue = 100;

        private int minValue;
        private OnProgressChangeListener mOnProgressChangeListener;

        private RENVETORollCurtainSeekBar mRENVETORollCurtainSeekBar
        {
            get { return uiView as RENVETORollCurtainSeekBar; }
            set { uiView = value; }
        }

        public CurtainRollSeekBar()
        {
            // The listener is attached at creation so native callbacks reach the events from the
            // first interaction.
            mRENVETORollCurtainSeekBar = new RENVETORollCurtainSeekBar()
            {
                MProgressChangedDelegate =
                    new OnProgressChangeListener(this)
            };
        }

        /// <summary>
        /// 刷新Frame。
        /// </summary>
        private void RefreshFrame()
        {
            // Uses the current values of all four coordinates, so the order in which X, Y, Width
            // and Height are set does not change the final frame, but each setter re-initializes
            // the native frame once.
            mRENVETORollCurtainSeekBar.InitWithFrameSeekBar(new CGRect(X, Y, Width, Height));
        }

        /// <summary>
        /// 设置当前宽度
        /// </summary>
        public override int Width
        {
            get { return base.Width; }
            set
            {
                base.Width = value;
                RefreshFrame();
            }
        }

        /// <summary>
        /// 设置高度
        /// </summary>
        public override int Height
        {
            get { return base.Height; }
            set
            {
                base.Height = value;
                RefreshFrame();
            }
        }

        /// <summary>
        /// 设置X坐标
        /// </summary>
        public override int X
        {
            get { return base.X; }
            set
            {
                base.X = value;
                RefreshFrame();
            }
        }

        /// <summary>
        /// 设置y坐标。
        /// </summary>
        public override int Y
        {
            get { return base.Y; }
            set
            {
                base.Y = value;
                RefreshFrame();
            }
        }

        /// <summary>
        /// 设置进度条的文字%，暂时不支持。
        /// </summary>
        public string ProgressBarUnitSring
        {
            set { mRENVETORollCurtainSeekBar.SetProgressBarUnitSring(value); }
        }

        /// <summary>
        /// 设置最大值。
        /// </summary>
        public int MaxValue
        {
            set
            {
                maxValue = value;
                mRENVETORollCurtainSeekBar.SetMinAndMaxValue(minValue, maxValue);
            }
        }

        /// <summary>
        /// 设置最小值。
        /// </summary>
        public int MinValue
        {
            set
            {
                minValue = value;
                mRENVETORollCurtainSeekBar.SetMinAndMaxValue(minValue, maxValue);
            }
        }

        /// <summary>
        /// 设置当前进度。
        /// </summary>
        public int Progress
        {
            // Reads the native control's current progress; no value is cached on the managed side.
            get { return mRENVETORollCurtainSeekBar.MProgress; }
            set
            {
                mRENVETORollCurtainSeekBar.SetProgress(value);
            }
        }

        /// <summary>
        /// 设置布左右边距，也就是会变长短的值。
        /// </summary>
        public int CurtainPaddingLeftRight
        {
            set { mRENVETORollCurtainSeekBar.SetCurtainPadding(value); }
        }

        /// <summary>
        /// 上下边距，也帮助会变低和高的值。
        /// </summary>
        public int CurtainPaddingTop
        {
            set { mRENVETORollCurtainSeekBar.SetCurtainPaddingTop(value); }
        }

        /// <summary>
        /// 是否灰色。
        /// </summary>
        public bool IsOffline
        {
            set { mRENVETORollCurtainSeekBar.SetOffline(value); }
        }

        /// <summary>
        /// 设置状态文字的颜色。
        /// </summary>
        public uint ProgressTextColor
        {
            set
            {
                // Decodes an ARGB integer: 0xFF336699 gives alpha 0xFF, red 0x33, green 0x66 and
                // blue 0x99.
                uint mEndColorR = value / 256 / 256 % 256;
                uint mEndColorG = value / 256 % 256;
                uint mEndColorB = value % 256;
                uint mEndColorA = value / 256 / 256 / 256 % 256;
                mRENVETORollCurtainSeekBar.MProgressTextColor = UIColor.FromRGBA((byte) mEndColorR, (byte) mEndColorG,
                    (byte) mEndColorB,
                    (byte) mEndColorA);
            }
        }

        /// <summary>
        /// 设置状态的大小。
        /// </summary>
        public int ProgressTextSize
        {
            set { mRENVETORollCurtainSeekBar.MProgressTextSize = value; }
        }

        /// <summary>
        /// 是否可以滑动。
        /// </summary>
        public bool IsClickable
        {
            set { mRENVETORollCurtainSeekBar.IsClickable = value; }
        }

        /// <summary>
        /// 按钮按下时候显示进度。
        /// </summary>
        public bool IsProgressTextShow
        {
            set { mRENVETORollCurtainSeekBar.IsProgressTextShow = value; }
        }

        /// <summary>
        /// 获取当前高度 (加上traceY)
        /// </summary>
        public int NowProgressY
        {
            // The native value is truncated toward zero when cast to int.
            get { return (int) mRENVETORollCurtainSeekBar.ProgressY; }
        }


        /// <summary>
        /// Adapter passed as the native delegate; it holds the wrapper weakly, so the native
        /// control's reference does not keep the wrapper alive.
        /// </summary>
        public class OnProgressChangeListener : RENVETOSeekBarProgressChangedDelegate
        {
            [System.Weak]
            private CurtainRollSeekBar _CurtainRollSeekBar;

            public OnProgressChangeListener(CurtainRollSeekBar view)
            {
                _CurtainRollSeekBar = view;
            }

            public override void OnProgressChanged(int mProgress)
            {
                _CurtainRollSeekBar.OnProgressChangedEvent?.Invoke(this, mProgress);
            }

            public override void OnStartTrackingTouch()
            {
                // Start carries a constant true, since the native callback reports no value.
                _CurtainRollSeekBar.OnStartTrackingTouchEvent?.Invoke(this, true);
            }

            public override void OnStopTrackingTouch(int mProgress)
            {
                // The end of a drag first re-sends the final value as a progress change, so
                // listeners of that event alone still see where the drag stopped.
                _CurtainRollSeekBar.OnProgressChangedEvent?.Invoke(this, mProgress);
                _CurtainRollSeekBar.OnStopTrackingTouchEvent?.Invoke(this, mProgress);
            }
        }
    }
}
