/*
 * Shows a full-screen loading overlay. Loading wraps an IosLoading UIView sized to the screen
 * bounds, which holds a rounded panel with a spinner above a centered label. Start and Hide toggle
 * visibility and animation and move the overlay to the front or back of its superview, but they do
 * nothing until the overlay has a superview. Setting Text resizes the panel to fit the text.
 * CurStatus records only the last Start or Hide call, even when that call had no effect.
 */
using System;
using UIKit;
using Foundation;
using CoreGraphics;
using ObjCRuntime;

namespace Shared
{
	public class Loading:View
	{
		public bool CurStatus=false;
		private uint mTextColor;
		public Loading ()
		{
			// Uses the screen bounds at construction time; the flexible autoresizing mask lets the
			// overlay follow its superview afterwards.
			var window = UIScreen.MainScreen.Bounds;
			iosLoading = new IosLoading (window);
		}

		/// <summary>
		/// The native view is kept in the base uiView field, and the getter casts it back.
		/// </summary>
		internal IosLoading iosLoading{
			get{ 
				return uiView as IosLoading;
			}
			set{ 
				uiView = value;
			}
		}

		public void Start(){
			Text = "Loading......";
			iosLoading.Start ();
			CurStatus = true;
		}

		public void Start (string s)
		{
			Text = s;
			iosLoading.Start ();
			CurStatus = true;
		}

		/// <summary>
		/// Also restores the default text, so the label does not keep a custom message after
		/// hiding.
		/// </summary>
		public void Hide(){
			Text = "Loading......";
			iosLoading.Hide ();
			CurStatus = false;
		}

		public string Text {
			get{ 
				return iosLoading.uiLabel.Text;
			}
			set{ 
				// Every text change recomputes the panel width through RefreshWidth.
				iosLoading.uiLabel.Text = value;
				iosLoading.RefreshWidth ();
			}
		}

		public uint TextColor {
			get{ 
				return mTextColor;
			}
			set{ 
				mTextColor = value;
				iosLoading.uiLabel.TextColor = RENVETOUtils.GetUIColorWithUint (mTextColor);
			}
		}

		public virtual UInt32 LodingBackgroundColor{
			get{ 
				return iosLoading.LodingBackgroundColor;
			}
			set{ 
				iosLoading.LodingBackgroundColor = value;

			}
		}

		public void SetUIActivityIndicatorViewStyle(int mViewStyle){
			iosLoading.SetUIActivityIndicatorViewStyle (mViewStyle);
		}

		public float TextSize {
			get{ 
				var label = iosLoading.uiLabel;
				return (float)label.Font.PointSize;
			}
			set{
				var label = iosLoading.uiLabel;
				// Keeps the current font family and changes only the point size.
				label.Font = UIFont.FromName (label.Font.Name,value);
			}
		}
	}

	class IosLoading:UIView
	{
		private UInt32 loadingBackgroundColor;
		private UIActivityIndicatorView activitySpinner=new UIActivityIndicatorView(UIActivityIndicatorViewStyle.WhiteLarge);
		public  UILabel uiLabel =new UILabel ();

		private UIView backUIView;
		public IosLoading (CGRect frame)
		{
			// This is a translucent tint over the whole overlay, separate from the panel color set
			// through LodingBackgroundColor.
			BackgroundColor = UIColor.FromRGBA (50,50,50,50);
			Frame = frame;
			Hidden = true;
			AutoresizingMask = UIViewAutoresizing.FlexibleBottomMargin | UIViewAutoresizing.FlexibleLeftMargin |
				UIViewAutoresizing.FlexibleRightMargin | UIViewAutoresizing.FlexibleTopMargin | UIViewAutoresizing.FlexibleWidth | UIViewAutoresizing.FlexibleHeight;

            // The panel starts at 160 × 120, but its width is then replaced by the full frame
            // width and it is centered; RefreshWidth narrows it later.
            backUIView = new UIView (new CGRect (0, 0, 160, 120));
			var rect = backUIView.Frame;
			rect.Width = frame.Width;
			backUIView.Frame = rect;

			var point = backUIView.Center;
			point.X = frame.Width/2;
			point.Y = frame.Height/2;
			backUIView.Center = point;
			this.AddSubview (backUIView);


			var spinnerCenter = activitySpinner.Center;
			spinnerCenter.X = backUIView.Frame.Width / 2;
			// With the 120-point panel, the spinner center Y is (120 − 62) / 2 + 20 = 49, and the
			// label below sits at Y = 78 with height 22.
			spinnerCenter.Y = (backUIView.Frame.Height-62)/2+20;
			activitySpinner.Center =spinnerCenter;
			backUIView.AddSubview (activitySpinner);
			activitySpinner.BackgroundColor = UIColor.Clear;
			activitySpinner.Color = UIColor.Gray;

			var labelRect = uiLabel.Frame;
			labelRect.Y = backUIView.Frame.Height - 42;
			labelRect.Width = backUIView.Frame.Width;
			labelRect.Height = 22;
			uiLabel.Frame = labelRect;
			uiLabel.BackgroundColor = UIColor.Clear;
			uiLabel.TextColor = UIColor.Gray;
			uiLabel.TextAlignment = UITextAlignment.Center;
			backUIView.AddSubview(uiLabel);
		}

