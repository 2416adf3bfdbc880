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
