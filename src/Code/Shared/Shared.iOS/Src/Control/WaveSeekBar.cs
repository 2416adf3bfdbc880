/*
 * Wraps a native wave-style seek bar, stored as uiView, behind the shared BaseSeekBar API. Setters
 * push values straight to the native control. Geometry changes rebuild its frame, and color
 * setters decode ARGB integers into UIColor. A weakly bound nested listener turns native progress
 * and touch callbacks into the wrapper's three public events. Only the range bounds are cached
 * here, because the native setter takes both at once.
 */
using System;
using CoreGraphics;
using Shared.IOS.TBL;
using UIKit;

namespace Shared
{
    public class WaveSeekBar : BaseSeekBar
    {
        public EventHandler<int> OnProgressChangedEvent;
        public EventHandler<bool> OnStartTrackingTouchEvent;
        /// <summary>
        /// Raised after OnProgressChangedEvent when a drag ends, with the same final value.
        /// </summary>
        public EventHandler<int> OnStopTrackingTouchEvent;

        /// <summary>
        /// Range defaults are 0 and 100; either setter resends the pair, so setting MinValue to 20
        /// alone sends (20, 100).
        /// </summary>
        private int maxValue = 100;

        private int minValue;
        private OnProgressChangeListener mOnProgressChangeListener;

        private RENVETOWaveSeekbar mRENVETOWaveSeekbar
        {
            get { return uiView as RENVETOWaveSeekbar; }
            set { uiView = value; }
        }

        public WaveSeekBar()
        {
            // The listener is attached at construction so progress and touch callbacks reach the
            // events from the first interaction.
            mRENVETOWaveSeekbar = new RENVETOWaveSeekbar()
            {
                MProgressChangedDelegate =
                    new OnProgressChangeListener(this)
            };

        }


        private void RefreshFrame()
        {
            // Built from all four current coordinates, so setting X, Y, Width and Height
            // re-initializes the native frame four times; the final frame does not depend on their
            // order.
            mRENVETOWaveSeekbar.InitWithFrameWaveSeekBar(new CGRect(X, Y, Width, Height));
        }

        public override int Width
        {
            get { return base.Width; }
            set
            {
                base.Width = value;
                RefreshFrame();
            }
        }

        public override int Height
        {
            get { return base.Height; }
            set
            {
                base.Height = value;
                RefreshFrame();
            }
        }

        public override int X
        {
            get { return base.X; }
            set
            {
                base.X = value;
                RefreshFrame();
            }
        }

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
        /// 设置进度条的文字/%。
        /// </summary>
        public string ProgressBarUnitSring
        {
            set { mRENVETOWaveSeekbar.SetProgressBarUnitSring(value); }
        }

        /// <summary>
        /// 设置最大值。
        /// </summary>
        public int MaxValue
        {
            set
            {
                maxValue = value;
                mRENVETOWaveSeekbar.SetMinAndMaxValue(minValue, maxValue);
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
                mRENVETOWaveSeekbar.SetMinAndMaxValue(minValue, maxValue);
            }
        }

        /// <summary>
        /// 设置/获取当前进度。
        /// </summary>
        public int Progress
        {
            // Reads the native control's current value; nothing is cached on the managed side.
            get { return mRENVETOWaveSeekbar.MProgress; }
            set
            {
                mRENVETOWaveSeekbar.SetProgress(value);
            }
        }

        /// <summary>
        /// 设置波浪边框的宽度
        /// </summary>
        public int WaveBorderWidth
        {
            set { mRENVETOWaveSeekbar.SetBorderWidth(value); }
        }

        /// <summary>
        /// 设置进度条的背景色 (值)
        /// </summary>
        /// <param name="startColor"></param>
        /// <param name="endColor"></param>
        public void SetProgressBarColors(uint startColor, uint endColor)
        {
            // Both colors use ARGB layout: 0x80FF8000 gives alpha 0x80, red 0xFF, green 0x80 and
            // blue 0x00.
            uint startColorR = startColor / 256 / 256 % 256;
            uint startColorG = startColor / 256 % 256;
            uint startColorB = startColor % 256;
            uint startColorA = startColor / 256 / 256 / 256 % 256;
            
            UIColor mUIColorStart = UIColor.FromRGBA((byte)startColorR, (byte)startColorG, (byte)startColorB, (byte)startColorA);

            uint mEndColorR = endColor / 256 / 256 % 256;
            uint mEndColorG = endColor / 256 % 256;
            uint mEndColorB = endColor % 256;
            uint mEndColorA = endColor / 256 / 256 / 256 % 256;


            UIColor mUIColorEnd = UIColor.FromRGBA((byte)mEndColorR, (byte)mEndColorG, (byte)mEndColorB, (byte)mEndColorA);


            mRENVETOWaveSeekbar.SetProgressBarColors(mUIColorStart, mUIColorEnd);
            // Asks for a redraw so the new colors appear without waiting for another change.
            mRENVETOWaveSeekbar.SetNeedsDisplay();
        }

