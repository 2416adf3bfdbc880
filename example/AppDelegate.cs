/*
 * Starts the example app. After the base delegate's launch work, it opens a full-screen window
 * whose root is a BaseViewController. It then adds a title text view, a button and a seek bar to
 * Shared.Application.MainPage and logs the current screen size. Button taps and seek-bar changes
 * are only printed to the console.
 */
using System;
using Foundation;
using Shared;
using UIKit;

namespace Example
{
    /// <summary>
    /// A minimal app: a window with the library's BaseViewController and one short page of its controls.
    /// </summary>
    public class AppDelegate : BaseApplicationDelegate
    {
        public override UIWindow Window { get; set; }

        public override bool FinishedLaunching(UIApplication application, NSDictionary launchOptions)
        {
            base.FinishedLaunching(application, launchOptions);
            Window = new UIWindow(UIScreen.MainScreen.Bounds);
            Window.RootViewController = new BaseViewController();
            Window.MakeKeyAndVisible();

            // Frames are absolute: the title covers x 20 to 355 and y 40 to 80, so the button at y
            // 100 sits below it.
            var title = new TextView { X = 20, Y = 40, Width = 335, Height = 40, Text = "Shared example" };
            Shared.Application.MainPage.AddChidren(title);

            var button = new Button { X = 20, Y = 100, Width = 150, Height = 50, Text = "Tap me" };
            button.MouseUpEventHandler += (sender, e) => Console.WriteLine("Button tapped at " + e.X + "," + e.Y);
            Shared.Application.MainPage.AddChidren(button);

            var seekBar = new HorizontalSeekBar { X = 20, Y = 200, Width = 300, Height = 40, Max = 100 };
            seekBar.ProgressChanged += (sender, progress) => Console.WriteLine("Seek bar progress " + progress);
            Shared.Application.MainPage.AddChidren(seekBar);

            Console.WriteLine("Example started: " + Shared.Application.CurrentWidth + "x" + Shared.Application.CurrentHeight);
            return true;
        }

        public override void WillTerminate(UIApplication application)
        {
            base.WillTerminate(application);
            Console.WriteLine("Example ended");
        }
    }
}
