/*
 * Shared text widget whose native view is the label subclass created in the constructor, stored
 * both in uiView and in a typed field. It keeps its own copy of the text so the value survives
 * while IsCanRefresh blocks label updates, and Refresh pushes that copy to the label. Text can be
 * set directly as a string or from a numeric ID resolved through Language.StringByID. Colour is
 * exchanged as a packed ARGB integer and converted to and from UIColor.
 */
using System;

namespace Shared
{
    /// <summary>
    /// 文本视图
    /// </summary>
    public class TextView : View
    {
        /// <summary>
        /// 文本尺寸
        /// </summary>
        public float TextSize
        {
            // Always replaces the font with the system font at the given point size, so any other
            // typeface on the label is lost.
            set { uILable.TextSize = UIKit.UIFont.SystemFontOfSize(value); }
            get { return (float)uILable.TextSize.PointSize; }
        }

        private int textID;

        public int TextID
        {
            set
            {
                textID = value;
                // Routes through Text, so the looked-up string obeys the same IsCanRefresh gate.
                Text = Language.StringByID(TextID);
            }
            get { return textID; }
        }

        MyUILable uILable;

        /// <summary>
        /// 创建一个新的文本视图
        /// </summary>
        public TextView()
        {
            uiView = uILable = new MyUILable(this);
        }

        string text = "";

        public string Text
        {
            set
            {
                text = value;
                // The value is stored even when the label is not updated, so a later Refresh can
                // apply it.
                if (!IsCanRefresh)
                    return;
                uILable.Text = value;
            }
            get
            {
                return text;
            }
        }

        /// <summary>
        /// 获取或设置文本的颜色ARGB
        /// </summary>
        /// <value>The color of the text.</value>
        public uint TextColor
        {
            set
            {
                // Unpacks one byte per channel; for example, 0x80FF4000 gives red 0xFF, green
                // 0x40, blue 0x00 and alpha 0x80 (128).
                var red = (byte)(value / 256 / 256 % 256);
                var green = (byte)(value / 256 % 256);
                var blue = (byte)(value % 256);
                var alpha = (byte)(value / 256 / 256 / 256 % 256);
                uILable.TextColor = UIKit.UIColor.FromRGBA(red, green, blue,alpha);
            }
            get
            {
                nfloat red, green, blue,alpha;
                uILable.TextColor.GetRGBA(out red, out green, out blue,out alpha);
                red *= 255;
                green *= 255;
                blue *= 255;
                alpha *= 255;
                // Reverses the setter: it scales each 0–1 component to 0–255, then packs alpha,
                // red, green and blue with weights 256³, 256², 256 and 1.
                return (uint)(alpha * 256 * 256 * 256 + red * 256 * 256 + green * 256 + blue);
            }
        }

        public bool IsMoreLines {
            get
            {
                return uILable.IsMoreLines;
            }
            set
            {
                uILable.IsMoreLines = value;
            }
        }

        public override void Refresh()
        {
            base.Refresh();
            // Reassigning the stored text after the base refresh sends it to the label, if
            // IsCanRefresh now allows it.
            Text = Text;
        }
    }
}
