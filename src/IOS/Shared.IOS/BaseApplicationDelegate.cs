/*
 * Application delegate that forwards each lifecycle callback to a settable static Action, so
 * shared code can hook events without subclassing. At launch it registers for push notifications,
 * runs MusicInfo and Volume setup, and calls FinishedLaunchingAction. Then, if
 * Application.IsGpsEnable and device location services are on, it requests the configured
 * authorization and starts location delivery through a lazily created CLLocationManager subclass.
 * Each location batch that subclass receives passes its newest fix to Application.LocationAction,
 * inside a background task when the app is not active. The push device token is turned into a hex
 * string, cached in NSUserDefaults and passed to DeviceTokenAction.
 */
using AVFoundation;
using CoreGraphics;
using CoreLocation;
using System;
using System.Runtime.InteropServices;
using System.Text;
using UIKit;

namespace Shared
{
    public class BaseApplicationDelegate : UIApplicationDelegate
    {
        public static Action<UIApplication, Foundation.NSDictionary> FinishedLaunchingAction;
        public static Action<UIApplication> OnResignActivationAction;
        public static Action<UIApplication> DidEnterBackgroundAction;
        public static Action<UIApplication> WillEnterForegroundAction;
        public static Action<UIApplication> OnActivatedAction;
        public static Action<UIApplication> WillTerminateAction;
        public static Action<string> DeviceTokenAction;

        public override bool FinishedLaunching(UIApplication application, Foundation.NSDictionary launchOptions)
        {
            registerForRemoteNotification(application);

            // Constructed only for its side effects; the instance is not kept.
            new MusicInfo();
            com.renveto.on.Volume.Init();
            FinishedLaunchingAction?.Invoke(application, launchOptions);

            if (Application.IsGpsEnable && MyCLLocationManager.Instance.IsLocationServicesEnabled)
            {
                // Other GpsUseMode values request no authorization, but location delivery below
                // still starts.
                switch (Application.CurrentGpsUseMode)
                {
                    case Application.GpsUseMode.Always:
                        MyCLLocationManager.Instance.RequestAlwaysAuthorization();
                        break;
                    case Application.GpsUseMode.WhenInUse:
                        MyCLLocationManager.Instance.RequestWhenInUseAuthorization();
                        break;
                }
                // A launch triggered by a location event uses significant-change monitoring; any
                // other launch starts standard updates.
                if (launchOptions != null && launchOptions.ObjectForKey(UIApplication.LaunchOptionsLocationKey) != null)
                {
                    MyCLLocationManager.Instance.StartMonitoringSignificantLocationChanges();
                }
                else
                {
                    MyCLLocationManager.Instance.StartUpdatingLocation();
                }
            }
            return true;
        }

        private void registerForRemoteNotification(UIApplication application)
        {
            // Only the major part of SystemVersion is compared, e.g. "12.4" gives 12, which takes
            // the iOS 8 and later registration path.
            if (8 <= int.Parse(UIDevice.CurrentDevice.SystemVersion.Split('.')[0]))
            {
                var settings = UIUserNotificationSettings.GetSettingsForTypes(UIUserNotificationType.Alert | UIUserNotificationType.Badge | UIUserNotificationType.Sound, null);
                application.RegisterUserNotificationSettings(settings);
                application.RegisterForRemoteNotifications();
            }
            else
            {
                application.RegisterForRemoteNotificationTypes(UIRemoteNotificationType.Badge | UIRemoteNotificationType.Sound | UIRemoteNotificationType.Alert | UIRemoteNotificationType.NewsstandContentAvailability);
            }
        }

        public override void OnResignActivation(UIApplication application)
        {
            OnResignActivationAction?.Invoke(application);
        }

        public override void DidEnterBackground(UIApplication application)
        {
            DidEnterBackgroundAction?.Invoke(application);
        }

        public override void WillEnterForeground(UIApplication application)
        {
            WillEnterForegroundAction?.Invoke(application);
        }

        public override void OnActivated(UIApplication application)
        {
             // The shared audio session is activated on every activation, before the hook runs.
             AVAudioSession.SharedInstance().SetActive(true);
            OnActivatedAction?.Invoke(application);
        }

        public override void WillTerminate(UIApplication application)
        {
            WillTerminateAction?.Invoke(application);
        }

