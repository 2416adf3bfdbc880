// Stand-in for Apple's CoreGraphics framework: geometry, colours, transforms, and images/contexts handed on to SkiaSharp.
using System;
using SkiaSharp;

namespace CoreGraphics
{
	public struct CGPoint
	{
		public nfloat X, Y;
		public CGPoint(nfloat x, nfloat y) { X = x; Y = y; }
		public CGPoint(double x, double y) { X = (nfloat)x; Y = (nfloat)y; }
		public static readonly CGPoint Empty = default;
		public override string ToString() => $"{{X={X}, Y={Y}}}";
	}

	public struct CGSize
	{
		public nfloat Width, Height;
		public CGSize(nfloat width, nfloat height) { Width = width; Height = height; }
		public CGSize(double width, double height) { Width = (nfloat)width; Height = (nfloat)height; }
		public static readonly CGSize Empty = default;
		public override string ToString() => $"{{Width={Width}, Height={Height}}}";
	}

	public struct CGRect
	{
		public nfloat X, Y, Width, Height;
		public CGRect(nfloat x, nfloat y, nfloat width, nfloat height) { X = x; Y = y; Width = width; Height = height; }
		public CGRect(double x, double y, double width, double height) : this((nfloat)x, (nfloat)y, (nfloat)width, (nfloat)height) { }
		public CGRect(CGPoint location, CGSize size) : this(location.X, location.Y, size.Width, size.Height) { }
		public static readonly CGRect Empty = default;
		public CGPoint Location { get => new CGPoint(X, Y); set { X = value.X; Y = value.Y; } }
		public CGSize Size { get => new CGSize(Width, Height); set { Width = value.Width; Height = value.Height; } }
		public nfloat Left => X;
		public nfloat Top => Y;
		public nfloat Right => X + Width;
		public nfloat Bottom => Y + Height;
		public nfloat GetMidX() => X + Width / 2;
		public nfloat GetMidY() => Y + Height / 2;
		public bool Contains(CGPoint point) => point.X >= X && point.X < X + Width && point.Y >= Y && point.Y < Y + Height;
		public bool Contains(CGRect rect) => rect.X >= X && rect.Y >= Y && rect.Right <= Right && rect.Bottom <= Bottom;
		public override string ToString() => $"{{X={X}, Y={Y}, Width={Width}, Height={Height}}}";
	}

	public struct CGAffineTransform
	{
		public nfloat xx, yx, xy, yy, x0, y0;
		public CGAffineTransform(nfloat xx, nfloat yx, nfloat xy, nfloat yy, nfloat x0, nfloat y0)
		{
			this.xx = xx; this.yx = yx; this.xy = xy; this.yy = yy; this.x0 = x0; this.y0 = y0;
		}
		public static CGAffineTransform MakeIdentity() => new CGAffineTransform(1, 0, 0, 1, 0, 0);
		public static CGAffineTransform MakeRotation(nfloat angle) => new CGAffineTransform((nfloat)Math.Cos(angle), (nfloat)Math.Sin(angle), -(nfloat)Math.Sin(angle), (nfloat)Math.Cos(angle), 0, 0);
		public static CGAffineTransform MakeScale(nfloat sx, nfloat sy) => new CGAffineTransform(sx, 0, 0, sy, 0, 0);
		public static CGAffineTransform MakeTranslation(nfloat tx, nfloat ty) => new CGAffineTransform(1, 0, 0, 1, tx, ty);
		/// <summary>a then b.</summary>
		public static CGAffineTransform Multiply(CGAffineTransform a, CGAffineTransform b) => new CGAffineTransform(
			a.xx * b.xx + a.yx * b.xy, a.xx * b.yx + a.yx * b.yy,
			a.xy * b.xx + a.yy * b.xy, a.xy * b.yx + a.yy * b.yy,
			a.x0 * b.xx + a.y0 * b.xy + b.x0, a.x0 * b.yx + a.y0 * b.yy + b.y0);
		public static CGAffineTransform Rotate(CGAffineTransform t, nfloat angle) => Multiply(MakeRotation(angle), t);
		public static CGAffineTransform Scale(CGAffineTransform t, nfloat sx, nfloat sy) => Multiply(MakeScale(sx, sy), t);
		public static CGAffineTransform Translate(CGAffineTransform t, nfloat tx, nfloat ty) => Multiply(MakeTranslation(tx, ty), t);
		internal SKMatrix ToSKMatrix() => new SKMatrix((float)xx, (float)xy, (float)x0, (float)yx, (float)yy, (float)y0, 0, 0, 1);
	}

