// Stand-in for Apple's SystemConfiguration (Xamarin.iOS's SystemConfiguration namespace): CaptiveNetwork (the SSID
// of the Wi-Fi network the phone is on) and NetworkReachability (whether an address can be reached, and how).
// The stand-in phone's Wi-Fi network is the one NEHotspotConfigurationManager last joined (none before);
// reachability is read from this machine's own network interfaces, without connecting anywhere.
using System;
using System.Collections.Generic;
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
		TransientConnection = 1 << 0,
		Reachable = 1 << 1,
		ConnectionRequired = 1 << 2,
		ConnectionOnTraffic = 1 << 3,
		InterventionRequired = 1 << 4,
		ConnectionOnDemand = 1 << 5,
		IsLocalAddress = 1 << 16,
		IsDirect = 1 << 17,
		IsWWAN = 1 << 18,
	}

	/// <summary>
	/// Reachability of an address (or host name) from this machine: Reachable when an up, non-loopback interface
	/// with an IPv4 address exists (loopback addresses are always reachable, locally); IsLocalAddress when the
	/// address is one of this machine's; IsDirect when it lies on an interface's own subnet. This machine has no
	/// cellular (WWAN) interface, so IsWWAN is never set: reachable means reachable over Wi-Fi/LAN.
	/// Host names are not looked up (no traffic leaves the machine): a name other than "localhost" is reachable
	/// when the machine has a network, as the default route is.
	/// </summary>
	public class NetworkReachability
	{
		readonly IPAddress address;

		public NetworkReachability(IPAddress ip)
		{
			address = ip ?? throw new ArgumentNullException(nameof(ip));
		}

		public NetworkReachability(string address)
		{
			if (address == null)
				throw new ArgumentNullException(nameof(address));
			if (IPAddress.TryParse(address, out var ip))
				this.address = ip;
			else if (string.Equals(address, "localhost", StringComparison.OrdinalIgnoreCase))
				this.address = IPAddress.Loopback;
			else
				this.address = IPAddress.Any;
		}

		public bool TryGetFlags(out NetworkReachabilityFlags flags)
		{
			flags = 0;
			if (IPAddress.IsLoopback(address))
			{
				flags = NetworkReachabilityFlags.Reachable | NetworkReachabilityFlags.IsLocalAddress | NetworkReachabilityFlags.IsDirect;
				return true;
			}
			List<UnicastIPAddressInformation> ipv4;
			try
			{
				ipv4 = UpInterfaceAddresses();
			}
			catch (NetworkInformationException)
			{
				return false;
			}
			if (ipv4.Count == 0)
				return true;
			flags = NetworkReachabilityFlags.Reachable;
			if (address.AddressFamily != AddressFamily.InterNetwork || address.Equals(IPAddress.Any))
				return true;
			foreach (var info in ipv4)
			{
				if (info.Address.Equals(address))
				{
					flags |= NetworkReachabilityFlags.IsLocalAddress | NetworkReachabilityFlags.IsDirect;
					break;
				}
				if (SameSubnet(info, address))
					flags |= NetworkReachabilityFlags.IsDirect;
			}
			return true;
		}

		static List<UnicastIPAddressInformation> UpInterfaceAddresses()
		{
			var result = new List<UnicastIPAddressInformation>();
			foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
			{
				if (nic.OperationalStatus != OperationalStatus.Up || nic.NetworkInterfaceType == NetworkInterfaceType.Loopback)
					continue;
				foreach (var info in nic.GetIPProperties().UnicastAddresses)
					if (info.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(info.Address))
						result.Add(info);
			}
			return result;
		}

		static bool SameSubnet(UnicastIPAddressInformation info, IPAddress target)
		{
			var mask = info.IPv4Mask;
			if (mask == null || mask.Equals(IPAddress.Any))
				return false;
			var a = info.Address.GetAddressBytes();
			var b = target.GetAddressBytes();
			var m = mask.GetAddressBytes();
			for (int i = 0; i < 4; i++)
				if ((a[i] & m[i]) != (b[i] & m[i]))
					return false;
			return true;
		}
	}
}
