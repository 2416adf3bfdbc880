/*
 * Exposes a seek bar whose drawing and touch handling are done by a RENVETODiyImageSeekBar view
 * held in the base class's uiView slot, so each setter here only stores or converts a value and
 * forwards it to that view. The constructor creates the view and attaches an
 * OnProgressChangeListener, which turns the view's progress and touch callbacks into the three
 * public EventHandler fields. After each change, the position and size setters push the combined
 * frame to the view, and the min and max setters always resend both bounds together.
 */
using System;
using Shared.IOS.TBL;
using Shared.IO;
using UIKit;

namespace Shared
{
	public class DiyImageSeekBar : BaseSeekBar
	{
		/// <summary>
		/// Kept here because the view takes min and max in a single call; the default range is 0 to
		/// 100.
		/// </summary>
		private int minValue;
		private int maxValue = 100;
		private OnProgressChangeListener mOnProgressChangeListener;
		/// <summary>
		/// Typed access to uiView; reads give null if uiView holds a view of another type.
		/// </summary>
		private RENVETODiyImageSeekBar mRENVETODiyImageSeekBar
		{
			get { return uiView as RENVETODiyImageSeekBar; }
			set { uiView = value; }
        }

		public DiyImageSeekBar()
		{
			mRENVETODiyImageSeekBar = new RENVETODiyImageSeekBar();
			mRENVETODiyImageSeekBar.MProgressChangedDelegate = new OnProgressChangeListener(this);
		}

		void RefreshFrame()
		{
			// Built from all four current values, so setting X alone still resends the existing Y,
			// Width and Height.
			mRENVETODiyImageSeekBar.InitWithFrameSeekBar(new CoreGraphics.CGRect(X, Y, Width, Height));
		}

		public override int Width
		{
			get
			{
				return base.Width;
			}
			set
			{
				base.Width = value;
				RefreshFrame();
			}
		}

		public override int Height
		{
			get
			{
				return base.Height;
			}
			set
			{
				base.Height = value;
				RefreshFrame();
			}
		}

		public override int X
		{
			get
			{
				return base.X;
			}
			set
			{
				base.X = value;
				RefreshFrame();
			}
		}

		public override int Y
		{
			get
			{
				return base.Y;
			}
			set
			{
				base.Y = value;
				RefreshFrame();
			}
		}

        public string ProgressBarUnitSring
        {
            set
            {
                mRENVETODiyImageSeekBar.SetProgressBarUnitSring(value);
            }
        }

		public int MaxValue
		{
			set
			{
				maxValue = value;
				// Sends both stored bounds; for example, setting MaxValue to 50 before any
				// MinValue sends (0, 50).
				mRENVETODiyImageSeekBar.SetMinAndMaxValue(minValue, maxValue);
			}
		}

		public int MinValue
		{
			set
			{
				minValue = value;
				mRENVETODiyImageSeekBar.SetMinAndMaxValue(minValue, maxValue);
			}
		}

		public int Progress
		{
			get { return mRENVETODiyImageSeekBar.MProgress; }
			set { mRENVETODiyImageSeekBar.SetProgress(value); }
		}

		public uint ProgressBarColor
		{
			set
			{
				// Decodes an ARGB-packed uint. For 0x80FF8000 this gives a = 0x80, r = 0xFF, g =
				// 0x80 and b = 0x00, each cast to a byte for FromRGBA.
				var r = (byte)((value / (256 * 256)) % 256);
				var g = (byte)((value / 256) % 256);
				var b = (byte)(value % 256);
				var a = (byte)((value / (256 * 256 * 256)) % 256);
				mRENVETODiyImageSeekBar.MProgressBarColor = UIColor.FromRGBA(r, g, b, a);
				mRENVETODiyImageSeekBar.SetNeedsDisplay();
			}
		}