        public override void RegisteredForRemoteNotifications(UIApplication application, Foundation.NSData deviceToken)
        {
            // Copies the native token bytes into managed memory, then writes each byte as two
            // lowercase hex digits, so a 32-byte token becomes 64 characters.
            byte[] tokenBytes = new byte[(ulong)deviceToken.Length];
            Marshal.Copy(deviceToken.Bytes, tokenBytes, 0, tokenBytes.Length);
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < tokenBytes.Length; i++)
            {
                stringBuilder.AppendFormat("{0:x2}", tokenBytes[i]);
            }
            string deviceTokenString = stringBuilder.ToString();
            // The stored value is written only when it changes, but DeviceTokenAction is called on
            // every registration.
            if (Foundation.NSUserDefaults.StandardUserDefaults.StringForKey("PushDeviceToken") != deviceTokenString)
            {
                Foundation.NSUserDefaults.StandardUserDefaults.SetString(deviceTokenString, "PushDeviceToken");
            }
            DeviceTokenAction?.Invoke(deviceTokenString);
        }

        /// <summary>
        /// Empty virtual hook for subclasses to override.
        /// </summary>
        public virtual void setRENVETORootViewController()
        { 
        }

        /// <summary>
        /// Lazy singleton. The first Instance access configures it for continuous background
        /// updates at kilometer accuracy with a 100-meter distance filter. init attaches the
        /// location handler only if location services are enabled at that moment.
        /// </summary>
        class MyCLLocationManager : CLLocationManager
        {
            static MyCLLocationManager locationManager;
            public static MyCLLocationManager Instance
            {
                get
                {
                    if (locationManager == null)
                    {
                        locationManager = new MyCLLocationManager();
                        locationManager.PausesLocationUpdatesAutomatically = false;
                        locationManager.AllowsBackgroundLocationUpdates = true;
                        locationManager.DesiredAccuracy = CLLocation.AccuracyKilometer;
                        locationManager.init();
                    }
                    return locationManager;
                }
            }

            /// <summary>
            /// minSpeed is in meters per second and minInteval in meters, matching the units of
            /// CLLocation.Speed and DistanceFilter.
            /// </summary>
            float minSpeed = 3;
            float minInteval = 100f;

            nint taskIdentifier = UIApplication.BackgroundTaskInvalid;
            public bool IsLocationServicesEnabled
            {
                get
                {
                    return CLLocationManager.LocationServicesEnabled;
                }
            }
            void init()
            {
                if (CLLocationManager.LocationServicesEnabled)
                {
                    locationManager.DistanceFilter = minInteval;
                    locationManager.LocationsUpdated += (sender, e) =>
                    {
                        // CoreLocation delivers locations oldest first, so only the newest one in
                        // each batch is used.
                        CLLocation location = e.Locations[e.Locations.Length - 1];
                        uploadToServer(location);
                    };
                }
            }
            /// <summary>
            /// Below 3 m/s the filter goes back to 100 m. At higher speeds it targets 100 m per
            /// rounded m/s: at 7.6 m/s, (int)(8.1) gives 8, so 800 m. The filter changes only when
            /// DistanceFilter/100 differs from the speed by more than 10%, or is negative.
            /// </summary>
            void adjustDistanceFilter(CLLocation location)
            {
                if (location.Speed < minSpeed)
                {
                    if (Math.Abs(DistanceFilter - minInteval) > 0.1f)
                    {
                        DistanceFilter = minInteval;
                    }
                    return;
                }
                //速度越大  距离越大
                var curDis = DistanceFilter / minInteval;
                if (Math.Abs(curDis - location.Speed) / curDis > 0.1f || curDis < 0)
                {
                    float distanceFilter = ((int)(location.Speed + 0.5)) * minInteval;
                    DistanceFilter = distanceFilter;
                }
            }
            void beingBackgroundUpdateTask()
            {
                // If background time is about to expire, the expiration handler ends the task so
                // it is not left open.
                taskIdentifier = UIApplication.SharedApplication.BeginBackgroundTask(() =>
                {
                    endBackgroundUpdateTask();
                });
            }

            void endBackgroundUpdateTask()
            {
                if (taskIdentifier != UIApplication.BackgroundTaskInvalid)
                {
                    UIApplication.SharedApplication.EndBackgroundTask(taskIdentifier);
                    taskIdentifier = UIApplication.BackgroundTaskInvalid;
                }
            }

            void uploadToServer(CLLocation location)
            {
                // In the foreground the location goes straight to the hook, and any leftover
                // background task is closed.
                if (UIApplication.SharedApplication.ApplicationState == UIApplicationState.Active)
                {
                    Application.LocationAction?.Invoke(location.Coordinate.Longitude, location.Coordinate.Latitude);
                    endBackgroundUpdateTask();
                }
                else
                {
                    // While a background task is open, further background locations are dropped
                    // rather than queued.
                    if (taskIdentifier != UIApplication.BackgroundTaskInvalid) return;
                    beingBackgroundUpdateTask();
                    Application.LocationAction?.Invoke(location.Coordinate.Longitude, location.Coordinate.Latitude);
                    endBackgroundUpdateTask();
                }
            }
        }
    }
}
