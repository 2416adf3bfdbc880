/*
 * Wraps a UIButton subclass as the cross-platform Button, keeping the wanted state in fields and
 * pushing it onto the native control. Touches on the native button are handed back to the owning
 * View through TouchEvent. The IsSelected setter is the main place that redraws the background and
 * title colour. It picks a selected or unselected look from image paths, raw image bytes or
 * colours. ImageBytes, the image path setters and Refresh all run that setter again, so the native
 * view follows the stored state. Colours are uint values laid out as 0xAARRGGBB and split into
 * bytes before reaching UIColor.
 */
using System;
using Foundation;
using Shared.IO;
using UIKit;

namespace Shared
{
    /// <summary>
    /// 按钮控件，长按、触摸事件，代替 UIButton
    /// </summary>
    public class Button : View
    {
        /// <summary>
        /// Raw image data for the unselected background; when set it wins over UnSelectedImagePath
        /// and BackgroundColor in the IsSelected setter, while the selected look ignores it.
        /// </summary>
        byte[] imageBytes;

        /// <summary>
        /// Native button that forwards each touch phase to the owning View as Down, Move, Up or
        /// Cancel, with the point in the button's own coordinates; the overrides do not call base.
        /// </summary>
        public class MyButton : UIButton
        {
            /// <summary>
            /// Weak reference so the native button does not keep its wrapper alive; every
            /// forwarding call checks for null because the wrapper may already be gone.
            /// </summary>
            [Weak] View view = null;
            public MyButton(View view)
            {
                this.view = view;
                // Default inner margin of 3 points on every side; the Padding property reads and
                // writes these same insets.
                ContentEdgeInsets = new UIEdgeInsets(3, 3, 3, 3);

                // Long titles are cut at the end with an ellipsis.
                TitleLabel.LineBreakMode = UILineBreakMode.TailTruncation;
            }

            public override void TouchesBegan(NSSet touches, UIEvent evt)
            {
                // Only one touch of the set is reported, so a multi-finger gesture reaches
                // TouchEvent as a single point.
                if(view!=null) view.TouchEvent(EventActions.Down, (touches.AnyObject as UITouch).LocationInView(this));
            }

            public override void TouchesMoved(NSSet touches, UIEvent evt)
            {
                if (view != null) view.TouchEvent(EventActions.Move, (touches.AnyObject as UITouch).LocationInView(this));
            }

            public override void TouchesEnded(NSSet touches, UIEvent evt)
            {
                if (view != null) view.TouchEvent(EventActions.Up, (touches.AnyObject as UITouch).LocationInView(this));
            }
            public override void TouchesCancelled(NSSet touches, UIEvent evt)
            {
                if (view != null) view.TouchEvent(EventActions.Cancel, (touches.AnyObject as UITouch).LocationInView(this));
            }



            /// <summary>
            /// Pass-through overrides that add no behaviour to the base members.
            /// </summary>
            public override UILineBreakMode LineBreakMode { get => base.LineBreakMode; set => base.LineBreakMode = value; }
            public override UILabel TitleLabel
            {
                get
                {
                    return base.TitleLabel;
                }
            }
        }

        /// <summary>
        /// Font names used by IsBold; changing these fields affects only later IsBold sets, not the
        /// current font.
        /// </summary>
        public String FontNameNormal= "PingFangSC-Regular";
        public String FontNameBold= "PingFangSC-Semibold";
        /// <summary>
        /// Size that IsBold rebuilds the font with; only the TextSize setter updates it, so a size
        /// set any other way is lost the next time IsBold is assigned.
        /// </summary>
        float mTextSize = Application.FontSize;
        int textID;

        /// <summary>
        /// Typed view of the native control held in the inherited uiView slot; the cast gives null
        /// if that slot holds something else.
        /// </summary>
        MyButton iosButton
        {
            get
            {
                return uiView as MyButton;
            }
            set
            {
                uiView = value;
            }
        }

        public Button()
            : base()
        {
            // The native button must exist before the font calls below, since FontName reads and
            // writes its title label.
            iosButton = new MyButton(this);

            if (Application.IsUsePingFang)
            {
                // The FontName setter keeps the current point size, so this switches only the
                // family.
                FontName = FontNameNormal;
            }

            // Reads the current font name back and rebuilds it at the application font size, so
            // both the PingFang case and the default case end at Application.FontSize.
            iosButton.TitleLabel.Font = UIFont.FromName(FontName, Application.FontSize);
        }

