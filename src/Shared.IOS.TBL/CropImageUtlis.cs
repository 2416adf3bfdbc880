/*
 * Shows an image picker for the camera or the photo library, crops the picked image from its
 * centre to the ratioX:ratioY shape, writes it as JPEG and reports the file path through the
 * callback. The constructor sets up and presents the picker at once. The nested picker delegate
 * holds the outer object weakly. On a pick, the delegate dismisses the picker, runs CropAndSave
 * and hands the resulting path to Finish; on cancel it hands null. Finish clears the stored
 * callback before invoking it, so the callback runs at most once per instance.
 */
using System;
using System.IO;
using CoreGraphics;
using Foundation;
using UIKit;

namespace Shared.IOS.TBL
{
    /// <summary>
    /// 拍照/从相册选择图片，按比例 ratioX:ratioY 从中间裁剪，保存为JPEG (Application.RootPath/fileName)，
    /// 回调文件路径，取消或失败回调null。
    /// </summary>
    public class CropImageUtlis : NSObject
    {
        /// <summary>
        /// A type equal to this value opens the camera; any other value opens the photo library.
        /// </summary>
        private const int TypeCamera = 101;

        private readonly string mFileName;
        private readonly int mRatioX;
        private readonly int mRatioY;
        private Action<NSString> mCallback;
        private readonly UIImagePickerController mPicker;

        public CropImageUtlis(UIViewController viewController, int type, string fileName, int ratioX, int ratioY, Action<NSString> callback)
        {
            mFileName = fileName;
            // A zero or negative ratio part falls back to 1, so the divisions in CropAndSave never
            // divide by zero; ratioX 0 with ratioY 3 gives a 1:3 crop.
            mRatioX = 0 < ratioX ? ratioX : 1;
            mRatioY = 0 < ratioY ? ratioY : 1;
            mCallback = callback;
            mPicker = new UIImagePickerController();
            mPicker.SourceType = type == TypeCamera ? UIImagePickerControllerSourceType.Camera : UIImagePickerControllerSourceType.PhotoLibrary;
            mPicker.Delegate = new CropImagePickerDelegate(this);
            viewController.PresentModalViewController(mPicker, true);
        }

        private void Finish(string path)
        {
            // Taking the callback and clearing the field before the call makes any later Finish a
            // no-op.
            var callback = mCallback;
            mCallback = null;
            callback?.Invoke(path == null ? null : new NSString(path));
        }

        /// <summary>
        /// 从中间裁剪成 ratioX:ratioY，保存后返回路径。
        /// </summary>
        private string CropAndSave(UIImage image)
        {
            CGImage cgImage = image.CGImage;
            nfloat width = cgImage.Width;
            nfloat height = cgImage.Height;
            // 竖拍的照片像素是横的，比例要反过来
            bool isRotated = image.Orientation == UIImageOrientation.Left || image.Orientation == UIImageOrientation.Right
                || image.Orientation == UIImageOrientation.LeftMirrored || image.Orientation == UIImageOrientation.RightMirrored;
            nfloat ratio = isRotated ? (nfloat)mRatioY / mRatioX : (nfloat)mRatioX / mRatioY;
            nfloat w = width;
            nfloat h = height;
            // The side that is too long for the ratio is cut down and the other is kept: a
            // 4000x3000 image at 1:1 has ratio 1 < 1.333, so w becomes 3000, h stays 3000, and the
            // rect starts at x = (4000 - 3000) / 2 = 500.
            if (ratio < width / height)
            {
                w = height * ratio;
            }
            else
            {
                h = width / ratio;
            }
            // The new image keeps the source orientation at scale 1, so the cropped pixels still
            // display the way the original did.
            var cropImage = UIImage.FromImage(cgImage.WithImageInRect(new CGRect((width - w) / 2, (height - h) / 2, w, h)), 1, image.Orientation);
            string path = Path.Combine(Application.RootPath, mFileName);
            NSError error;
            // JPEG quality is 0.8; a failed write returns null, so the callback then gets null as
            // on cancel.
            bool saved = cropImage.AsJPEG(0.8f).Save(path, false, out error);
            cropImage.Dispose();
            return saved ? path : null;
        }

        private class CropImagePickerDelegate : UIImagePickerControllerDelegate
        {
            [Weak] private CropImageUtlis mCropImageUtlis;

            public CropImagePickerDelegate(CropImageUtlis cropImageUtlis)
            {
                mCropImageUtlis = cropImageUtlis;
            }

            public override void FinishedPickingMedia(UIImagePickerController picker, NSDictionary info)
            {
                picker.DismissModalViewController(true);
                // The uncropped original is read under the picker's standard info key; a missing
                // or non-image value skips cropping and reports null.
                var image = info.ValueForKey(new NSString("UIImagePickerControllerOriginalImage")) as UIImage;
                mCropImageUtlis.Finish(image == null ? null : mCropImageUtlis.CropAndSave(image));
            }

            public override void Canceled(UIImagePickerController picker)
            {
                picker.DismissModalViewController(true);
                mCropImageUtlis.Finish(null);
            }
        }
    }
}
