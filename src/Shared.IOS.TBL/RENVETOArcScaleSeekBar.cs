/*
 * Maps a touch to a 0–1 position along a 270-degree arc around the view's centre, measured
 * clockwise from 135 degrees. Touches in the gap snap to the nearer end. The two colours are only
 * stored.
 */
using System;
using CoreGraphics;
using UIKit;

namespace Shared.IOS.TBL
{
    /// <summary>
    /// 圆弧滑动条：270度的圆弧，缺口朝下，从左下(最小)顺时针到右下(最大)。
    /// </summary>
    public class RENVETOArcScaleSeekBar : RENVETOBaseSeekBar
    {
        private const double StartAngle = 135;
        private const double SweepAngle = 270;

        private UIColor mStartColor;
        private UIColor mEndColor;

        public void SetProgressBarColors(UIColor startColor, UIColor endColor)
        {
            mStartColor = startColor;
            mEndColor = endColor;
        }

        protected override nfloat FractionAt(CGPoint point)
        {
            // 屏幕坐标Y向下，角度0在右边，顺时针增加
            double angle = Math.Atan2((double)(point.Y - Frame.Height / 2), (double)(point.X - Frame.Width / 2)) * 180 / Math.PI;
            double sweep = (angle - StartAngle + 720) % 360;
            if (SweepAngle < sweep)
            {
                // 在缺口里，取较近的一端
                sweep = sweep - SweepAngle < (360 - SweepAngle) / 2 ? SweepAngle : 0;
            }
            return (nfloat)(sweep / SweepAngle);
        }
    }
}
