/*
 * Runs WiimuSmartlink Wi-Fi provisioning for the network the phone is currently on, passing that
 * SSID and the given password, and reports the outcome to the caller's callback. A loop started by
 * the static constructor checks once a second. Once 30 seconds have passed since Start, it stops
 * provisioning and reports "TimeOut".
 */
using System;

namespace Shared
{
    public static class WiimuUPnP
    {
        static Action<string> currentAction;
        public static string SSID
        {
            get
            {
                // Returns the SSID of the first interface that has current network info, or null
                // when none does.
                SystemConfiguration.CaptiveNetwork.TryGetSupportedInterfaces(out string[] interfaces);
                if (interfaces == null)
                    return null;
                foreach (var item in interfaces)
                {
                    SystemConfiguration.CaptiveNetwork.TryCopyCurrentNetworkInfo(item, out Foundation.NSDictionary networkInfo);
                    if (networkInfo != null)
                    {
                        return networkInfo.ValueForKey(SystemConfiguration.CaptiveNetwork.NetworkInfoKeySSID).ToString();
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// DateTime.MaxValue marks idle: Now minus MaxValue is negative, so the timeout check
        /// cannot fire until Start records a real start time.
        /// </summary>
        static DateTime dateTime = DateTime.MaxValue;
        public static void Start(string password, Action<string> action)
        {
            if (SSID == null) return;
            Stop();
            dateTime = DateTime.Now;
            currentAction = action;
            WiimuSmartlink.SharedInstance.StartProvision(SSID, password, obj =>
            {
                if (action != null)
                {
                    action(obj);
                    // Stopping after the first result also resets dateTime, so a result is not
                    // followed by a TimeOut.
                    Stop();
                }
            });
        }

        static WiimuUPnP()
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                while (true)
                {
                    System.Threading.Thread.Sleep(1000);
                    if (30 <= (DateTime.Now - dateTime).TotalSeconds)
                    {
                        // Stop runs first, resetting the start time, so TimeOut is reported at
                        // most once per Start.
                        Stop();
                        currentAction?.Invoke("TimeOut");
                    }
                }
            });
        }

        public static void Stop()
        {
            dateTime = DateTime.MaxValue;
            WiimuSmartlink.SharedInstance.StopProvision(obj =>
            {
            });
        }
    }
}