		public void Start (){
			if (Superview == null) return;
			Hidden = false;
			activitySpinner.StartAnimating ();
			// Bringing the overlay to the front makes it cover its sibling views while shown.
			Superview.BringSubviewToFront (this);
		}

		public void Hide(){
			if (Superview == null) return;
			Hidden = true;
			activitySpinner.StopAnimating ();
			Superview.SendSubviewToBack (this);
		}

		public virtual UInt32 LodingBackgroundColor{
			get{
				return loadingBackgroundColor;
			}
			set{
				// Applies the decoded 0xAARRGGBB color and 6-point rounded corners to the inner
				// panel only, leaving the overlay tint unchanged.
				loadingBackgroundColor = value;

				if (GetType () != typeof(ImageView)) {
					byte red = (byte)((loadingBackgroundColor / 0x100 / 0x100) % 0x100);
					byte green = (byte)((loadingBackgroundColor / 0x100) % 0x100);
					byte blue = (byte)(loadingBackgroundColor % 0x100);
					byte alpha = (byte)((loadingBackgroundColor / 0x100 / 0x100 / 0x100) % 0x100);

					backUIView.BackgroundColor = UIColor.FromRGBA (red, green, blue, alpha);

					this.backUIView.Layer.MasksToBounds = true;
					this.backUIView.Layer.CornerRadius = 6;
					this.backUIView.Layer.BorderWidth = 0;
				}
			}
		}

		public void SetUIActivityIndicatorViewStyle(int mViewStyle){
			// Style 1 selects Gray; any other value selects WhiteLarge.
			if (mViewStyle == 1) {
				activitySpinner.ActivityIndicatorViewStyle = UIActivityIndicatorViewStyle.Gray;
			} else {
				activitySpinner.ActivityIndicatorViewStyle = UIActivityIndicatorViewStyle.WhiteLarge;
			}
		}

		public void RefreshWidth (){
			// The width is text width + 40, clamped first to (overlay width − 20) and then to at
			// least 120. Example on a 375-wide overlay: text 60 gives 120, and text 400 gives 355.
			// If the width does not change, nothing is moved; otherwise the panel is recentered
			// and the spinner and label follow it.
			var labelWidth = GetTextWidth ();
			var frameW =labelWidth + 40;
			if (frameW > Frame.Width - 20) {
				frameW = (int)(Frame.Width-20);
			} else if (frameW < 120) {
				frameW = 120;
			}
			var backRect = backUIView.Frame;
			if ((int)backRect.Width== frameW) {
				return ;
			}
			backRect.Width = frameW;
			backUIView.Frame = backRect;

			var point = backUIView.Center;
			point.X = Frame.Width/2;
			point.Y = Frame.Height/2;
			backUIView.Center = point;

			var acPoint = activitySpinner.Center;
			acPoint.X = backUIView.Frame.Width / 2;
			activitySpinner.Center =acPoint;

			var labelRect = uiLabel.Frame;
			labelRect.Width = backUIView.Frame.Width;
			uiLabel.Frame = labelRect;
		}

		private int GetTextWidth ()
		{
			// A failed measurement counts as width 0, so the panel falls back to the 120 minimum.
			try{ 
				CGSize size = UIStringDrawing.StringSize (uiLabel.Text, uiLabel.Font);
				return (int)size.Width;
			}catch{ 
				return 0;
			}
		}	
	}
}
