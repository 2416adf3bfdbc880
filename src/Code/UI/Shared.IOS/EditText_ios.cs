/*
 * Wraps a UITextField subclass as the cross-platform EditText. The native field is its own
 * delegate. It turns text changes, focus changes, backspace, the return key and touches into calls
 * on the owning EditText's public Action fields and TouchEvent. The static Instance records the
 * EditText that last began editing. Text, font, placeholder and colour setters push values
 * straight to the native field, with colours given as 0xAARRGGBB. IsSelected swaps the background
 * between colours and images in the same way as Button.
 */
using System;
using Foundation;
using UIKit;

namespace Shared
{
    /// <summary>
    /// 编辑控件，基于 UITextField
    /// </summary>
    public class EditText : View
    {
        /// <summary>
        /// Native field holding only a weak reference to its wrapper, so every forwarded call uses
        /// ?. in case the wrapper is gone.
        /// </summary>
        private class MyEditText : UITextField, IUITextFieldDelegate
        {
            [Weak] EditText editText = null;
            internal Action EditorEnterAction;

            public MyEditText(EditText editText) : base()
            {
                // Starts with white text, but the wrapper's textColor field stays 0 until
                // TextColor is set, so the getter does not reflect this.
                this.TextColor = UIColor.White;

                this.editText = editText;
                // Acting as its own delegate lets the exported textFieldShouldReturn: method below
                // receive the return key.
                Delegate = this;

                // Internal hook that hands the return key on to the wrapper's public
                // EditorEnterAction.
                EditorEnterAction += delegate
                {
                    this.editText?.EditorEnterAction?.Invoke(this.editText);
                };
                // Fires on user edits with the field's full current text; changes made from code
                // are reported by the wrapper's Text setter instead.
                EditingChanged += (sender, e) =>
                {
                    this.editText?.TextChangeEventHandler?.Invoke(this.editText, Text);
                };

                EditingDidBegin += (sender, e) =>
                {
                    // Instance is set before the focus callback runs and is not cleared when
                    // editing ends, so it keeps the last edited field.
                    Instance = this.editText;
                    this.editText?.FoucsChanged?.Invoke(this.editText, new FocusEventArgs() { Focus = true });
                };

                EditingDidEnd += (sender, e) =>
                {
                    this.editText?.FoucsChanged?.Invoke(this.editText, new FocusEventArgs() { Focus = false });
                };
            }

            /// <summary>
            /// Only logs being added to or removed from a parent.
            /// </summary>
            public override void MovedToSuperview()
            {
                base.MovedToSuperview();
                if (Superview == null)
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
                // Runs after the base deletion and reports each backspace to KeyEventAction as the
                // key name Del.
                editText?.KeyEventAction?.Invoke(editText, "Del");
            }

            [Export("textFieldShouldReturn:")]
            public bool ShouldReturn(UITextField textField)
            {
                // Giving up first responder dismisses the keyboard before the enter callback runs;
                // returning true accepts the return key.
                ResignFirstResponder();
                EditorEnterAction?.Invoke();
                return true;
            }

            public override void TouchesBegan(NSSet touches, UIEvent evt)
            {
                // Touch phases are forwarded with one touch's point in field coordinates, without
                // calling base.
                editText?.TouchEvent(EventActions.Down, (touches.AnyObject as UITouch).LocationInView(this));
            }

            public override void TouchesMoved(NSSet touches, UIEvent evt)
            {
                editText?.TouchEvent(EventActions.Move, (touches.AnyObject as UITouch).LocationInView(this));
            }

            public override void TouchesEnded(NSSet touches, UIEvent evt)
            {
                editText?.TouchEvent(EventActions.Up, (touches.AnyObject as UITouch).LocationInView(this));
            }
            public override void TouchesCancelled(NSSet touches, UIEvent evt)
            {
                editText?.TouchEvent(EventActions.Cancel, (touches.AnyObject as UITouch).LocationInView(this));
            }
        }

        /// <summary>
        /// Typed view of the native field kept in the inherited uiView slot.
        /// </summary>
        MyEditText iosUITextView
        {
            get
            {
                return uiView as MyEditText;
            }
            set
            {
                uiView = value;
            }
        }