		public uint SeekBarBackgroundColor
		{
			set
			{
				var r = (byte)((value / (256 * 256)) % 256);
				var g = (byte)((value / 256) % 256);
				var b = (byte)(value % 256);
				var a = (byte)((value / (256 * 256 * 256)) % 256);
				mRENVETODiyImageSeekBar.MArcBackBarColor = UIColor.FromRGBA(r, g, b, a);
				mRENVETODiyImageSeekBar.SetNeedsDisplay();
			}
		}

		public int SeekBarPadding
		{
			set
			{
				mRENVETODiyImageSeekBar.SetSeekBarPadding(value);
			}
		}

		public int SeekBarViewHeight
		{
			set
			{
				mRENVETODiyImageSeekBar.SetProgressBarHeight(value);
			}
		}

		public int ThumbImageHeight
		{
			set
			{
				mRENVETODiyImageSeekBar.SetBitmapButtonHeight(value);
			}
		}

		private string thumbImagePath;
		public string ThumbImagePath
		{
			get { return thumbImagePath; }
			set
			{
				thumbImagePath = value;
				// The path is stored before loading, so the getter returns it even when the file
				// gives no image; in that case the current thumb stays unchanged.
				UIImage image = UIImage.FromFile(FileUtils.GetImageFilePath(thumbImagePath));
				if (image == null)
				{
					return;
				}
				mRENVETODiyImageSeekBar.SetBgBitmapButton(image);
			}
		}

		public bool IsOffline
		{
			set { mRENVETODiyImageSeekBar.SetOffline(value); }
		}

		public uint ProgressTextColor
		{
			set
			{
				var r = (byte)((value / (256 * 256)) % 256);
				var g = (byte)((value / 256) % 256);
				var b = (byte)(value % 256);
				var a = (byte)((value / (256 * 256 * 256)) % 256);
				mRENVETODiyImageSeekBar.MProgressTextColor = UIColor.FromRGBA(r, g, b, a);
			}
		}

		public int ProgressTextSize
		{
			set
			{
				mRENVETODiyImageSeekBar.MProgressTextSize = value;
			}
		}

		public bool IsClickable
		{
			set
			{
				mRENVETODiyImageSeekBar.IsClickable = value;
			}
		}

		public bool IsProgressTextShow
		{
			set
			{
				mRENVETODiyImageSeekBar.IsProgressTextShow = value;
			}
		}

		/// <summary>
		/// These are plain public delegate fields that callers assign. The listener checks each for
		/// null before invoking it and passes itself, not this control, as the sender.
		/// </summary>
		public EventHandler<int> OnProgressChangedEvent;
		public EventHandler<bool> OnStartTrackingTouchEvent;
		public EventHandler<int> OnStopTrackingTouchEvent;

		public class OnProgressChangeListener : RENVETOSeekBarProgressChangedDelegate
		{
            /// <summary>
            /// Weak reference, so the listener held by the native view does not keep this control
            /// alive.
            /// </summary>
            [Weak]
            DiyImageSeekBar _DiyImageSeekBar;
			public OnProgressChangeListener(DiyImageSeekBar view)
			{
				_DiyImageSeekBar = view;
			}

			public override void OnProgressChanged(int mProgress)
			{
				// Progress updates are dropped while the base class's IsProgressChangeDelay
				// returns true.
				if (_DiyImageSeekBar.IsProgressChangeDelay())
				{
					return;
				}
				_DiyImageSeekBar.OnProgressChangedEvent?.Invoke(this, mProgress);
			}

			public override void OnStartTrackingTouch()
			{
				_DiyImageSeekBar.OnStartTrackingTouchEvent?.Invoke(this, true);
			}

			public override void OnStopTrackingTouch(int mProgress)
			{
				// The final value is also reported through OnProgressChangedEvent, so handlers of
				// that event see where the drag ended even if earlier updates were dropped by the
				// delay check.
				_DiyImageSeekBar.OnProgressChangedEvent?.Invoke(this, mProgress);
				_DiyImageSeekBar.OnStopTrackingTouchEvent?.Invoke(this, mProgress);
			}
		}
	}
}
