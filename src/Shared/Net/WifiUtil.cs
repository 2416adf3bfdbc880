/*
 * Joins a named Wi-Fi network through the shared NetworkExtension hotspot manager and reports the
 * result through a callback, using one instance created eagerly.
 */
using System;
using NetworkExtension;
using Foundation;

namespace Shared.Net
{
    public class WifiUtil
    {
        private static WifiUtil ourInstance = new WifiUtil();

        public static WifiUtil Instance
        {
            get { return ourInstance; }
        }

        public void ConnectToWifi(Action<bool> action, string wifiName, string wifiPwd = null)
        {
            // The third argument false marks the password as not WEP.
            var config = new NEHotspotConfiguration(wifiName, wifiPwd, false);
            NEHotspotConfigurationManager.SharedManager.ApplyConfiguration(config,
                (NSError obj) =>
                {
                    if (action != null)
                    {
                        // An error whose text contains "already associated" counts as success,
                        // since the device is already on that network; with a null action the
                        // result is dropped.
                        if (obj == null || obj.ToString().Contains("already associated"))
                        {
                            action(true);
                        }
                        else
                        {
                            action(false);
                        }
                    }
                });
        }
    }
}
