/*
 * Wraps a UIKit alert view with an optional cancel button and an OK button, and reports which one
 * was tapped through ResultEventHandler as a bool: false for cancel, true for OK. Callers build
 * it, assign the handler, then call Show; the handler is read only when a button is clicked, so it
 * can be set after construction.
 */
using UIKit;
namespace Shared
{
    public class Alert
    {
        private UIAlertView myUIAlertView;
        private bool hasCancelButton;
        public System.Action<Alert, bool> ResultEventHandler;

        public Alert(string title, string message, string cancelButtonText, string okButtonText)
        {

            this.myUIAlertView = new UIAlertView
            {
                Title = title,
                Message = message
            };
            // Button indexes follow the order the buttons are added below. With a cancel button,
            // index 0 means cancel (false) and index 1 means OK (true). Without one, the OK button
            // sits at index 0, so index 0 reports true.
            this.myUIAlertView.Clicked += (object s, UIButtonEventArgs e) =>
            {
                if (this.ResultEventHandler != null)
                {
                    if (e.ButtonIndex == 0)
                    {
                        if (hasCancelButton)
                        {
                            this.ResultEventHandler(this, false);
                        }
                        else
                        {
                            this.ResultEventHandler(this, true);
                        }
                    }
                    else
                    {
                        if (e.ButtonIndex == 1)
                        {
                            this.ResultEventHandler(this, true);
                        }
                    }
                }
            };
            // The cancel button must be added before the OK button so that it takes index 0, which
            // the click handler above depends on.
            if (cancelButtonText != null)
            {
                this.myUIAlertView.AddButton(cancelButtonText);
                hasCancelButton = true;
            }
            this.myUIAlertView.AddButton(okButtonText);
        }

        public Alert(string title, string message, string okButtonText) : this(title, message, null, okButtonText)
        {
        }

        public void Show()
        {
            this.myUIAlertView.Show();
        }

        public void Dismiss()
        {
            if (myUIAlertView != null)
            {
                myUIAlertView.DismissWithClickedButtonIndex(0, false);
            }
        }
    }
}
