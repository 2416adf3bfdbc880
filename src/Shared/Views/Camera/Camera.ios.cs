/*
 * Lets callers take a photo with the camera or pick one from the photo library, then hands back
 * the path of a JPEG saved under Application.RootPath, or null on cancel or failure. TakePicture
 * and SelectPicture store the file name, callback and crop flag in static fields, set the shared
 * picker's source and present it. On iPad, SelectPicture shows the library in a popover. The
 * nested delegate uprights the image, optionally crops it, encodes and saves it, then calls the
 * stored callback once and clears it. Because all state is static, a second request started before
 * the first finishes replaces the earlier callback and file name.
 */
using System;
using CoreGraphics;
using Foundation;
using UIKit;
using System.IO;

namespace Shared
{
    public static class Camera
    {
        static string _fileName;
        private static Action<string> _callback;
        /// <summary>
        /// One picker for the whole process, made in the static constructor with MyCameraDelegate
        /// attached; both entry points only change its source type before showing it.
        /// </summary>
        static readonly UIImagePickerController _picker;
        /// <summary>
        /// Set only for an iPad library pick; the delegate dismisses and clears it, so a later
        /// modal pick does not touch a popover that is already closed.
        /// </summary>
        static UIPopoverController _popoverController;


        /// <summary>
        /// Handles the picker's result for whichever request last set _callback; both outcomes
        /// close the picker and any popover before anything else.
        /// </summary>
        private class MyCameraDelegate : UIImagePickerControllerDelegate
        {
            public override void FinishedPickingMedia(UIImagePickerController picker, NSDictionary info)
            {
                picker.DismissModalViewController(true);
                _popoverController?.Dismiss(true);
                _popoverController = null;
                // Takes the unedited original from the info dictionary; rotateImage redraws it so
                // its pixel data matches its orientation before the crop reads its size.
                UIImage image = info.ValueForKey(new NSString("UIImagePickerControllerOriginalImage")) as UIImage;
                image = rotateImage(image);

                nint width = image.CGImage.Width;
                nint height = image.CGImage.Height;
                nfloat scale = (nfloat)width / height;
                // ts is the target width-to-height ratio. With IsZoom false it equals the image's
                // own ratio, so the else branch keeps the full frame (h = width / scale = height,
                // y = 0).
                nfloat ts = 1.7777778f;
                if (!IsZoom)
                    ts = scale;
                nfloat x = 0; nfloat y = 0; nfloat w = width; nfloat h = height;
                // Crops the centre to ratio ts: a wider source loses columns, a taller one loses
                // rows. Example: 4000x3000 gives scale 1.333, which is below 1.7777778, so h =
                // 4000 / 1.7777778 = 2250 and y = (3000 - 2250) / 2 = 375.
                if (ts < scale)
                {
                    w = height * ts;
                    x = (width - w) / 2;
                }
                else
                {
                    h = width / ts;
                    y = (height - h) / 2;
                }
                var croppedImage = UIImage.FromImage(image.CGImage.WithImageInRect(new CGRect(x, y, w, h)));
                string path = Path.Combine(Application.RootPath, _fileName);
                NSError error = null;
                // JPEG quality starts at 0.1 and rises in 0.1 steps while the encoding stays at or
                // below 204800 bytes. The loop keeps the first encoding above that size, or the
                // last one once quality reaches 1.
                float compress = 0.1f;
                var data = croppedImage.AsJPEG(compress);
                while (compress < 1)
                {
                    if (204800 < data.Length)
                        break;
                    compress += 0.1f;
                    data = croppedImage.AsJPEG(compress);
                }
                // A failed save reports null to the callback rather than a path to a file that was
                // not written.
                if (!data.Save(path, false, out error))
                {
                    RENVETOUtils.WriteLine("保存图片失");
                    path = null;
                }
                croppedImage.Dispose();
                // Cleared after the call so no later delegate event can report to a finished
                // request.
                _callback?.Invoke(path);
                _callback = null;
            }