        public byte[] ImageBytes
        {
            get => imageBytes;
            set
            {
                imageBytes = value;
                // Reapplies the current selection state so new bytes show at once when the button
                // is unselected.
                IsSelected = isSelected;
            }
        }

        public int TextID
        {
            get => textID;
            set
            {
                textID = value;
                // Looks the text up by ID and stores it as the title; the ID itself is kept for
                // the getter.
                this.Text = Language.StringByID(TextID);
            }
        }

        public String Text
        {
            get
            {
                // Only the Normal state title is read and written; other control states keep their
                // own titles.
                return iosButton.Title(UIControlState.Normal);
            }
            set
            {
                iosButton.SetTitle(value, UIControlState.Normal);
            }
        }

        /// <summary>
        /// 字体名称
        /// </summary>
        public String FontName
        {
            get
            {
                return iosButton.TitleLabel.Font.Name;
            }
            set
            {
                // Any failure while building the font is swallowed, leaving the previous font in
                // place.
                try
                {
                    iosButton.TitleLabel.Font = UIFont.FromName(value, iosButton.Font.PointSize);
                }
                catch { }
            }
        }

        /// <summary>
        /// 多行显示
        /// </summary>
        public bool IsMoreLines
        {
            get
            {
                // UILabel treats 0 as unlimited lines, so any value other than 1, including 0,
                // counts as multi-line.
                if (iosButton.TitleLabel.Lines == 1)
                {
                    return false;
                }

                return true;
            }
            set
            {
                iosButton.TitleLabel.Lines = value ? 0 : 1;
            }
        }

        bool isBold = false;
        /// <summary>
        /// 字体加粗
        /// </summary>

        public bool IsBold
        {
            get
            {
                return isBold;
            }
            set
            {
                isBold = value;
                // Switches between FontNameBold and FontNameNormal at mTextSize, so a family set
                // through FontName is replaced by one of these two.
                if (isBold)
                {
                    this.iosButton.TitleLabel.Font = UIFont.FromName(FontNameBold, mTextSize);
                }
                else
                {
                    this.iosButton.TitleLabel.Font = UIFont.FromName(FontNameNormal, mTextSize);
                }

            }
        }

        public int GetTextWidth()
        {
            // A null title is measured as an empty string, giving 0; the width is the single-line
            // size in the current title font, truncated to whole points.
            int width = (int)(Text ?? "").StringSize(this.iosButton.TitleLabel.Font).Width;
            return width;
        }

        public override void Refresh()
        {
            base.Refresh();
            // After the base refresh, the selection look is redrawn from the stored fields.
            IsSelected = isSelected;
        }

        public float TextSize
        {
            // Reads the live font size rather than mTextSize.
            get { return (float)iosButton.TitleLabel.Font.PointSize; }
            set
            {
                mTextSize = value;
                // Stores the size for IsBold and rebuilds the font with the current family name.
                iosButton.TitleLabel.Font = UIFont.FromName(FontName, value);
            }
        }

        uint textColor = 0xffffffff;
        /// <summary>
        /// 文本的颜色
        /// </summary>
        public uint TextColor
        {
            get
            {
                return textColor;
            }
            set
            {
                textColor = value;
                // The colour is always stored but only drawn while unselected; the IsSelected
                // setter reapplies it when the button becomes unselected.
                if (IsSelected)
                {
                    return;
                }
                // Splits 0xAARRGGBB: for 0xFF102030, r is 0x10, g 0x20, b 0x30 and a 0xFF. Each
                // division by 256 shifts one byte right and % 256 keeps the lowest byte.
                byte r = (byte)((textColor / 256 / 256) % 256);
                byte g = (byte)((textColor / 256) % 256);
                byte b = (byte)((textColor) % 256);
                byte a = (byte)((textColor / 256 / 256 / 256) % 256);
                // Both TextColor and SelectedTextColor write the Normal state title colour, so
                // whichever matches the current selection is the one shown.
                iosButton.SetTitleColor(UIColor.FromRGBA(r, g, b, a), UIControlState.Normal);
            }
        }

