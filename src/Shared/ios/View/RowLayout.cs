/*
 * Builds a swipeable row: a horizontal scroll view holds the row's content view, a one-point
 * bottom line, and optional button lists on either side of that content. Adding buttons shifts the
 * content and recomputes the scroll extent. The content offset alone decides what is revealed, and
 * an offset equal to the content's X shows no menu. Touches on the content view go to the shared
 * TouchEvent handling, while drag callbacks measure each drag and then open a side or snap back.
 * Opening a menu first closes open menus on sibling rows.
 */
using CoreGraphics;
using Foundation;
using System;
using System.Collections.Generic;
using UIKit;

namespace Shared
{
	public class RowLayout : ViewGroup
	{
		/// <summary>
		/// 打开菜单的事件
		/// </summary>
		public Action OpenMenuAction;
		/// <summary>
		/// The open methods never set one of these flags while the other is true, and RestMenuView
		/// reads them to snap back to the recorded state.
		/// </summary>
		public bool IsShowLeft = false;
		public bool IsShowRight = false;

		class MyRowLayout : UIView
		{
			[Weak]
			internal RowLayout rowLayout;
			public MyRowLayout(RowLayout rowLayout)
			{
				this.rowLayout = rowLayout;
			}
			/// <summary>
			/// Each override forwards one touch, taken with AnyObject and located in this view's
			/// coordinates, to the row's TouchEvent; the reference may have been cleared, hence the
			/// ?. call.
			/// </summary>
			public override void TouchesBegan(NSSet touches, UIEvent evt)
			{
				rowLayout?.TouchEvent(EventActions.Down, ((UITouch)touches.AnyObject).LocationInView(this));
			}
			public override void TouchesMoved(NSSet touches, UIEvent evt)
			{
				rowLayout?.TouchEvent(EventActions.Move, ((UITouch)touches.AnyObject).LocationInView(this));
			}
			public override void TouchesEnded(NSSet touches, UIEvent evt)
			{
				rowLayout?.TouchEvent(EventActions.Up, ((UITouch)touches.AnyObject).LocationInView(this));
			}
			public override void TouchesCancelled(NSSet touches, UIEvent evt)
			{
				rowLayout?.TouchEvent(EventActions.Cancel, ((UITouch)touches.AnyObject).LocationInView(this));
			}

			/// <summary>
			/// A view whose exact type is UIImageView is dropped unless its Tag is Int32.MinValue;
			/// subclasses and every other view are added as usual.
			/// </summary>
			public override void AddSubview(UIView view)
			{
				if (view.GetType() == typeof(UIImageView) && view.Tag != Int32.MinValue)
				{

				}
				else
				{
					base.AddSubview(view);
				}
			}
		}

		internal List<Button> leftView = new List<Button>();
		internal List<Button> rigthView = new List<Button>();
		UIView lineUIView=new UIView();
		public int SubViewWidth = 70;
		/// <summary>
		/// The LineColor setter leaves the native line untouched until the row sits under a
		/// RootView, so Refresh reapplies the stored colour after the base refresh.
		/// </summary>
		public  override void Refresh()
		{
			base.Refresh();
			LineColor = lineColor;
		}
		public override int Width
		{
			get => base.Width;
			set
			{
				base.Width = value;
				if (IsCanRefresh == false)
				{
					return;
				}
				var frame = lineUIView.Frame;
				frame.Width = base.Width;
				lineUIView.Frame = frame;
			}
		}
		public override int Height
		{
			get => base.Height;
			set
			{
				base.Height = value;
				if (IsCanRefresh == false)
				{
					return;
				}
				// Stretches the content view to the new height and moves the line so its bottom
				// meets the row's; for example, height 44 puts the 1-point line at Y 43.
				var frame = this.realViewGroup.Frame;
				frame.Height = Height;
				realViewGroup.Frame = frame;

				var lineFrame = lineUIView.Frame;
				lineFrame.Y = base.Height - lineFrame.Height;
				lineUIView.Frame = lineFrame;
			}
		}
		uint lineColor = 0x80818181;
		public virtual uint LineColor
		{
			get
			{
				return lineColor;
			}
			set
			{
				lineColor = value;
				if (IsCanRefresh == false)
				{
					return;
				}
				// Uses the same ARGB byte split as View.BackgroundColor.
				byte alpha = (byte)((lineColor >> 24) & 0Xff);
				byte red = (byte)((lineColor >> 16) & 0Xff);
				byte green = (byte)((lineColor >> 8) & 0Xff);
				byte blue = (byte)(lineColor & 0Xff);
				lineUIView.BackgroundColor = UIColor.FromRGBA(red, green, blue, alpha);
			}
		}

