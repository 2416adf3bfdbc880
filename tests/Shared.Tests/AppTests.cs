/*
 * Runs the shared app layer through the UIKit test host and covers several areas: launching a test
 * delegate, replaying lifecycle and push-token callbacks, sizing the root page and the
 * screen-scaling helpers, main-thread dispatch, network detection, soft-input focus and the colour
 * and restart utilities. Each test sets static hooks on the delegate classes, Application or
 * Volume before the event that fires them, then asserts on the values those hooks captured. Most
 * tests begin with TestApp.Start, and the view-controller and focus tests measure the page it
 * returns.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using AVFoundation;
using CoreGraphics;
using CoreLocation;
using Foundation;
using UIKit;
using Xunit;

namespace Shared.Tests
{
    public class AppTests
    {
        [Fact]
        public void LaunchRegistersPushStartsServicesAndReportsLocation()
        {
            UIApplication launchedWith = null;
            // The hook has to be in place before Launch, because launching calls it; the captured
            // application is then compared with the one Launch returns.
            BaseApplicationDelegate.FinishedLaunchingAction = (app, options) => launchedWith = app;
            double lon = 0, lat = 0;
            // The callback receives longitude first and latitude second. The location below is
            // built as (31.2, 121.5), latitude then longitude, and the asserts expect lon 121.5
            // and lat 31.2.
            Application.LocationAction = (x, y) => { lon = x; lat = y; };

            var application = UIApplication.Launch(typeof(TestAppDelegate).FullName);

            Assert.Same(application, launchedWith);
            Assert.True(application.IsRegisteredForRemoteNotifications);
            Assert.Equal(UIUserNotificationType.Alert | UIUserNotificationType.Badge | UIUserNotificationType.Sound, application.CurrentUserNotificationSettings.Types);
            Assert.True(AVAudioSession.SharedInstance().IsActive);
            // The server comes up without blocking launch, so RunUntil polls until a TCP listener
            // on Server.Port exists; a single check straight after launch could run before it
            // starts.
            Assert.True(TestApp.RunUntil(() => IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Any(e => e.Port == com.renveto.on.Server.Port)));

            // A positive result shows that at least one location manager received the update and
            // passed it to LocationAction.
            Assert.True(CLLocationManager.UpdateAllLocations(new CLLocation(31.2, 121.5)) > 0);
            Assert.Equal(121.5, lon);
            Assert.Equal(31.2, lat);

            int volume = -1;
            com.renveto.on.Volume.VolumeChange = v => volume = v;
            // The system volume arrives as the string "0.35" in the notification's user info and
            // is reported to VolumeChange as the whole number 35.
            NSNotificationCenter.DefaultCenter.PostNotificationName("AVSystemController_SystemVolumeDidChangeNotification", null,
                NSDictionary.FromObjectsAndKeys(new object[] { "Audio/Video", "0.35" }, new object[] { "AVSystemController_AudioCategoryNotificationParameter", "AVSystemController_AudioVolumeNotificationParameter" }));
            Assert.Equal(35, volume);
        }

        [Fact]
        public void LifecycleHooksAndDeviceToken()
        {
            TestApp.Start();
            var app = UIApplication.SharedApplication;
            var appDelegate = (BaseApplicationDelegate)app.Delegate;
            // Each hook appends a word, so the final string records both that every hook fired and
            // the order in which they fired.
            var calls = "";
            BaseApplicationDelegate.OnResignActivationAction = a => calls += "resign ";
            BaseApplicationDelegate.DidEnterBackgroundAction = a => calls += "background ";
            BaseApplicationDelegate.WillEnterForegroundAction = a => calls += "foreground ";
            BaseApplicationDelegate.OnActivatedAction = a => calls += "activated ";
            BaseApplicationDelegate.WillTerminateAction = a => calls += "terminate";
            string token = null;
            BaseApplicationDelegate.DeviceTokenAction = t => token = t;

            appDelegate.OnResignActivation(app);
            appDelegate.DidEnterBackground(app);
            appDelegate.WillEnterForeground(app);
            appDelegate.OnActivated(app);
            appDelegate.WillTerminate(app);
            // The token is expected as two lowercase hex digits per byte with leading zeros kept:
            // 0x0a, 0xff, 0x00, 0x42 gives "0aff0042". It is both passed to DeviceTokenAction and
            // stored in user defaults under PushDeviceToken.
            appDelegate.RegisteredForRemoteNotifications(app, NSData.FromArray(new byte[] { 0x0a, 0xff, 0x00, 0x42 }));

            Assert.Equal("resign background foreground activated terminate", calls);
            Assert.Equal("0aff0042", token);
            Assert.Equal("0aff0042", NSUserDefaults.StandardUserDefaults.StringForKey("PushDeviceToken"));
        }

        [Fact]
        public void RenvetoOnDelegateLaunchesAndTurnsTokenIntoHex()
        {
            var app = UIApplication.SharedApplication;
            // This delegate is built directly rather than through Launch, so FinishedLaunching is
            // called by hand with null options and must still return true.
            var appDelegate = new BaseApplicationDelegateForRenvetoOn();
            bool launched = false;
            BaseApplicationDelegateForRenvetoOn.FinishedLaunchingAction = (a, o) => launched = true;
            string activated = null, token = null;
            BaseApplicationDelegateForRenvetoOn.OnActivatedAction = a => activated = "yes";
            BaseApplicationDelegateForRenvetoOn.DeviceTokenAction = t => token = t;
            double lat = 0;
            Application.LocationAction = (x, y) => lat = y;

            Assert.True(appDelegate.FinishedLaunching(app, null));
            appDelegate.OnActivated(app);
            appDelegate.RegisteredForRemoteNotifications(app, NSData.FromArray(new byte[] { 0xde, 0xad, 0xbe, 0xef, 0x01 }));
            CLLocationManager.UpdateAllLocations(new CLLocation(22.5, 114.1));

            Assert.True(launched);
            Assert.Equal("yes", activated);
            Assert.Equal("deadbeef01", token);
            Assert.Equal("deadbeef01", NSUserDefaults.StandardUserDefaults.StringForKey("PushDeviceToken"));
            // A 32-byte token of the values 0 to 31 must give the full 64-character string
            // "000102…1f", and it replaces the previous token.
            appDelegate.RegisteredForRemoteNotifications(app, NSData.FromArray(Enumerable.Range(0, 32).Select(i => (byte)i).ToArray()));
            Assert.Equal(string.Concat(Enumerable.Range(0, 32).Select(i => i.ToString("x2"))), token);
            Assert.Equal(22.5, lat);
        }

        [Fact]
        public void ViewControllerSetsUpMainPageAndScaling()
        {
            var page = TestApp.Start();
            var screen = UIScreen.MainScreen.Bounds;

            // The page fills the screen bounds, truncated to whole points.
            Assert.Equal((int)screen.Width, page.Width);
            Assert.Equal((int)screen.Height, page.Height);
            Assert.Same(BaseViewController.Instance.View, Application.RootFrameLayout.Superview);
            Assert.Contains(BaseViewController.MPVolumeView, BaseViewController.Instance.View.Subviews);
            Assert.Same(BaseViewController.Instance, Application.currentVC);
            // Scaling is measured against a 1920 by 1136 design. For example, on a 375-wide screen
            // the ratio is 1920/375 = 5.12 and 960/5.12 = 187.5, truncated to 187. GetMinReal
            // divides by the smaller of the two ratios, and GetMinRealAverage divides by their
            // mean.
            Assert.Equal((int)(960 / (1920f / screen.Width)), Application.GetRealWidth(960));
            Assert.Equal((int)(568 / (1136f / screen.Height)), Application.GetRealHeight(568));
            Assert.Equal((int)(100 / Math.Min(1920f / screen.Width, 1136f / screen.Height)), Application.GetMinReal(100));
            Assert.Equal((int)(100 / ((1920f / screen.Width + 1136f / screen.Height) / 2)), Application.GetMinRealAverage(100));
            Assert.Equal(10.0, Application.PhoneType);
        }

        [Fact]
        public void RunOnMainThreadFromBackgroundRunsTheAction()
        {
            TestApp.Start();
            int mainThread = Thread.CurrentThread.ManagedThreadId, ranOn = -1;
            // Called from the main thread, the action has already run by the time RunOnMainThread
            // returns, because ranOn is checked immediately.
            Application.RunOnMainThread(() => ranOn = Thread.CurrentThread.ManagedThreadId);
            Assert.Equal(mainThread, ranOn);

            var done = new ManualResetEventSlim();
            // From a worker thread the action must still reach the main thread; the 5-second wait
            // bounds the test if it never does.
            new Thread(() => Application.RunOnMainThread(done.Set)).Start();
            Assert.True(done.Wait(5000));
        }

        [Fact]
        public void IsWifiFollowsThisMachinesNetwork()
        {
            // The expected value is whether any interface is up, is not loopback and has an IPv4
            // unicast address.
            var hasNetwork = NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up
                && n.NetworkInterfaceType != NetworkInterfaceType.Loopback
                && n.GetIPProperties().UnicastAddresses.Any(a => a.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork));
            Assert.Equal(hasNetwork, Application.IsWifi);
        }

        [Fact]
        public void HideSoftInputTakesFocusFromTheEditText()
        {
            var page = TestApp.Start();
            var edit = new EditText { X = 10, Y = 10, Width = 200, Height = 40 };
            page.AddChidren(edit);
            bool? focus = null;
            edit.FoucsChanged = (v, e) => focus = e.Focus;

            // The point (50, 30) lies inside the field, which spans 10–210 by 10–50.
            TestApp.Tap(50, 30);
            Assert.True(edit.Foucs);
            Assert.True(focus);

            // HideSoftInput both clears the field's focus and raises FoucsChanged with false.
            Application.HideSoftInput();
            Assert.False(edit.Foucs);
            Assert.False(focus);
        }

        [Fact]
        public void UtilsColorAndRestart()
        {
            TestApp.Start();
            // The value is read as ARGB: alpha 0x80 = 128, red 0xFF = 255, green 0x40 = 64, blue
            // 0x20 = 32. GetRGBA returns fractions from 0 to 1, so each is scaled by 255 and
            // rounded before comparing.
            var color = RENVETOUtils.GetUIColorWithUint(0x80FF4020);
            color.GetRGBA(out var r, out var g, out var b, out var a);
            Assert.Equal(new[] { 255, 64, 32, 128 }, new[] { r, g, b, a }.Select(v => (int)Math.Round((double)v * 255)).ToArray());

            // The test delegate counts restarts, so one RestartApp call must raise the count by
            // exactly one.
            var before = TestAppDelegate.RestartCount;
            RENVETOUtils.RestartApp();
            Assert.Equal(before + 1, TestAppDelegate.RestartCount);
        }
    }
}
