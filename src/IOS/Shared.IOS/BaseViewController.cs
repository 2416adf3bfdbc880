/*
 * Once its view loads, the controller stores itself in a static field, adds a container view the
 * size of its own view, passes that container to Application.RootFrameLayout, and places a volume
 * view outside the visible area.
 */
using CoreGraphics;
using MediaPlayer;
using UIKit;

namespace Shared
{
    public class BaseViewController : UIViewController
    {
        public static MPVolumeView MPVolumeView { get; internal set; }
        public static BaseViewController Instance;
        public override void ViewDidLoad()
        {
            Instance = this;
            base.ViewDidLoad();
            // The size is read from View.Frame only once, here, and nothing in this class resizes
            // the container later.
            UIView rootFrameLayout = new UIView(new CGRect(0, 0, View.Frame.Width, View.Frame.Height));
            View.AddSubview(rootFrameLayout);
            Application.RootFrameLayout = rootFrameLayout;
            // The view has an origin of -100,-100 and zero size, so it is in the view hierarchy
            // but not on screen.
            MPVolumeView = new MPVolumeView(new CGRect(-100f, -100f, 0f, 0f))
            {
                Hidden = false
            };
            View.AddSubview(MPVolumeView);
        }

        public override void DidReceiveMemoryWarning()
        {
            base.DidReceiveMemoryWarning();
        }
    }
}