        public float TextSize
        {
            get { return (float)iosUITextView.Font.PointSize; }
            set
            {
                // Always uses the system font, so any other family set on the field is replaced.
                iosUITextView.Font = UIFont.SystemFontOfSize(value);
            }

        }

        /// <summary>
        /// Same behaviour as Foucs below: true asks for focus and the keyboard, false gives them
        /// up.
        /// </summary>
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

        int textID;
        public int TextID
        {
            get => textID;
            set
            {
                textID = value;
                // Goes through the Text setter, so loading text by ID also raises
                // TextChangeEventHandler.
                this.Text = Language.StringByID(TextID);
            }
        }

        public override bool Enable
        {
            get => iosUITextView.Enabled;
            set => iosUITextView.Enabled = value;
        }

        /// <summary>
        /// Starts as a single space so the attributed placeholder always has text, even when only
        /// the colour is set.
        /// </summary>
        string _placeholderText = " ";
        public string PlaceholderText
        {
            get
            {
                // Returns the native placeholder string, not the stored field.
                return iosUITextView.Placeholder;
            }
            set
            {
                _placeholderText = value;
                setPlaceholderTextAndColor();
            }
        }

        UIColor _placeholderTextUIColor;
        uint placeholderTextColor;
        public uint PlaceholderTextColor
        {
            get { return placeholderTextColor; }
            set
            {
                placeholderTextColor = value;
                // Same 0xAARRGGBB split as TextColor; for 0x80FFFFFF the placeholder is white with
                // alpha 0x80.
                byte r = (byte)((placeholderTextColor / 256 / 256) % 256);
                byte g = (byte)((placeholderTextColor / 256) % 256);
                byte b = (byte)((placeholderTextColor) % 256);
                byte a = (byte)((placeholderTextColor / 256 / 256 / 256) % 256);

                _placeholderTextUIColor = UIColor.FromRGBA(r, g, b, a);
                setPlaceholderTextAndColor();
            }
        }

        void setPlaceholderTextAndColor() 
        {
            // Rebuilds the attributed placeholder from both stored parts; before any colour is
            // set, the colour passed is null.
            NSAttributedString _nsAttributedStringPlaceHolder = new NSAttributedString(_placeholderText, null, _placeholderTextUIColor);
            iosUITextView.AttributedPlaceholder = _nsAttributedStringPlaceHolder;
        }

        /// <summary>
        /// 控制字符是否暗文显示，用于密码输入
        /// </summary>
        /// <value><c>true</c> if text entry.</value>
        public bool SecureTextEntry
        {
            get
            {
                return iosUITextView.SecureTextEntry;
            }
            set
            {
                iosUITextView.SecureTextEntry = value;
            }
        }

        /// <summary>
        /// iOS12 账户密码框不会弹出保存密码提示 需要设置TextContentType
        /// </summary>
        public void ResetTextContentType()
        {
            // Runs only on system version 12.0 or later; every EditText calls this from its
            // constructor, so all of them are marked as password fields there.
            if (UIDevice.CurrentDevice.CheckSystemVersion(12, 0))
            {
                iosUITextView.SetTextContentType(UITextContentType.Password);
            }
        }

        bool isNumberKeyboardType = false;
        public bool IsNumberKeyboardType
        {
            get
            {
                return isNumberKeyboardType;
            }
            set
            {
                isNumberKeyboardType = value;
                // NumberPad on true, the default keyboard on false; the flag is kept for the
                // getter.
                if (value)
                {
                    iosUITextView.KeyboardType = UIKeyboardType.NumberPad;
                }
                else
                {
                    iosUITextView.KeyboardType = UIKeyboardType.Default;
                }
            }
        }

        /// <summary>
        /// Last EditText that began editing, set from the native EditingDidBegin handler.
        /// </summary>
        public static EditText Instance;
        public EditText() : base()
        {
            // Creates the native field first so ResetTextContentType has a target.
            iosUITextView = new MyEditText(this);
            ResetTextContentType();
        }

