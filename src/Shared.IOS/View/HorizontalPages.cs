using System;
using CoreGraphics;
using System.Collections.Generic;
using Foundation;
using UIKit;
#if iOS && !ANDROID
using Shared.IO;
using Shared.IOS.TBL;
#endif
namespace Shared
{
	public class HorizontalPages : ViewGroup
	{
#if iOS && !ANDROID
		private readonly MyHorizontalPages iosUIScrolView;
#endif
		public Action<HorizontalPages, int> PageChange;

		public Action StartScrollAction;
		public Action EndScrollAction;
		public Action NoMoreAction;
        // 向左滑动的imageView
        private ImageView LeftImageView;
        // 向右滑动的imageView
        private ImageView RightImageView;
        // 是否设置imageView
        private bool IsSetLeftAndRightImageView = false;
        private bool isNoMore = false;
        private bool isStart = false;
		private nfloat beforeXScrollX;
		private nfloat moveX;
        // 行间距
        int pagePadding = Application.GetRealWidth(50);
        // 列间距
        int rowPadding = Application.GetRealWidth(100);
        // 透出的宽度
        int mTCBJ = Application.GetRealWidth(50);
        int mScrollWidth;
        int mPageWidth;

		double MaxDistance;


        int pageIndex;
        private bool bSendPageChange;

        int mTouchSlop = 20;
        nfloat transformAngle = (nfloat)(20f * Math.PI / 180.0f);
        
        private bool isScrolling;
        public bool ISScrolling 
        {
            get { return isScrolling; }
        }

        private void SetIsScrolling(bool bSctolling)
        {
            if (isScrolling == bSctolling)
            {
                return;
            }
            RENVETOUtils.WriteLine(string.Format("HorizontalPages StartScroll: {0}", bSctolling));
            isScrolling = bSctolling;
        }
        public HorizontalPages()
		{
#if iOS && !ANDROID
			viewGroup = new UIView();
			iosUIScrolView = new MyHorizontalPages(this);
			InitMyHorizontalPagesEvent();
			realViewGroup = iosUIScrolView;
			iosUIScrolView.ShowsHorizontalScrollIndicator = false;
			viewGroup.AddSubview(iosUIScrolView);
#endif
		}

