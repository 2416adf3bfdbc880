/*
 * Builds a popup from two views on Application.MainPage: a full-screen tinted mask Button and a
 * FrameLayout that holds the content. Both are created hidden in the constructor. The size,
 * position and look properties all read and write the frame. Show reveals both views and stacks
 * the frame above the mask, and Close removes both from the page.
 */
namespace Shared
{
    /// <summary>
    /// 弹出对话框
    /// </summary>
    public class Dialog
    {
        Button maskButton;

        /// <summary>
        /// 弹出内容载体控件,组装在其中
        /// </summary>
        FrameLayout mainFrameLayout;

        public Dialog()
        {
            // Full-screen mask in 0x88323232: alpha 0x88 over a grey of 0x32 in each channel,
            // placed beneath the content while shown.
            maskButton = new Button()
            {
                Visible = false,
                Width = LayoutParams.MatchParent,
                Height = LayoutParams.MatchParent,
                BackgroundColor = 0x88323232,
            };
            // Both views are added to Application.MainPage at construction, hidden, so MainPage
            // must exist first and each Dialog adds them even if never shown.
            Application.MainPage.AddChidren(maskButton);

            mainFrameLayout = new FrameLayout()
            {
                Visible = false,
            };
            Application.MainPage.AddChidren(mainFrameLayout);
        }

        /// <summary>
        /// 背景颜色
        /// </summary>
        public uint BackgroundColor
        {
            get
            {
                return mainFrameLayout.BackgroundColor;
            }
            set
            {
                mainFrameLayout.BackgroundColor = value;
            }
        }

        /// <summary>
        /// 圆角半径
        /// </summary>
        public uint Radius
        {
            get
            {
                return mainFrameLayout.Radius;
            }
            set
            {
                mainFrameLayout.Radius = value;
            }
        }

        /// <summary>
        /// 边界宽度
        /// </summary>
        public uint BorderWidth
        {
            get
            {
                return mainFrameLayout.BorderWidth;
            }
            set
            {
                mainFrameLayout.BorderWidth = value;
            }
        }

        /// <summary>
        /// 增加控件
        /// </summary>
        public void AddChidren(View view)
        {
            // Content goes into the frame, not the mask, so it shares the frame's position and
            // background.
            mainFrameLayout.AddChidren(view);
        }
        public string BackgroundImagePath
        {
            get
            {
                return mainFrameLayout.BackgroundImagePath;
            }
            set
            {
                mainFrameLayout.BackgroundImagePath = value;
            }
        }

        public int Width 
        { 
            get{ return mainFrameLayout.Width;}
            set{mainFrameLayout.Width = value;}
        }
        public int Height 
        { 
            get{ return mainFrameLayout.Height;}
            set{mainFrameLayout.Height = value;}
        }
        public int X 
        {
            get
            {
                return mainFrameLayout.X;
            }
            set
            {
                mainFrameLayout.X = value;
            }
        }
        public int Y 
        { 
            get
            {
                return mainFrameLayout.Y;
            }
            set
            {
                mainFrameLayout.Y = value;
            }
        }

        /// <summary>
        /// 显示对话框
        /// </summary>
        public void Show()
        {
            maskButton.Visible = true;
            mainFrameLayout.Visible = true;
            // Centre gravity is set again on every Show.
            mainFrameLayout.Gravity = Gravity.Center;
            // Mask first, then frame, so the frame ends up above the mask.
            maskButton.BringToFront();
            mainFrameLayout.BringToFront();
        }

        /// <summary>
        /// 关闭对话框
        /// </summary>
        public void Close()
        {
            // Removes both views from the page instead of hiding them; Show does not add them
            // back.
            maskButton.RemoveFromParent();
            mainFrameLayout.RemoveFromParent();
        }
    }
}
