/*
 * Seek bars with a thumb image. Each drawing setting is stored and its setter asks for a redraw.
 * The touch position is measured inside mSeekBarPadding at both ends: left to right in the base
 * class, bottom to top in the vertical subclass, which inherits all the settings.
 */
using CoreGraphics;
using UIKit;

namespace Shared.IOS.TBL
{
    /// <summary>
    /// 带滑块图片的滑动条(水平)：左边最小，右边最大。
    /// </summary>
    public class RENVETODiyImageSeekBar : RENVETOBaseSeekBar
    {
        protected int mSeekBarPadding;
        private int mProgressBarHeight;
        private int mBitmapButtonHeight;
        private UIImage mBgBitmapButton;

        public UIColor MProgressBarColor { get; set; }

        public UIColor MArcBackBarColor { get; set; }

        public void SetSeekBarPadding(int padding)
        {
            mSeekBarPadding = padding;
            SetNeedsDisplay();
        }

        public void SetProgressBarHeight(int height)
        {
            mProgressBarHeight = height;
            SetNeedsDisplay();
        }

        public void SetBitmapButtonHeight(int height)
        {
            mBitmapButtonHeight = height;
            SetNeedsDisplay();
        }

        public void SetBgBitmapButton(UIImage image)
        {
            mBgBitmapButton = image;
            SetNeedsDisplay();
        }

        protected override nfloat FractionAt(CGPoint point)
        {
            // Width 220, padding 10: a touch at x 120 gives (120-10)/200 = 0.55. Touches inside
            // the padding fall outside 0..1, and the base class clamps them.
            return HorizontalFraction(point, mSeekBarPadding);
        }
    }

    /// <summary>
    /// 带滑块图片的滑动条(垂直)：上边最大，下边最小。
    /// </summary>
    public class RENVETODiyImageVerticalSeekBar : RENVETODiyImageSeekBar
    {
        protected override nfloat FractionAt(CGPoint point)
        {
            return VerticalFraction(point, mSeekBarPadding);
        }
    }
}