        public void SetLeftAndRightImageView(ImageView mLeftImageView,ImageView mRightImageView)
        {
#if iOS && !ANDROID
            if (mLeftImageView == null) { return; }
            if (mRightImageView == null) { return; }
            // 移除所有View
            foreach (UIView viewView in iosUIScrolView.Subviews)
            {
                viewView.RemoveFromSuperview();
            }

            // 向左滑动
            LeftImageView = mLeftImageView;
            iosUIScrolView.AddSubview(LeftImageView.RealView);
            LeftImageView.Parent = this;
            LeftImageView.Refresh();

            // 向右滑动
            RightImageView = mRightImageView;
            iosUIScrolView.AddSubview(RightImageView.RealView);
            RightImageView.Parent = this;
            RightImageView.Refresh();

            // 设置左右滚动
            IsSetLeftAndRightImageView = true;
#endif
        }
#if iOS && !ANDROID
        private void InitMyHorizontalPagesEvent()
		{
            iosUIScrolView.Scrolled += (s, e) =>
            {
                // 获取偏移值
                moveX = iosUIScrolView.ContentOffset.X - beforeXScrollX;
                // 刷新
                RefreshPageView();
                if (mTouchSlop < Math.Abs(moveX))
                {
                    bool hasMoreRight = moveX > 0 && PageIndex < ChildrenCount - 1;
                    bool hasMoreLeft = moveX < 0 && PageIndex > 0;
                    // 触发滚动
                    if (!isStart)
					{
                        if (hasMoreRight || hasMoreLeft)    
                        {
                            isStart = true;
                            StartScrollAction?.Invoke();
                        }
					}
					// 触发没有更多事件
					if (!isNoMore)
                    {
                        if (bSendPageChange)
                        {
                            return;
                        }
                        // 向右滑动且为最后一个item         向左滑动且为第一个item / 向右滑动且要滑动的x超过后一个item
                        if ((moveX > 0 && PageIndex == ChildrenCount - 1 && iosUIScrolView.ContentOffset.X > iosUIScrolView.ContentSize.Width - iosUIScrolView.Frame.Width)
                            || (moveX < 0 && PageIndex == 0 && iosUIScrolView.ContentOffset.X < 0))
                        {
                            isNoMore = true;
                            NoMoreAction?.Invoke();
                        }
                    }
				}
            };
            iosUIScrolView.DraggingStarted += (sender, e) =>
            {
                SetIsScrolling(true);
                beforeXScrollX = iosUIScrolView.ContentOffset.X;
                isStart = false;
                isNoMore = false;
            };
            iosUIScrolView.DecelerationStarted += (s, e) =>
            {
                GetMovePageIndex();
            };
            iosUIScrolView.DecelerationEnded += (s, e) =>
            {
                if (bSendPageChange)
                {
                    return;
                }
                if (PageIndex == ChildrenCount - 1 || PageIndex == 0)
                {
                    SendEndScrollAction();
                }
            };

            iosUIScrolView.DraggingEnded += (s, e) =>
            {
                if (!e.Decelerate)
                {
                    GetMovePageIndex();
                }
            };

            iosUIScrolView.ScrollAnimationEnded += (s, e) =>
            {
                SendIfPageChange();
                SetIsScrolling(false);
            };
        }
        private void GetMovePageIndex()
        {
            if (mTouchSlop < Math.Abs(moveX) && (moveX < 0 ? PageIndex > 0 : PageIndex < ChildrenCount - 1))
            {
                if (moveX < 0)
                {
                    PageIndex--;
                }
                else if (moveX > 0)
                {
                    PageIndex++;
                }
            }
            else
            {
                PageIndex = PageIndex;
            }
        }
#endif
        // 左右间距
        public int JMBJ
        {
            get { return pagePadding; }
            set
            {
                pagePadding = value;
                rowPadding = mTCBJ + pagePadding;
                RefreshScrollWidth();
                ReLocation();
            }
        }

        public int TCBJ
        {
            get { return mTCBJ; }
            set {
                mTCBJ = value;
                rowPadding = mTCBJ + pagePadding;
                RefreshScrollWidth();
                ReLocation();
            }
        }

        void RefreshScrollWidth()
        {
            mScrollWidth = (int)this.RealView.Frame.Width - 2 * rowPadding + pagePadding;
            mPageWidth = (int)this.RealView.Frame.Width - 2 * rowPadding;
        }

        void RefreshPageView()
        {
            RefreshViewWithChangeHeightNew();
        }
        public int TransformAngle
        {
            set { transformAngle = (nfloat)(value * Math.PI / 180.0f); }
        }

        void RefreshViewWithChangeHeight()
        {
#if iOS && !ANDROID 

            if (ChildrenCount <= 0)
            {
                return;
            }

            if (PageIndex > ChildrenCount - 1)
            {
                PageIndex = ChildrenCount - 1;
            }

            MaxDistance = Width - 2 * TCBJ - JMBJ;
            double Center = iosUIScrolView.ContentOffset.X + iosUIScrolView.Frame.Width * 0.5;
            foreach (UIView view in iosUIScrolView.Subviews)
            {
                // 此Center不相对于当前item的Center  而是view在uiscrollview上显示的contentsize上的中心点
                double distance = Math.Abs(view.Center.X - Center);
                int currentPaddingY = 0;
                if (distance <= 0)
                {
                    currentPaddingY = 0;
                }
                else if (distance >= MaxDistance)
                {
                    currentPaddingY = JMBJ;
                }
                else
                {
                    currentPaddingY = (int)((distance / MaxDistance) * (JMBJ));
                }

                CGRect tempFrame = view.Frame;
                tempFrame.Height = Height - (nfloat)(currentPaddingY * 2);
                tempFrame.Y = currentPaddingY;
                view.Frame = tempFrame;
            }
#endif
        }
        /// <summary>
        /// 刷新subview高度
        /// </summary>
		private void RefreshSubviewHeight(View mView, nfloat height)
		{
			try
			{
				if (mView is ViewGroup)
				{
					ViewGroup tempContainerView = (ViewGroup)mView;
					for (int i = 0; i < tempContainerView.ChildrenCount; i++)
					{
						if (tempContainerView.GetChildren(i) is ViewGroup)
						{
							ViewGroup childContainerView = (ViewGroup)tempContainerView.GetChildren(i);

							for (int j = 0; j < childContainerView.ChildrenCount; j++)
							{
								if (childContainerView.GetChildren(j) is ImageView && childContainerView.GetChildren(j).Tag.ToString() == "R")
								{
									childContainerView.GetChildren(j).Height = (int)height;
									break;
								}
							}

							if (childContainerView.Tag.ToString() == "R")
							{
								childContainerView.Height = (int)height;
								break;
							}
						}
					}
				}
			}
			catch
			{
			}

		}