	public class CGColor : IDisposable
	{
		public CGColor(nfloat red, nfloat green, nfloat blue, nfloat alpha) { Components = new[] { red, green, blue, alpha }; }
		public nfloat[] Components { get; }
		public nfloat Alpha => Components[3];
		internal SKColor ToSKColor() => new SKColor(ToByte(Components[0]), ToByte(Components[1]), ToByte(Components[2]), ToByte(Components[3]));
		static byte ToByte(nfloat v) => (byte)Math.Round(Math.Clamp((double)v, 0, 1) * 255);
		/// <summary>
		/// Dispose does nothing in this stub, unlike the platform CGColor, which releases its
		/// native colour.
		/// </summary>
		public void Dispose() { }
	}

	public class CGColorSpace : IDisposable
	{
		public static CGColorSpace CreateDeviceRGB() => new CGColorSpace();
		public void Dispose() { }
	}

	public class CGGradient : IDisposable
	{
		public CGGradient(CGColorSpace colorspace, CGColor[] colors) { Colors = colors; }
		public CGColor[] Colors { get; }
		public void Dispose() { }
	}

	public class CGPath
	{
		internal readonly SKPath Path = new SKPath();
	}

	public class CGImage : IDisposable
	{
		internal readonly SKBitmap Bitmap;
		public CGImage(SKBitmap bitmap) { Bitmap = bitmap; }
		public nint Width => Bitmap.Width;
		public nint Height => Bitmap.Height;
		public CGImage WithImageInRect(CGRect rect)
		{
			var r = SKRectI.Intersect(new SKRectI((int)rect.X, (int)rect.Y, (int)(rect.X + rect.Width), (int)(rect.Y + rect.Height)), new SKRectI(0, 0, Bitmap.Width, Bitmap.Height));
			if (r.IsEmpty)
				return null;
			var subset = new SKBitmap();
			Bitmap.ExtractSubset(subset, r);
			return new CGImage(subset.Copy());
		}
		public void Dispose() { }
	}

	public enum CGLineCap { Butt, Round, Square }
	public enum CGBlendMode { Normal = 0, Copy = 17 }
	[Flags]
	public enum CGBitmapFlags : uint { PremultipliedLast = 1, ByteOrder32Big = 4 << 12 }

	/// <summary>Drawing goes to a SkiaSharp canvas; CG's space has its origin at the bottom left unless the context was made flipped (UIKit's image contexts).</summary>
	public class CGContext : IDisposable
	{
		internal readonly SKCanvas Canvas;
		readonly SKPath path = new SKPath();
		SKColor fill = SKColors.Black, stroke = SKColors.Black;
		float lineWidth = 1;
		SKStrokeCap cap = SKStrokeCap.Butt;
		SKBlendMode blend = SKBlendMode.SrcOver;

		internal CGContext(SKCanvas canvas, int height, bool flipped)
		{
			Canvas = canvas;
			if (!flipped)
			{
				Canvas.Translate(0, height);
				Canvas.Scale(1, -1);
			}
		}

		public void SaveState() => Canvas.Save();
		public void RestoreState() { if (Canvas.SaveCount > 1) Canvas.Restore(); }
		public void TranslateCTM(nfloat tx, nfloat ty) => Canvas.Translate((float)tx, (float)ty);
		public void ScaleCTM(nfloat sx, nfloat sy) => Canvas.Scale((float)sx, (float)sy);
		public void RotateCTM(nfloat angle) => Canvas.RotateRadians((float)angle);
		public void ConcatCTM(CGAffineTransform t) => Canvas.Concat(t.ToSKMatrix());
		/// <summary>
		/// Only Copy is honoured in this stub, and any other mode draws as normal source-over; CG
		/// applies each blend mode as given.
		/// </summary>
		public void SetBlendMode(CGBlendMode mode) => blend = mode == CGBlendMode.Copy ? SKBlendMode.Src : SKBlendMode.SrcOver;
		public void SetFillColor(CGColor color) => fill = color.ToSKColor();
		public void SetLineWidth(nfloat w) => lineWidth = (float)w;
		public void SetLineCap(CGLineCap c) => cap = (SKStrokeCap)(int)c;

