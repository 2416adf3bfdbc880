/*
 * Wraps a native picker wheel, stored as uiView, that shows up to three columns of strings. Data
 * is converted from managed lists to Foundation arrays and dictionaries before it reaches the
 * native view. setNPicker sends independent columns, and setPicker sends a linked first and second
 * column. A weakly bound nested listener reports each selection as three column indexes through
 * OnSelectChangeEvent, and setCurrentItems moves the wheels from code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;
using Shared.IOS.TBL;
using UIKit;

namespace Shared
{
    public class UIPickerView : View
    {
        /// <summary>
        /// 监听事件。
        /// </summary>
        public Action<int, int, int> OnSelectChangeEvent;
        /// <summary>
        /// 监听事件。
        /// </summary>
        private OnSelectChangeListener mOnSelectChangeListener;
        /// <summary>
        /// IOS自己的里面有DEMO Iniwithframe 采用的是Size
        /// </summary>
        private RENVETOPickerView mRENVETOPickerView
        {
            get { return uiView as RENVETOPickerView; }
            set { uiView = value; }
        }

        /// <summary>
        /// 构造方法。
        /// </summary>
        public UIPickerView()
        {
            mRENVETOPickerView = new RENVETOPickerView()
            {
                MChangedDelegate = new OnSelectChangeListener(this)
            };
        }

        /// <summary>
        /// 刷新Frame
        /// </summary>
        private void RefreshFrame()
        {
            // All four current coordinates are sent, so each geometry setter re-initializes the
            // native frame.
            mRENVETOPickerView.InitWithFrameArc(new CGRect(X, Y, Width, Height));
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
        /// 设置当前选中项。
        /// </summary>
        /// <param name="option1"></param>
        /// <param name="option2"></param>
        /// <param name="option3"></param>
        public void setCurrentItems(int option1, int option2, int option3)
        {
            // Indexes are passed straight through with no range check here.
            mRENVETOPickerView.SetCurrentItems(option1, option2, option3);
        }



        /// <summary>
        /// 设置N个轮。
        /// </summary>
        /// <param name="mFirstList"></param>
        /// <param name="mSecondList"></param>
        /// <param name="mThirdList"></param>
        public void setNPicker(List<string> mFirstList, List<string> mSecondList, List<string> mThirdList)
        {
            // A null first list leaves the picker unchanged.
            if (mFirstList == null)
            {
                return;
            }

            // Columns are filled left to right and stop at the first null list, so a third list
            // given with a null second list is ignored and only the first column is sent.
            if (mSecondList == null)
            {
                mRENVETOPickerView.SetNPicker(NSArray.FromObjects(mFirstList.ToArray()), null, null);
                return;
            }
            if (mThirdList == null)
            {
                mRENVETOPickerView.SetNPicker(NSArray.FromObjects(mFirstList.ToArray()),
                    NSArray.FromObjects(mSecondList.ToArray()), null);
                return;
            }

            mRENVETOPickerView.SetNPicker(NSArray.FromObjects(mFirstList.ToArray()),
                NSArray.FromObjects(mSecondList.ToArray()), NSArray.FromObjects(mThirdList.ToArray()));
        }

        /// <summary>
        /// 设置Picker。
        /// </summary>
        /// <param name="mFirstList"></param>
        /// <param name="mSecondList"></param>
        public void setPicker(List<string> mFirstList, List<List<string>> mSecondList)
        {
            if (mFirstList == null)
            {
                return;
            }

            // Each first-column entry needs its own sub-list; mismatched counts leave the picker
            // unchanged.
            if (mFirstList.Count != mSecondList.Count)//数量不符合
            {
                return;
            }

            // Builds one single-entry dictionary per row in first-column order, e.g. ["A","B"]
            // with [["a1","a2"],["b1"]] becomes [{A: [a1, a2]}, {B: [b1]}].
            NSMutableArray IOSTemp = new NSMutableArray();
            for (int i = 0; i < mFirstList.Count; i++)
            {
                IOSTemp.Add(NSDictionary.FromObjectAndKey(NSArray.FromObjects(mSecondList[i].ToArray()),
                    new NSString(mFirstList[i])));
            }

            mRENVETOPickerView.SetPicker(IOSTemp);
        }

        /// <summary>
        /// 设置中间的轮动的颜色。
        /// </summary>
        /// <param name="mColor"></param>
        public void setTextColorCenter(uint mColor, int indexID)
        {
            // ARGB decoding: 0xFF102030 gives alpha 0xFF, red 0x10, green 0x20 and blue 0x30;
            // indexID is passed to the native call unchanged.
            uint mColorR = mColor / 256 / 256 % 256;
            uint mColorG = mColor / 256 % 256;
            uint mColorB = mColor % 256;
            uint mColorA = mColor / 256 / 256 / 256 % 256;
            mRENVETOPickerView.SetTextColorCenter(UIColor.FromRGBA((byte) mColorR, (byte) mColorG, (byte) mColorB, (byte) mColorA), indexID);
        }

        /// <summary>
        /// Native delegate holding the wrapper weakly, so the native view's reference does not keep
        /// the wrapper alive.
        /// </summary>
        public class OnSelectChangeListener : RENVETOPickerviewChangedDelegate
        {
            [System.Weak]
            private UIPickerView _UIPickerView;

            public OnSelectChangeListener(UIPickerView view)
            {
                _UIPickerView = view;
            }

            //默认走这个方法 2个，3个轮都是走这个方法。
            public override void SelectIndex2(nint selectIndex1, nint selectIndex2, nint selectIndex3)
            {
                _UIPickerView.OnSelectChangeEvent?.Invoke((int) selectIndex1, (int) selectIndex2, (int) selectIndex3);
            }
        }
    }
}
