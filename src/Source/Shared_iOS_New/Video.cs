/*
 * Wraps a plain UIKit view: the constructor creates a UIView with a fixed 1024 by 1024 frame and
 * stores it in the inherited view slot, while URL just holds a string.
 */
using UIKit;
namespace Shared
{
    public class Video : View
    {
        /// <summary>
        /// Reads and writes the inherited uiView member, so assigning here replaces the view held
        /// by the base class.
        /// </summary>
        private UIView playUIView
        {
            get => uiView;
            set => uiView = value;
        }

        string url;
        public Video() : base()
        {
            this.playUIView = new UIView();
            playUIView.Frame = new CoreGraphics.CGRect(0, 0, 1024, 1024);
        }

        public void init()
        {
        }

        public void Start()
        {
        }

        public string URL { get => url; set => url = value; }

        public void Stop()
        {
        }
    }
}
