/*
 * Wraps a native vertical seek bar view with a thumb image and hands it the layout, value range,
 * colors, thumb image and state settings. The native view is kept in the base class's uiView.
 * Setting X, Y, Width or Height rebuilds its frame from all four current values. A nested
 * listener, created in the constructor, takes the native view's progress and touch callbacks and
 * raises the matching public events. Colors come in as packed ARGB integers and are split into
 * bytes before use.
 */
using System;
using Shared.IOS.TBL;
using Shared.IO;
using CoreGraphics;
using UIKit;

namespace Shared{

	//智能背景颜色跟随滑动条变化,并自定义带数值的滑动条(垂直,异形),带滑块图片样式
	public class DiyImageVerticalSeekBar:BaseSeekBar
	{
		//滑块进度值变化.
		public EventHandler<int> OnProgressChangedEvent;

		//手指触摸滑块时.
		public EventHandler<bool> OnStartTrackingTouchEvent;

		//手指松开滑块时.
		public EventHandler<int> OnStopTrackingTouchEvent;

		//---------------------- 以下属性使用都与Android一致,推荐使用JAVA绘图 ----------------------------.
		RENVETODiyImageVerticalSeekBar mRENVETODiyImageVerticalSeekBar{
			// The "as" cast yields null if uiView holds a view of another type.
			get{ return uiView as RENVETODiyImageVerticalSeekBar; }
			set{ uiView = value; }
		}

		public DiyImageVerticalSeekBar ()
		{
			// The listener gets this wrapper, so native callbacks are raised as this object's
			// events.
			mRENVETODiyImageVerticalSeekBar = new RENVETODiyImageVerticalSeekBar {
				MProgressChangedDelegate = new OnProgressChangeListener (this)
			};
		}

