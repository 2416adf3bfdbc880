// Stand-in for UIKit's controls and simple views: they keep their texts, fonts, colours, images and values,
// and raise their events from the touches (or the keyboard input) the host delivers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CoreGraphics;
using Foundation;

namespace UIKit
{
	public enum UITextAlignment { Left, Center, Right, Justified, Natural }
	public enum UILineBreakMode { WordWrap, CharacterWrap, Clip, HeadTruncation, TailTruncation, MiddleTruncation }
	[Flags] public enum UIControlState : ulong { Normal = 0, Highlighted = 1, Disabled = 2, Selected = 4 }
	public enum UIControlContentVerticalAlignment { Center, Top, Bottom, Fill }
	public enum UIControlContentHorizontalAlignment { Center, Left, Right, Fill }
	public enum UIKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, Url, NumberPad, PhonePad }
	public enum UIActivityIndicatorViewStyle { WhiteLarge, White, Gray }
	public enum UIDatePickerMode { Time, Date, DateAndTime, CountDownTimer }
	[Flags] public enum UIDataDetectorType : ulong { None = 0, All = ulong.MaxValue }

	public class UITextContentType : NSString
	{
		UITextContentType(string value) : base(value) { }
		public static readonly UITextContentType Password = new UITextContentType("password");
	}

	public interface IUITextFieldDelegate { }
	public interface IUITextViewDelegate { }

	/// <summary>Calls a delegate's method as the Objective-C runtime would: by its [Export] selector, or by the protocol method's name.</summary>
	static class ProtocolCall
	{
		public static bool TryCall(object target, string selector, string name, out object result, params object[] args)
		{
			result = null;
			if (target == null)
				return false;
			var methods = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			var method = methods.FirstOrDefault(m => m.GetCustomAttribute<ExportAttribute>()?.Selector == selector)
				?? methods.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length);
			if (method == null)
				return false;
			result = method.Invoke(target, args);
			return true;
		}
	}

	public class UILabel : UIView
	{
		public UILabel() { UserInteractionEnabled = false; }
		public UILabel(CGRect frame) : base(frame) { UserInteractionEnabled = false; }
		public virtual string Text { get; set; }
		public virtual UIFont Font { get; set; } = UIFont.SystemFontOfSize(17);
		public virtual UIColor TextColor { get; set; } = UIColor.Black;
		public virtual UITextAlignment TextAlignment { get; set; } = UITextAlignment.Left;
		public virtual nint Lines { get; set; } = 1;
		public virtual UILineBreakMode LineBreakMode { get; set; } = UILineBreakMode.TailTruncation;
	}

	public class UIImageView : UIView
	{
		public UIImageView() { UserInteractionEnabled = false; }
		public virtual UIImage Image { get; set; }
	}

	public class UIControl : UIView
	{
		public UIControl() { }
		public UIControl(CGRect frame) : base(frame) { }
		public event EventHandler TouchDown, TouchUpInside, TouchUpOutside, TouchCancel, ValueChanged, EditingChanged, EditingDidBegin, EditingDidEnd;
		public virtual bool Enabled { get; set; } = true;
		public virtual bool Selected { get; set; }
		public virtual bool Highlighted { get; set; }
		public virtual UIControlContentVerticalAlignment VerticalAlignment { get; set; }
		public virtual UIControlContentHorizontalAlignment HorizontalAlignment { get; set; }
		public UIControlState State => (Highlighted ? UIControlState.Highlighted : 0) | (!Enabled ? UIControlState.Disabled : 0) | (Selected ? UIControlState.Selected : 0);

		public override void TouchesBegan(NSSet touches, UIEvent evt)
		{
			if (!Enabled)
				return;
			Highlighted = true;
			TouchDown?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Moves are ignored, so the control stays highlighted wherever the finger goes. UIKit
		/// removes the highlight once the finger drags far enough away, and it raises its drag
		/// events.
		/// </summary>
		public override void TouchesMoved(NSSet touches, UIEvent evt) { }

		public override void TouchesEnded(NSSet touches, UIEvent evt)
		{
			if (!Enabled)
				return;
			Highlighted = false;
			// Inside or outside is judged against the bounds alone. UIKit still counts a release
			// some distance beyond the bounds as inside.
			var inside = PointInside(((UITouch)touches.AnyObject).LocationInView(this), evt);
			(inside ? TouchUpInside : TouchUpOutside)?.Invoke(this, EventArgs.Empty);
		}

		public override void TouchesCancelled(NSSet touches, UIEvent evt)
		{
			Highlighted = false;
			TouchCancel?.Invoke(this, EventArgs.Empty);
		}

		protected void RaiseValueChanged() => ValueChanged?.Invoke(this, EventArgs.Empty);
		protected void RaiseEditingChanged() => EditingChanged?.Invoke(this, EventArgs.Empty);
		protected void RaiseEditingDidBegin() => EditingDidBegin?.Invoke(this, EventArgs.Empty);
		protected void RaiseEditingDidEnd() => EditingDidEnd?.Invoke(this, EventArgs.Empty);
	}

	public class UIButton : UIControl
	{
		readonly Dictionary<UIControlState, string> titles = new Dictionary<UIControlState, string>();
		readonly Dictionary<UIControlState, UIColor> titleColors = new Dictionary<UIControlState, UIColor>();
		readonly Dictionary<UIControlState, UIImage> backgroundImages = new Dictionary<UIControlState, UIImage>();
		readonly UILabel titleLabel = new UILabel();

		public UIButton() { Refresh(); }
		public UIButton(CGRect frame) : base(frame) { Refresh(); }

		public virtual UILabel TitleLabel => titleLabel;
		public virtual UILineBreakMode LineBreakMode { get => titleLabel.LineBreakMode; set => titleLabel.LineBreakMode = value; }
		public virtual UIFont Font { get => titleLabel.Font; set => titleLabel.Font = value; }
		public virtual UIEdgeInsets ContentEdgeInsets { get; set; }
		public override bool Selected { get => base.Selected; set { base.Selected = value; Refresh(); } }
		public override bool Enabled { get => base.Enabled; set { base.Enabled = value; Refresh(); } }
		public override bool Highlighted { get => base.Highlighted; set { base.Highlighted = value; Refresh(); } }

		public string CurrentTitle => titleLabel.Text;
		public UIColor CurrentTitleColor => titleLabel.TextColor;
		public UIImage CurrentBackgroundImage { get; private set; }

		public virtual void SetTitle(string title, UIControlState forState) { titles[forState] = title; Refresh(); }
		public virtual void SetTitleColor(UIColor color, UIControlState forState) { titleColors[forState] = color; Refresh(); }
		public virtual void SetBackgroundImage(UIImage image, UIControlState forState) { backgroundImages[forState] = image; Refresh(); }
		public string Title(UIControlState state) => Lookup(titles, state);

		// A state without its own value shows the normal state's.
		static T Lookup<T>(Dictionary<UIControlState, T> values, UIControlState state) where T : class
			=> values.TryGetValue(state, out var v) ? v : values.TryGetValue(UIControlState.Normal, out v) ? v : null;

		void Refresh()
		{
			if (titles == null)
				return;
			var state = State;
			titleLabel.Text = Lookup(titles, state);
			titleLabel.TextColor = Lookup(titleColors, state) ?? UIColor.White;
			CurrentBackgroundImage = Lookup(backgroundImages, state);
		}
	}

	public class UISlider : UIControl
	{
		float value;
		public UISlider() { }
		public UISlider(CGRect frame) : base(frame) { }
		public virtual float MinValue { get; set; }
		public virtual float MaxValue { get; set; } = 1;
		public virtual float Value { get => value; set => this.value = Math.Clamp(value, MinValue, Math.Max(MinValue, MaxValue)); }
		public virtual UIColor MinimumTrackTintColor { get; set; }
		public virtual UIColor MaximumTrackTintColor { get; set; }
		public UIImage ThumbImage { get; private set; }
		public virtual void SetValue(float value, bool animated) => Value = value;
		/// <summary>
		/// One thumb image is kept whatever forState says, where UIKit keeps a separate one for
		/// each state.
		/// </summary>
		public virtual void SetThumbImage(UIImage image, UIControlState forState) => ThumbImage = image;

		// The value follows the finger along the track.
		public override void TouchesBegan(NSSet touches, UIEvent evt)
		{
			base.TouchesBegan(touches, evt);
			Track(touches);
		}

		public override void TouchesMoved(NSSet touches, UIEvent evt) => Track(touches);

		public override void TouchesEnded(NSSet touches, UIEvent evt)
		{
			Track(touches);
			base.TouchesEnded(touches, evt);
		}

		void Track(NSSet touches)
		{
			if (!Enabled || Bounds.Width <= 0)
				return;
			var x = ((UITouch)touches.AnyObject).LocationInView(this).X;
			var before = Value;
			// The value jumps to the touch's position even when the touch starts away from the
			// thumb, which UIKit's slider does not do. For example, on a 200-point-wide slider
			// running from 0 to 1, a touch at x = 50 sets 0.25.
			Value = MinValue + (MaxValue - MinValue) * (float)Math.Clamp((double)(x / Bounds.Width), 0, 1);
			if (Value != before)
				RaiseValueChanged();
		}
	}

	/// <summary>Text typed on the host's keyboard comes through InsertText, DeleteBackward and ReturnKey.</summary>
	public class UITextField : UIControl
	{
		string text = "";
		public UITextField() { }
		public virtual string Text { get => text; set => text = value ?? ""; }
		public virtual string Placeholder { get; set; }
		/// <summary>
		/// Only the placeholder's plain string is kept, so an attributed placeholder loses its
		/// attributes. The getter builds a new one that has none.
		/// </summary>
		public virtual NSAttributedString AttributedPlaceholder { get => Placeholder == null ? null : new NSAttributedString(Placeholder); set => Placeholder = value?.Value; }
		public virtual UIFont Font { get; set; } = UIFont.SystemFontOfSize(17);
		public virtual UIColor TextColor { get; set; } = UIColor.Black;
		public virtual UITextAlignment TextAlignment { get; set; }
		public virtual bool SecureTextEntry { get; set; }
		public virtual UIKeyboardType KeyboardType { get; set; }
		public virtual UIImage Background { get; set; }
		public NSString TextContentType { get; private set; }
		public void SetTextContentType(NSString textContentType) => TextContentType = textContentType;
		public IUITextFieldDelegate Delegate { get; set; }
		public override bool CanBecomeFirstResponder => Enabled;

		internal override void DidBecomeFirstResponder() => RaiseEditingDidBegin();
		internal override void DidResignFirstResponder() => RaiseEditingDidEnd();

		/// <summary>
		/// Text is appended without asking the delegate's
		/// textField:shouldChangeCharactersInRange:replacementString:. UIKit asks that first, and a
		/// refusal there stops the edit.
		/// </summary>
		public virtual void InsertText(string str)
		{
			Text += str;
			RaiseEditingChanged();
		}

		public virtual void DeleteBackward()
		{
			if (Text.Length == 0)
				return;
			Text = Text.Substring(0, Text.Length - 1);
			RaiseEditingChanged();
		}

		/// <summary>The keyboard's return key: asks the delegate's textFieldShouldReturn:.</summary>
		public bool ReturnKey()
		{
			ProtocolCall.TryCall(Delegate, "textFieldShouldReturn:", "ShouldReturn", out var result, this);
			return result as bool? ?? true;
		}
	}

	public class UITextView : UIScrollView
	{
		string text = "";
		public UITextView() { }
		public virtual string Text { get => text; set => text = value ?? ""; }
		public virtual UIFont Font { get; set; } = UIFont.SystemFontOfSize(12);
		public virtual UIColor TextColor { get; set; } = UIColor.Black;
		public virtual UITextAlignment TextAlignment { get; set; }
		public virtual bool Editable { get; set; } = true;
		public virtual UIKeyboardType KeyboardType { get; set; }
		public virtual bool SecureTextEntry { get; set; }
		public NSString TextContentType { get; private set; }
		public void SetTextContentType(NSString textContentType) => TextContentType = textContentType;
		public IUITextViewDelegate Delegate { get; set; }
		public override bool CanBecomeFirstResponder => Editable;

		internal override void DidBecomeFirstResponder() => ProtocolCall.TryCall(Delegate, "textViewDidBeginEditing:", "EditingStarted", out _, this);
		internal override void DidResignFirstResponder() => ProtocolCall.TryCall(Delegate, "textViewDidEndEditing:", "EditingEnded", out _, this);

		public virtual void InsertText(string str) => ReplaceEnd(0, str);

		public virtual void DeleteBackward()
		{
			if (Text.Length > 0)
				ReplaceEnd(1, "");
		}

		// The keyboard edits the end of the text: the delegate may refuse the change, and hears of it once made.
		void ReplaceEnd(int length, string replacement)
		{
			var range = new NSRange(text.Length - length, length);
			if (ProtocolCall.TryCall(Delegate, "textView:shouldChangeTextInRange:replacementText:", "ShouldChangeText", out var ok, this, range, replacement) && ok is false)
				return;
			Text = text.Substring(0, text.Length - length) + replacement;
			ProtocolCall.TryCall(Delegate, "textViewDidChange:", "Changed", out _, this);
		}
	}

	public class UIPageControl : UIControl
	{
		public UIPageControl() { }
		public virtual nint Pages { get; set; }
		public virtual nint CurrentPage { get; set; }
	}

	public class UIDatePicker : UIControl
	{
		public UIDatePicker() { }
		public virtual UIDatePickerMode Mode { get; set; } = UIDatePickerMode.DateAndTime;
		public virtual NSDate Date { get; set; } = NSDate.Now;
		public virtual void SetDate(NSDate date, bool animated) => Date = date;
	}

	public class UIActivityIndicatorView : UIView
	{
		public UIActivityIndicatorView(UIActivityIndicatorViewStyle style) { ActivityIndicatorViewStyle = style; Frame = new CGRect(0, 0, style == UIActivityIndicatorViewStyle.WhiteLarge ? 37 : 20, style == UIActivityIndicatorViewStyle.WhiteLarge ? 37 : 20); }
		public UIActivityIndicatorViewStyle ActivityIndicatorViewStyle { get; set; }
		public bool HidesWhenStopped { get; set; } = true;
		public bool IsAnimating { get; private set; }
		public UIColor Color { get; set; }
		public void StartAnimating() { IsAnimating = true; if (HidesWhenStopped) Hidden = false; }
		public void StopAnimating() { IsAnimating = false; if (HidesWhenStopped) Hidden = true; }
	}

	/// <summary>The web view takes the request; nothing is fetched or shown here.</summary>
	public class UIWebView : UIView
	{
		public UIWebView() { }
		public bool ScalesPageToFit { get; set; }
		public UIDataDetectorType DataDetectorTypes { get; set; }
		public NSUrlRequest Request { get; private set; }
		public void LoadRequest(NSUrlRequest r) => Request = r;
	}

	public class UIButtonEventArgs : EventArgs
	{
		public UIButtonEventArgs(nint buttonIndex) { ButtonIndex = buttonIndex; }
		public nint ButtonIndex { get; }
	}

	/// <summary>The user's press on one of the alert's buttons comes through PressButton (the host's entry).</summary>
	public class UIAlertView : UIView
	{
		readonly List<string> buttonTitles = new List<string>();
		public nint AddButton(string title)
		{
			buttonTitles.Add(title);
			return buttonTitles.Count - 1;
		}
		public event EventHandler<UIButtonEventArgs> Clicked, Dismissed;
		public string Title { get; set; }
		public string Message { get; set; }
		public string[] ButtonTitles => buttonTitles.ToArray();
		public bool Visible { get; private set; }
		public static UIAlertView Current { get; private set; }
		/// <summary>
		/// Nothing is presented on screen, unlike UIKit, which displays the alert. Show only marks
		/// it visible and makes it Current, replacing any alert shown before.
		/// </summary>
		public void Show() { Visible = true; Current = this; }
		public void DismissWithClickedButtonIndex(nint index, bool animated)
		{
			if (!Visible)
				return;
			Visible = false;
			if (Current == this)
				Current = null;
			Dismissed?.Invoke(this, new UIButtonEventArgs(index));
		}
		public void PressButton(nint index)
		{
			if (!Visible)
				return;
			Clicked?.Invoke(this, new UIButtonEventArgs(index));
			DismissWithClickedButtonIndex(index, true);
		}
	}

}
