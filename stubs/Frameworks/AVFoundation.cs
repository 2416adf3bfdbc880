// Stand-in for Apple's AVFoundation (Xamarin.iOS's AVFoundation namespace): the app's shared audio session,
// which the app delegates activate when the app becomes active.
using Foundation;

namespace AVFoundation
{
	public class AVAudioSession : NSObject
	{
		static readonly AVAudioSession shared = new AVAudioSession();

		AVAudioSession() { }

		public static AVAudioSession SharedInstance() => shared;

		/// <summary>Stand-in state: whether the session was last activated (true) or deactivated (false).</summary>
		public bool IsActive { get; private set; }

		/// <summary>Activates or deactivates the session; returns the error, null when done.</summary>
		public NSError SetActive(bool beActive)
		{
			IsActive = beActive;
			return null;
		}
	}
}
