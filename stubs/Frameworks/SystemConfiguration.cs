// Stand-in for Apple's SystemConfiguration (Xamarin.iOS's SystemConfiguration namespace): CaptiveNetwork (the SSID
// of the Wi-Fi network the phone is on) and NetworkReachability (whether an address can be reached, and how).
// The stand-in phone's Wi-Fi network is the one NEHotspotConfigurationManager last joined (none before);
// reachability is read from this machine's own network interfaces, without connecting anywhere.
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Foundation;

namespace SystemConfiguration
{
	/// <summary>The stand-in phone's Wi-Fi association (shared with NetworkExtension's hotspot manager).</summary>
	internal static class StandInWiFi
	{
		/// <summary>The phone's Wi-Fi interface name.</summary>
		internal const string InterfaceName = "en0";

		static readonly object gate = new object();
		static string currentSsid;

		internal static string CurrentSsid
		{
			get { lock (gate) return currentSsid; }
		}

		/// <summary>Joins the network; false when the phone is already associated with it.</summary>
		internal static bool Join(string ssid)
		{
			lock (gate)
			{
				if (currentSsid == ssid)
					return false;
				currentSsid = ssid;
				return true;
			}
		}
	}

	public static class CaptiveNetwork
	{
		/// <summary>Key of the network's SSID in the dictionary TryCopyCurrentNetworkInfo gives.</summary>
		public static NSString NetworkInfoKeySSID { get; } = new NSString("SSID");

		/// <summary>The phone's interfaces that can be on a captive (Wi-Fi) network.</summary>
		public static bool TryGetSupportedInterfaces(out string[] supportedInterfaces)
		{
			supportedInterfaces = new[] { StandInWiFi.InterfaceName };
			return true;
		}

		/// <summary>The network the interface is on; null (and false) when it is on none.</summary>
		public static bool TryCopyCurrentNetworkInfo(string interfaceName, out NSDictionary currentNetworkInfo)
		{
			currentNetworkInfo = null;
			var ssid = StandInWiFi.CurrentSsid;
			if (interfaceName != StandInWiFi.InterfaceName || ssid == null)
				return false;
			currentNetworkInfo = NSDictionary.FromObjectAndKey(new NSString(ssid), NetworkInfoKeySSID);
			return true;
		}
	}

	[Flags]
	public enum NetworkReachabilityFlags : uint
	{
		Reachable = 1 << 1,
		ConnectionRequired = 1 << 2,
		IsWWAN = 1 << 18,
	}

	/// <summary>
	/// Reachability of an address from this machine, read from its own network interfaces (nothing is sent):
	/// Reachable when an up, non-loopback interface with an IPv4 address exists (a loopback address is always
	/// reachable). The interfaces are connected, so ConnectionRequired is never set; this machine has no cellular
	/// (WWAN) interface, so IsWWAN is never set: reachable means reachable over Wi-Fi/LAN.
	/// </summary>
	public class NetworkReachability
	{
		readonly IPAddress address;

		public NetworkReachability(IPAddress ip)
		{
			address = ip ?? throw new ArgumentNullException(nameof(ip));
		}

		/// <summary>The flags now; false when the machine's interfaces cannot be read.</summary>
		public bool TryGetFlags(out NetworkReachabilityFlags flags)
		{
			flags = 0;
			if (IPAddress.IsLoopback(address))
			{
				flags = NetworkReachabilityFlags.Reachable;
				return true;
			}
			try
			{
				if (HasUpIPv4Interface())
					flags = NetworkReachabilityFlags.Reachable;
				return true;
			}
			catch (NetworkInformationException)
			{
				return false;
			}
		}

		static bool HasUpIPv4Interface()
		{
			foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
			{
				if (nic.OperationalStatus != OperationalStatus.Up || nic.NetworkInterfaceType == NetworkInterfaceType.Loopback)
					continue;
				foreach (var info in nic.GetIPProperties().UnicastAddresses)
					if (info.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(info.Address))
						return true;
			}
			return false;
		}
	}
}
