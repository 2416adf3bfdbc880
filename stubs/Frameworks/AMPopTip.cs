// Stand-in for AMPopTip (the third-party popover library, bound in namespace Shared; see the binding definition
// src/Shared.O2O.IOS/Libraries/AMPopTip/AMPopTip.cs): a text bubble shown beside a frame in a view, which hides
// itself after a duration or when tapped (Shared.Tip shows it). Nothing is drawn: the bubble is its frame, its
// colour and a label holding the text.
using System;
using CoreGraphics;
using Foundation;
using UIKit;

namespace Shared
{
	public class AMPopTip : UIView
	{
		// The stand-in's own geometry, in points.
		const float FontSize = 14;
		const float Padding = 6;
		const float ArrowSize = 8;

		readonly UILabel label;
		int shown; // counts shows and hides, so an earlier show's timer does not hide a later show

		AMPopTip()
		{
			label = new UILabel
			{
				Font = UIFont.SystemFontOfSize(FontSize),
				TextColor = UIColor.White,
				Lines = 0,
			};
			AddSubview(label);
		}

		public static AMPopTip PopTip() => new AMPopTip();

		/// <summary>The bubble's colour.</summary>
		public UIColor PopoverColor { get; set; } = new UIColor(0.2f, 0.2f, 0.2f, 1);

		/// <summary>The tip is shown in a view.</summary>
		public bool IsVisible { get; private set; }

		/// <summary>
		/// Shows the text in a bubble at most maxWidth wide (no limit but the view's width when 0), inside the view,
		/// beside fromFrame (in the view's coordinates) on the side the direction names (Up: above, Down: below,
		/// Left, Right; None: centred on it), kept inside the view; hides it after duration seconds when duration > 0.
		/// The direction is the library's AMPopTipDirection, declared by the app's code (src/Shared/Types.cs), which
		/// this assembly cannot see: it is read by its member name.
		/// </summary>
		public void ShowText(string text, Enum direction, nfloat maxWidth, UIView inView, CGRect fromFrame, double duration)
		{
			if (inView == null)
				throw new ArgumentNullException(nameof(inView));
			var side = direction?.ToString() ?? "None";
			var bounds = inView.Bounds;

			nfloat textLimit = maxWidth > 0 ? maxWidth : bounds.Width;
			if (bounds.Width > 0)
				textLimit = (nfloat)Math.Min((double)textLimit, (double)(bounds.Width - 2 * Padding));
			var textSize = MeasureText(text ?? "", FontSize, textLimit);
			nfloat bubbleW = textSize.Width + 2 * Padding, bubbleH = textSize.Height + 2 * Padding;

			bool vertical = side == "Up" || side == "Down";
			bool horizontal = side == "Left" || side == "Right";
			nfloat w = bubbleW + (horizontal ? ArrowSize : 0);
			nfloat h = bubbleH + (vertical ? ArrowSize : 0);
			nfloat x, y;
			switch (side)
			{
				case "Up":
					x = fromFrame.GetMidX() - w / 2;
					y = fromFrame.Y - h;
					break;
				case "Down":
					x = fromFrame.GetMidX() - w / 2;
					y = fromFrame.Bottom;
					break;
				case "Left":
					x = fromFrame.X - w;
					y = fromFrame.GetMidY() - h / 2;
					break;
				case "Right":
					x = fromFrame.Right;
					y = fromFrame.GetMidY() - h / 2;
					break;
				default:
					x = fromFrame.GetMidX() - w / 2;
					y = fromFrame.GetMidY() - h / 2;
					break;
			}
			// Kept inside the view along the side it slides on.
			if (!horizontal)
				x = Clamp(x, bounds.X, bounds.Right - w);
			if (!vertical)
				y = Clamp(y, bounds.Y, bounds.Bottom - h);

			Frame = new CGRect(x, y, w, h);
			label.Text = text;
			label.Frame = new CGRect(
				(side == "Right" ? ArrowSize : 0) + Padding,
				(side == "Down" ? ArrowSize : 0) + Padding,
				textSize.Width, textSize.Height);
			Hidden = false;
			inView.AddSubview(this);
			IsVisible = true;

			int show = ++shown;
			if (duration > 0)
				MainLoop.RunLater(duration, () =>
				{
					if (show == shown)
						Dismiss();
				});
		}

		// Tapping the tip dismisses it; the touch does not reach the views under it.
		public override void TouchesBegan(NSSet touches, UIEvent evt) { }
		public override void TouchesMoved(NSSet touches, UIEvent evt) { }
		public override void TouchesCancelled(NSSet touches, UIEvent evt) { }
		public override void TouchesEnded(NSSet touches, UIEvent evt) => Dismiss();

		void Dismiss()
		{
			shown++;
			RemoveFromSuperview();
			IsVisible = false;
		}

		static nfloat Clamp(nfloat value, nfloat min, nfloat max) => max < min ? min : value < min ? min : value > max ? max : value;

		/// <summary>The text's size at the font size, wrapped at the width: wide (CJK) characters take the font size,
		/// others about half of it; lines are 1.2 font sizes high.</summary>
		static CGSize MeasureText(string text, nfloat fontSize, nfloat maxWidth)
		{
			double limit = Math.Max((double)maxWidth, (double)fontSize);
			double widest = 0;
			int lines = 0;
			foreach (var paragraph in text.Split('\n'))
			{
				double width = 0;
				int paragraphLines = 1;
				foreach (var c in paragraph)
				{
					// This is an estimate from character codes, not font metrics, so sizes differ
					// from what the library measures with UIKit.
					double cw = c >= 0x1100 ? (double)fontSize : 0.55 * (double)fontSize;
					if (width + cw > limit && width > 0)
					{
						paragraphLines++;
						widest = Math.Max(widest, width);
						width = 0;
					}
					width += cw;
				}
				widest = Math.Max(widest, width);
				lines += paragraphLines;
			}
			return new CGSize(Math.Ceiling(widest), Math.Ceiling(lines * 1.2 * (double)fontSize));
		}
	}
}
