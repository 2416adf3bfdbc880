/*
 * Wraps the local and broadcast address strings from MyIpAddress as IPAddress objects.
 */
using Shared;
using System.Net;

namespace Shared.Net
{
    public class NetWiFi
    {
        public static string GetIPAddress()
        {
            return MyIpAddress.GetIPAddress();
        }

        public IPAddress IpAddress
        {
            get
            {
                // IPAddress.Parse throws if the string is null or not a valid address.
                return IPAddress.Parse(GetIPAddress());
            }
        }

        public IPAddress BroadcastIpAddress
        {
            get
            {
                return IPAddress.Parse(MyIpAddress.GetCurrentBroadcastIP());
            }
        }
    }
}