		/// <summary>
		/// Closes any other RowLayout under the same parent that has a menu open; an exception
		/// during the walk is ignored.
		/// </summary>
		void HideOtherRowLayout()
		{
			try
			{
				if (this.Parent != null)
				{
					foreach (var item in this.Parent.viewList)
					{
						if (item is RowLayout && item != this)
						{
							if ((item as RowLayout).IsShowRight || (item as RowLayout).IsShowLeft)
							{
								(item as RowLayout).HideMenu();
							}
						}
					}
				}
			}
			catch
			{

			}
		}
		public void HideMenu()
		{
			if (IsShowLeft)
			{
				this.HideLeftMenu();
			}
			if (IsShowRight)
			{
				this.HideRightMenu();
			}
		}
		#region 左侧菜单
		/// <summary>
		/// 打开左侧菜单
		/// </summary>
		public void OpenLeftMenu()
		{
			// A swipe toward the left menu while the right one is open only closes the right menu
			// and opens nothing.
			HideOtherRowLayout();
			if (IsShowRight)
			{
				HideRightMenu();
				return;
			}

			if (leftView.Count == 0)
			{
				return;
			}
			// Left buttons start at X 0, so this offset scrolls to the start of the content;
			// OpenMenuAction fires only when a menu actually opens.
			IsShowLeft = true;
			((UIScrollView)this.viewGroup).SetContentOffset(new CGPoint(leftView[0].RealView.Frame.X, 0), false);
			OpenMenuAction?.Invoke();
		}
		/// <summary>
		/// 隐藏左侧菜单
		/// </summary>
		public void HideLeftMenu()
		{
			IsShowLeft = false;
			HideAllMenuView();
		}
		#endregion
		#region 右侧菜单
		/// <summary>
		/// 打开右侧菜单
		/// </summary>
		public void  OpenRightMenu()
		{
			HideOtherRowLayout();
			if (IsShowLeft)
			{
				HideLeftMenu();
				return;
			}
			if (rigthView.Count == 0)
			{
				return;
			}
			IsShowRight = true;
			// Scrolls past the content's left edge by the total right-button width. For example,
			// content at X 70 with two 70-wide right buttons gives offset 210, so the buttons at
			// 390 to 530 fill the view's right side when the scroll view is 320 wide like the
			// content.
			var x = (this.realViewGroup.Frame.X + GetAllRightViewWidth());
			((UIScrollView)this.viewGroup).SetContentOffset(new CGPoint(x, 0), false);
			OpenMenuAction?.Invoke();
		}
		/// <summary>
		/// 隐藏右侧菜单
		/// </summary>
		public void HideRightMenu()
		{
			IsShowRight = false;
			HideAllMenuView();
		}
		#endregion

		void RestMenuView()
		{
			if (IsShowRight)
			{
				OpenRightMenu();
			}
			else if (IsShowLeft)
			{
				OpenLeftMenu();
			}
			else
			{
				HideAllMenuView();
			}
		}
		/// <summary>
		/// 隐藏所有的按钮
		/// </summary>
		void HideAllMenuView()
		{
			((UIScrollView)this.viewGroup).SetContentOffset(new CGPoint(this.realViewGroup.Frame.X, 0), false);
		}

