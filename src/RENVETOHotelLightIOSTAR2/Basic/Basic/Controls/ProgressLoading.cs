/*
 * Shows a circular arc that fills over a set time and then clears itself. ProgressLoading keeps a
 * ProgressLoadingView as its underlying UIView and maps its frame, colors and progress onto that
 * view. The inner view draws the arc and passes touches back to its owner. StartLoading runs a
 * background thread that raises progress in 1% steps, applying each step on the main thread. When
 * the thread ends, it resets the view and, if IsNeedRemove is set, removes the control from its
 * parent.
 */
using System;
using CoreGraphics;
using UIKit;
using Foundation;
using System.Threading;
using Shared.IOS.TBL;

namespace Shared
{
	public class ProgressLoading:View
	{

		//菊花框.
		private Thread mLoadingThead;
		/// <summary>
		/// Shared with the loading thread as its flag to keep going; clearing it stops the loop
		/// after the current step.
		/// </summary>
		bool IsStartLoading;
		private ProgressLoadingView mProgressLoadingView{
			get{ return uiView as ProgressLoadingView; }
			set{ uiView = value; }
		}

		//背景色,默认为灰
		private UIColor mLoadingBackgroundColor = UIColor.Gray;

		//加载完成是否从父类中移除,默认为是.
		private bool isNeedRemove= true;

		public ProgressLoading ()
		{
			mProgressLoadingView = new ProgressLoadingView (this);
			// This color is only stored here; it reaches the view the next time StartLoading runs.
			LoadingBackgroundColor = 0x30696969;
		}

		//开始加载进度.
		public void StartLoading(int mTime=3000){
			try{
				// Times under 500 ms are raised to 500. The run is split into about 100 steps of
				// mTime/100 ms each: 3000 gives 30 ms steps, and 200 becomes 500 with 5 ms steps.
				if(mTime<500){
					mTime=500;
				}
				// Stops any earlier run and clears its arc before the new one starts.
				EndLoading();
				mProgressLoadingView.BackgroundColor =mLoadingBackgroundColor;

				// Captured by the thread closure, so each call gets its own counter. The Progress
				// setter clamps any float overshoot past 1.
				float progress=0;
				int interval=(int)(mTime*0.01f);

				mLoadingThead = new Thread(delegate(object obj) {

					try{
						IsStartLoading=true;
						while(progress<=1 && IsStartLoading){

							progress+=0.01f;
							Application.RunOnMainThread(() => {


								Progress = progress;

							});
							Thread.Sleep(interval);
						}
					}catch{
					}finally{
						// Interrupt makes Sleep throw, the empty catch swallows the exception, and
						// this block still runs. The comparison stops an interrupted older thread
						// from resetting a newer run.
						var current=Thread.CurrentThread;

						Application.RunOnMainThread(() => {

							//已有新的加载时，被打断的旧线程不去收尾
							if(mLoadingThead!=current){
								return;
							}
							IsStartLoading=false;
							Progress=0;
							mProgressLoadingView.BackgroundColor =UIColor.Clear;
							SetIsNeedRemove();
						});
					}   

				});

				mLoadingThead.Start ();
			}catch{
			}

		}

		//结束进度.
		private void EndLoading(){
			IsStartLoading = false;
			if (mLoadingThead != null) {
				mLoadingThead.Interrupt();
			}
			Progress=0;
			mProgressLoadingView.BackgroundColor =UIColor.Clear;
		}

		//加载完成后,是否从父控制器中移除当前控件
		private void SetIsNeedRemove(){
			if (IsNeedRemove) {

				RemoveFromParent ();
			}

		}

		//立即隐藏进度条
		public void HideLoading(){
			EndLoading ();

			SetIsNeedRemove ();

		}



		public override int Width {
			get {

				return base.Width;
			}
			set {

				base.Width = value;

				RefreshFrame ();
			}
		}

		public override int Height {
			get {

				return base.Height;
			}
			set {

				base.Height = value;

				RefreshFrame ();
			}
		}

		public override int X {
			get {

				return base.X;
			}
			set {

				base.X = value;

				RefreshFrame ();
			}
		}

		public override int Y {
			get {

				return base.Y;
			}
			set {

				base.Y = value;

				RefreshFrame ();
			}

		}

