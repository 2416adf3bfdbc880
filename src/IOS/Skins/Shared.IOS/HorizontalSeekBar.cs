/*
 * Provides a seek bar backed by a UISlider subclass. The slider forwards raw touches to
 * TouchEvent, which converts the touch x into a slider value directly. Max, IsCanScrolled and
 * Progress cache their value in a field and push it to the slider only when IsCanRefresh is true,
 * and Refresh replays them. ProgressChanged is throttled by SleepTime while dragging. Progress
 * writes from code are ignored for DelayTime ms after the last touch, so they cannot overwrite a
 * drag in progress.
 */
using System;
using UIKit;
using CoreGraphics;
using Foundation;

namespace Shared
{
	public class HorizontalSeekBar : View
	{
		private MySlide currentRealView;
		/// <summary>
		/// Invoked from setValue with the slider value truncated to int, and only when that value
		/// differs from the last one reported.
		/// </summary>
		public System.Action<View, int> ProgressChanged;

		public HorizontalSeekBar ()
		{
			currentRealView = new MySlide (this);

			uiView = currentRealView;
		}

		/// <summary>
		/// Besides feeding the slider's MaxValue, this field is the scale factor in setValue, so it
		/// applies to touch mapping even before Refresh pushes it.
		/// </summary>
		private int max=100;
		/// <summary>
		/// 最大值显示
		/// </summary>
		/// <value>The max.</value>
		public int Max {
			get {
				return max;
			}

			set {
				max = value;
				// When refresh is not allowed, the value is only stored; Refresh pushes it later.
				if (IsCanRefresh == false) {
					return;
				}
				currentRealView.MaxValue = value;
			}
		}

		private bool isCanScrolled=true;
		/// <summary>
		/// 是否可滑动
		/// </summary>
		public bool IsCanScrolled {
			get {
				return isCanScrolled;
			}

			set {
				isCanScrolled = value;
				if (IsCanRefresh == false) {
					return;
				}
				currentRealView.UserInteractionEnabled = value;
			}
		}


		private int progress;
		/// <summary>
		/// The getter reads the slider, not the progress field, so it can differ from the last
		/// value set until Refresh or the delay window allows the write through.
		/// </summary>
		public int Progress {
			get {
				return (int)(currentRealView.Value);
			}

			set {
				progress = value;
				if (IsCanRefresh == false) {
					return;
				}
				// Example: with DelayTime 100 and a touch 40 ms ago, the slider keeps its dragged
				// value, but the field is still updated for a later Refresh.
				if((DateTime.Now-delayDateTime).TotalMilliseconds<DelayTime){
					return;
				}
				currentRealView.Value = value;
			}
		}

		/// <summary>
		/// Colors are packed as 0xAARRGGBB. For example, 0x80FF0000 decodes to alpha 128, red 255,
		/// green 0 and blue 0. Unlike Max, the color setters apply immediately, without checking
		/// IsCanRefresh.
		/// </summary>
		private uint progressColor = 0xFFEB642C;
		/// <summary>
		/// progress的颜色
		/// </summary>
		public uint ProgressColor {
			get {
				return progressColor;
			}

			set {
				progressColor = value;
				int red = (byte)((progressColor / 0x100 / 0x100) % 0x100);
				int green = (byte)((progressColor / 0x100) % 0x100);
				int blue = (byte)(progressColor % 0x100);
				int alpha = (byte)((progressColor / 0x100 / 0x100 / 0x100) % 0x100);

				currentRealView.MinimumTrackTintColor = UIColor.FromRGBA (red, green, blue, alpha);

			}
		}

		private uint backgroundColor = 0xFFFFFFFF;
		/// <summary>
		/// 背景后景的颜色 
		/// </summary>
		public uint BackgroundColor {
			get {
				return backgroundColor;
			}

			set {
				backgroundColor = value;
				int red = (byte)((backgroundColor / 0x100 / 0x100) % 0x100);
				int green = (byte)((backgroundColor / 0x100) % 0x100);
				int blue = (byte)(backgroundColor % 0x100);
				int alpha = (byte)((backgroundColor / 0x100 / 0x100 / 0x100) % 0x100);

				currentRealView.MaximumTrackTintColor = UIColor.FromRGBA (red, green, blue, alpha);

			}
		}

		private uint thumbColor = 0xFFFFFFFF;
		/// <summary>
		/// 拖动块颜色
		/// </summary>
		public uint ThumbColor {
			get {
				return thumbColor;
			}

			set {
				thumbColor = value;
				int red = (byte)((thumbColor / 0x100 / 0x100) % 0x100);
				int green = (byte)((thumbColor / 0x100) % 0x100);
				int blue = (byte)(thumbColor % 0x100);
				int alpha = (byte)((thumbColor / 0x100 / 0x100 / 0x100) % 0x100);

				// The thumb is drawn as a generated image because its size must follow
				// ThumbRadius.
				currentRealView.SetThumbImage (createImageWithColor (UIColor.FromRGBA (red, green, blue, alpha)), UIControlState.Normal);
			}
		}