            /// <summary>
            /// Cancel reports null, the same value as a failed save.
            /// </summary>
            public override void Canceled(UIImagePickerController picker)
            {
                picker.DismissModalViewController(true);
                _popoverController?.Dismiss(true);
                _popoverController = null;
                _callback?.Invoke(null);
                _callback = null;
            }

            /// <summary>
            /// Redraws aImage into a new context so the returned image's pixels are upright. The
            /// switch builds a transform for each orientation. For the four Left and Right cases,
            /// bounds swaps width and height because the picture turns a quarter turn. Any
            /// orientation not listed keeps the identity transform.
            /// </summary>
            UIImage rotateImage(UIImage aImage)
            {
                CGImage imgRef = aImage.CGImage;
                nint width = imgRef.Width;
                nint height = imgRef.Height;
                CGAffineTransform transform = CGAffineTransform.MakeIdentity();
                CGRect bounds = new CGRect(0, 0, (float)width, (float)height);
                nfloat scaleRatio = 1f;
                nfloat boundHeight;
                var orient = aImage.Orientation;

                switch (orient)
                {
                    case UIImageOrientation.Up:
                        transform = CGAffineTransform.MakeIdentity();//方向为Up不变
                        break;

                    case UIImageOrientation.UpMirrored:
                        transform = CGAffineTransform.MakeTranslation(width, 0.0f);
                        transform = CGAffineTransform.Scale(transform, -1.0f, 1.0f);//左右对称
                        break;

                    case UIImageOrientation.Down:
                        transform = CGAffineTransform.MakeTranslation(width, height);
                        transform = CGAffineTransform.Rotate(transform, (nfloat)Math.PI);//180度翻转
                        break;

                    case UIImageOrientation.DownMirrored:
                        transform = CGAffineTransform.MakeTranslation(0.0f, height);
                        transform = CGAffineTransform.Scale(transform, 1.0f, -1.0f);//上下对称
                        break;

                    case UIImageOrientation.LeftMirrored:
                        boundHeight = bounds.Height;
                        bounds.Height = bounds.Size.Width;
                        bounds.Width = boundHeight;
                        transform = CGAffineTransform.MakeTranslation(height, width);
                        transform = CGAffineTransform.Scale(transform, -1.0f, 1.0f);
                        transform = CGAffineTransform.Rotate(transform, (nfloat)(3.0 * Math.PI / 2.0));//调左
                        break;

                    case UIImageOrientation.Left:
                        boundHeight = bounds.Height;
                        bounds.Height = bounds.Width;
                        bounds.Width = boundHeight;
                        transform = CGAffineTransform.MakeTranslation(0.0f, width);
                        transform = CGAffineTransform.Rotate(transform, (nfloat)(3.0 * Math.PI / 2.0));//左
                        break;

                    case UIImageOrientation.RightMirrored:
                        boundHeight = bounds.Height;
                        bounds.Height = bounds.Width;
                        bounds.Width = boundHeight;
                        transform = CGAffineTransform.MakeScale(-1.0f, 1.0f);
                        transform = CGAffineTransform.Rotate(transform, (nfloat)(Math.PI / 2.0));//调右
                        break;

                    case UIImageOrientation.Right:
                        boundHeight = bounds.Height;
                        bounds.Height = bounds.Width;
                        bounds.Width = boundHeight;
                        transform = CGAffineTransform.MakeTranslation(height, 0.0f);
                        transform = CGAffineTransform.Rotate(transform, (nfloat)(Math.PI / 2.0));//右
                        break;
                }
                UIGraphics.BeginImageContext(bounds.Size);

                CGContext context = UIGraphics.GetCurrentContext();

                // Flips the context before the orientation transform is applied, because Core
                // Graphics draws with its origin at the bottom left. Left and Right mirror along
                // x; every other orientation flips along y.
                if (orient == UIImageOrientation.Right || orient == UIImageOrientation.Left)
                {
                    context.ScaleCTM(-scaleRatio, scaleRatio);
                    context.TranslateCTM(-height, 0);
                }
                else
                {
                    context.ScaleCTM(scaleRatio, -scaleRatio);
                    context.TranslateCTM(0, -height);
                }
                context.ConcatCTM(transform);
                UIGraphics.GetCurrentContext().DrawImage(new CGRect(0, 0, (float)width, (float)height), imgRef);
                var imgcopy = UIGraphics.GetImageFromCurrentImageContext();
                imgRef.Dispose();
                UIGraphics.EndImageContext();
                return imgcopy;
            }
        }



