/*
 * Runs as the iOS application delegate. At launch it registers for remote notifications, makes two
 * startup calls and starts location updates, and only then calls FinishedLaunchingAction. Each
 * lifecycle override forwards to its matching static Action when that Action is set. The push
 * token is turned into lowercase hex, saved in user defaults when it changes, and passed to
 * DeviceTokenAction.
 */
using System;
using UIKit;
using Foundation;
using AVFoundation;
using CoreLocation;

namespace Shared
{
	public class BaseApplicationDelegateForRenvetoOn : UIApplicationDelegate {

		/// <summary>
		/// These hooks are static and shared by every instance. Each is null until assigned, and
		/// the overrides skip the call while it is null.
		/// </summary>
		public static  Action<UIApplication, NSDictionary> FinishedLaunchingAction;
		public static  Action<UIApplication> OnResignActivationAction;
		public static  Action<UIApplication> DidEnterBackgroundAction;
		public static  Action<UIApplication> WillEnterForegroundAction;
		public static  Action<UIApplication> OnActivatedAction;
		public static  Action<UIApplication> WillTerminateAction;
		public static  Action<string> DeviceTokenAction;



		/// <summary>
		/// Held in a field so the manager stays referenced after locate returns.
		/// </summary>
		CLLocationManager locationManager;
		public override bool FinishedLaunching (UIApplication  application, NSDictionary launchOptions) {
			registerForRemoteNotification (application);
			new MusicInfo ();
			com.renveto.on.Volume.Init ();
			locate ();
			if (FinishedLaunchingAction != null) {
				FinishedLaunchingAction (application, launchOptions);
			}
			return true;
		}

		void registerForRemoteNotification(UIApplication application){

			var version = UIDevice.CurrentDevice.SystemVersion;
			var arr = version.Split (new char[]{ '.' });
			// Only the major version is compared: "8.4.1" splits to ["8","4","1"] and gives 8. iOS
			// 8 and later register notification settings first; older systems use the legacy type
			// registration.
			var major = int.Parse (arr [0]);




			if (major >= 8) {

				UIUserNotificationSettings settings =  UIUserNotificationSettings.GetSettingsForTypes (UIUserNotificationType.Alert |

					UIUserNotificationType.Badge |

					UIUserNotificationType.Sound,

					null);

				application.RegisterUserNotificationSettings (settings);

				application.RegisterForRemoteNotifications ();
			} else {

				application.RegisterForRemoteNotificationTypes (UIRemoteNotificationType.Alert | UIRemoteNotificationType.Badge | UIRemoteNotificationType.Sound | UIRemoteNotificationType.NewsstandContentAvailability);
			}


		}





		void locate(){

			locationManager = new CLLocationManager();
			// Both values are in meters: an accuracy of about 100 m, and a new update only after
			// moving 10 m.
			locationManager.DesiredAccuracy = 100;
			locationManager.PausesLocationUpdatesAutomatically = false;
			locationManager.DistanceFilter = 10;
			locationManager.LocationsUpdated += (sender, e) => {
				// The last entry in the array is the newest fix. It is passed longitude first,
				// then latitude.
				var l=e.Locations[e.Locations.Length-1];
				if (Application.LocationAction != null) {
					Application.LocationAction (l.Coordinate.Longitude,l.Coordinate.Latitude);
				}
			};

			var version = UIDevice.CurrentDevice.SystemVersion;
			var arr = version.Split (new char[]{ '.' });
			var major = int.Parse (arr [0]);

			if (major >= 8) {

				locationManager.RequestWhenInUseAuthorization ();
			}
			locationManager.StartUpdatingLocation ();
		}


		public override void OnResignActivation (UIApplication application) {
			if (OnResignActivationAction != null) {
				OnResignActivationAction (application);
			}
		}

		public override void DidEnterBackground (UIApplication application) {
			if (DidEnterBackgroundAction != null) {
				DidEnterBackgroundAction (application);
			}
		}

		public override void WillEnterForeground (UIApplication application) {
			if (WillEnterForegroundAction != null) {
				WillEnterForegroundAction (application);
			}
		}

		public override void OnActivated (UIApplication application) {
			// Reactivates the shared audio session each time the app becomes active, before the
			// hook runs.
			AVAudioSession.SharedInstance ().SetActive (true);

			if (OnActivatedAction != null) {
				OnActivatedAction (application);
			}
		}

		public override void WillTerminate (UIApplication application) {
			if (WillTerminateAction != null) {
				WillTerminateAction (application);
			}
		}


		public override void RegisteredForRemoteNotifications (UIApplication application, NSData deviceToken)
		{
			// BitConverter writes uppercase hex pairs joined by dashes; the dashes are removed and
			// the case lowered. For example, bytes AB 01 give "AB-01" and then "ab01".
			var tokenStr = BitConverter.ToString (deviceToken.ToArray ()).Replace ("-", "").ToLowerInvariant ();
			if (!string.IsNullOrWhiteSpace (tokenStr)) {

				RENVETOUtils.WriteLine ("DeviceToken:" + tokenStr);
			}
			// The stored PushDeviceToken is rewritten only when it differs, but DeviceTokenAction
			// still runs on every registration.
			if (NSUserDefaults.StandardUserDefaults.StringForKey ("PushDeviceToken") != tokenStr) {

				NSUserDefaults.StandardUserDefaults.SetString (tokenStr, "PushDeviceToken");

			}

			if (DeviceTokenAction != null) {
				DeviceTokenAction (tokenStr);
			}

		}

	}

}