		public void FillRect(CGRect rect)
		{
			using var paint = new SKPaint { Color = fill, BlendMode = blend };
			Canvas.DrawRect(ToSK(rect), paint);
			Flush();
		}

		public void AddArc(nfloat x, nfloat y, nfloat radius, nfloat startAngle, nfloat endAngle, bool clockwise)
		{
			var sweep = (float)((endAngle - startAngle) * 180 / Math.PI);
			path.AddArc(new SKRect((float)(x - radius), (float)(y - radius), (float)(x + radius), (float)(y + radius)), (float)(startAngle * 180 / Math.PI), clockwise ? -sweep : sweep);
		}

		public void StrokePath()
		{
			using var paint = new SKPaint { Color = stroke, Style = SKPaintStyle.Stroke, StrokeWidth = lineWidth, StrokeCap = cap, BlendMode = blend, IsAntialias = true };
			Canvas.DrawPath(path, paint);
			path.Reset();
			Flush();
		}

		public void Clip()
		{
			if (!path.IsEmpty)
				Canvas.ClipPath(path);
			path.Reset();
		}

		/// <summary>
		/// This stub ignores the options argument and always extends the gradient past both ends
		/// over the whole clip. In CG, the gradient is drawn beyond its start and end points only
		/// when the options ask for it.
		/// </summary>
		public void DrawLinearGradient(CGGradient gradient, CGPoint startPoint, CGPoint endPoint, int options)
		{
			var colors = Array.ConvertAll(gradient.Colors, c => c.ToSKColor());
			using var shader = SKShader.CreateLinearGradient(new SKPoint((float)startPoint.X, (float)startPoint.Y), new SKPoint((float)endPoint.X, (float)endPoint.Y), colors, SKShaderTileMode.Clamp);
			using var paint = new SKPaint { Shader = shader, BlendMode = blend };
			Canvas.DrawPaint(paint);
			Flush();
		}

		/// <summary>As in CG, the image's top row goes to the rectangle's maximum y.</summary>
		public void DrawImage(CGRect rect, CGImage image)
		{
			Canvas.Save();
			Canvas.Translate((float)rect.X, (float)(rect.Y + rect.Height));
			Canvas.Scale(1, -1);
			using var paint = new SKPaint { BlendMode = blend };
			Canvas.DrawBitmap(image.Bitmap, new SKRect(0, 0, (float)rect.Width, (float)rect.Height), paint);
			Canvas.Restore();
			Flush();
		}

		internal static SKRect ToSK(CGRect r) => new SKRect((float)r.X, (float)r.Y, (float)(r.X + r.Width), (float)(r.Y + r.Height));
		protected virtual void Flush() { }
		public void Dispose() { }
	}

	public class CGBitmapContext : CGContext
	{
		readonly byte[] data;
		readonly SKBitmap bitmap;

		/// <summary>
		/// This stub ignores bitsPerComponent, bytesPerRow, the colour space and the flags, and
		/// always draws premultiplied RGBA into its own bitmap. It then copies that bitmap into
		/// data after each drawing call, so the earlier contents of data are never drawn on. CG
		/// draws directly into the given buffer, in the given format.
		/// </summary>
		public CGBitmapContext(byte[] data, nint width, nint height, nint bitsPerComponent, nint bytesPerRow, CGColorSpace colorSpace, CGBitmapFlags bitmapInfo)
			: this(data, new SKBitmap(new SKImageInfo((int)width, (int)height, SKColorType.Rgba8888, SKAlphaType.Premul)), (int)height) { }

		CGBitmapContext(byte[] data, SKBitmap bitmap, int height) : base(new SKCanvas(bitmap), height, false)
		{
			this.data = data;
			this.bitmap = bitmap;
		}

		protected override void Flush()
		{
			Canvas.Flush();
			var bytes = bitmap.Bytes;
			Array.Copy(bytes, data, Math.Min(bytes.Length, data.Length));
		}
	}
}
