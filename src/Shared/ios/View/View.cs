/*
 * Wraps a native UIView behind a platform-neutral base class. Size, position, gravity, colours,
 * corners and animation are kept in fields and pushed to the native view. Most setters only store
 * their value until the view sits under a RootView ancestor, and Refresh replays the stored values
 * once it does. TouchEvent turns down, move, up and cancel into handler calls and times long
 * presses on a background thread. A finalizer hands native views that have no superview to the
 * main thread for disposal, and small Size, Padding and MouseEventArgs carriers follow.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Shared;
using CoreGraphics;
using System.Threading;
using Foundation;
using ObjCRuntime;
using UIKit;
using CoreAnimation;

namespace Shared
{
	public  abstract class View
	{
		/// <summary>
		/// Finalizers run off the main thread, so disposal is posted to it. For a group whose inner
		/// container differs from RealView, detached child views and that container are disposed
		/// too. Any native view still inside a superview is left alone.
		/// </summary>
		~View()
		{
			//原生控件只能在主线程上释放，还在父控件里（仍在使用）的不释放
			NSRunLoop.Main.BeginInvokeOnMainThread(() =>
			{
				if (this is ViewGroup viewGroup && viewGroup.realViewGroup != this.RealView)
				{
					foreach (var item in viewGroup.viewList)
					{
						if (item.RealView?.Superview == null)
							item.RealView?.Dispose();
					}
					if (viewGroup.realViewGroup?.Superview == null)
						viewGroup.realViewGroup?.Dispose();
				}
				if (this.RealView?.Superview == null)
					this.RealView?.Dispose();
			});
		}
		/// <summary>
		///判断该控件是否可以显示
		/// </summary>
		protected   bool IsCanRefresh
		{
			// True only when some ancestor's exact type is RootView. The view itself and RootView
			// subclasses do not count, so a detached subtree yields false.
			get
			{
				var parent = Parent;
				while (parent != null)
				{
					if (parent.GetType() == typeof(RootView))
					{
						return true;
					}
					parent = parent.Parent;
				}
				return false;
			}
		}
		protected UIView uiView;
	
		/// <summary>
		/// 内部间隔
		/// </summary>
		public virtual Padding Padding { get; set; }
		/// <summary>
		/// 是否可以点击等事件
		/// </summary>
		public virtual bool Enable{ get; set; }
		int height = LayoutParams.MatchParent;
		/// <summary>
		/// 高度
		/// </summary>
		public virtual int Height {
			get
			{ 
				// Before attachment this returns the stored value, which may still be the
				// MatchParent marker; afterwards it reads the native frame.
				return  IsCanRefresh ? (int)uiView.Frame.Height : height;
			}
			set { 
				height = value;
				if (IsCanRefresh == false)
				{
					return;
				}

				var uiFrame = uiView.Frame;
				var before = uiFrame.Height;
				// Attachment guarantees a Parent here. MatchParent copies the parent's current
				// height, so the parent must be sized first. The size event fires only when the
				// native height really changed.
				if (value == LayoutParams.MatchParent)
				{
					uiFrame.Height = Parent.Height;
					uiView.Frame = uiFrame;
				}
				else
				{
					uiFrame.Height = value;
					uiView.Frame = uiFrame;
				}
				if (uiFrame.Height != before)
				{
					SizeChangeEventHandler?.Invoke(this, new Size((int)uiFrame.Width, (int)uiFrame.Height));
				}

				// Vertical scroll and refresh layouts place their children themselves, so they
				// re-run placement after a height change.
				if (this.Parent is VerticalScrolViewLayout verticalScrolViewLayout)
				{
					verticalScrolViewLayout.ReLocation();
				}
				if (Parent is VerticalRefreshLayout verticalRefreshLayout)
				{
					verticalRefreshLayout.ReLocation();
				}
			}
		}
		int width = LayoutParams.MatchParent;
		/// <summary>
		/// 宽度
		/// </summary>
		public virtual int Width {
			get
			{
				return IsCanRefresh? (int)uiView.Frame.Width :width;
			}
			set { 
				width = value;
				if (IsCanRefresh == false)
				{
					return;
				}
				var uiFrame = uiView.Frame;
				var before = uiFrame.Width;
				// Follows the same flow as Height, except only a horizontal scroll parent is asked
				// to re-place its children.
				if (value == LayoutParams.MatchParent)
				{
					uiFrame.Width = Parent.Width;
					uiView.Frame = uiFrame;
				}
				else
				{
					uiFrame.Width = value;
					uiView.Frame = uiFrame;
				}
				if (uiFrame.Width != before)
				{
					SizeChangeEventHandler?.Invoke(this, new Size((int)uiFrame.Width, (int)uiFrame.Height));
				}
				if (this.Parent is HorizontalScrolViewLayout horizontalScrolViewLayout)
				{
					horizontalScrolViewLayout.ReLocation();
				}
			}
		}
		Gravity gravity = Shared.Gravity.Frame;
		public Gravity Gravity
		{
			get
			{
				return gravity;
			}
			set
			{
				gravity = value;
				// Positions come from the native superview's frame, not the parent's stored size.
				// Frame and any value without a case leave the position unchanged. For example,
				// Center for a 100 x 50 view in a 320 x 480 superview gives X 110 and Y 215, with
				// integer division dropping halves.
				if (uiView.Superview == null)
				{
					return;
				}
				switch (value)
				{
					case Gravity.TopLeft:
						X = 0;
						Y = 0;
						break;
					case Gravity.TopCenter:
						X = ((int)uiView.Superview.Frame.Width - Width) / 2;
						Y = 0;
						break;
					case Gravity.TopRight:
						X = (int)uiView.Superview.Frame.Width - Width;
						Y = 0;
						break;
					case Gravity.CenterLeft:
						X = 0;
						Y = ((int)uiView.Superview.Frame.Height - Height) / 2;
						break;
					case Gravity.Center:
						X = ((int)uiView.Superview.Frame.Width - Width) / 2;
						Y = ((int)uiView.Superview.Frame.Height - Height) / 2;
						break;
					case Gravity.CenterRight:
						X = (int)uiView.Superview.Frame.Width - Width;
						Y = ((int)uiView.Superview.Frame.Height - Height) / 2;
						break;
					case Gravity.BottomLeft:

						X = 0;
						Y = (int)uiView.Superview.Frame.Height - Height;
						break;
					case Gravity.BottomCenter:
						X = ((int)uiView.Superview.Frame.Width - Width) / 2;
						Y = (int)uiView.Superview.Frame.Height - Height;
						break;
					case Gravity.BottomRight:
						X = (int)uiView.Superview.Frame.Width - Width;
						Y = (int)uiView.Superview.Frame.Height - Height;
						break;
					case Gravity.CenterVertical:
						Y = ((int)uiView.Superview.Frame.Height - Height) / 2;
						break;
					case Gravity.CenterHorizontal:
						X = ((int)uiView.Superview.Frame.Width - Width) / 2;
						break;
	
				}
			}
		}
		public virtual void Refresh()
		{
			// Width and Height are applied before Gravity because gravity uses the current size.
			// Animate replays the stored animation, and Radius reapplies corners, border and
			// background colour.
			Width = width;
			Height = height;
			Gravity = gravity;
			Animate = animate;
			Radius = radius;
		}

		/// <summary>
		/// 控件的Bottom位置
		/// </summary>
		public int Bottom
		{
			get
			{
				return Height + Y;
			}
		}
		/// <summary>
		/// 控件的Right位置
		/// </summary>
		public int Right
		{
			get
			{
				return Width + X;
			}
		}
		public string Name { get; set; }
		int x;
		public ViewGroup Parent;
		/// <summary>
		/// 控件的X位置
		/// </summary>
		public virtual int X
		{
			get
			{

				// Inside a HorizontalScrolViewLayout the parent owns horizontal placement, so the
				// getter reads the native frame and the setter only stores. Elsewhere the setter
				// moves the native frame at once, attached or not.
				if (Parent != null)
				{
					if (Parent is HorizontalScrolViewLayout)
					{
						return (int)uiView.Frame.X;
					}
				}
				return x;
			}
			set
			{
				x = value;
				if (Parent != null)
				{
					if (Parent is HorizontalScrolViewLayout)
					{
						return;
					}
				}
				var uiFrame = uiView.Frame;
				uiFrame.X = value;
				uiView.Frame = uiFrame;
			}
		}
		int y;
		/// <summary>
		/// 控件的Y位置
		/// </summary>
		public virtual int Y
		{
			get
			{
				// Mirrors X for vertical scroll and refresh layouts.
				if (Parent != null)
				{
					if (Parent is VerticalScrolViewLayout || Parent is VerticalRefreshLayout)
					{
						return (int)uiView.Frame.Y;
					}
				}
				return y;
			}
			set
			{
				y = value;
				if (Parent != null)
				{
					if (Parent is VerticalScrolViewLayout || Parent is VerticalRefreshLayout)
					{
						return;
					}
				}
				var uiFrame = uiView.Frame;
				uiFrame.Y = value;
				uiView.Frame = uiFrame;
			}
		}
		/// <summary>
		/// 存储空间的尺寸
		/// </summary>
		public virtual Size Size
		{
			get
			{
				return new Size(Width, Height);
			}
			set
			{
				Width = value.Width;
				Height = value.Height;
			}
		}
		/// <summary>
		/// isUp and longClicked make each press end in either an up event or a long-press event,
		/// never both; thread holds the timer of the latest press.
		/// </summary>
		bool isUp = false;
		bool longClicked = false;
		Thread thread;
		internal virtual bool TouchEvent(EventActions eventAction, CGPoint point)
		{
			switch (eventAction)
			{
				case EventActions.Down:
					isUp = false;
					longClicked = false;
					MouseDownEventHandler?.Invoke(this, new MouseEventArgs
					{
						X = (int)point.X,
						Y = (int)point.Y
					});
					// The timer starts only when a long handler is set. Each Down replaces the
					// field, so an older timer finds thread no longer equal to itself and stays
					// silent.
					if (MouseLongEventHandler != null)
					{
						try
						{
							thread = new Thread(new ThreadStart(() =>
							{
								System.Threading.Thread.Sleep(800);
								//只有最后一次按下的计时有效
								var timer = System.Threading.Thread.CurrentThread;
								// The check runs once on the timer thread after 800 ms and again
								// on the main thread, where Up is handled, because the finger may
								// lift between the two.
								if (!isUp && thread == timer)
								{
									Application.RunOnMainThread(() =>
									{
										//抬起也在主线程上处理，在这里再查一次，抬起和长按只触发一个
										if (isUp || thread != timer)
										{
											return;
										}
										longClicked = true;
										MouseLongEventHandler.Invoke(this, new MouseEventArgs
										{
											X = (int)point.X,
											Y = (int)point.Y
										});
									});
								}
							}))
							{
								IsBackground = true,
							};
							thread.Start();
						}
						catch
						{
						}
					}
					break;
				case EventActions.Move:
					MouseMoveEventHandler?.Invoke(this, new MouseEventArgs
					{
						X = (int)point.X,
						Y = (int)point.Y
					});
					break;
				case EventActions.Up:
					isUp = true;
					// An Up after a long press is swallowed. Cancel below only marks the press
					// finished so a pending timer does nothing, and it raises no event.
					if (!longClicked)
					{
						MouseUpEventHandler?.Invoke(this, new MouseEventArgs
						{
							X = (int)point.X,
							Y = (int)point.Y
						});
					}
					break;
				case EventActions.Cancel:
					isUp = true;
					break;
				default:
					break;
			}
			// Always reports the touch as unhandled.
			return false;
		}
		
		/// <summary>
		/// 点击事件
		/// </summary>
		public EventHandler<MouseEventArgs> MouseDownEventHandler;
		/// <summary>
		/// 长按移动事件
		/// </summary>
		public EventHandler<MouseEventArgs> MouseMoveEventHandler;
		/// <summary>
		/// 点击抬起事件
		/// </summary>
		public EventHandler<MouseEventArgs> MouseUpEventHandler;
		/// <summary>
		/// 长按事件
		/// </summary>
		public EventHandler<MouseEventArgs> MouseLongEventHandler;
		/// <summary>
		/// 尺寸改变事件
		/// </summary>
		public EventHandler<Size> SizeChangeEventHandler;
		uint backgroundColor;
		/// <summary>
		/// 背景颜色
		/// </summary>
		public virtual uint BackgroundColor
		{
			get
			{
				return backgroundColor;
			}
			set
			{
				backgroundColor = value;
				if (IsCanRefresh == false)
				{
					return;
				}
				// Unpacks ARGB from the high byte down: 0x80FF0000 gives alpha 128, red 255, green
				// 0, blue 0.
				byte alpha = (byte)((backgroundColor >> 24) & 0Xff);
				byte red = (byte)((backgroundColor >> 16) & 0Xff);
				byte green = (byte)((backgroundColor >> 8) & 0Xff);
				byte blue = (byte)(backgroundColor & 0Xff);
				uiView.BackgroundColor = UIColor.FromRGBA(red, green, blue, alpha);
			}
		}
		internal UIView RealView
		{
			get
			{
				return uiView;
			}
		}
		/// <summary>
		/// 将视图移动到最顶部
		/// </summary>
		public virtual void BringToFront()
		{

			// Reorders within the native superview, and only once attached.
			if (IsCanRefresh == false)
			{
				return;
			}
			uiView.Superview.BringSubviewToFront(uiView);
		}
		/// <summary>
		/// 将视图移动到最底部
		/// </summary>
		public virtual void SendToBack()
		{
			if (IsCanRefresh == false)
			{
				return;
			}
			this.uiView.Superview.SendSubviewToBack(this.uiView);
		}
		Dictionary<String, object> tag;
		public  object Tag;
		/// <summary>
		/// 添加一个标签（用处：你可能通过这个继续保存一些数据、通过一个关键字可找到该控件的一些信息）
		/// </summary>
		/// <param name="key"></param>
		/// <param name="value"></param>
		public void AddTag(String key, Object value)
		{

			if (tag == null)
			{
				tag = new Dictionary<string, object>();
			}
			// Removing first lets a repeated key replace its value instead of making Add throw.
			// The dictionary is created on first use, and a null key throws from Dictionary.
			tag.Remove(key);
			tag.Add(key, value);
		}
		/// <summary>
		/// 移除一个依靠关键字存储的标签
		/// </summary>
		/// <param name="key"></param>
		public void RemoveTag(String key)
		{
			if (tag == null)
			{
				return;
			}
			tag.Remove(key);
		}
		/// <summary>
		/// 获取对象存储的标签
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public Object GetTagByKey(String key)
		{
			// Returns null both when nothing is stored under the key and when null was stored.
			if (tag == null)
			{
				return null;
			}
			tag.TryGetValue(key, out object value);

			return value;
		}
		/// <summary>
		/// 移除所有标签
		/// </summary>
		public void ClearTag()
		{
			if (tag != null)
			{
				tag.Clear();
			}
		}
		/// <summary>
		/// 控件是否可见
		/// </summary>
		public bool Visible
		{
			get
			{
				return !uiView.Hidden;
			}
			set
			{
				uiView.Hidden = !value;
			}
		}
		/// <summary>
		/// 从结构中移除并销毁该控件
		/// </summary>
		public virtual void RemoveFromParent()
		{
			if (Parent == null)
			{
				return;
			}
			// Removal is delegated to the parent; a view without a parent is left as is.
			Parent.Remove(this);
		}
		Animate animate;
		public Animate Animate
		{
			get
			{
				return animate;
			}
			set
			{
				animate = value;
				if (IsCanRefresh == false)
				{
					return;
				}

				// Slide animations move the frame one height away, then animate back to the saved
				// frame over 0.6 s, so the view ends where it started.
				var beforeFrame = this.RealView.Frame;
				switch (animate)
				{
					case Animate.DownToUp:
						CGRect tempFrame = beforeFrame;
						tempFrame.Y = tempFrame.Y + this.RealView.Frame.Height;
						this.RealView.Frame = tempFrame;
						UIView.AnimateNotify(0.6f, 0.001f, UIViewAnimationOptions.CurveLinear, () =>
						{
							this.RealView.Frame = beforeFrame;
						}, null);
						break;
					case Animate.UpToDown:
						tempFrame = beforeFrame;
						tempFrame.Y = tempFrame.Y - this.RealView.Frame.Height;
						this.RealView.Frame = tempFrame;
						UIView.AnimateNotify(0.6f, 0.001f, UIViewAnimationOptions.CurveLinear, () =>
						{
							this.RealView.Frame = beforeFrame;
						}, null);
						break;
					case Animate.LeftToRight:
						// Flip transitions go through a task that sleeps 1 ms and then returns to
						// the main thread, so they begin on a later main-thread turn, not inside
						// the setter.
						System.Threading.Tasks.Task.Run(() =>
						{
							System.Threading.Thread.Sleep(1);
							Application.RunOnMainThread(() =>
							{
								UIView.BeginAnimations("");
								UIView.SetAnimationCurve(UIViewAnimationCurve.EaseInOut);
								UIView.SetAnimationDuration(1);
								UIView.SetAnimationTransition(UIViewAnimationTransition.FlipFromLeft, RealView, true);
								UIView.CommitAnimations();
							});
						});
						break;
					case Animate.RightToLeft:
						System.Threading.Tasks.Task.Run(() =>
						{
							System.Threading.Thread.Sleep(1);
							Application.RunOnMainThread(() =>
							{
								UIView.BeginAnimations("");
								UIView.SetAnimationCurve(UIViewAnimationCurve.EaseInOut);
								UIView.SetAnimationDuration(1);
								UIView.SetAnimationTransition(UIViewAnimationTransition.FlipFromRight, RealView, true);
								UIView.CommitAnimations();
							});
						});
						break;
					case Animate.Rotation:

						this.rotation();
						break;
					default:
						break;
				}
			}
		}
		private void rotation()
		{
			// Turns 90 degrees every 4 s and restarts from the completion handler, spinning until
			// the view is no longer under a RootView.
			UIView.Animate(4, 0, UIViewAnimationOptions.CurveLinear, () =>
			{
				this.RealView.Transform = CGAffineTransform.Rotate(RealView.Transform, (float)(Math.PI / 2));
			}, () =>
			{
				if (IsCanRefresh)
				{
					this.rotation();
				}
			});
		}
		/// <summary>
		/// 透明度
		/// </summary>
		public nfloat Alpha
		{
			get
			{
				return uiView.Alpha;
			}
			set
			{
				uiView.Alpha = value;
			}
		}
		bool IsSetAloneRadius = false;
		float mAloneRadius, mRadiusId;
		/// <summary>
		/// 设置特定角度的圆角度数
		/// </summary>
		/// <param name="mRadius">半径</param>
		/// <param name="mSetID">左上：1,右上：2,左下：4,右下：8</param>
		public void SetCornerWithSameRadius(float mRadius, int mSetID)
		{
			// The corner argument is a bit set; for example, 1 | 2 = 3 rounds both top corners.
			// The Radius, BorderWidth and BorderColor setters clear this choice and fall back to
			// uniform corners.
			IsSetAloneRadius = true;
			mAloneRadius = mRadius;
			mRadiusId = mSetID;
			RefreshAloneCorner();
		}

		void RefreshAloneCorner()
		{
			BackgroundColor = backgroundColor;
			uiView.Layer.MasksToBounds = true;

			UIRectCorner corner = (UIRectCorner)mRadiusId;

			// iOS 11 and later can mask chosen corners on the layer itself; older systems get a
			// shape-layer mask cut from the current bounds.
			if (UIDevice.CurrentDevice.CheckSystemVersion(11, 0))
			{
				uiView.Layer.CornerRadius = mAloneRadius;
				uiView.Layer.MaskedCorners = (CACornerMask)corner;
			}
			else
			{
				UIBezierPath path = UIBezierPath.FromRoundedRect(uiView.Bounds, corner, new CGSize(mAloneRadius, mAloneRadius));
				CAShapeLayer maskLayer = new CAShapeLayer();
				maskLayer.Frame = uiView.Bounds;
				maskLayer.Path = path.CGPath;
				uiView.Layer.Mask = maskLayer;
			}
			uiView.Layer.BorderWidth = BorderWidth;
			byte alpha = (byte)((borderColor >> 24) & 0Xff);
			byte red = (byte)((borderColor >> 16) & 0Xff);
			byte green = (byte)((borderColor >> 8) & 0Xff);
			byte blue = (byte)(borderColor & 0Xff);
			uiView.Layer.BorderColor = new CGColor(red / 255f, green / 255f, blue / 255f, alpha / 255f);
		}
		uint radius;
		/// <summary>
		/// 圆角半径
		/// </summary>
		public uint Radius
		{
			get
			{
				return radius;
			}
			set
			{
				IsSetAloneRadius = false;
				radius = value;
				if (IsCanRefresh == false)
				{
					return;
				}

				refreshCorner();

			}
		}
		void refreshCorner()
		{
			BackgroundColor = backgroundColor;
			// A zero radius leaves any earlier corner radius on the layer. The border is applied
			// either way, with colour bytes scaled to 0..1.
			if (Radius != 0)
			{
				uiView.Layer.MasksToBounds = true;
				uiView.Layer.CornerRadius = Radius;
			}
			uiView.Layer.BorderWidth = BorderWidth;
			byte alpha = (byte)((borderColor >> 24) & 0Xff);
			byte red = (byte)((borderColor >> 16) & 0Xff);
			byte green = (byte)((borderColor >> 8) & 0Xff);
			byte blue = (byte)(borderColor & 0Xff);
			uiView.Layer.BorderColor = new CGColor(red / 255f, green / 255f, blue / 255f, alpha / 255f);
		}
		uint borderWidth;
		/// <summary>
		/// 边框宽度
		/// </summary>
		public uint BorderWidth
		{
			get
			{
				return borderWidth;
			}
			set
			{
				borderWidth = value;
				// Reassigning Radius pushes the new border to the layer through refreshCorner once
				// attached.
				Radius = radius;
			}
		}
		uint borderColor = 0XFFCCCCCC;
		/// <summary>
		/// 边框颜色
		/// </summary>
		public uint BorderColor
		{
			get
			{
				return borderColor;
			}
			set
			{
				borderColor = value;
				Radius = radius;
			}
		}
		/// <summary>
		/// 设置控件的角度
		/// </summary>
		/// <param name="mRotation"></param>
		public void SetRotation(float mRotation)
		{
			// Angles above 180 are folded, so 270 becomes -90, then converted to radians; the
			// whole transform is replaced.
			if (mRotation > 180)
				mRotation -= 360;

			CGAffineTransform mTransform = CGAffineTransform.MakeRotation((float)(mRotation * Math.PI / 180));
			uiView.Transform = mTransform;
		}
		/// <summary>
		/// 设置了View的阴影
		/// </summary>
		/// <param name="bShow"></param>
		public void SetViewShadow(bool bShow, float mOffsetY = 5)
		{
			// Clipping must stay off for the shadow to show outside the bounds; hiding only turns
			// clipping back on and leaves the shadow settings on the layer.
			if (true == bShow)
			{
				uiView.Layer.ShadowOffset = new CGSize(0, mOffsetY);
				uiView.Layer.ShadowOpacity = 0.5f;
				uiView.Layer.ShadowColor = UIColor.Gray.CGColor;
				//不要设置为NO，否则影响我们显示偏移  
				uiView.ClipsToBounds = false;
			}
			else
			{
				//设置显示中间的内容为YES  
				uiView.ClipsToBounds = true;
			}
		}
	

	}
	/// <summary>
	/// Inside namespace Shared, Size names this type ahead of System.Drawing.Size from the using
	/// directive.
	/// </summary>
	public class Size
	{

		/// <summary>
		/// 存储空间的尺寸
		/// </summary>
		/// <param name="width">宽度</param>
		/// <param name="height">高度</param>
		public Size(int width, int height)
		{
			this.Width = width;
			this.Height = height;
		}

		public int Width { get; set; }
		public int Height { get; set; }


	}
	public class Padding
	{
		/// <summary>
		/// The arguments run top, left, bottom, right.
		/// </summary>
		public Padding(int top, int left, int bottom, int right)
		{
			Top = top;
			Left = left;
			Bottom = bottom;
			Right = right;
		}

		public int Top { get; set; }
		public int Left { get; set; }
		public int Bottom { get; set; }
		public int Right { get; set; }
	}
	/// <summary>
	/// TouchEvent fills X and Y with whole numbers truncated from the native touch location.
	/// </summary>
	public class MouseEventArgs : EventArgs
	{
		/// <summary>
		/// X
		/// </summary>
		public float X;
		/// <summary>
		/// Y
		/// </summary>
		public float Y;
	}

}