		public override int Width {
			get {

				return base.Width;
			}
			set {

				base.Width = value;

				// Each position or size setter rebuilds the frame from whatever the other three
				// values hold at that moment.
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

		void RefreshFrame(){
			mRENVETODiyImageVerticalSeekBar.InitWithFrameSeekBar (new CGRect (X, Y, Width, Height));
		}

		//Slider右侧单位文字样式.
		public string ProgressBarUnitSring{
			set{
				mRENVETODiyImageVerticalSeekBar.SetProgressBarUnitSring (value);
			}
		}

		//Slider最大值.
		public int MaxValue{

			set{ maxValue = value;
				// The range is always sent as a pair, using the stored minValue (default 0) and
				// maxValue (default 100).
				mRENVETODiyImageVerticalSeekBar.SetMinAndMaxValue (minValue, maxValue);
			}
		}
		int maxValue = 100;

		//Slider最小值.
		public int MinValue{

			set{ minValue = value;
				mRENVETODiyImageVerticalSeekBar.SetMinAndMaxValue (minValue, maxValue);
			}
		}
		int minValue;

		//Slider当前进度值.
		public int Progress{

			get{ return mRENVETODiyImageVerticalSeekBar.MProgress; }
			set{ mRENVETODiyImageVerticalSeekBar.SetProgress (value); }
		}

		//当前滑块填充背景颜色.
		public uint ProgressBarColor{

			set{ 
				// The uint is read as ARGB, for example 0xFF336699 gives a=255, r=51, g=102,
				// b=153.
				byte r = (byte)(value / 256 / 256 % 256);
				byte g = (byte)(value / 256 % 256);
				byte b = (byte)(value % 256);
				byte a = (byte)(value / 256 / 256 / 256 % 256);
				mRENVETODiyImageVerticalSeekBar.MProgressBarColor = UIColor.FromRGBA(r,g,b,a);
				// Requests a redraw so the new fill color shows without waiting for another
				// change.
				mRENVETODiyImageVerticalSeekBar.SetNeedsDisplay ();
			}
		}

		//未被滑块覆盖背景色.
		public uint SeekBarBackgroundColor{
			set{ 
				byte r = (byte)(value / 256 / 256 % 256);
				byte g = (byte)(value / 256 % 256);
				byte b = (byte)(value % 256);
				byte a = (byte)(value / 256 / 256 / 256 % 256);
				mRENVETODiyImageVerticalSeekBar.MArcBackBarColor = UIColor.FromRGBA(r,g,b,a);
				mRENVETODiyImageVerticalSeekBar.SetNeedsDisplay ();
			}
		}

		//Slider距离左右边距.
		public int SeekBarPadding{
			set{ 
				mRENVETODiyImageVerticalSeekBar.SetSeekBarPadding (value);
			}
		}

		//Slider控件高度.
		public int SeekBarViewHeight{
			set{ 
				mRENVETODiyImageVerticalSeekBar.SetProgressBarHeight (value);
			}
		}

		//滑块高度.
		public int ThumbImageHeight{
			set{ 
				mRENVETODiyImageVerticalSeekBar.SetBitmapButtonHeight (value);
			}
		}

		//滑块图片文件地址.
		public string ThumbImagePath {
			get{ return thumbImagePath; }
			set{ 
				thumbImagePath = value;
				// The path is stored before loading, so the getter returns it even when the image
				// fails to load.
				var img = UIImage.FromFile (FileUtils.GetImageFilePath (thumbImagePath));
				if (img == null) {
					// A missing or unreadable image leaves the current thumb as it was.
					return;
				}
				mRENVETODiyImageVerticalSeekBar.SetBgBitmapButton (img);

			}
		}
		private string thumbImagePath;


		//设置手机与灯通讯状态.
		public bool IsOffline{
			set{ 
				mRENVETODiyImageVerticalSeekBar.SetOffline (value);
			}
		}

		//滑块字体颜色.
		public uint ProgressTextColor{
			set{ 
				byte r = (byte)(value / 256 / 256 % 256);
				byte g = (byte)(value / 256 % 256);
				byte b = (byte)(value % 256);
				byte a = (byte)(value / 256 / 256 / 256 % 256);
				mRENVETODiyImageVerticalSeekBar.MProgressTextColor = UIColor.FromRGBA(r,g,b,a);
			}
		}

		//滑块字体文字大小.
		public int ProgressTextSize{
			set{ 
				mRENVETODiyImageVerticalSeekBar.MProgressTextSize=value;
			}
		}

		//是否可以调节滑块值 .
		public bool IsClickable{
			set{ 
				mRENVETODiyImageVerticalSeekBar.IsClickable = value;
			}
		}

		//是否显示滑块上文字值.
		public bool IsProgressTextShow{
			set{ 
				mRENVETODiyImageVerticalSeekBar.IsProgressTextShow=value;
			}
		}



		public class OnProgressChangeListener:RENVETOSeekBarProgressChangedDelegate
		{
			/// <summary>
			/// A weak reference keeps the native view, which holds this listener, from keeping the
			/// wrapper alive through a reference cycle.
			/// </summary>
			[Weak]
			DiyImageVerticalSeekBar _DiyImageVerticalSeekBar;
			public OnProgressChangeListener(DiyImageVerticalSeekBar view)
			{
				this._DiyImageVerticalSeekBar = view;
			}
			public override void OnProgressChanged (int mProgress)
			{
				// While the base class reports a delay, the change is dropped rather than queued.
				if (_DiyImageVerticalSeekBar.IsProgressChangeDelay ()) {
					return;
				}
				if (_DiyImageVerticalSeekBar.OnProgressChangedEvent != null) {
					_DiyImageVerticalSeekBar.OnProgressChangedEvent (this,mProgress);
				}
			}

			public override void OnStartTrackingTouch ()
			{
				if (_DiyImageVerticalSeekBar.OnStartTrackingTouchEvent != null) {
					_DiyImageVerticalSeekBar.OnStartTrackingTouchEvent (this,true);
				}
			}

			/// <summary>
			/// On release, the final value is raised as a progress change without the delay check,
			/// so handlers see it even if earlier changes were skipped. The stop event follows with
			/// the same value.
			/// </summary>
			public override void OnStopTrackingTouch (int mProgress)
			{
                if (_DiyImageVerticalSeekBar.OnProgressChangedEvent != null)
                {
                    _DiyImageVerticalSeekBar.OnProgressChangedEvent(this, mProgress);
                }

                if (_DiyImageVerticalSeekBar.OnStopTrackingTouchEvent != null)
                {
                    _DiyImageVerticalSeekBar.OnStopTrackingTouchEvent(this, mProgress);
                }
			}

		}


	}
}
