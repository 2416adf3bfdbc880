// Stand-in for UIKit's images and image contexts, handed on to SkiaSharp; and for the image picker the user picks a photo with.
using System;
using System.Collections.Generic;
using System.IO;
using CoreGraphics;
using Foundation;
using SkiaSharp;

namespace UIKit
{
	/// <summary>
	/// Images are SkiaSharp bitmaps inside CGImage; UIGraphics keeps a per-thread stack of bitmap
	/// contexts that UIImage.Draw and UIBezierPath.AddClip draw into, and the picker and popover
	/// act only when the host calls them.
	/// </summary>
	public enum UIImageOrientation { Up, Down, Left, Right, UpMirrored, DownMirrored, LeftMirrored, RightMirrored }

	public class UIImage : NSObject
	{
		public UIImage(CGImage image) : this(image, UIImageOrientation.Up) { }
		UIImage(CGImage image, UIImageOrientation orientation) { CGImage = image; Orientation = orientation; }

		public CGImage CGImage { get; }
		public UIImageOrientation Orientation { get; }
		public CGSize Size => Orientation >= UIImageOrientation.Left && Orientation <= UIImageOrientation.Right || Orientation >= UIImageOrientation.LeftMirrored
			? new CGSize(CGImage.Height, CGImage.Width) : new CGSize(CGImage.Width, CGImage.Height);

		public static UIImage FromFile(string filename) => filename != null && File.Exists(filename) ? LoadFromData(NSData.FromFile(filename)) : null;

		public static UIImage LoadFromData(NSData data)
		{
			if (data == null)
				return null;
			// data that is no image gives no image, as on iOS
			using (var codec = SKCodec.Create(SKData.CreateCopy(data.ToArray())))
				return codec == null ? null : new UIImage(new CGImage(SKBitmap.Decode(codec)));
		}

		public static UIImage FromImage(CGImage image) => image == null ? null : new UIImage(image);
		/// <summary>
		/// The scale is ignored in this stub, so Size stays in pixels, while UIKit divides the
		/// image's size by its scale.
		/// </summary>
		public static UIImage FromImage(CGImage image, nfloat scale, UIImageOrientation orientation) => image == null ? null : new UIImage(image, orientation);

		public NSData AsJPEG() => AsJPEG(1);
		public NSData AsJPEG(nfloat compressionQuality) => Encode(SKEncodedImageFormat.Jpeg, (int)Math.Round((double)compressionQuality * 100));
		public NSData AsPNG() => Encode(SKEncodedImageFormat.Png, 100);

		NSData Encode(SKEncodedImageFormat format, int quality)
		{
			using var image = SKImage.FromBitmap(CGImage.Bitmap);
			using var data = image.Encode(format, quality);
			return data == null ? null : NSData.FromArray(data.ToArray());
		}

		/// <summary>Draws upright in UIKit's coordinates of the current image context.</summary>
		public void Draw(CGRect rect)
		{
			var context = UIGraphics.GetCurrentContext();
			if (context == null)
				return;
			// Orientation is ignored here, so a Left or Right image is drawn as stored, unlike
			// UIKit, which draws it upright.
			context.Canvas.DrawBitmap(CGImage.Bitmap, CGContext.ToSK(rect));
		}

		public void Draw(CGPoint point) => Draw(new CGRect(point, Size));
	}

	public static class UIGraphics
	{
		[ThreadStatic] static Stack<(SKBitmap bitmap, CGContext context)> contexts;
		internal static UIColor CurrentColor;

		public static void BeginImageContext(CGSize size) => BeginImageContextWithOptions(size, false, 1);

		public static void BeginImageContextWithOptions(CGSize size, bool opaque, nfloat scale)
		{
			// Opaque and scale are ignored in this stub, so the bitmap has one pixel per point,
			// whereas UIKit multiplies the size by the scale.
			var bitmap = new SKBitmap(Math.Max(1, (int)Math.Ceiling((double)size.Width)), Math.Max(1, (int)Math.Ceiling((double)size.Height)), SKColorType.Rgba8888, SKAlphaType.Premul);
			bitmap.Erase(SKColors.Transparent);
			(contexts ??= new Stack<(SKBitmap, CGContext)>()).Push((bitmap, new CGContext(new SKCanvas(bitmap), bitmap.Height, true)));
		}

		public static CGContext GetCurrentContext() => contexts != null && contexts.Count > 0 ? contexts.Peek().context : null;

		public static UIImage GetImageFromCurrentImageContext()
		{
			if (contexts == null || contexts.Count == 0)
				return null;
			var (bitmap, context) = contexts.Peek();
			context.Canvas.Flush();
			return new UIImage(new CGImage(bitmap.Copy()));
		}

		public static void EndImageContext()
		{
			if (contexts != null && contexts.Count > 0)
				contexts.Pop().context.Canvas.Dispose();
		}
	}

