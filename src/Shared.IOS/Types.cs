/*
 * Defines cross-platform enums for animation, target device, event kind, color, gravity,
 * orientation and text alignment. Only Color sets explicit values, so every other member's number
 * is its declaration position starting at zero, for example Rotation is 5.
 */
namespace Shared
{
    /// <summary>
    /// 动画
    /// ！请保持该枚举顺序于各个平台的对应类保持一致，
    ///   当然，该枚举是最新定义的枚举了
    /// </summary>
    public enum Animate
    {
        None,
        UpToDown,
        DownToUp,
        LeftToRight,
        RightToLeft,
        Rotation
    }

    ///	“终端设备”是框架设计用语，主要是针对无线路由器（露出接口）而言的
    /// ！请保持该枚举顺序于各个平台的对应类保持一致
    /// ！惯例是取对应平台缩写
    public enum Device
    {
        Android,
        Ios,
        Phone
    }

    public enum EventType
    {
        Down,
        Up,
        Long
    }

    public enum Color
    {
        /// <summary>
        /// Each value packs a 24-bit RGB color as 0xRRGGBB, so Red sets only the high byte.
        /// </summary>
        Red = 0xFF0000,
        Green = 0x00FF00,
        Blue = 0x0000FF
    }

    public enum Gravity
    {
        TopLeft,
        TopCenter,
        TopRight,
        CenterLeft,
        Center,
        CenterRight,
        BottomLeft,
        BottomCenter,
        BottomRight,
        CenterVertical,
        CenterHorizontal,
        /// <summary>
        /// Frame follows the nine positional values and the two centering axes, so its number is
        /// 11.
        /// </summary>
        Frame
    }

    public enum Orientation
    {
        Horizontal,
        Vertical
    }

    public enum TextAlignment
    {
        TopLeft,
        TopCenter,
        TopRight,
        CenterLeft,
        Center,
        CenterRight,
        BottomLeft,
        BottomCenter,
        BottomRight
    }
}