        /// <summary>
        /// 波浪得边框颜色。。没有边框就不设置，
        /// 不设置默认是无边框。
        /// </summary>
        public uint WaveBorderColor
        {
            set
            {
                uint mEndColorR = value / 256 / 256 % 256;
                uint mEndColorG = value / 256 % 256;
                uint mEndColorB = value % 256;
                uint mEndColorA = value / 256 / 256 / 256 % 256;
                mRENVETOWaveSeekbar.MWaveBorderColor = UIColor.FromRGBA((byte)mEndColorR, (byte)mEndColorG, (byte)mEndColorB,
                    (byte)mEndColorA);
                // Also requests a redraw; the text color, text size and corner-radius setters do
                // not request one here.
                mRENVETOWaveSeekbar.SetNeedsDisplay();
            }
        }

        /// <summary>
        /// 进度条圆角大小。
        /// </summary>
        public int CornerRadius
        {
            set { mRENVETOWaveSeekbar.MCornerRadius = value; }
        }

        /// <summary>
        /// 进度Margin边距
        /// </summary>
        public int WavePadding
        {
            set { mRENVETOWaveSeekbar.SetWavePadding(value); }
        }

        /// <summary>
        /// 进度条状态显示的文字颜色。
        /// </summary>
        public uint ProgressTextColor
        {
            set
            {
                uint mEndColorR = value / 256 / 256 % 256;
                uint mEndColorG = value / 256 % 256;
                uint mEndColorB = value % 256;
                uint mEndColorA = value / 256 / 256 / 256 % 256;
                mRENVETOWaveSeekbar.MProgressTextColor = UIColor.FromRGBA((byte)mEndColorR, (byte)mEndColorG, (byte)mEndColorB,
                    (byte)mEndColorA);
            }
        }

        /// <summary>
        /// 进度条状态显示的文字大小。
        /// </summary>
        public int ProgressTextSize
        {
            set { mRENVETOWaveSeekbar.MProgressTextSize = value; }
        }

        /// <summary>
        /// 是否可以响应点击
        /// </summary>
        public bool IsClickable
        {
            set { mRENVETOWaveSeekbar.IsClickable = value; }
        }

        /// <summary>
        /// 按钮按下时候显示进度。
        /// </summary>
        public bool IsProgressTextShow
        {
            set { mRENVETOWaveSeekbar.IsProgressTextShow = value; }
        }

        /// <summary>
        /// 获取当前高度 (加上traceY)
        /// </summary>
        public int NowProgressY
        {
            // Truncated toward zero by the cast to int.
            get { return (int) mRENVETOWaveSeekbar.ProgressY; }
        }

        /// <summary>
        /// Native delegate that holds the wrapper weakly, so the native control's reference does
        /// not keep the wrapper alive.
        /// </summary>
        public class
            OnProgressChangeListener : RENVETOWaveSeekbarProgressChangedDelegate
        {
            [System.Weak]
            private WaveSeekBar _WaveSeekBar;

            public OnProgressChangeListener(WaveSeekBar view)
            {
                _WaveSeekBar = view;
            }

            public override void OnProgressChanged(int mProgress)
            {
                _WaveSeekBar.OnProgressChangedEvent?.Invoke(this, mProgress);
            }

            public override void OnStartTrackingTouch()
            {
                // Start always passes true because the native callback carries no value.
                _WaveSeekBar.OnStartTrackingTouchEvent?.Invoke(this, true);
            }

            public override void OnStopTrackingTouch(int mProgress)
            {
                // A finished drag first re-sends its final value as a progress change, so
                // subscribers to that event alone still see where the drag ended.
                _WaveSeekBar.OnProgressChangedEvent?.Invoke(this, mProgress);
                _WaveSeekBar.OnStopTrackingTouchEvent?.Invoke(this, mProgress);
            }
        }
    }
}
