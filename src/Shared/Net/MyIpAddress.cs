using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Shared
{
    /// <summary>
    /// 手机所在网络的本机IP与广播IP
    /// </summary>
    public static class MyIpAddress
    {
        static UnicastIPAddressInformation localAddress()
        {
            // Interfaces are taken in the order the system lists them, and the first matching
            // address wins.
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(item => item.OperationalStatus == OperationalStatus.Up && item.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(item => item.GetIPProperties().UnicastAddresses)
                .FirstOrDefault(item => item.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(item.Address));
        }

        public static string GetIPAddress()
        {
            var address = localAddress();
            return address == null ? IPAddress.Loopback.ToString() : address.Address.ToString();
        }

        public static string GetCurrentBroadcastIP()
        {
            var address = localAddress();
            if (address == null)
            {
                return IPAddress.Broadcast.ToString();
            }
            var ip = address.Address.GetAddressBytes();
            var mask = address.IPv4Mask.GetAddressBytes();
            for (int i = 0; i < ip.Length; i++)
            {
                ip[i] = (byte)(ip[i] | ~mask[i]);
            }
            return new IPAddress(ip).ToString();
        }
    }
}
