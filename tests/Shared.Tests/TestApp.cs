using System;
using System.IO;
using System.Threading;
using CoreGraphics;
using Foundation;
using UIKit;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Shared.Tests
{
    /// <summary>The app as the example joins it: a window with the library's BaseViewController.</summary>
    public class TestAppDelegate : BaseApplicationDelegate
    {
        public static int RestartCount;

        public override UIWindow Window { get; set; }

        public override bool FinishedLaunching(UIApplication application, NSDictionary launchOptions)
        {
            base.FinishedLaunching(application, launchOptions);
            Window = new UIWindow(UIScreen.MainScreen.Bounds);
            Window.RootViewController = new BaseViewController();
            Window.MakeKeyAndVisible();
            return true;
        }

        /// <summary>
        /// This override only counts its calls in RestartCount.
        /// </summary>
        public override void setRENVETORootViewController()
        {
            RestartCount++;
        }
    }

    static class TestApp
    {
        static UIApplication app;

        /// <summary>Launches the app once through the stand-in host, and gives an empty main page.</summary>
        public static FrameLayout Start()
        {
            // The app is launched once per process and reused by every test; RemoveAll clears what
            // earlier tests left on the page. Tests share this state, so the assembly turns off
            // test parallelization.
            if (app == null)
                app = UIApplication.Launch(typeof(TestAppDelegate).FullName);
            Application.MainPage.RemoveAll();
            return Application.MainPage;
        }

        /// <summary>
        /// Invariant formatting keeps a '.' decimal point in every culture, so 12.5 is sent as
        /// "12.5", never "12,5".
        /// </summary>
        public static void Touch(string phase, double x, double y) => app.KeyWindow.SendTouchLine(FormattableString.Invariant($"{phase} {x} {y}"));

        public static void Tap(double x, double y)
        {
            Touch("down", x, y);
            Touch("up", x, y);
        }

        /// <summary>A drag in steps, as a finger moves.</summary>
        public static void Drag(double x1, double y1, double x2, double y2, int steps = 5, bool release = true)
        {
            Touch("down", x1, y1);
            // Each move lands on step i of steps along the line, so the last move is always the
            // end point. Drag(0, 0, 10, 20) moves through (2,4), (4,8) … (10,20). With steps ≤ 0
            // no move is sent.
            for (int i = 1; i <= steps; i++)
                Touch("move", x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps);
            // With release false the finger stays down, so a test can go on holding it.
            if (release)
                Touch("up", x2, y2);
        }

        /// <summary>Lets the main loop run (timers, animation completions) for a while.</summary>
        public static void Run(double seconds) => NSRunLoop.Main.RunUntil(NSDate.FromTimeIntervalSinceNow(seconds));

        /// <summary>Runs the main loop until the condition holds or the time is up.</summary>
        public static bool RunUntil(Func<bool> condition, double seconds = 5)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            // The deadline uses the wall clock, and the condition is checked again after it. A
            // change made in the last run still counts.
            while (!condition() && DateTime.UtcNow < end)
                Run(0.02);
            return condition();
        }
    }

    /// <summary>A fresh app process (its HOME set by the test): launches as the host does, writes a file with FileUtils, prints RootPath.</summary>
    static class Program
    {
        static void Main(string[] args)
        {
            UIApplication.Launch(typeof(TestAppDelegate).FullName);
            // args[0] is the file path and must be given.
            Shared.IO.FileUtils.WriteFileByBytes(args[0], new byte[] { 1 });
            Console.WriteLine(Application.RootPath);
            Console.WriteLine(NSSearchPath.GetDirectories(NSSearchPathDirectory.MusicDirectory, NSSearchPathDomain.User)[0]);
        }
    }
}