		void RefreshViewWithChangeHeightNew()
		{
#if iOS && !ANDROID 

            if (ChildrenCount <= 0)
            {
                return;
            }

            if (PageIndex > ChildrenCount - 1)
            {
                PageIndex = ChildrenCount - 1;
            }

            MaxDistance = Width - 2 * TCBJ - JMBJ;
            double Center = iosUIScrolView.ContentOffset.X + iosUIScrolView.Frame.Width * 0.5;
            for (int i = 0; i < ChildrenCount; i++)
            {
                UIView view = GetChildren(i).RealView;
                View mView = GetChildren(i);
                // 此Center不相对于当前item的Center  而是view在uiscrollview上显示的contentsize上的中心点
                double distance = Math.Abs(view.Center.X - Center);
                int currentPaddingY = 0;
                if (distance <= 0)
                {
                    currentPaddingY = 0;
                }
                else if (distance >= MaxDistance)
                {
                    currentPaddingY = JMBJ;
                }
                else
                {
                    currentPaddingY = (int)((distance / MaxDistance) * (JMBJ));
                }

                CGRect tempFrame = view.Frame;
                tempFrame.Height = Height - (nfloat)(currentPaddingY * 2);
                tempFrame.Y = currentPaddingY;
                view.Frame = tempFrame;

                // 遍历子控件改变R高度
                RefreshSubviewHeight(mView, tempFrame.Height);
            }
#endif
        }

		public bool ScrollEnabled
		{
			get
			{
#if iOS && !ANDROID
				return iosUIScrolView.ScrollEnabled;
#else
				return false;
#endif
			}
			set
			{
#if iOS && !ANDROID
				iosUIScrolView.ScrollEnabled = value;
#endif
			}
		}

		public int PageIndex
		{
			get { return pageIndex; }
			set
			{
				if (value < 0 || value >= ChildrenCount)
				{
					return;
				}
				int pageIndex_before = pageIndex;
				pageIndex = value;
				if (!IsCanRefresh)
				{
					return;
				}
#if iOS && !ANDROID

                var size = iosUIScrolView.Frame.Size;
                RefreshPageView();
                CGRect area = new CGRect(pageIndex * size.Width, 0, size.Width, size.Height);
                if (pageIndex != 0)
                {
                    var tempFrame = GetChildren(pageIndex).RealView.Frame;
                    var x = tempFrame.X - rowPadding;
                    area = new CGRect(x, 0, size.Width, size.Height);
                }
                iosUIScrolView.ScrollRectToVisible(area, true);
#endif
                if (pageIndex_before != pageIndex)
                {
                    bSendPageChange = true;
                    if (!isStart)
					{
						isStart = true;
						StartScrollAction?.Invoke();
                    }
                }
                else
                {
                    SendEndScrollAction();
                }
            }
		}

        private void SendEndScrollAction()
        {
            if (isStart)
            {
                isStart = false;
                EndScrollAction?.Invoke();
            }
        }
        private void SendIfPageChange()
        {
            if (bSendPageChange)
            {
                bSendPageChange = false;
                PageChange?.Invoke(this,pageIndex);
            }
            SendEndScrollAction();
        }