        static Camera()
        {
            _picker = new UIImagePickerController();
            _picker.Delegate = new MyCameraDelegate();

        }

        /// <summary>
        /// When true, FinishedPickingMedia crops to the 1.7777778 ratio; when false it keeps the
        /// whole frame.
        /// </summary>
        static bool IsZoom;

        /// <summary>
        /// Opens the camera. On iPad it first checks for a front camera and, if none is available,
        /// calls back with null at once and shows nothing.
        /// </summary>
        public static void TakePicture(Action<string> callback, string fileName, bool isZoom = true)
        {
            _fileName = fileName;
            _callback = callback;
            _picker.SourceType = UIImagePickerControllerSourceType.Camera;
            IsZoom = isZoom;
            if (UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Pad)
            {
                if (!UIImagePickerController.IsCameraDeviceAvailable(UIImagePickerControllerCameraDevice.Front))
                {
                    _callback?.Invoke(null);
                    _callback = null;
                    return;
                }
                _picker.ModalTransitionStyle = UIModalTransitionStyle.CrossDissolve;
                currentVC.PresentModalViewController(_picker, true);
            }
            else
            {
                currentVC.PresentModalViewController(_picker, true);
            }
        }


        /// <summary>
        /// Recomputed on every read from the key window's root controller, so the picker is
        /// presented from whatever is on screen at that moment.
        /// </summary>
        static UIViewController currentVC { get { return getCurrentVCFrom(UIApplication.SharedApplication.KeyWindow.RootViewController); } }

        /// <summary>
        /// Steps into at most one presented controller per level, then descends into a tab bar's
        /// selected controller or a navigation controller's visible one. The checks compare exact
        /// types, so subclasses of UITabBarController or UINavigationController are returned as
        /// they are, not descended into.
        /// </summary>
        static UIViewController getCurrentVCFrom(UIViewController rootVC)
        {
            UIViewController currentVC;
            if (rootVC.PresentedViewController != null)
            {
                rootVC = rootVC.PresentedViewController;
            }

            if (rootVC.GetType() == typeof(UITabBarController))
            {
                currentVC = getCurrentVCFrom((rootVC as UITabBarController).SelectedViewController);
            }
            else if (rootVC.GetType() == typeof(UINavigationController))
            {
                currentVC = getCurrentVCFrom((rootVC as UINavigationController).VisibleViewController);
            }
            else
            {
                currentVC = rootVC;
            }
            return currentVC;
        }
        /// <summary>
        /// 选择图片
        /// </summary>
        /// <param name="callback">返回文件路径</param>
        /// <param name="fileName">文件名</param>
        public static void SelectPicture(Action<string> callback, string fileName, bool isZoom = true)
        {
            _fileName = fileName;
            _callback = callback;
            _picker.SourceType = UIImagePickerControllerSourceType.PhotoLibrary;
            IsZoom = isZoom;
            // On iPad the library opens in a popover sized to Application.RootFrameLayout and
            // anchored to a fixed rect, queued on the main queue; elsewhere it is presented
            // modally, like TakePicture.
            if (UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Pad)
            {
                NSOperationQueue.MainQueue.AddOperation(() =>
                {
                    _picker.ModalTransitionStyle = UIModalTransitionStyle.CoverVertical;
                    _popoverController = new UIPopoverController(_picker)
                    {
                        PopoverContentSize = Application.RootFrameLayout.Frame.Size
                    };
                    _popoverController.PresentFromRect(new CGRect(95, 235, 300, 300), Application.RootFrameLayout, UIPopoverArrowDirection.Down | UIPopoverArrowDirection.Left, true);
                });
            }
            else
            {
                currentVC.PresentModalViewController(_picker, true);
            }
        }
    }
}
