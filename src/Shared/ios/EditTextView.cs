/*
 * Wraps a multi-line UITextView as a View, adding a placeholder label, colour and alignment
 * properties and focus control. The nested text view is its own delegate. It forwards text
 * changes, Return presses, backspaces and the start or end of editing through a weak reference to
 * the wrapper's actions, and sends touches to TouchEvent. Colours arrive as uint values packed as
 * alpha, red, green and blue bytes from high to low. The placeholder label is shown only while the
 * text is empty, and the wrapper that last began editing is kept in the static Instance.
 */
using System;
using UIKit;
using Foundation;
using System.Drawing;
using CoreGraphics;
using static UIKit.UIControl;

namespace Shared
{
    public class EditTextView : View
    {
        /// <summary>
        /// 焦点改变的时候触发的事件
        /// </summary>
        public Action<View, FocusEventArgs> FoucsChanged;

        /// <summary>
        /// Resource ID last assigned through TextID.
        /// </summary>
        private int textID;

        /// <summary>
        /// Typed access to the base uiView; yields null if uiView holds any other kind of view.
        /// </summary>
        private MyEditTextView iosUITextView
        {
            get
            {
                return uiView as MyEditTextView;
            }
            set
            {
                uiView = value;
            }
        }

        /// <summary>
        /// Sets the same system font size on both the text and the placeholder so they match.
        /// </summary>
        public float TextSize
        {
            get
            {
                return (float)iosUITextView.Font.PointSize;
            }
            set
            {
                iosUITextView.Font = UIFont.SystemFontOfSize(value);
                iosUITextView.placeholderUILabel.Font = UIFont.SystemFontOfSize(value);
            }
        }

        public bool IsFirstResponder
        {
            get
            {
                return iosUITextView.IsFirstResponder;
            }
            set
            {
                if (value)
                {
                    iosUITextView.BecomeFirstResponder();
                }
                else
                {
                    iosUITextView.ResignFirstResponder();
                }
            }
        }

        private string _placeholderText = " ";
        UIColor _placeholderTextUIColor;

        public int TextID
        {
            get
            {
                return textID;
            }
            set
            {
                textID = value;
                // Goes through Text, so the placeholder visibility is updated and
                // TextChangeEventHandler is raised with the looked-up string.
                this.Text = Language.StringByID(TextID);
            }
        }

        /// <summary>
        /// Always reports true and ignores assigned values.
        /// </summary>
        public override bool Enable
        {
            get
            {
                return true;
            }
            set
            {

            }
        }


        public string PlaceholderText
        {
            get
            {
                return _placeholderText;
            }
            set
            {
                _placeholderText = value;
                iosUITextView.placeholderUILabel.Text = _placeholderText;
            }
        }
        uint placeholderTextColor;
        public uint PlaceholderTextColor
        {
            get
            {
                return placeholderTextColor;
            }
            set
            {
                placeholderTextColor = value;
                // Unpacks 0xAARRGGBB: for 0xFF336699 this gives red 51, green 102, blue 153 and
                // alpha 255.
                byte red = (byte)(placeholderTextColor / 256 / 256 % 256);
                byte green = (byte)(placeholderTextColor / 256 % 256);
                byte blue = (byte)(placeholderTextColor % 256);
                byte alpha = (byte)(placeholderTextColor / 256 / 256 / 256 % 256);
                _placeholderTextUIColor = UIColor.FromRGBA(red, green, blue, alpha);
                iosUITextView.placeholderUILabel.TextColor = _placeholderTextUIColor;
            }
        }

        /// <summary>
        /// 是否是密码类型的输入框
        /// </summary>
        public bool SecureTextEntry
        {
            get
            {
                return iosUITextView.SecureTextEntry;
            }
            set
            {
                iosUITextView.SecureTextEntry = value;
                // Setting it back to false leaves the content type as it was.
                if (value)
                {
                    SetTextContentType();
                }
            }
        }

        public void SetTextContentType()
        {
            // The Password content type is applied only on iOS 11 or later; on older systems only
            // SecureTextEntry takes effect.
            if (UIDevice.CurrentDevice.CheckSystemVersion(11, 0))
            {
                iosUITextView.SetTextContentType(UITextContentType.Password);
            }
        }

