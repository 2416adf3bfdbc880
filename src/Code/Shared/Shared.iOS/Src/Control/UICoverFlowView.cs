/*
 * Wraps a native cover-flow carousel, stored as uiView, and keeps a managed list of child Views
 * that is the source of truth for its pages. Every add or remove edits that list and then rebuilds
 * the whole native page array from each child's RealView. Selection flows both ways. PageIndex
 * pushes a valid index to the native control, and the nested listener writes the user's choice
 * back and raises OnSelectChangeEvent.
 */
using System.Collections.Generic;
using Shared.IOS.TBL;
using UIKit;
using CoreGraphics;
using System;

namespace Shared
{
    public class UICoverFlowView : View
    {
        /// <summary>
        /// Snapshot of viewList's native views, rebuilt in full on every change.
        /// </summary>
        private UIView[] mAndroidViewsList;
        private int pageIndex = 0;
        private List<View> viewList = new List<View>();
        ViewGroup Parents; //里面是空的.
        public Action<int> OnCoverFlowViewClickEvent;//暂时没有用。

        /// <summary>
        /// 监听事件。
        /// </summary>
        public Action<int> OnSelectChangeEvent;

        /// <summary>
        /// 监听事件。
        /// </summary>
        private OnSelectChangeListener mOnSelectChangeListener;

        private RENVETOCoverFlow mRENVETOCoverFlow
        {
            get { return uiView as RENVETOCoverFlow; }
            set { uiView = value; }
        }

        public UICoverFlowView()
        {
            mRENVETOCoverFlow = new RENVETOCoverFlow();
            mRENVETOCoverFlow.MSelectItemDelegate = new OnSelectChangeListener(this);
            Parents = new ViewGroup();
        }

        private void RefreshFrame()
        {
            mRENVETOCoverFlow.InitWithFrameArc(new CGRect(X, Y, Width, Height));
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
        /// 刷新。
        /// </summary>
        private void UpdateViewsList()
        {
            // A fresh array sized to the current count, so an empty list sends an empty array to
            // the native control.
            mAndroidViewsList = new UIView[viewList.Count];
            for (int i = 0; i < viewList.Count; i++)
            {
                mAndroidViewsList[i] = viewList[i].RealView;
            }

            mRENVETOCoverFlow.AddCoverFlowViewDatas(mAndroidViewsList);
        }

        public int PageIndex

        {
            get { return pageIndex; }

            set

            {
                // Out-of-range values are ignored: with three pages, setting 3 or -1 leaves the
                // index unchanged.
                if (value < 0 || viewList.Count <= value)
                {
                    return;
                }
                pageIndex = value;
                mRENVETOCoverFlow.SetCoverFlowSelectIndex(pageIndex);//不需要进行转行。
            }
        }

        /// <summary>
        /// 删除这个具体啊的View。
        /// </summary>
        /// <param name="view"></param>
        public void Remove(View view)
        {
            if (view == null)
            {
                return;
            }

            // A view that is not in the list still triggers a full rebuild.
            viewList.Remove(view);//主动去移除了这个View，底层也要更新。
            UpdateViewsList();
        }


        /// <summary>
        /// 添加一个子控件。
        /// </summary>
        /// <param name="view"></param>
        public void AddChidren(View view)
        {
            view.Parent = Parents; //这里主要还是为了UpdateView.
            view.Refresh();
            // Negative sizes are also clamped, so a width of -1 becomes 0.
            view.RealView.Frame = new CGRect(0, 0, Math.Max(0, view.Width), Math.Max(0, view.Height)); //页面自己的大小(未设置的为0)，居中由底层来做。
            viewList.Add(view);
            UpdateViewsList();
        }


        /// <summary>
        /// 删除所有。
        /// </summary>
        public void RemoveAll()
        {
            viewList.Clear();
            UpdateViewsList();
        }

        /// <summary>
        /// 删除指定的位置。
        /// </summary>
        /// <param name="index"></param>
        public void RemoveAt(int index)
        {
            // The lookup goes through GetChildren, so an out-of-range index is a no-op. Remove
            // then drops the first matching entry, which is a different entry than the index only
            // if the same view was added twice.
            if (GetChildren(index) != null)
            {
                viewList.Remove(GetChildren(index));
                UpdateViewsList();
            }
        }


        /// <summary>
        /// 根据Index拿到当前的具体的位置。
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public View GetChildren(int index)
        {
            // Valid indexes are 0 to Count - 1; an empty list returns null for every index.
            if (viewList.Count - 1 < index || index < 0)
            {
                return null;
            }


            return viewList[index];
        }

        /// <summary>
        /// Native delegate holding the wrapper weakly, so the native control's reference does not
        /// keep the wrapper alive.
        /// </summary>
        public class OnSelectChangeListener : SelectItemDelegate
        {
            [System.Weak]
            private UICoverFlowView _UICoverFlowView;

            public OnSelectChangeListener(UICoverFlowView view)
            {
                _UICoverFlowView = view;
            }


            public override void OnSelectItem(nint mSelectIndex)
            {
                // Writes the field rather than PageIndex, so the user's choice is not pushed back
                // to the native control.
                _UICoverFlowView.pageIndex = (int) mSelectIndex;
                _UICoverFlowView.OnSelectChangeEvent?.Invoke((int) mSelectIndex);
            }
        }
    }
}