		/// <summary>
		/// Any change to X, Y, Width or Height reapplies the whole frame to the inner view.
		/// </summary>
		void RefreshFrame(){
			(uiView as ProgressLoadingView).InitWithFrameArc (new CGRect (X, Y, Width, Height));
		}


		//当前加载进度
		public float Progress{
			get{ return mProgressLoadingView.Progress; }
			set{ mProgressLoadingView.Progress = value; } 
		}

		//进度条的宽度
		public int ProgressWidth{
			get{ return (int)mProgressLoadingView.ProgressWidth; }
			set{ mProgressLoadingView.ProgressWidth = value; }
		}

		//进度条的半径
		public int ProgressRadius{
			get{ return (int)mProgressLoadingView.Radius; }
			set{ mProgressLoadingView.Radius = value; }
		}

		//进度条的颜色
		public uint ProgressBarColor{

			set{
				mProgressLoadingView.mProgressBarColor = RENVETOUtils.GetUIColorWithUint (value);
				// Unlike the background color, the bar color takes effect at once through a
				// redraw.
				mProgressLoadingView.SetNeedsDisplay ();
			}
		}


		//整个进度条的背景色
		public uint LoadingBackgroundColor{
			set{
				mLoadingBackgroundColor = RENVETOUtils.GetUIColorWithUint (value);
			}
		}

		//加载完成后,是否从父控制器中移除当前控件
		public bool IsNeedRemove {
			get{ return isNeedRemove; }
			set{ isNeedRemove = value; }
		}



		//自定义进度条View
		public class ProgressLoadingView : UIView
		{
			[Weak]
			View view;
			float mProgress;

			public void InitWithFrameArc (CGRect mCGRect)
			{
				this.Frame = mCGRect;
			}

			public UIColor mProgressBarColor=UIColor.White;
			public nfloat ProgressWidth=3;
			public nfloat Radius=15;
			public nfloat StartAngle=-(nfloat)(Math.PI/2.0);
			bool isShow=true;

			public ProgressLoadingView(View view)
			{
				this.view = view;
			}

			public override void Draw (CGRect rect)
			{
				base.Draw (rect);
				// Nothing is drawn while the view is hidden or progress is zero.
				if (isShow && mProgress > 0) {
					CGContext mContext = UIGraphics.GetCurrentContext ();
					if (mContext == null) {
						return; 
					}
					mContext.SaveState (); 
					nfloat X = rect.Size.Width * 0.5f;
					nfloat Y = rect.Size.Height * 0.5f;
					mProgressBarColor.SetColor ();
					mContext.SetLineWidth (ProgressWidth);
					mContext.SetLineCap (CGLineCap.Round); 
					// The arc is centered in rect and starts at -π/2, sweeping progress × 2π. For
					// example, progress 0.25 ends at 0 radians.
					nfloat mEndAngle=(nfloat)(StartAngle+mProgress*Math.PI*2); 
					mContext.AddArc (X, Y, Radius, StartAngle, mEndAngle,false);
					mContext.StrokePath ();
					mContext.RestoreState ();
				}
			}

			//是否显示进度条.
			public bool IsShow{
				get{ return isShow; }
				set{ 
					isShow = value;
					SetNeedsDisplay ();
				}
			}

			//当前加载进度.
			public float Progress{

				get{ return mProgress; }
				set{
					// Values are clamped to the range [0,1], and each set forces a redraw.
					if (value < 0) {
						value = 0;
					}
					if (value > 1) {
						value = 1;
					}
					mProgress = value;
					SetNeedsDisplay ();
				}
			}
		


			public override void TouchesBegan (NSSet touches, UIEvent evt)
			{
				// Passes the touch to the weakly held owning View, using this view's coordinates.
				// Nothing happens once the owner is gone.
				view?.TouchEvent (EventActions.Down, (touches.AnyObject as UITouch).LocationInView (this));
			}

			public override void TouchesMoved (NSSet touches, UIEvent evt)
			{
				view?.TouchEvent (EventActions.Move, (touches.AnyObject as UITouch).LocationInView (this));
			}

			public override void TouchesEnded (NSSet touches, UIEvent evt)
			{
				view?.TouchEvent (EventActions.Up, (touches.AnyObject as UITouch).LocationInView (this));

			}

			public override void TouchesCancelled (NSSet touches, UIEvent evt)
			{
				view?.TouchEvent (EventActions.Cancel, (touches.AnyObject as UITouch).LocationInView (this));
			}






		}
	}
}
