/*
 * Keeps process-wide UI state for the iOS app: the root view and its size, a design-size scaling
 * scheme, the main thread id and the file root path. Assigning RootFrameLayout records the calling
 * thread as the main thread, stores the screen size that every scale property divides by, and
 * builds MainPage. For this reason it has to be assigned on the UI thread before RunOnMainThread
 * or any GetReal/GetMin method is used. Sizes given in 1920×1136 design units are divided by the
 * design-to-screen ratio to get screen units.
 */
using System;
using CoreGraphics;
using System.Threading;
using Foundation;
using UIKit;
using System.Dynamic;
using Xamarin.Essentials;

namespace Shared
{
    public static class Application
    {
        /// <summary>
        /// 是否启用Gps监听
        /// </summary>
        public static bool IsGpsEnable = true;
        /// <summary>
        /// 当前Gps的模式
        /// </summary>
        public static GpsUseMode CurrentGpsUseMode = GpsUseMode.WhenInUse;
        public enum GpsUseMode
        {
            //
            // 摘要:
            //     <para tool="javadoc-to-mdoc">
            //     始终使用定位</para>
            Always,
            //
            // 摘要:
            //     <para tool="javadoc-to-mdoc">
            //     使用定位时</para>
            WhenInUse,

        }
        /// <summary>
        /// 手机机型
        /// </summary>
        public static double PhoneType
        {
            // Takes the major number from the device model string, for example "iPhone10,3"
            // becomes "10" and then 10. It returns 1 when the model is null or the leading part
            // does not parse, such as "iPad8,1", which keeps the "iPad" prefix.
            get
            {
                var model = DeviceInfo.Model;
                if (model == null)
                {
                    return 1;
                }
                var type = model.Replace("iPhone", "").Split(',')[0];
                double number = 1;
                if (!double.TryParse(type, out number))
                {
                    number = 1;
                }
                return number;

            }
        }

        public static int CurrentWidth;
        public static int CurrentHeight;
        public static int FontSize = 18;
        private static int mainThreadId;
        public static bool IsUsePingFang = false;
        public static string Skin;
        public static readonly Device DeviceType = Device.Ios;
        static UIView rootFrameLayout;
        public static int DesignWidth = 1920;
        public static int DesignHeight = 1136;

        /// <summary>
        /// Converts a design height into a screen height, for example 100 with DesignHeight 1136
        /// and CurrentHeight 568 gives a scale of 2 and a result of 50. Before RootFrameLayout is
        /// set, CurrentHeight is 0, so the scale is infinite and the result is 0.
        /// </summary>
        public static int GetRealHeight(int height)
        {
            return ((int)(height / HeightScale));
        }
        public static int GetRealWidth(int width)
        {
            return ((int)(width / WidthScale));
        }

        public static void HideSoftInput()
        {
            if (EditText.Instance != null)
            {
                EditText.Instance.Foucs = false;
            }
        }

        /// <summary>
        /// Scales by the smaller of the two ratios, so the result fits both axes. For example, with
        /// a width scale of 2.0 and a height scale of 1.5, GetMinReal(90) divides by 1.5 and
        /// returns 60.
        /// </summary>
        public static int GetMinReal(int widthOrHeight)
        {
            return ((int)(widthOrHeight / MinScale));
        }
        /// <summary>
        /// Scales by the mean of the two ratios. For example, with scales of 2.0 and 1.5 the
        /// divisor is 1.75, so 70 becomes 40.
        /// </summary>
        public static int GetMinRealAverage(int widthOrHeight)
        {
            return ((int)(widthOrHeight / AverageScale));
        }
        /// <summary>
        /// Compares against the thread id captured in the RootFrameLayout setter. On that thread
        /// the action runs at once and synchronously; on any other thread it is queued through the
        /// root view.
        /// </summary>
        public static void RunOnMainThread(Action action)
        {
            if (Thread.CurrentThread.ManagedThreadId == mainThreadId)
            {
                action.Invoke();
            }
            else
            {
                RootFrameLayout.InvokeOnMainThread(action);
            }
        }

        public static bool IsWifi
        {
            get
            {
                return MyReachability.InternetConnectionStatus() == MyNetworkStatus.ReachableViaWiFiNetwork;
            }
        }

        public static float WidthScale
        {
            get
            {
                return DesignWidth * 1f / CurrentWidth;
            }
        }
        public static float HeightScale
        {
            get
            {
                return DesignHeight * 1f / CurrentHeight;
            }

        }

        public static float MinScale
        {
            get
            {
                return WidthScale < HeightScale ? WidthScale : HeightScale;
            }
        }
        public static float AverageScale
        {
            get
            {
                return (WidthScale + HeightScale) / 2;
            }
        }

        public static FrameLayout MainPage
        {
            get; private set;
        }
        public static UIView RootFrameLayout
        {
            get
            {
                return rootFrameLayout;
            }
            set
            {
                // The thread doing this assignment becomes the thread that RunOnMainThread treats
                // as the main one.
                mainThreadId = Thread.CurrentThread.ManagedThreadId;
                rootFrameLayout = value;
                // Width and height are cut to int here, and every scale property divides by these
                // values.
                CurrentWidth = (int)value.Frame.Width;
                RENVETOUtils.WriteLine("3========" + CurrentWidth.ToString());
                CurrentHeight = (int)value.Frame.Height;
                MainPage = new FrameLayout(value) { Width = (int)value.Frame.Width, Height = (int)value.Frame.Height, Parent = new RootView { Width = (int)value.Frame.Width, Height = (int)value.Frame.Height } };
                MainPage.Refresh();
            }
        }

        public static string RootPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/";
        /// <summary>
        /// 手机文件夹协议
        /// </summary>
        public static string RootPathImage
        {
            get
            {
                return RootPath + "Phone/";
            }
        }
        public static bool IsPad
        {
            get
            {
                return false;
            }
        }
        public static Action<double, double> LocationAction;

        public static UIViewController currentVC
        {
            get
            {
                return getCurrentVCFrom(UIApplication.SharedApplication.KeyWindow.RootViewController);
            }
        }
        /// <summary>
        /// Walks down from the root: it follows one presented controller, then recurses into the
        /// selected tab or the visible navigation controller. The exact GetType checks mean
        /// subclasses of UITabBarController or UINavigationController are returned as they are, not
        /// descended into.
        /// </summary>
        static UIViewController getCurrentVCFrom(UIViewController rootVC)
        {
            if (rootVC.PresentedViewController != null)
            {
                rootVC = rootVC.PresentedViewController;
            }
            UIViewController currentVC;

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
    }
}