		bool isUseSameSubViewWidth = true;
		public bool IsUseSameSubViewWidth
		{
			get
			{
				return isUseSameSubViewWidth;
			}
			set
			{
				isUseSameSubViewWidth = value;
			}
		}
		int GetAllLeftViewWidth()
		{
			int leftWidth = 0;
			foreach (var item in leftView)
			{
				leftWidth += item.Width;
			}
			return leftWidth;
		}
		int GetAllRightViewWidth()
		{
			int rightWidth = 0;
			foreach (var item in this.rigthView)
			{
				rightWidth += item.Width;
			}
			return rightWidth;
		}
		/// <summary>
		/// 添加一个左侧菜单
		/// </summary>
		/// <param name="view"></param>
		public void AddLeftView(Button view)
		{
			if (view == null)
			{
				return;
			}
			var newViewWidth = isUseSameSubViewWidth ? SubViewWidth : view.Width;
			// Left buttons sit end to end from 0, and each addition pushes the content view, the
			// line and every right button right by the new width. With width 70, the first button
			// at X 0 moves the content to 70, and the second at X 70 moves it to 140.
			view.X = GetAllLeftViewWidth();
			view.Y = 0;
			view.Width = newViewWidth;
			view.Height = Height;
			viewGroup.AddSubview(view.RealView);
			view.Parent = this;
			view.Refresh();
			leftView.Add(view);
			var viewGroupFrame = this.realViewGroup.Frame;
			viewGroupFrame.X += newViewWidth;
			this.realViewGroup.Frame = viewGroupFrame;
			var lineFrame = lineUIView.Frame;
			lineFrame.X = viewGroupFrame.X;
			lineUIView.Frame = lineFrame;
			foreach (var item in this.rigthView)
			{
				item.X += newViewWidth;
			}
			RefreshContentSize();

		}
		/// <summary>
		/// The extent is the content width plus both lists, for example 320 + 140 + 140 = 600;
		/// resetting the offset to the content's X hides revealed buttons without touching the
		/// flags.
		/// </summary>
		void RefreshContentSize()
		{
			var width = GetAllLeftViewWidth() + GetAllRightViewWidth();
			((UIScrollView)viewGroup).ContentSize = new CGSize((nfloat)width + realViewGroup.Frame.Width, 0);
			((UIScrollView)viewGroup).SetContentOffset(new CGPoint(realViewGroup.Frame.X, 0), false);
		}
		/// <summary>
		///  从父级移除子级
		/// </summary>
		internal override void removeChildParent()
		{
			foreach (var item in this.leftView)
			{
				item.Parent = null;
			}
			foreach (var item in this.rigthView)
			{
				item.Parent = null;
			}
			base.removeChildParent();
		}
		/// <summary>
		/// 添加一个右侧菜单
		/// </summary>
		/// <param name="view"></param>
		public void AddRightView(Button view)
		{
			if (view == null)
			{
				return;
			}
			var newViewWidth = isUseSameSubViewWidth ? SubViewWidth : view.Width;
			// Right buttons start at the content's right edge; with content at X 70 and width 320,
			// the first goes to 390 and the second to 460.
			view.X = (int)realViewGroup.Frame.Right + GetAllRightViewWidth();
			view.Y = 0;
			view.Width = newViewWidth;
			view.Height = Height;
			viewGroup.AddSubview(view.RealView);
			view.Parent = this;
			view.Refresh();
			rigthView.Add(view);
		
			RefreshContentSize();

		}

		/// <summary>
		/// 构建一个横向的Item对象（Cell）
		/// </summary>
		public RowLayout()
		{
			this.viewGroup = new UIScrollView
			{
				Bounces = false,
			};
			this.realViewGroup = new MyRowLayout(this);
			this.viewGroup.AddSubview(realViewGroup);
			viewGroup.Layer.MasksToBounds = true;
			this.lineUIView.BackgroundColor = new UIColor(0.5058824f,0.5058824f,0.5058824f,0.8f);
			var lineFrame = lineUIView.Frame;
			lineFrame.Height = 1;
			lineUIView.Frame = lineFrame;
			this.viewGroup.AddSubview(lineUIView);
			((UIScrollView)viewGroup).ShowsHorizontalScrollIndicator = false;

			((UIScrollView)viewGroup).Scrolled += (sender, e) =>
			{
				// Signed offset change since the drag began: positive when the content was pushed
				// left toward the right buttons, negative toward the left ones.
				moveX = ((UIScrollView)viewGroup).ContentOffset.X - beforeXScrollX;
			};
			((UIScrollView)viewGroup).DraggingStarted += (sender, e) =>
			{
				beforeXScrollX = ((UIScrollView)viewGroup).ContentOffset.X;

			};
			((UIScrollView)viewGroup).DecelerationStarted += (sender, e) =>
			{
				GetMovePageIndex();
			};
			((UIScrollView)viewGroup).DraggingEnded += (s, e) =>
			{
				// A drag that ends without momentum is judged here, and one with momentum is
				// judged in DecelerationStarted, so each drag is evaluated once.
				if (e.Decelerate == false)
				{
					GetMovePageIndex();
				}
			};
		}
		private nfloat beforeXScrollX;
		private nfloat moveX;
		private void GetMovePageIndex()
		{
			// Only more than 20 points picks a side; for example, a drag from offset 70 to 100
			// gives 30 and opens the right menu, while 20 or less snaps back.
			if ( Math.Abs(moveX) > 20)
			{
				if (moveX < 0)//向左
				{
					OpenLeftMenu();
				}
				else if (moveX > 0)//向右
				{
					OpenRightMenu();
				}
			}
			else
			{
				RestMenuView();
			}
		}
	}
}