        uint selecteTextColor = 0xffffffff;
        /// <summary>
        ///选中状态时文本的的颜色
        /// </summary>
        public uint SelectedTextColor
        {
            get
            {
                return selecteTextColor;
            }
            set
            {
                selecteTextColor = value;
                // Mirrors TextColor: stored always, drawn only while selected.
                if (!IsSelected)
                {
                    return;
                }
                byte r = (byte)((selecteTextColor / 256 / 256) % 256);
                byte g = (byte)((selecteTextColor / 256) % 256);
                byte b = (byte)((selecteTextColor) % 256);
                byte a = (byte)((selecteTextColor / 256 / 256 / 256) % 256);
                iosButton.SetTitleColor(UIColor.FromRGBA(r, g, b, a), UIControlState.Normal);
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
                // All exceptions here are swallowed; a failing image load stops the redraw partway
                // and leaves the rest of the previous look.
                try
                {
                    // The field is set before the early return, so a later Refresh or property
                    // setter redraws with this value once refreshing is allowed.
                    isSelected = value;
                    if (IsCanRefresh == false)
                    {
                        return;
                    }
                    if (isSelected)//按钮选中
                    {
                        // Without a selected image the background is SelectedBackgroundColor,
                        // which defaults to 0 and so to a fully transparent colour; any background
                        // image is cleared so the colour shows.
                        if (SelectedImagePath == null)
                        {
                            byte r = (byte)((SelectedBackgroundColor / 256 / 256) % 256);
                            byte g = (byte)((SelectedBackgroundColor / 256) % 256);
                            byte b = (byte)((SelectedBackgroundColor) % 256);
                            byte a = (byte)((SelectedBackgroundColor / 256 / 256 / 256) % 256);
                            iosButton.BackgroundColor = UIColor.FromRGBA(r, g, b, a);
                            iosButton.SetBackgroundImage(null, UIControlState.Normal);
                        }
                        else
                        {
                            //显示选中的图片
                            iosButton.SetBackgroundImage(UIImage.FromFile(FileUtils.GetImageFilePath( SelectedImagePath)), UIControlState.Normal);
                        }
                        // Runs the SelectedTextColor setter again; it passes its guard because
                        // isSelected is already true.
                        SelectedTextColor = selecteTextColor;
                    }
                    else//没选选中
                    {
                        // Unselected look priority: ImageBytes first, then UnSelectedImagePath,
                        // then BackgroundColor.
                        if (imageBytes != null)
                        {
                            iosButton.SetBackgroundImage(UIImage.LoadFromData(NSData.FromArray(imageBytes)), UIControlState.Normal);
                        }
                        else
                        {
                            if (UnSelectedImagePath == null)
                            {
                                byte r = (byte)((BackgroundColor / 256 / 256) % 256);
                                byte g = (byte)((BackgroundColor / 256) % 256);
                                byte b = (byte)((BackgroundColor) % 256);
                                byte a = (byte)((BackgroundColor / 256 / 256 / 256) % 256);
                                iosButton.BackgroundColor = UIColor.FromRGBA(r, g, b, a);
                                iosButton.SetBackgroundImage(null, UIControlState.Normal);
                            }
                            else
                            {
                                iosButton.SetBackgroundImage(UIImage.LoadFromData(NSData.FromFile(FileUtils.GetImageFilePath(UnSelectedImagePath))), UIControlState.Normal);
                            }
                        }
                       
                        // Reapplies TextColor, which passes its guard because isSelected is
                        // already false.
                        TextColor = textColor;
                    }
                }
                catch
                {
                }
            }
        }

