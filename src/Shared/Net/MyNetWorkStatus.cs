/*
 * Reports whether the internet is reachable and over which kind of link, by mapping
 * SystemConfiguration reachability flags onto the three-value status enum.
 */
using SystemConfiguration;
using CoreFoundation;
using Foundation;

namespace Shared
{
	enum MyNetworkStatus
	{
		// Apple NetworkStatus Compatible Names.
		// 苹果的网络状态兼容名称
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaWiFiNetwork = 2
	};
}

namespace Shared
{
	static class MyReachability
	{
		static NetworkReachability defaultRouteReachability;

		public static MyNetworkStatus InternetConnectionStatus()
		{
			if (defaultRouteReachability == null)
				defaultRouteReachability = new NetworkReachability(new System.Net.IPAddress(0));
			if (!defaultRouteReachability.TryGetFlags(out var flags) || (flags & NetworkReachabilityFlags.Reachable) == 0
				|| (flags & NetworkReachabilityFlags.ConnectionRequired) != 0)
				return MyNetworkStatus.NotReachable;
			// A reachable WWAN flag means the cellular link; any other reachable result is
			// reported as Wi-Fi.
			if ((flags & NetworkReachabilityFlags.IsWWAN) != 0)
				return MyNetworkStatus.ReachableViaCarrierDataNetwork;
			return MyNetworkStatus.ReachableViaWiFiNetwork;
		}
	}
}