        /// <summary>
        /// Set whenever any instance begins editing, and not cleared when editing ends.
        /// </summary>
        public static EditTextView Instance;
        private class MyEditTextView : UITextView, IUITextViewDelegate
        {
            public UILabel placeholderUILabel;
            [Weak]
            EditTextView EditTextView;
            /// <summary>
            /// Inner hook for the Return key, wired in the constructor to the wrapper's
            /// EditorEnterAction.
            /// </summary>
            internal Action EditorEnterAction;
            public MyEditTextView(EditTextView EditTextView)
            {
                this.EditTextView = EditTextView;
                this.TextColor = UIColor.White;
                // The label's width comes from the frame at construction time;
                // InitIosPlaceholderUILabelWithHeight recomputes it from the current width.
                placeholderUILabel = new UILabel(new CGRect(5, 0, this.Frame.Size.Width - 20, 40));
                placeholderUILabel.Lines = 0;
                placeholderUILabel.TextColor = UIColor.Gray;
                this.AddSubview(placeholderUILabel);
                // Acting as its own delegate is what makes UIKit call the exported methods below.
                this.Delegate = this;

                EditorEnterAction += () =>
                {
                    this.EditTextView?.EditorEnterAction?.Invoke(this.EditTextView);
                };
            }

            public override void MovedToSuperview()
            {
                base.MovedToSuperview();
                if (this.Superview == null)
                {
                    RENVETOUtils.WriteLine("从父控件中移除");
                }
                else
                {
                    RENVETOUtils.WriteLine("添加到父控件");
                }
            }

            public override void DeleteBackward()
            {
                base.DeleteBackward();
                // Reports the key as the string "Del" after the base deletion has run.
                this.EditTextView?.KeyEventAction?.Invoke(this.EditTextView, "Del");
            }

            [Export("textViewDidChange:")]
            public void Changed(UITextView textView)
            {
                // UIKit calls this for user edits; programmatic changes go through the Text
                // setter, which raises the same event itself.
                this.EditTextView?.TextChangeEventHandler?.Invoke(this.EditTextView, this.Text);
                if (textView.Text.Length == 0)
                {
                    placeholderUILabel.Hidden = false;
                }
                else
                {
                    placeholderUILabel.Hidden = true;
                }
            }

            [Export("textView:shouldChangeTextInRange:replacementText:")]
            public bool ShouldChangeText(UITextView textView, NSRange range, string text)
            {
                // Only a replacement that is exactly one newline, as the Return key produces,
                // triggers the action, so pasted text containing newlines does not. Returning true
                // still lets the newline be inserted.
                if (text == "\n")
                {
                    EditorEnterAction?.Invoke();
                }
                return true;
            }

            [Export("textViewDidBeginEditing:")]
            public void EditingStarted(UITextView textView)
            {
                // Records this wrapper as the one being edited before telling listeners that focus
                // was gained.
                EditTextView.Instance = this.EditTextView;
                this.EditTextView?.FoucsChanged?.Invoke(this.EditTextView, new FocusEventArgs() { Focus = true });
            }

            [Export("textViewDidEndEditing:")]
            public void EditingEnded(UITextView textView)
            {
                this.EditTextView?.FoucsChanged?.Invoke(this.EditTextView, new FocusEventArgs() { Focus = false });

            }

            public override void TouchesBegan(NSSet touches, UIEvent evt)
            {
                // The touch position is given in the text view's own coordinates.
                this.EditTextView?.TouchEvent(EventActions.Down, (touches.AnyObject as UITouch).LocationInView(this));
            }

            public override void TouchesMoved(NSSet touches, UIEvent evt)
            {
                this.EditTextView?.TouchEvent(EventActions.Move, (touches.AnyObject as UITouch).LocationInView(this));
            }

            public override void TouchesEnded(NSSet touches, UIEvent evt)
            {
                this.EditTextView?.TouchEvent(EventActions.Up, (touches.AnyObject as UITouch).LocationInView(this));
            }

            public override void TouchesCancelled(NSSet touches, UIEvent evt)
            {
                this.EditTextView?.TouchEvent(EventActions.Cancel, (touches.AnyObject as UITouch).LocationInView(this));
            }
        }

        public EditTextView()
        {
            iosUITextView = new MyEditTextView(this);
            // Must follow creation of the text view, since TextSize writes to it and to its
            // placeholder.
            TextSize = Application.FontSize;
        }



        /// <summary>
        /// Packed colour last set through TextColor; the getter returns this rather than reading
        /// the native colour.
        /// </summary>
        private uint textColor;

        private bool isSelected = false;

        public override void Refresh()
        {
            base.Refresh();
            // Reapplies the stored selection so that a background chosen while refresh was off
            // takes effect.
            this.IsSelected = isSelected;

        }

        public string Text
        {
            get
            {
                return iosUITextView.Text;
            }
            set
            {
                this.iosUITextView.Text = value;
                // Null or empty text shows the placeholder; any other text hides it.
                this.iosUITextView.placeholderUILabel.Hidden = !string.IsNullOrEmpty(value);
                TextChangeEventHandler?.Invoke(this, value);
            }
        }