        TextAlignment textAlignment = TextAlignment.Center;
        /// <summary>
        /// Maps the nine alignments onto both the label's text alignment and the button's content
        /// alignment, so multi-line text and the title block move together. Other values are stored
        /// but change nothing, and the default Center field is not applied to the native button
        /// until this setter runs.
        /// </summary>
        public TextAlignment TextAlignment
        {
            get
            {
                return textAlignment;
            }
            set
            {
                textAlignment = value;
                switch (value)
                {
                    case TextAlignment.TopLeft:
                        iosButton.TitleLabel.TextAlignment = UITextAlignment.Left;
                        iosButton.VerticalAlignment = UIControlContentVerticalAlignment.Top;
                        iosButton.HorizontalAlignment = UIControlContentHorizontalAlignment.Left;
                        break;
                    case TextAlignment.TopCenter:
                        iosButton.TitleLabel.TextAlignment = UITextAlignment.Center;
                        iosButton.VerticalAlignment = UIControlContentVerticalAlignment.Top;
                        iosButton.HorizontalAlignment = UIControlContentHorizontalAlignment.Center;
                        break;
                    case TextAlignment.TopRight:
                        iosButton.TitleLabel.TextAlignment = UITextAlignment.Right;
                        iosButton.VerticalAlignment = UIControlContentVerticalAlignment.Top;
                        iosButton.HorizontalAlignment = UIControlContentHorizontalAlignment.Right;
                        break;
                    case TextAlignment.CenterLeft:
                        iosButton.TitleLabel.TextAlignment = UITextAlignment.Left;
                        iosButton.VerticalAlignment = UIControlContentVerticalAlignment.Center;
                        iosButton.HorizontalAlignment = UIControlContentHorizontalAlignment.Left;
                        break;
                    case TextAlignment.Center:
                        iosButton.TitleLabel.TextAlignment = UITextAlignment.Center;
                        iosButton.VerticalAlignment = UIControlContentVerticalAlignment.Center;
                        iosButton.HorizontalAlignment = UIControlContentHorizontalAlignment.Center;
                        break;
                    case TextAlignment.CenterRight:
                        iosButton.TitleLabel.TextAlignment = UITextAlignment.Right;
                        iosButton.VerticalAlignment = UIControlContentVerticalAlignment.Center;
                        iosButton.HorizontalAlignment = UIControlContentHorizontalAlignment.Right;
                        break;
                    case TextAlignment.BottomLeft:
                        iosButton.TitleLabel.TextAlignment = UITextAlignment.Left;
                        iosButton.VerticalAlignment = UIControlContentVerticalAlignment.Bottom;
                        iosButton.HorizontalAlignment = UIControlContentHorizontalAlignment.Left;
                        break;
                    case TextAlignment.BottomCenter:
                        iosButton.TitleLabel.TextAlignment = UITextAlignment.Center;
                        iosButton.VerticalAlignment = UIControlContentVerticalAlignment.Bottom;
                        iosButton.HorizontalAlignment = UIControlContentHorizontalAlignment.Center;
                        break;
                    case TextAlignment.BottomRight:
                        iosButton.TitleLabel.TextAlignment = UITextAlignment.Right;
                        iosButton.VerticalAlignment = UIControlContentVerticalAlignment.Bottom;
                        iosButton.HorizontalAlignment = UIControlContentHorizontalAlignment.Right;
                        break;
                }
            }
        }

        private string selectedImagePath;
        public string SelectedImagePath
        {
            get => selectedImagePath;
            set
            {
                selectedImagePath = value;
                // Self-assignment runs the IsSelected setter so a new path shows at once.
                IsSelected = IsSelected;
            }
        }
        private string unSelectedImagePath;

        public string UnSelectedImagePath
        {
            get => unSelectedImagePath;
            set
            {
                unSelectedImagePath = value;
                // Redraws through the IsSelected setter, as SelectedImagePath does.
                IsSelected = IsSelected;
            }
        }


        /// <summary>
        /// ARGB colour used while selected when no SelectedImagePath is set; setting it alone does
        /// not redraw, so a change shows at the next IsSelected set or Refresh.
        /// </summary>
        public uint SelectedBackgroundColor {get;set;}

        public override Padding Padding
        {
            get
            {
                // Padding is kept in the native content insets and truncated to whole points on
                // read.
                return new Padding((int)iosButton.ContentEdgeInsets.Top, (int)iosButton.ContentEdgeInsets.Left, (int)iosButton.ContentEdgeInsets.Bottom, (int)iosButton.ContentEdgeInsets.Right);
            }
            set
            {
                iosButton.ContentEdgeInsets = new UIEdgeInsets(value.Top, value.Left, value.Bottom, value.Right);
            }
        }

        /// <summary>
        /// Maps directly to the native control's Enabled flag.
        /// </summary>
        public override bool Enable { get => iosButton.Enabled; set => iosButton.Enabled = value; }
    }
}
