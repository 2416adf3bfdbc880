/*
 * Wheel picker that keeps three selected indexes and works in one of two modes. In the first,
 * independent lists each get their own wheel. In the second, linked data has two wheels: the
 * first-level entries, and the list stored under the first key of the selected entry's dictionary.
 * A touch picks its wheel by X, and the release moves that wheel by the tap position or the drag
 * distance, in rows a fifth of the height tall. After each change the indexes are clamped and the
 * delegate receives all three.
 */
using System;
using CoreGraphics;
using Foundation;
using UIKit;

namespace Shared.IOS.TBL
{
    /// <summary>
    /// 选择器回调：1~3个轮的选中项 (没有的轮为0)。
    /// </summary>
    public class RENVETOPickerviewChangedDelegate : NSObject
    {
        public virtual void SelectIndex2(nint selectIndex1, nint selectIndex2, nint selectIndex3)
        {
        }
    }

    /// <summary>
    /// 滚轮选择器：轮并排平分宽度，每个轮显示5行，中间一行是选中项。
    /// 上下拖动一行高度滚动一项，点击中间上下的行选中那一行，松开时回调。
    /// </summary>
    public class RENVETOPickerView : UIView
    {
        private const int VisibleRows = 5;

        private NSArray[] mNPickerDatas;       // 不联动：每个轮的数据
        private NSArray mLinkageDatas;         // 联动：一级 -> 二级 (NSDictionary)
        /// <summary>
        /// Always three slots; once data is set and clamped, wheels beyond WheelCount stay at index
        /// 0.
        /// </summary>
        private readonly int[] mSelectIndexs = new int[3];
        private readonly UIColor[] mTextColorCenters = new UIColor[3];
        /// <summary>
        /// -1 means no touch is being tracked, so TouchesEnded ignores the release.
        /// </summary>
        private int mTouchWheel = -1;
        private CGPoint mTouchDownPoint;

        public RENVETOPickerviewChangedDelegate MChangedDelegate { get; set; }

        public void InitWithFrameArc(CGRect frame)
        {
            Frame = frame;
        }

        public void SetNPicker(NSArray firstList, NSArray secondList, NSArray thirdList)
        {
            mLinkageDatas = null;
            // The wheel count stops at the first null list: a null second list gives one wheel
            // even when a third list is passed.
            if (secondList == null)
            {
                mNPickerDatas = new[] { firstList };
            }
            else if (thirdList == null)
            {
                mNPickerDatas = new[] { firstList, secondList };
            }
            else
            {
                mNPickerDatas = new[] { firstList, secondList, thirdList };
            }
            ClampSelectIndexs();
        }

        public void SetPicker(NSArray linkageDatas)
        {
            mNPickerDatas = null;
            mLinkageDatas = linkageDatas;
            ClampSelectIndexs();
        }

        public void SetCurrentItems(nint option1, nint option2, nint option3)
        {
            mSelectIndexs[0] = (int)option1;
            mSelectIndexs[1] = (int)option2;
            mSelectIndexs[2] = (int)option3;
            ClampSelectIndexs();
        }

        public void SetTextColorCenter(UIColor color, int indexID)
        {
            if (0 <= indexID && indexID < mTextColorCenters.Length)
            {
                mTextColorCenters[indexID] = color;
            }
        }

        private int WheelCount
        {
            get { return mLinkageDatas != null ? 2 : mNPickerDatas?.Length ?? 0; }
        }

        private int ItemCount(int wheel)
        {
            if (mLinkageDatas != null)
            {
                if (wheel == 0)
                {
                    return (int)mLinkageDatas.Count;
                }
                // If the first index is beyond the list (before clamping), this returns 0 rather
                // than reading past the end.
                if (wheel == 1 && mSelectIndexs[0] < (int)mLinkageDatas.Count)
                {
                    var secondDatas = mLinkageDatas.GetItem<NSDictionary>((nuint)mSelectIndexs[0]);
                    var keys = secondDatas.Keys;
                    // Only the first key of the selected entry's dictionary is read. If its value
                    // is not an NSArray, the second wheel counts 0 items.
                    return keys.Length == 0 ? 0 : (int)((secondDatas.ObjectForKey(keys[0]) as NSArray)?.Count ?? 0);
                }
                return 0;
            }
            if (mNPickerDatas == null || mNPickerDatas.Length <= wheel)
            {
                return 0;
            }
            return (int)(mNPickerDatas[wheel]?.Count ?? 0);
        }

        /// <summary>
        /// 选中项限制在每个轮的范围内 (二级的个数取决于一级的选中项，所以按顺序)。
        /// </summary>
        private void ClampSelectIndexs()
        {
            if (WheelCount == 0)
            {
                return;
            }
            for (int i = 0; i < mSelectIndexs.Length; i++)
            {
                int count = ItemCount(i);
                // Example: if the wheel holds 4 items and index 6 was requested, the index becomes
                // 3. An empty wheel gets 0.
                mSelectIndexs[i] = count == 0 ? 0 : Math.Max(0, Math.Min(count - 1, mSelectIndexs[i]));
            }
        }

        public override void TouchesBegan(NSSet touches, UIEvent evt)
        {
            mTouchWheel = -1;
            int wheelCount = WheelCount;
            if (wheelCount == 0 || Frame.Width <= 0)
            {
                return;
            }
            mTouchDownPoint = (touches.AnyObject as UITouch).LocationInView(this);
            // Wheels split the width evenly: with width 300 and 3 wheels, a touch at x 210 falls
            // on wheel 2.
            mTouchWheel = Math.Max(0, Math.Min(wheelCount - 1, (int)(mTouchDownPoint.X / (Frame.Width / wheelCount))));
        }

        public override void TouchesMoved(NSSet touches, UIEvent evt)
        {
        }

        public override void TouchesEnded(NSSet touches, UIEvent evt)
        {
            int wheel = mTouchWheel;
            mTouchWheel = -1;
            double rowHeight = (double)Frame.Height / VisibleRows;
            if (wheel < 0 || rowHeight <= 0)
            {
                return;
            }
            var point = (touches.AnyObject as UITouch).LocationInView(this);
            double moveY = (double)(point.Y - mTouchDownPoint.Y);
            // A move under half a row is a tap, measured from the centre row; a longer move is a
            // drag, which scrolls opposite to its direction. Height 250: a tap at y 175 gives
            // (175-125)/50 = 1, the next row down. Dragging 120 up gives 2.4, two rows forward.
            double rowOffset = Math.Abs(moveY) < rowHeight / 2
                ? (double)(point.Y - Frame.Height / 2) / rowHeight // 点击
                : -moveY / rowHeight;                               // 拖动
            int rows = (int)Math.Round(rowOffset, MidpointRounding.AwayFromZero);
            int count = ItemCount(wheel);
            int index = Math.Max(0, Math.Min(count - 1, mSelectIndexs[wheel] + rows));
            // A wheel with no items, or an unchanged index, stops here without a callback.
            if (count == 0 || index == mSelectIndexs[wheel])
            {
                return;
            }
            mSelectIndexs[wheel] = index;
            // Clamping again keeps wheel 1 valid in linked mode after wheel 0 has changed.
            ClampSelectIndexs();
            MChangedDelegate?.SelectIndex2(mSelectIndexs[0], mSelectIndexs[1], mSelectIndexs[2]);
        }

        public override void TouchesCancelled(NSSet touches, UIEvent evt)
        {
            mTouchWheel = -1;
        }
    }
}