        public uint TextColor
        {
            get
            {
                return this.textColor;
            }
            set
            {
                this.textColor = value;
                byte red = (byte)(textColor / 256 / 256 % 256);
                byte green = (byte)(textColor / 256 % 256);
                byte blue = (byte)(textColor % 256);
                byte alpha = (byte)(textColor / 256 / 256 / 256 % 256);
                iosUITextView.TextColor = UIColor.FromRGBA(red, green, blue, alpha);
            }
        }

        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }
            set
            {
                // The flag is kept even when refresh is off, and Refresh applies it later.
                this.isSelected = value;
                if (!IsCanRefresh)
                {
                    return;
                }
                if (isSelected)
                {
                    // Selected and normal backgrounds are unpacked with the same 0xAARRGGBB layout
                    // as TextColor.
                    byte red = (byte)(this.SelectedBackgroundColor / 256 / 256 % 256);
                    byte green = (byte)(this.SelectedBackgroundColor / 256 % 256);
                    byte blue = (byte)(this.SelectedBackgroundColor % 256);
                    byte alpha = (byte)(this.SelectedBackgroundColor / 256 / 256 / 256 % 256);

                    iosUITextView.BackgroundColor = UIColor.FromRGBA(red, green, blue, alpha);
                }
                else
                {
                    byte red = (byte)(this.BackgroundColor / 256 / 256 % 256);
                    byte green = (byte)(this.BackgroundColor / 256 % 256);
                    byte blue = (byte)(this.BackgroundColor % 256);
                    byte alpha = (byte)(this.BackgroundColor / 256 / 256 / 256 % 256);

                    iosUITextView.BackgroundColor = UIColor.FromRGBA(red, green, blue, alpha);
                }
            }
        }

        public uint SelectedBackgroundColor
        {
            get;
            set;
        }

        /// <summary>
        /// Starts as Center, but the native alignment only changes when the property is set.
        /// </summary>
        private TextAlignment textAlignment = TextAlignment.Center;

        public TextAlignment TextAlignment
        {
            get
            {
                return textAlignment;
            }
            set
            {
                this.textAlignment = value;
                // Only the three vertically centred values map to a native alignment; the top and
                // bottom variants are stored but leave the text view's alignment as it was.
                switch (value)
                {
                    case TextAlignment.CenterLeft:
                        iosUITextView.TextAlignment = UITextAlignment.Left;
                        break;
                    case TextAlignment.Center:
                        iosUITextView.TextAlignment = UITextAlignment.Center;
                        break;
                    case TextAlignment.CenterRight:
                        iosUITextView.TextAlignment = UITextAlignment.Right;
                        break;
                    case TextAlignment.TopLeft:
                    case TextAlignment.TopCenter:
                    case TextAlignment.TopRight:
                    case TextAlignment.BottomLeft:
                    case TextAlignment.BottomCenter:
                    case TextAlignment.BottomRight:
                        break;
                    default:
                        break;
                }
            }
        }
        public string SelectedImagePath
        {
            get;
            set;
        }
        public string UnSelectedImagePath
        {
            get;
            set;
        }

        /// <summary>
        /// Same behaviour as IsFirstResponder: becoming first responder shows the keyboard and
        /// resigning hides it.
        /// </summary>
        public bool Foucs
        {
            get
            {
                return iosUITextView.IsFirstResponder;
            }
            set
            {
                if (value)
                {
                    iosUITextView.BecomeFirstResponder();
                }
                else
                {
                    iosUITextView.ResignFirstResponder();
                }
            }
        }

        /// <summary>
        /// Resets the placeholder to x 5 and y 0, with the given height and a width 20 less than
        /// the text view's current width. Call it after the text view has its final size.
        /// </summary>
        public void InitIosPlaceholderUILabelWithHeight(int mHeight)
        {
            var f = iosUITextView.placeholderUILabel.Frame;
            f.X = 5;
            f.Y = 0;
            f.Height = mHeight;
            f.Width = iosUITextView.Frame.Size.Width - 20;
            iosUITextView.placeholderUILabel.Frame = f;
        }
        /// <summary>
        /// 文本发生改变事件
        /// </summary>
        public Action<View, string> TextChangeEventHandler;

        /// <summary>
        /// 对于带换行的输入框，通过此接口可以设置点击回车按键时的触发事件
        /// </summary>
        public Action<View> EditorEnterAction;

        /// <summary>
        /// Raised with "Del" for each backspace.
        /// </summary>
        public Action<View, string> KeyEventAction;

        /// <summary>
        /// 隐藏软键盘
        /// </summary>
        public void HideSoftInput()
        {
            // If the view was being edited, resigning first responder dismisses the keyboard and
            // raises FoucsChanged with Focus false through EditingEnded.
            this.Foucs = false;
        }
    }

}