	public class UIBezierPath : NSObject
	{
		readonly CGPath path = new CGPath();

		public static UIBezierPath FromRoundedRect(CGRect rect, nfloat cornerRadius)
		{
			var p = new UIBezierPath();
			p.path.Path.AddRoundRect(CGContext.ToSK(rect), (float)cornerRadius, (float)cornerRadius);
			return p;
		}

		public static UIBezierPath FromRoundedRect(CGRect rect, UIRectCorner corners, CGSize radii)
		{
			var p = new UIBezierPath();
			var r = new SKRoundRect();
			SKPoint Radius(UIRectCorner c) => corners.HasFlag(c) ? new SKPoint((float)radii.Width, (float)radii.Height) : SKPoint.Empty;
			r.SetRectRadii(CGContext.ToSK(rect), new[] { Radius(UIRectCorner.TopLeft), Radius(UIRectCorner.TopRight), Radius(UIRectCorner.BottomRight), Radius(UIRectCorner.BottomLeft) });
			p.path.Path.AddRoundRect(r);
			return p;
		}

		public CGPath CGPath => path;

		public void AddClip() => UIGraphics.GetCurrentContext()?.Canvas.ClipPath(path.Path, SKClipOperation.Intersect, true);
	}

	public static class UIStringDrawing
	{
		/// <summary>An estimate of the text's size: no font engine here, so each character takes 0.6 of the point size.</summary>
		public static CGSize StringSize(this string str, UIFont font)
		{
			var size = (double)(font?.PointSize ?? 17);
			return new CGSize(Math.Ceiling((str ?? "").Length * size * 0.6), Math.Ceiling(size * 1.2));
		}
	}

	public enum UIImagePickerControllerSourceType { PhotoLibrary, Camera, SavedPhotosAlbum }
	public enum UIImagePickerControllerCameraDevice { Rear, Front }

	public class UIImagePickerMediaPickedEventArgs : EventArgs
	{
		public UIImagePickerMediaPickedEventArgs(NSDictionary info) { Info = info; }
		public NSDictionary Info { get; }
		public UIImage OriginalImage => Info?.ObjectForKey(UIImagePickerController.OriginalImage) as UIImage;
	}

	public class UIImagePickerControllerDelegate : NSObject
	{
		public virtual void FinishedPickingMedia(UIImagePickerController picker, NSDictionary info) { }
		public virtual void Canceled(UIImagePickerController picker) { }
	}

	/// <summary>The user's pick (or cancel) comes from the host through PickImage and Cancel.</summary>
	public class UIImagePickerController : UINavigationController
	{
		public static readonly NSString OriginalImage = new NSString("UIImagePickerControllerOriginalImage");
		/// <summary>The stand-in phone has a camera at the back only.</summary>
		public static bool IsCameraDeviceAvailable(UIImagePickerControllerCameraDevice cameraDevice) => cameraDevice == UIImagePickerControllerCameraDevice.Rear;

		public event EventHandler<UIImagePickerMediaPickedEventArgs> FinishedPickingMedia;
		public event EventHandler Canceled;
		public UIImagePickerControllerSourceType SourceType { get; set; }
		public NSObject Delegate { get; set; }

		public void PickImage(UIImage image)
		{
			var info = new NSDictionary(OriginalImage, image);
			if (Delegate is UIImagePickerControllerDelegate d)
				d.FinishedPickingMedia(this, info);
			FinishedPickingMedia?.Invoke(this, new UIImagePickerMediaPickedEventArgs(info));
		}

		public void Cancel()
		{
			if (Delegate is UIImagePickerControllerDelegate d)
				d.Canceled(this);
			Canceled?.Invoke(this, EventArgs.Empty);
		}
	}

	public enum UIPopoverArrowDirection : ulong { Up = 1, Down = 2, Left = 4, Right = 8, Any = 15 }

	public class UIPopoverController : NSObject
	{
		public UIPopoverController(UIViewController contentViewController) { ContentViewController = contentViewController; }
		public UIViewController ContentViewController { get; }
		public bool PopoverVisible { get; private set; }
		public CGSize PopoverContentSize { get; set; }
		public void PresentFromRect(CGRect rect, UIView view, UIPopoverArrowDirection arrowDirections, bool animated)
		{
			PopoverVisible = true;
			// Rect, view and arrow directions are ignored: this stub presents the content modally
			// from the key window's root controller, whereas UIKit shows a popover pointing at the
			// rect.
			UIApplication.SharedApplication.KeyWindow?.RootViewController?.PresentViewController(ContentViewController, animated, null);
		}
		public void Dismiss(bool animated)
		{
			PopoverVisible = false;
			ContentViewController.DismissViewController(animated, null);
		}
	}
}
