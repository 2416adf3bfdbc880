using System;
using System.Diagnostics;
using CoreGraphics;
using Shared.IOS.TBL;
using UIKit;

namespace Shared
{
    public class RENVETOUtils
    {
        public static int RectCornerTopLeft = 1 << 0;
        public static int RectCornerTopRight = 1 << 1;
        public static int RectCornerBottomLeft = 1 << 2;
        public static int RectCornerBottomRight = 1 << 3;

        public static void WriteLine(object mes)
        {
#if DEBUG
            Debug.WriteLine("InOut:" + mes);
#endif
        }

        /// <summary>
        /// 重启APP。
        /// </summary>
        public static void RestartApp()
        {
            ((BaseApplicationDelegate)UIApplication.SharedApplication.Delegate).setRENVETORootViewController();
        }


        /// <summary>
        /// 获取UIColor。
        /// </summary>
        /// <param name="uintColor"></param>
        /// <returns></returns>
        public static UIColor GetUIColorWithUint(uint uintColor)
        {
            var mClB = uintColor % 256;
            var mClG = uintColor / 256 % 256;
            var mClR = uintColor / 256 / 256 % 256;
            var mClA = uintColor / 256 / 256 / 256 % 256;
            return UIColor.FromRGBA((byte) mClR, (byte) mClG, (byte) mClB, (byte) mClA);
        }

        public static UIImage createQRCode(string url, int size = 500)
        {
            return null;
        }
    }
}
