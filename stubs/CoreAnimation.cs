// Stand-in for Apple's CoreAnimation framework: a view's layer keeps its look as state (nothing is rendered).
using System;
using CoreGraphics;

namespace CoreAnimation
{
	[Flags]
	public enum CACornerMask : ulong { MinXMinYCorner = 1, MaxXMinYCorner = 2, MinXMaxYCorner = 4, MaxXMaxYCorner = 8 }

	public class CALayer
	{
		public CGRect Frame { get; set; }
		public bool MasksToBounds { get; set; }
		public nfloat CornerRadius { get; set; }
		public CACornerMask MaskedCorners { get; set; } = (CACornerMask)15;
		public nfloat BorderWidth { get; set; }
		public CGColor BorderColor { get; set; }
		public CGSize ShadowOffset { get; set; } = new CGSize(0, -3);
		public float ShadowOpacity { get; set; }
		public CGColor ShadowColor { get; set; }
		public CALayer Mask { get; set; }
	}

	public class CAShapeLayer : CALayer
	{
		public CGPath Path { get; set; }
	}
}
