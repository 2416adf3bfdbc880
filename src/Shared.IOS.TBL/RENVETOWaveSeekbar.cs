/*
 * Vertical wave seek bar. Progress rises from bottom to top using the base class's vertical
 * mapping without padding, and ProgressY gives the water level's Y for drawing. The border width
 * and wave padding setters request a redraw; the corner radius, border colour and gradient colours
 * are only stored.
 */
using CoreGraphics;
using UIKit;

namespace Shared.IOS.TBL
{
    /// <summary>
    /// 波浪滑动条(垂直)：水位从下往上，上边最大，下边最小。
    /// </summary>
    public class RENVETOWaveSeekbar : RENVETOBaseSeekBar
    {
        private int mBorderWidth;
        private int mWavePadding;
        private UIColor mStartColor;
        private UIColor mEndColor;

        public UIColor MWaveBorderColor { get; set; }

        public int MCornerRadius { get; set; }

        /// <summary>
        /// 当前水位所在的Y。
        /// </summary>
        public nfloat ProgressY
        {
            get { return (1 - ProgressFraction) * Frame.Height; }
        }

        public void InitWithFrameWaveSeekBar(CGRect frame)
        {
            // Same as InitWithFrameSeekBar: sets the frame and requests a redraw.
            InitWithFrameSeekBar(frame);
        }

        public void SetBorderWidth(int borderWidth)
        {
            mBorderWidth = borderWidth;
            SetNeedsDisplay();
        }

        public void SetWavePadding(int padding)
        {
            mWavePadding = padding;
            SetNeedsDisplay();
        }

        public void SetProgressBarColors(UIColor startColor, UIColor endColor)
        {
            mStartColor = startColor;
            mEndColor = endColor;
        }

        protected override nfloat FractionAt(CGPoint point)
        {
            return VerticalFraction(point);
        }
    }
}
