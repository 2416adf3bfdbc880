/*
 * A button that opens a bottom sheet of choices: on release it builds a full-screen, slightly
 * transparent UIScrollView listing the AdapterStr entries as 40-point rows and slides it up from
 * below the screen. Tapping a row slides the sheet away, stores that row through CurrentRow (which
 * copies the entry into the button's Text) and then raises SelectedItemChanged with the row index.
 * A tap recognizer on the sheet itself also slides it away. A new sheet is built on every release,
 * so AdapterStr changes show up the next time it opens.
 */
using CoreGraphics;
using CoreAnimation;
using Foundation;
using System;
using UIKit;
using System.Linq;

namespace Shared
{
    public class Spinner : Button
    {
        /// <summary>
        /// Index into AdapterStr of the selected entry; it is changed only through the
        /// range-checked CurrentRow setter.
        /// </summary>
        private int currentRow = 0;
        public Spinner()
        {
            TextColor = 0xFF007AFF;
            BorderWidth = 1;
            Radius = 10;
            // Runs on every release of the button and builds a new sheet each time rather than
            // reusing one.
            MouseUpEventHandler += (a, b) =>
            {
                // With a null or empty list the release does nothing and no sheet appears.
                if (AdapterStr == null || AdapterStr.Length <= 0)
                {
                    return;
                }
                var Content = new UIScrollView();
                Content.BackgroundColor = UIColor.Clear;
                var frame = Content.Frame;
                frame.Width = Application.CurrentWidth;
                frame.Height = Application.CurrentHeight;
                Content.Frame = frame;
                Content.Alpha = 0.94f;
                Content.AddGestureRecognizer(new UITapGestureRecognizer(() =>
                {
                    RemoteFromSuperview(Content);
                }));

                // Row height in points; the scrollable content is one row per entry, so 5 entries
                // give 200 points.
                int height = 40;
                var contentSize = Content.ContentSize;
                contentSize.Width = Application.CurrentWidth;
                contentSize.Height = height * AdapterStr.Length;
                Content.ContentSize = contentSize;
                // CGSize is a struct, so ContentSize has already taken its copy; the local is
                // reused as the 20x20 corner radii for the rounded masks below.
                contentSize.Width = 20;
                contentSize.Height = 20;
                
                for (int i = 0; i < AdapterStr.Length; i++)
                {
                    var button = new UIButton();
                    var touchFrame = button.Frame;
                    // Rows stack upward from the bottom of the taller of screen and content. On a
                    // 600-point screen with 3 entries this gives max(600, 120) = 600, so row 0
                    // sits at 560, row 1 at 520 and row 2 at 480.
                    touchFrame.Y = (int)Math.Max(Content.Frame.Height, Content.ContentSize.Height) - height * (i + 1);
                    touchFrame.Width = Content.Frame.Width;
                    touchFrame.Height = height;
                    button.Frame = touchFrame;
                    button.SetTitle(AdapterStr[i], UIControlState.Normal);
                    button.SetTitleColor(new UIColor(0.42745098f, 0.42745098f, 0.44705883f, 1), UIControlState.Normal);
                    button.BackgroundColor = UIColor.White;
                    // The row index travels in Tag and is read back in the touch handler.
                    button.Tag = i;
                    button.TouchUpInside += (object sender, EventArgs ee) =>
                    {
                        RemoteFromSuperview(Content);
                        // CurrentRow is set before the event fires, so handlers already see the
                        // new Text.
                        CurrentRow = (int)button.Tag;
                        SelectedItemChanged?.Invoke(this, (int)button.Tag);
                    };
                    Content.AddSubview(button);
                    // The last entry is the topmost row and gets rounded top corners; with a
                    // single entry only this branch runs.
                    if (i == AdapterStr.Length - 1)
                    {
                        var maskPath = UIBezierPath.FromRoundedRect(button.Bounds, UIRectCorner.TopLeft | UIRectCorner.TopRight, contentSize);
                        var masklayer = new CAShapeLayer();
                        masklayer.Frame = button.Bounds;
                        masklayer.Path = maskPath.CGPath;
                        button.Layer.Mask = masklayer;
                    }
                    else
                    {
                        // Rows other than the topmost get a 1-point separator line along their top
                        // edge.
                        var view = new UIView();
                        var viewFrame = view.Frame;
                        viewFrame.Y = button.Frame.Y;
                        viewFrame.Width = Application.CurrentWidth;
                        viewFrame.Height = 1;
                        view.Frame = viewFrame;
                        view.BackgroundColor = new UIColor(0.8666667f, 0.8666667f, 0.8666667f, 1);
                        Content.AddSubview(view);
                        // Row 0 is the bottom row and gets rounded bottom corners.
                        if (i == 0)
                        {
                            var maskPath = UIBezierPath.FromRoundedRect(button.Bounds, UIRectCorner.BottomLeft | UIRectCorner.BottomRight, contentSize);
                            var masklayer = new CAShapeLayer();
                            masklayer.Frame = button.Bounds;
                            masklayer.Path = maskPath.CGPath;
                            button.Layer.Mask = masklayer;
                        }
                    }
                }
                // The sheet starts one screen height down, fully off screen, before it is added to
                // the root view.
                var contentFrame = Content.Frame;
                contentFrame.Y = Application.CurrentHeight;
                Content.Frame = contentFrame;
                Application.RootFrameLayout.AddSubview(Content);

                // Slides the sheet to Y = 0 over 0.6 seconds; contentFrame is a captured struct
                // copy, so it is changed and then reassigned.
                UIView.AnimateNotify(0.6f, 0.01f, UIViewAnimationOptions.CurveLinear, () =>
                {
                    contentFrame.Y = 0;
                    Content.Frame = contentFrame;
                }, null);
            };
        }

        /// <summary>
        /// Slides the given sheet back below the screen; both the row buttons and the background
        /// tap use it.
        /// </summary>
        private void RemoteFromSuperview(UIScrollView uIScrollView)
        {
            UIView.AnimateNotify(0.6f, 0.01f, UIViewAnimationOptions.CurveLinear, () =>
            {
                var frame = uIScrollView.Frame;
                frame.Y = Application.CurrentHeight;
                uIScrollView.Frame = frame;
            }, (bool b) =>
            {
                // The sheet is detached only when the slide-out animation finishes; if the
                // animation is interrupted, the sheet stays in the hierarchy.
                if (b)
                {
                    uIScrollView.RemoveFromSuperview();
                }
            });
        }

        /// <summary>
        /// Runs the value back through CurrentRow's setter so Text is rebuilt from AdapterStr after
        /// the base refresh.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            CurrentRow = currentRow;
        }

        public int CurrentRow
        {
            get => currentRow;
            set
            {
                // A null list or an out-of-range index leaves both the row and Text unchanged. The
                // setter never raises SelectedItemChanged.
                if (AdapterStr == null || value < 0 || AdapterStr.Length <= value)
                {
                    return;
                }
                currentRow = value;
                Text = AdapterStr[value];
            }
        }

        public string[] AdapterStr { get; set; }


        /// <summary>
        /// Receives this spinner and the chosen row index, and is raised only by a tap on a row in
        /// the sheet.
        /// </summary>
        public Action<View, int> SelectedItemChanged;

    }
}
