/*
 * Shows a colour image and reports the RGB colour under the user's finger. The inner image view
 * forwards every touch to the picker's TouchEvent. For down, move and up it also samples the
 * touched pixel and raises ColorChaged with three bytes.
 */
using System;
using CoreGraphics;
using UIKit;

namespace Shared
{
	public class ColorPicker : View
	{
		string colorImagePath;
		public Action<View, byte[]> ColorChaged;

		public ColorPicker ()
		{
			myUIImageView = new MyUIImageView (this);
		}
		public override void Refresh ()
		{
			base.Refresh ();
		}

		public string ColorImagePath
		{
			set
			{
				colorImagePath = value;
				myUIImageView.Image = UIKit.UIImage.FromFile (Shared.IO.FileUtils.GetImageFilePath (colorImagePath));
			}
			get
			{
				return colorImagePath;
			}
		}

		MyUIImageView myUIImageView
		{
			set
			{
				uiView = value;
			}
			get
			{
				return uiView as MyUIImageView;
			}
		}

		class MyUIImageView : UIImageView
		{
			/// <summary>
			/// Held weakly, which is why every call into the picker is null-conditional.
			/// </summary>
			[Weak]
			ColorPicker colorPicker;

			public MyUIImageView (ColorPicker colorPicker)
			{
				this.colorPicker = colorPicker;
				UserInteractionEnabled = true;
			}

			public override void TouchesBegan (Foundation.NSSet touches, UIEvent evt)
			{
				colorPicker?.TouchEvent (EventActions.Down, (touches.AnyObject as UITouch).LocationInView(this));
				colorChaged (colorAtPixel ((touches.AnyObject as UITouch).LocationInView(this)));
			}

			public override void TouchesMoved (Foundation.NSSet touches, UIEvent evt)
			{
				colorPicker?.TouchEvent (EventActions.Move, (touches.AnyObject as UITouch).LocationInView(this));
				colorChaged (colorAtPixel ((touches.AnyObject as UITouch).LocationInView(this)));
			}

			public override void TouchesEnded (Foundation.NSSet touches, UIEvent evt)
			{
				colorPicker?.TouchEvent (EventActions.Up, (touches.AnyObject as UITouch).LocationInView(this));
				colorChaged (colorAtPixel ((touches.AnyObject as UITouch).LocationInView(this)));
			}

			public override void TouchesCancelled (Foundation.NSSet touches, UIEvent evt)
			{
				colorPicker?.TouchEvent (EventActions.Cancel, (touches.AnyObject as UITouch).LocationInView(this));
			}

			void colorChaged (UIColor uiColor)
			{
				nfloat red, green, blue, alpha;
				uiColor.GetRGBA (out red, out green,out blue, out alpha);
				// Pure black is never reported. A fully transparent pixel also reads as 0,0,0 in
				// the premultiplied bitmap, so it is skipped as well.
				if (red == 0 && green == 0 && blue == 0)
					return;
				colorPicker?.ColorChaged?.Invoke (colorPicker, new [] { (byte)(red * 255), (byte)(green * 255), (byte)(blue * 255) });
			}

			UIColor colorAtPixel (CGPoint point)
			{
				// Maps the touch from view points to image units; a 200-wide frame over a 400-wide
				// image turns x = 50 into 100. Only the upper edge is clamped.
				int x = (int)(point.X * Image.Size.Width/Frame.Width);
				int y = (int)(point.Y * Image.Size.Height/Frame.Height);
				if (Image.Size.Width < x)
					x = (int)Image.Size.Width;
				if (Image.Size.Height < y)
					y = (int)Image.Size.Height;
				var cgImage = Image.CGImage;
				var colorSpace = CGColorSpace.CreateDeviceRGB();
				int bytesPerPixel = 4;
				int bitsPerComponent = 8;
				var rawData = new byte[4];
				// A 1x1 RGBA bitmap. Translating by -x and y - height puts the wanted pixel on its
				// only cell, and the y term turns the top-down touch row into Core Graphics'
				// bottom-up row. Copy mode writes the pixel instead of blending it with the empty
				// buffer.
				var bitmapContext = new CGBitmapContext(rawData, 1, 1, bitsPerComponent, bytesPerPixel, colorSpace, CGBitmapFlags.ByteOrder32Big | CGBitmapFlags.PremultipliedLast);
				bitmapContext.SetBlendMode(CGBlendMode.Copy);
				bitmapContext.TranslateCTM(-x, y - Image.Size.Height);
				bitmapContext.DrawImage(new CGRect(0,0,Image.Size.Width,Image.Size.Height), cgImage);
				bitmapContext.Dispose ();
				colorSpace.Dispose ();
				
				float red = rawData[0] / 255.0f;
				float green = rawData[1] / 255.0f;
				float blue = rawData[2] / 255.0f;
				float alpha = rawData[3] / 255.0f;
				return UIColor.FromRGBA (red, green, blue, alpha);
			}

		}
	}
}
