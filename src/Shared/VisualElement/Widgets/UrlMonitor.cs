/*
 * Polls a URL for an image using HTTP Basic credentials and shows each frame in its image view.
 * Start runs a background loop that downloads and decodes each image and hands it to the main
 * thread, and Stop ends the loop by clearing isStarted.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CoreGraphics;
using Foundation;
using UIKit;

namespace Shared
{
	/// <summary>
	/// 监控URL的类
	/// </summary>
	public class UrlMonitor:View
	{
		public bool isStarted;

		public string URL;

		public string UserName = "";
		public string Password = "";

		public UrlMonitor ()
		{
			uiView = new UIImageView () { Tag = int.MinValue };

		}
		public void Start ()
		{
			// The flag keeps a second Start from launching another loop; after Stop, the loop ends
			// once its current pass finishes.
			if (isStarted)
				return;
			isStarted = true;
			Task.Run (() => {
				while (isStarted)
				{
					Thread.Sleep (100);
					// Any failure, such as a null URL or a bad response, is swallowed, and the
					// loop tries again after the next 100 ms pause.
					try
					{
						using var webClient = new WebClient ();
						webClient.Headers.Add ("Accept-Encoding", "gzip, deflate");
						webClient.Headers.Add ("Authorization", "Basic " + Convert.ToBase64String (System.Text.Encoding.ASCII.GetBytes (UserName + ":" + Password)));
						var data = webClient.DownloadData (URL);
						var image = UIImage.LoadFromData (NSData.FromArray (data));
						Application.RunOnMainThread (() =>
						{
							try
							{
								var imageView = uiView as UIImageView;
								imageView.Image = rotate (image);
							}
							catch { }
						});
					}
					catch { }
				}
			});
		}
		public void Stop ()
		{
			isStarted = false;
		}

		UIImage rotate (UIImage image)
		{
			// On iPad frames are shown as received; elsewhere they are redrawn into a canvas with
			// width and height swapped.
			if (Application.IsPad)
				return image;
			var radians = 4.71238898038469;
			CGRect imgRect = new CGRect (0, 0, image.Size.Height, image.Size.Width);//重新绘制后，图片的尺寸信息；
			var m30 = -imgRect.Size.Height; var m31 = 0;

			var scaleX = imgRect.Size.Height / imgRect.Size.Width;
			var scaleY = imgRect.Size.Width / imgRect.Size.Height;
			UIGraphics.BeginImageContext (imgRect.Size);
			var canvasRef = UIGraphics.GetCurrentContext();
			canvasRef.TranslateCTM(0.0f, imgRect.Size.Height);//先将图片下移；
			canvasRef.ScaleCTM(1.0f, -1.0f);//再将图片沿着y轴翻转
			canvasRef.RotateCTM((nfloat)radians);//旋转270°；
			canvasRef.TranslateCTM(m30, m31);//再将图片平移到画布内；
			canvasRef.ScaleCTM(scaleX,scaleY);

			canvasRef.DrawImage(new CGRect(0,0,imgRect.Size.Width,imgRect.Size.Height), image.CGImage);//重新绘制图片；
			var rotateImage =  UIGraphics.GetImageFromCurrentImageContext();
			UIGraphics.EndImageContext();
			return rotateImage;
		}

	}
}
