// Stand-in for Apple's MediaPlayer (Xamarin.iOS's MediaPlayer namespace): MPVolumeView, the system volume control
// whose slider the library sets to change the phone's volume (com.renveto.on.Volume).
using CoreGraphics;
using UIKit;

namespace MediaPlayer
{
	public class MPVolumeView : UIView
	{
		/// <summary>The stand-in phone's system volume (0..1) when the view is made.</summary>
		internal const float StandInSystemVolume = 0.5f;

		public MPVolumeView(CGRect frame) : base(frame)
		{
			// A plain UISlider: the library finds it among Subviews by its type name "UISlider".
			var slider = new UISlider(new CGRect(0, 0, frame.Width, frame.Height))
			{
				MinValue = 0,
				MaxValue = 1,
			};
			slider.Value = StandInSystemVolume;
			AddSubview(slider);
		}
	}
}
