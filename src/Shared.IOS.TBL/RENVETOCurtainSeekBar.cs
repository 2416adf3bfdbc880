/*
 * Curtain seek bars. A shared base stores two curtain padding values and asks for a redraw when
 * either changes. The horizontal bar grows its progress from left to right, and the vertical roll
 * bar grows it from bottom to top. Each exposes the pixel position of its current progress.
 */
using CoreGraphics;

namespace Shared.IOS.TBL
{
    /// <summary>
    /// 窗帘滑动条的共同部分：窗帘边距。
    /// </summary>
    public abstract class RENVETOCurtainBaseSeekBar : RENVETOBaseSeekBar
    {
        private int mCurtainPadding;
        private int mCurtainPaddingTop;

        public void SetCurtainPadding(int padding)
        {
            mCurtainPadding = padding;
            SetNeedsDisplay();
        }

        public void SetCurtainPaddingTop(int paddingTop)
        {
            mCurtainPaddingTop = paddingTop;
            SetNeedsDisplay();
        }
    }

    /// <summary>
    /// 窗帘滑动条(水平)：左边最小，右边最大。
    /// </summary>
    public class HDLOACCurtainSeekBar : RENVETOCurtainBaseSeekBar
    {
        /// <summary>
        /// 当前进度所在的X。
        /// </summary>
        public nfloat ProgressX
        {
            get { return ProgressFraction * Frame.Width; }
        }

        protected override nfloat FractionAt(CGPoint point)
        {
            return HorizontalFraction(point);
        }
    }

    /// <summary>
    /// 卷帘滑动条(垂直)：上边最大，下边最小。
    /// </summary>
    public class RENVETORollCurtainSeekBar : RENVETOCurtainBaseSeekBar
    {
        /// <summary>
        /// 当前进度所在的Y。
        /// </summary>
        public nfloat ProgressY
        {
            // Inverted because Y grows downward: half progress on a 200-high bar gives Y 100, and
            // full progress gives 0.
            get { return (1 - ProgressFraction) * Frame.Height; }
        }

        protected override nfloat FractionAt(CGPoint point)
        {
            return VerticalFraction(point);
        }
    }
}
