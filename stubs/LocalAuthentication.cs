// Stand-in for Apple's LocalAuthentication framework (LAContext: the phone's biometric check of its owner).
// The phone has no biometrics until a test enrols one (LAContext.EnrolledBiometry); the owner's answer at
// the sensor is LAContext.Answer: null means nobody is there, and an evaluation then waits until it is set.
using System;
using Foundation;

namespace LocalAuthentication
{
	public enum LAPolicy : long
	{
		DeviceOwnerAuthenticationWithBiometrics = 1
	}

	public enum LABiometryType : long
	{
		None = 0,
		TouchId = 1,
		FaceId = 2
	}

	public enum LAStatus : long
	{
		Success = 0,
		AuthenticationFailed = -1,
		UserCancel = -2,
		UserFallback = -3,
		BiometryNotAvailable = -6,
		BiometryLockout = -8
	}

	public delegate void LAContextReplyHandler (bool success, NSError error);

	public class LAContext : NSObject
	{
		const string ErrorDomain = "com.apple.LocalAuthentication";

		static readonly object gate = new object ();
		static LAStatus? answer;
		static LAContextReplyHandler pending;

		// The biometry enrolled on the phone (None: no biometrics).
		public static LABiometryType EnrolledBiometry { get; set; } = LABiometryType.None;

		// The owner's answer to an evaluation (Success or a failure status); null: nobody there.
		// Setting it answers an evaluation that is waiting.
		public static LAStatus? Answer {
			get { lock (gate) return answer; }
			set {
				LAContextReplyHandler reply;
				lock (gate) {
					answer = value;
					reply = value.HasValue ? pending : null;
					if (reply != null)
						pending = null;
				}
				if (reply != null)
					Reply (reply, value.Value);
			}
		}

		public string LocalizedFallbackTitle { get; set; }

		public LABiometryType BiometryType => EnrolledBiometry;

		public bool CanEvaluatePolicy (LAPolicy policy, out NSError error)
		{
			if (EnrolledBiometry == LABiometryType.None) {
				error = new NSError (new NSString (ErrorDomain), (nint) (long) LAStatus.BiometryNotAvailable);
				return false;
			}
			error = null;
			return true;
		}

		public void EvaluatePolicy (LAPolicy policy, string localizedReason, LAContextReplyHandler reply)
		{
			if (!CanEvaluatePolicy (policy, out NSError error)) {
				reply (false, error);
				return;
			}
			LAStatus? now;
			lock (gate) {
				now = answer;
				if (!now.HasValue)
					pending = reply;
			}
			if (now.HasValue)
				Reply (reply, now.Value);
		}

		static void Reply (LAContextReplyHandler reply, LAStatus status)
		{
			if (status == LAStatus.Success)
				reply (true, null);
			else
				reply (false, new NSError (new NSString (ErrorDomain), (nint) (long) status));
		}
	}
}
