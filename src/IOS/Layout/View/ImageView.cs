/*
 * Wraps a UIButton-backed image view for the shared View layer. An image comes either from raw
 * bytes or from a file path resolved by IO.FileUtils.GetImageFilePath, and bytes take precedence
 * whenever they are set. The path setter always records the requested path in tempImagePath first.
 * Refresh and the ImageBytes setter replay it from there, so a path assigned while IsCanRefresh is
 * false is applied later. Touches on the button are forwarded to the owning View.
 */
using System;
using CoreGraphics;
using UIKit;

namespace Shared
{
    public class ImageView : View
    {
        internal string imagePath;
        internal string tempImagePath;

        MyImageView myImageView
        {
            get
            {
                return uiView as MyImageView;
            }
            set
            {
                uiView = value;
            }
        }

        public ImageView()
            : base()
        {
            myImageView = new MyImageView(this);
        }

        public string ImagePath
        {
            get
            {
                return imagePath;
            }
            set
            {
                // Recorded before any early return so that Refresh and the ImageBytes setter can
                // replay the latest request.
                tempImagePath = value;
                if (!IsCanRefresh) return;
                if(imageBytes != null)
                {
                    myImageView.SetBackgroundImage(UIImage.LoadFromData(Foundation.NSData.FromArray(imageBytes)), UIControlState.Normal);
                    return;
                }

                // Compares against the last path actually shown, so assigning the same path twice
                // skips the file reload; imagePath is not updated while bytes are being shown.
                if (ImagePath == value) return;
                imagePath = value;
                myImageView.SetBackgroundImage(UIImage.FromFile(IO.FileUtils.GetImageFilePath(imagePath)), UIControlState.Normal);
            }
        }

        byte[] imageBytes;
        public byte[] ImageBytes
        {
            get
            {
                return imageBytes;
            }

            set
            {
                imageBytes = value;
                if (imageBytes == null) imagePath = null; //清空图片数据后，重新加载路径的图片
                // Replays the last requested path: with bytes set this shows them, and with null
                // it reloads the file image because imagePath was just cleared, which defeats the
                // equality check in the ImagePath setter.
                ImagePath = tempImagePath;
            }
        }

        public override void Refresh()
        {
            base.Refresh();
            ImagePath = tempImagePath;
        }
    }

    /// <summary>
    /// Reports only one touch from the set (AnyObject), in the button's own coordinates; the weak
    /// reference keeps the button from holding the View alive.
    /// </summary>
    class MyImageView : UIButton
    {
        [Weak]
        View view;
        public MyImageView(View view)
        {
            this.view = view;
        }

        public override void TouchesBegan(Foundation.NSSet touches, UIEvent evt)
        {
            view?.TouchEvent(EventActions.Down, (touches.AnyObject as UITouch).LocationInView(this));
        }

        public override void TouchesMoved(Foundation.NSSet touches, UIEvent evt)
        {
            view?.TouchEvent(EventActions.Move, (touches.AnyObject as UITouch).LocationInView(this));
        }
        public override void TouchesEnded(Foundation.NSSet touches, UIEvent evt)
        {
            view?.TouchEvent(EventActions.Up, (touches.AnyObject as UITouch).LocationInView(this));
        }

        public override void TouchesCancelled(Foundation.NSSet touches, UIEvent evt)
        {
            view?.TouchEvent(EventActions.Cancel, (touches.AnyObject as UITouch).LocationInView(this));
        }
    }
}