        public bool Decelerating
		{
			get
			{
#if iOS && !ANDROID
				return iosUIScrolView.Decelerating;
#else
				return false;
#endif
			}
		}

		public override void AddChidren(View view)
		{
			base.AddChidren(view);
			ReLocation();
		}
        // 内部可以是不同类型控件
		public virtual void ReLocation()
		{
            int xPadding = rowPadding;
            try
            {
#if iOS && !ANDROID
                if (ChildrenCount == 0)
                {
                    return;
                }
                var tempFrame = GetChildren(0).RealView.Frame;
                // x偏移差
                tempFrame.X = xPadding;
                // y起始值
                tempFrame.Y = 0;
                // 宽度
                tempFrame.Width = mPageWidth;
                // 高度
                tempFrame.Height = iosUIScrolView.Frame.Height;
                GetChildren(0).RealView.Frame = tempFrame;

                for (int i = 1; i < ChildrenCount; i++)
                {
                    tempFrame = GetChildren(i).RealView.Frame;
                    tempFrame.Width = mPageWidth;
                    tempFrame.Height = iosUIScrolView.Frame.Height;
                    tempFrame.Y = 0;
                    tempFrame.X = rowPadding + ((mPageWidth + pagePadding) * i);

                    GetChildren(i).RealView.Frame = tempFrame;
                }

                iosUIScrolView.ContentSize = new CGSize(GetChildren(ChildrenCount - 1).RealView.Frame.Right + rowPadding, iosUIScrolView.Frame.Height);

                // 添加了左右假滚动
                if (IsSetLeftAndRightImageView)
                {
                    tempFrame = iosUIScrolView.Subviews[0].Frame;
                    tempFrame.X = TCBJ - mPageWidth;
                    tempFrame.Y = JMBJ;
                    tempFrame.Width = mPageWidth;
                    tempFrame.Height = Height - JMBJ * 2;
                    iosUIScrolView.Subviews[0].Frame = tempFrame;

                    tempFrame = iosUIScrolView.Subviews[1].Frame;
                    tempFrame.X = rowPadding + (mPageWidth + pagePadding) * ChildrenCount;
                    tempFrame.Y = JMBJ;
                    tempFrame.Width = mPageWidth;
                    tempFrame.Height = Height - JMBJ * 2;
                    iosUIScrolView.Subviews[1].Frame = tempFrame;
                }
                RefreshPageView();
#endif
            }
            catch
            {
            }
            
		}

		public override int Width
		{
			get
			{
				return base.Width;
			}
			set
			{
				base.Width = value;
				if (!IsCanRefresh)
				{
					return;
				}
			}
		}

		public override int Height
		{
			get
			{
				return base.Height;
			}
			set
			{
				base.Height = value;
				if (!IsCanRefresh)
				{
					return;
				}
			}
		}

		internal override void Remove(View view)
		{
			base.Remove(view);
			ReLocation();
			if (PageIndex > ChildrenCount - 1)
			{
				PageIndex = ChildrenCount - 1;
			}
		}

		public override void RemoveAll()
		{
			base.RemoveAll();
			ReLocation();
            PageIndex = 0;
		}

		public override void RemoveAt(int index)
		{
			if (viewList.Count - 1 < index || index < 0)
			{
				return;
			}
			Remove(viewList[index]);
		}
#if iOS && !ANDROID
		private class MyHorizontalPages : UIScrollView
		{
            [Weak]
			private HorizontalPages HorizontalPages;
			public MyHorizontalPages(HorizontalPages HorizontalPages)
			{
				this.HorizontalPages = HorizontalPages;
			}

			public override void AddSubview(UIView view)
			{
				if (view.GetType() == typeof(UIImageView) && view.Tag != int.MinValue)
				{
					return;
				}
				if (view.ToString().Contains("UIScrollViewScrollIndicator"))
				{
					return;
				}
				base.AddSubview(view);
			}
		}
#endif
	}
}