		/// <summary>
		/// If IsCanMove is false, returns true at once, without moving the slider or calling base.
		/// Otherwise every event stamps delayDateTime, which opens the DelayTime window against
		/// Progress writes. Down, Up and Cancel clear dateTime, so the elapsed time looks huge and
		/// a change is reported at once. The first Move after a clear starts the timer. Example
		/// with SleepTime 50: a Move at 0 ms starts timing, a Move at 30 ms moves the slider
		/// without a callback, and a Move at 60 ms fires and clears the timer again.
		/// </summary>
		internal override bool TouchEvent (EventActions eventAction, CoreGraphics.CGPoint point)
		{
			if (IsCanMove == false) {
				return true;
			}
			delayDateTime = DateTime.Now;
			switch (eventAction) {
			case EventActions.Down:
				dateTime = DateTime.MinValue;
				setValue ((float)point.X);
				break;
			case EventActions.Move:
				if (dateTime == DateTime.MinValue) {
					dateTime = DateTime.Now;
				}
				setValue ((float)point.X);
				break;
			case EventActions.Up:
				dateTime = DateTime.MinValue;
				setValue ((float)point.X);
				break;
			case EventActions.Cancel:
				dateTime = DateTime.MinValue;
				setValue ((float)point.X);
				break;
			}
			return base.TouchEvent (eventAction, point);
		}

		public bool IsCanMove = true;//是否可以移动
		public DateTime dateTime = DateTime.MinValue;//移动的内容
		public int SleepTime;//没隔多少时间触发移动时间
		/// <summary>
		/// Starts at −1 so the first computed value always counts as a change; values computed in
		/// setValue are never negative when max is non-negative.
		/// </summary>
		private float beforeValue=-1;//上一次value

		/// <summary>
		/// Maps x into the span 0 to (Width − ThumbRadius) and scales it to max. Example: Width 200
		/// and ThumbRadius 9 give a span of 191, so x = 95.5 gives 50 and x = 250 is clamped to
		/// 191, giving 100.
		/// </summary>
		void setValue (float x)
		{
			if (x < 0) {
				x = 0;
			}
			if (Width -ThumbRadius < x) {
				x = Width -ThumbRadius;
			}
			currentRealView.Value = x / (Width -ThumbRadius)*max;
			// Compares against the last reported value, not the last value set, so a change held
			// back by SleepTime is reported on a later call if it still differs.
			if (beforeValue != currentRealView.Value) {
				if (ProgressChanged != null) {
					if(SleepTime<(DateTime.Now-dateTime).TotalMilliseconds){
						beforeValue = currentRealView.Value;
						dateTime = DateTime.MinValue;
						delayDateTime = DateTime.Now;
						ProgressChanged (this, (int)(currentRealView.Value));
					}
				}
			}
		}

		public int DelayTime=100;//延时时间
		private DateTime delayDateTime=DateTime.MinValue;//延时时间

		/// <summary>
		/// Sizes both the thumb image (2 × radius square) and the track span used in setValue.
		/// </summary>
		private int thumbRadius=9;
		public int ThumbRadius {
			get {
				return thumbRadius;
			}

			set {
				thumbRadius = value;

				int red = (byte)((thumbColor / 0x100 / 0x100) % 0x100);
				int green = (byte)((thumbColor / 0x100) % 0x100);
				int blue = (byte)(thumbColor % 0x100);
				int alpha = (byte)((thumbColor / 0x100 / 0x100 / 0x100) % 0x100);

				currentRealView.SetThumbImage (createImageWithColor (UIColor.FromRGBA (red, green, blue, alpha)), UIControlState.Normal);

					
			}
		}


		/// <summary>
		/// 发送消息刷新View
		/// </summary>
		public override void Refresh ()
		{
			// Re-runs each cached setter so values stored while IsCanRefresh was false reach the
			// slider. Max goes before Progress because UISlider clamps Value to its current
			// MaxValue.
			base.Refresh ();
			Max = max;
			ProgressColor = progressColor;
			Progress = progress;
			IsCanScrolled = isCanScrolled;
			ThumbRadius = thumbRadius;
		}


		#region 受IOS不支持UISlider的thumb大小的影响，拖动的图片必须特别补正
		/// <summary>
		/// 生成纯色的image
		/// </summary>
		/// <returns>The image.</returns>
		/// <param name="color">Color.</param>
		UIImage createImageWithColor (UIColor color)
		{
			// First fills a square of side 2 × ThumbRadius with the color. It then redraws that
			// square at screen scale (scale 0), clipped to a rounded rect whose corner radius
			// equals ThumbRadius, which gives a circle; radius 9 yields an 18 × 18 point image.
			CGRect rect = new CGRect (0, 0, ThumbRadius * 2, ThumbRadius * 2);

			UIGraphics.BeginImageContext (rect.Size);
			CGContext context = UIGraphics.GetCurrentContext ();
			context.SetFillColor (color.CGColor);
			context.FillRect (rect);
			UIImage theImage = UIGraphics.GetImageFromCurrentImageContext ();
			UIGraphics.EndImageContext ();

			UIGraphics.BeginImageContextWithOptions (theImage.Size, false, 0);
			UIBezierPath.FromRoundedRect (rect, ThumbRadius).AddClip ();
			theImage.Draw (rect);
			theImage = UIGraphics.GetImageFromCurrentImageContext ();
			UIGraphics.EndImageContext ();
			return theImage;
		}
		#endregion

		class MySlide :UISlider
		{
			[Weak]
			View view;

			public MySlide (View view)
			{
				this.view = view;
			}

			public override void TouchesBegan (NSSet touches, UIEvent evt)
			{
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
