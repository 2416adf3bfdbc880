/*
 * Starts a camera capture or a photo-library pick followed by a crop at the given aspect ratio,
 * and hands the saved result path to the caller's callback. Both entry points build a
 * CropImageUtlis with the current view controller and a source type, and keep it in one static
 * field until its completion clears it.
 */
using Foundation;
using System;
using Shared.IOS.TBL;

namespace Shared
{
    public static class CropImage
    {
        /// <summary>
        /// Holds the active helper so it stays referenced while the user works; a new call replaces
        /// any earlier one.
        /// </summary>
        private static CropImageUtlis mCropImageUtlis;
        internal static readonly int TypeCamera = 101;
        internal static readonly int TypePicture = 102;

        /// <summary>
        /// 拍摄照片。
        /// </summary>
        /// <param name="OutputYSize"></param>
        /// <param name="callback"></param>
        public static void TakePicture(Action<string> callback, string fileName, int mRATIO_X = 1, int mRATIO_Y = 1, int OutputYSize = 200)
        {
            //这个OutputYSize IOS没有用
            mCropImageUtlis = new CropImageUtlis(Application.currentVC, TypeCamera, fileName, mRATIO_X, mRATIO_Y,
                (NSString obj) =>
                {
                    // A null or empty path is reported as null, so callers test only for null.
                    if (obj != null && obj.Length > 0)
                    {
                        callback?.Invoke(obj);
                    }
                    else
                    {
                        callback?.Invoke(null);
                    }

                    // Releases the helper once it has reported its result.
                    mCropImageUtlis = null;
                });
        }

        /// <summary>
        /// 从相册选择图片。
        /// </summary>
        /// <param name="mRATIO_X"></param>
        /// <param name="mRATIO_Y"></param>
        /// <param name="OutputYSize"></param>
        /// <param name="callback"></param>
        public static void SelectPicture(Action<string> callback, string fileName, int mRATIO_X = 1, int mRATIO_Y = 1, int OutputYSize = 200)
        {
            //这个OutputYSize iOS没有用
            mCropImageUtlis = new CropImageUtlis(Application.currentVC, TypePicture, fileName, mRATIO_X, mRATIO_Y,
                (NSString obj) =>
                {
                    if (obj != null && obj.Length > 0)
                    {
                        callback?.Invoke(obj);
                    }
                    else
                    {
                        callback?.Invoke(null);
                    }

                    mCropImageUtlis = null;
                });
        }
    }
}