        public override void Refresh()
        {
            base.Refresh();
            // Redraws the selection background after the base refresh.
            IsSelected = isSelected;
        }

        public String Text
        {
            get
            {
                return iosUITextView.Text;
            }
            set
            {
                // Setting text from code also fires TextChangeEventHandler, even when the value is
                // unchanged or null.
                iosUITextView.Text = value;
                TextChangeEventHandler?.Invoke(this, value);
            }
        }
        uint textColor;
        public uint TextColor
        {
            get
            {
                return textColor;
            }
            set
            {
                textColor = value;
                // Splits the colour as 0xAARRGGBB; for example, 0xFF000000 gives opaque black.
                byte r = (byte)((textColor / 256 / 256) % 256);
                byte g = (byte)((textColor / 256) % 256);
                byte b = (byte)((textColor) % 256);
                byte a = (byte)((textColor / 256 / 256 / 256) % 256);
                iosUITextView.TextColor = UIColor.FromRGBA(r, g, b, a);
            }
        }

        TextAlignment textAlignment = TextAlignment.Center;
        public TextAlignment TextAlignment
        {
            get
            {
                return textAlignment;
            }
            set
            {
                textAlignment = value;
                // Only the three centre-row values reach the native field; other values are stored
                // but leave the alignment as it was. The default Center field is not applied until
                // this setter runs.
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
                }
            }
        }

        bool isSelected;
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                // The value is kept even when refreshing is off, so the next Refresh draws it.
                if (IsCanRefresh == false)
                {
                    return;
                }
                if (isSelected)//按钮选中
                {
                    // The colour branches do not clear a Background image set earlier by an image
                    // branch, and unlike Button nothing here catches exceptions.
                    if (SelectedImagePath == null)
                    {
                        byte r = (byte)((SelectedBackgroundColor / 256 / 256) % 256);
                        byte g = (byte)((SelectedBackgroundColor / 256) % 256);
                        byte b = (byte)((SelectedBackgroundColor) % 256);
                        byte a = (byte)((SelectedBackgroundColor / 256 / 256 / 256) % 256);
                        iosUITextView.BackgroundColor = UIColor.FromRGBA(r, g, b, a);
                    }
                    else
                    {
                        //显示选中的图片
                        iosUITextView.Background = UIImage.FromFile(IO.FileUtils.GetImageFilePath(SelectedImagePath));
                    }
                }
                else//没选选中
                {
                    if (UnSelectedImagePath == null)
                    {
                        byte r = (byte)((BackgroundColor / 256 / 256) % 256);
                        byte g = (byte)((BackgroundColor / 256) % 256);
                        byte b = (byte)((BackgroundColor) % 256);
                        byte a = (byte)((BackgroundColor / 256 / 256 / 256) % 256);
                        iosUITextView.BackgroundColor = UIColor.FromRGBA(r, g, b, a);
                    }
                    else
                    {
                        iosUITextView.Background = UIImage.FromFile(IO.FileUtils.GetImageFilePath(UnSelectedImagePath));
                    }
                }
            }
        }

        public uint SelectedBackgroundColor { get; set; }

        /// <summary>
        /// Unlike Button, setting these paths does not redraw; they take effect at the next
        /// IsSelected set or Refresh.
        /// </summary>
        public string SelectedImagePath { get; set; }
        public string UnSelectedImagePath { get; set; }

        /// <summary>
        /// Callbacks raised by the native field: focus gained or lost, text changes with the new
        /// text, and the return key.
        /// </summary>
        public Action<View, FocusEventArgs> FoucsChanged;
        public Action<View, string> TextChangeEventHandler;

        public Action<View> EditorEnterAction;

        public bool Foucs { get => iosUITextView.IsFirstResponder;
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
        /// Receives Del from the native DeleteBackward override on each backspace.
        /// </summary>
        public Action<View, string> KeyEventAction;
   
    }

    /// <summary>
    /// Focus payload: true when editing began, false when it ended.
    /// </summary>
    public class FocusEventArgs : EventArgs
    {
        public bool Focus;
    }
}
