/*
 * Draws a vertical linear gradient over a rectangle and passes touches on to its owning View.
 * GradientMaskView is the cross-platform side: it keeps the colors as packed uints, converts them
 * to CGColor through RENVETOUtils.GetUIColorWithUint, and hands them to a nested GradientButton, a
 * UIView stored in the base class's uiView slot. Position, size and visibility setters forward to
 * that UIView. Each color or visibility change marks it for redraw, so Draw repaints from the
 * latest values. The constructor applies a four-color default before any caller sets colors.
 */
using System;
using UIKit;
using CoreGraphics;
using Foundation;

namespace Shared
{
    public class GradientMaskView : View
    {
        private GradientButton mGradientButton 
        {
            get { return uiView as GradientButton; }
            set { uiView = value; }
        }

        /// <summary>
        /// Default stops, converted once in the constructor; later assignments through
        /// GradientColors replace this array.
        /// </summary>
        uint[] mGradientColors = new uint[]
        {
            0x00000000,
            0x40000000,
            0x80000000,
            0xCC000000
        };
        public GradientMaskView()
        {
            // Must come before SetGradientColors, which writes into the GradientButton through
            // mGradientButton.
            mGradientButton = new GradientButton(this);
            SetGradientColors(mGradientColors);
        }

        /// <summary>
        /// Each position or size setter stores its value and then resends the frame built from all
        /// four current values.
        /// </summary>
        void RefreshFrame()
        {
            (uiView as GradientButton).InitWithFrameArc(new CoreGraphics.CGRect(X, Y, Width, Height));
        }

        public override int Width
        {
            get
            {
                return base.Width;
            }
            set
            {
                base.Width = value;
                RefreshFrame();
            }
        }

        public override int Height
        {
            get
            {
                return base.Height;
            }
            set
            {
                base.Height = value;
                RefreshFrame();
            }
        }

        public override int X
        {
            get
            {
                return base.X;
            }
            set
            {
                base.X = value;
                RefreshFrame();
            }
        }

        public override int Y
        {
            get
            {
                return base.Y;
            }
            set
            {
                base.Y = value;
                RefreshFrame();
            }
        }

        public bool IsShow
        {
            get { return mGradientButton.IsShow; }
            set
            {
                mGradientButton.IsShow = value;
            }
        }

        public uint[] GradientColors
        {
            get
            {
                return mGradientColors;
            }
            set
            {
                // The field takes the new array even when it is null or empty, while
                // SetGradientColors then leaves the drawn colors as they were.
                mGradientColors = value;
                SetGradientColors(mGradientColors);
            }
        }

        private void SetGradientColors(uint[] colors)
        {
            // Null or empty input is ignored, keeping the colors already on the GradientButton.
            if (colors == null || colors.Length == 0)
            {
                return;
            }
            CGColor[] mCGColors = new CGColor[colors.Length];
            for (int i = 0; i < colors.Length; i++)
            {
                mCGColors[i] = RENVETOUtils.GetUIColorWithUint(colors[i]).CGColor;
            }
            mGradientButton.GradientColors = mCGColors;
        }

        public class GradientButton : UIView
        {
            /// <summary>
            /// Weak, so this UIView does not keep its owning View alive.
            /// </summary>
            [Weak]
            View view;
            public void InitWithFrameArc(CGRect mCGRect)
            {
                Frame = mCGRect;
            }

            bool isShow = true;
            /// <summary>
            /// The public field and the GradientColors property share this array; writing the field
            /// directly does not request a redraw.
            /// </summary>
            public CGColor[] mGradientColors = new CGColor[] { UIColor.Clear.CGColor };

            public GradientButton(View view)
            {
                this.view = view;
            }

            public bool IsShow
            {
                get { return isShow; }
                set
                {
                    isShow = value;
                    // Requests a redraw so that hiding or showing takes effect on the next Draw.
                    SetNeedsDisplay();
                }
            }


            public override void Draw(CGRect rect)
            {
                base.Draw(rect);
                // When hidden, only base.Draw runs and no gradient is painted.
                if (!isShow)
                {
                    return;
                }
                CGContext context = UIGraphics.GetCurrentContext();
                if (context == null)
                {
                    return;
                }
                context.SaveState();
                DrawWithGradient(context, rect);
                context.RestoreState();
            }

            private void DrawWithGradient(CGContext ctx, CGRect rect)
            {
                var rgb = CGColorSpace.CreateDeviceRGB();
                // With no locations array, the colors are spaced evenly between the start point
                // and the end point.
                var gradient = new CGGradient(rgb, mGradientColors);
                rgb.Dispose();
                ctx.Clip();

                // Start and end share rect.X, so the gradient runs straight down, with the first
                // color at rect.Top and the last at rect.Bottom.
                ctx.DrawLinearGradient(gradient,
                    new CGPoint(rect.X, rect.Top),
                    new CGPoint(rect.X, rect.Bottom),
                    0
                );

                gradient.Dispose();
                gradient = null;
                ctx.RestoreState();
                ctx.SaveState();
            }

            public CGColor[] GradientColors
            {
                get
                {
                    return mGradientColors;
                }
                set
                {
                    mGradientColors = value;
                    SetNeedsDisplay();
                }
            }


            public override void TouchesBegan(NSSet touches, UIEvent evt)
            {
                // Each touch phase is sent with one touch's position in this view's coordinates.
                // With several touches, only the one returned by AnyObject is reported, and
                // nothing is sent when view is null.
                view?.TouchEvent(EventActions.Down, ((touches.AnyObject as UITouch).LocationInView(this)));
            }

            public override void TouchesMoved(NSSet touches, UIEvent evt)
            {
                view?.TouchEvent(EventActions.Move, ((touches.AnyObject as UITouch).LocationInView(this)));
            }

            public override void TouchesEnded(NSSet touches, UIEvent evt)
            {
                view?.TouchEvent(EventActions.Up, ((touches.AnyObject as UITouch).LocationInView(this)));
            }
            public override void TouchesCancelled(NSSet touches, UIEvent evt)
            {
                view?.TouchEvent(EventActions.Cancel, ((touches.AnyObject as UITouch).LocationInView(this)));
            }
        }
    }
}
