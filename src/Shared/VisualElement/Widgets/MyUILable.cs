/*
 * UILabel subclass that backs the shared text view. It is set up as a centred, touchable label
 * that shortens long text in the middle, and it reports every touch phase to its owning text view
 * with the position in label coordinates. A single flag switches between one-line and
 * unlimited-line layout. It filters which image views may be added as subviews. It also exposes
 * text, colour and font through pass-through properties that the text view sets directly.
 */
using System;
using CoreGraphics;
using UIKit;

namespace Shared
{
    internal class MyUILable : UILabel
    {
        [Weak]
        TextView textView;

        /// <summary>
        /// Backing field for IsMoreLines; only the setter keeps it in step with Lines.
        /// </summary>
        bool isMoreLines;

        public bool IsMoreLines {
            get { return isMoreLines; }
            set
            {
                isMoreLines = value;
                // Lines = 0 lets UIKit wrap onto as many lines as needed. Lines = 1 keeps a single
                // line, where the middle truncation set in the constructor applies.
                if (isMoreLines)
                {
                    Lines = 0;
                }
                else
                {
                    Lines = 1;
                }
            }
        }

        public MyUILable(TextView textView)
        {
            this.textView = textView;
            LineBreakMode = UILineBreakMode.MiddleTruncation;
            // UILabel ignores touches by default; without this the Touches overrides below would
            // never fire.
            UserInteractionEnabled = true;
            TextAlignment = UITextAlignment.Center;
        }

        public override void TouchesBegan(Foundation.NSSet touches, UIEvent evt)
        {
            textView?.TouchEvent(EventActions.Down, (touches.AnyObject as UITouch).LocationInView(this));
        }

        public override void TouchesMoved(Foundation.NSSet touches, UIEvent evt)
        {
            textView?.TouchEvent(EventActions.Move, (touches.AnyObject as UITouch).LocationInView(this));
        }

        public override void TouchesEnded(Foundation.NSSet touches, UIEvent evt)
        {
            textView?.TouchEvent(EventActions.Up, (touches.AnyObject as UITouch).LocationInView(this));
        }

        public override void TouchesCancelled(Foundation.NSSet touches, UIEvent evt)
        {
            textView?.TouchEvent(EventActions.Cancel, (touches.AnyObject as UITouch).LocationInView(this));
        }

        public override void AddSubview(UIView view)
        {
            // Drops plain UIImageView instances unless their Tag is int.MinValue. Subclasses of
            // UIImageView fail the exact type check and are always added.
            if (view.GetType() == typeof(UIImageView) && view.Tag != int.MinValue)
                return;
            base.AddSubview(view);
        }
        public new string Text
        {
            set
            {
                base.Text = value;
            }
            get
            {
                return base.Text;
            }
        }
        public new UIColor TextColor
        {
            set
            {
                base.TextColor = value;
            }
            get
            {
                return base.TextColor;
            }
        }

        /// <summary>
        /// Despite the name, this holds a font, not a size. TextView builds a system font from a
        /// point size and reads PointSize back.
        /// </summary>
        public new UIFont TextSize
        {
            set
            {
                base.Font = value;
            }
            get
            {
                return base.Font;
            }
        }
    }
}
