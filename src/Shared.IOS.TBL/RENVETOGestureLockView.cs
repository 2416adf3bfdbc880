/*
 * Tracks one finger over a 3x3 grid of dots and collects, in order, each dot the finger comes
 * within range of. When the finger lifts, it sends those dots to the delegate as a digit string
 * with the count. TouchesBegan resets the list and the error state. TouchesMoved and TouchesEnded
 * add dots only while a gesture is tracked. TouchesCancelled drops the gesture without telling the
 * delegate. Dot positions are recomputed from the current Frame on every touch.
 */
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;
using UIKit;

namespace Shared.IOS.TBL
{
    /// <summary>
    /// 手势密码回调：松开时给出按顺序连接的点 (如"0125") 和点的个数。
    /// </summary>
    public class SSGestureLockViewDelegate : NSObject
    {
        /// <summary>
        /// The base does nothing; a subclass overrides it to receive the pattern, and selectCount
        /// equals the string's length because each dot 0 to 8 is one digit.
        /// </summary>
        public virtual void onDidSelectedGestureLockView(string selectNumStr, int selectCount)
        {
        }
    }

    /// <summary>
    /// 手势密码：九个点3x3铺满整个控件，从左上0到右下8，
    /// 点的半径是格子短边的0.3，手指经过点的半径以内就连上这个点 (每个点只连一次)。
    /// </summary>
    public class RENVETOGestureLockView : UIView
    {
        private const double DotRadiusRatio = 0.3;

        private readonly List<int> mSelectedDots = new List<int>();
        /// <summary>
        /// Set only between a press and its release or cancel, so moves or ends without a matching
        /// press add nothing.
        /// </summary>
        private bool mTracking;

        public SSGestureLockViewDelegate Delegate { get; set; }

        public UIColor SelectedLineColor { get; set; }

        public UIColor ErrorLineColor { get; set; }

        /// <summary>
        /// 连线显示为错误颜色，下次按下时清除。
        /// </summary>
        public bool ShowErrorStatus { get; set; }

        /// <summary>
        /// Dot positions follow Frame, so resizing here also moves the hit areas.
        /// </summary>
        public void InitWithFrameLockView(CGRect frame)
        {
            Frame = frame;
            SetNeedsDisplay();
        }

        public override void TouchesBegan(NSSet touches, UIEvent evt)
        {
            mTracking = true;
            mSelectedDots.Clear();
            ShowErrorStatus = false;
            SetNeedsDisplay();
            SelectDot(touches);
        }

        public override void TouchesMoved(NSSet touches, UIEvent evt)
        {
            if (mTracking)
            {
                SelectDot(touches);
            }
        }

        public override void TouchesEnded(NSSet touches, UIEvent evt)
        {
            if (!mTracking)
            {
                return;
            }
            SelectDot(touches);
            mTracking = false;
            // A release that reached no dot sends nothing.
            if (mSelectedDots.Count > 0)
            {
                // string.Concat joins the indices with no separator, so dots 6, 4, 2 give "642"
                // with count 3.
                Delegate?.onDidSelectedGestureLockView(string.Concat(mSelectedDots), mSelectedDots.Count);
            }
        }

        public override void TouchesCancelled(NSSet touches, UIEvent evt)
        {
            mTracking = false;
            mSelectedDots.Clear();
            SetNeedsDisplay();
        }

        private void SelectDot(NSSet touches)
        {
            // Only one touch of the set is read, so with several fingers any one of them may drive
            // the selection.
            var point = (touches.AnyObject as UITouch).LocationInView(this);
            double cellWidth = (double)Frame.Width / 3;
            double cellHeight = (double)Frame.Height / 3;
            double radius = Math.Min(cellWidth, cellHeight) * DotRadiusRatio;
            // Dot i is at the centre of column i % 3, row i / 3; in a 300x300 view, dot 5 is at
            // (250, 150) with radius 30, so a touch at (270, 160), about 22 away, selects it.
            for (int i = 0; i < 9; i++)
            {
                double dx = (double)point.X - (i % 3 + 0.5) * cellWidth;
                double dy = (double)point.Y - (i / 3 + 0.5) * cellHeight;
                // Squared distances avoid a square root. Contains keeps each dot to one entry even
                // if the finger passes it again. Dots lying between two sampled points are not
                // filled in.
                if (dx * dx + dy * dy <= radius * radius && !mSelectedDots.Contains(i))
                {
                    mSelectedDots.Add(i);
                    SetNeedsDisplay();
                }
            }
        }
    }
}
