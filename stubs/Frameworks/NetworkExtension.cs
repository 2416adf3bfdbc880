// Stand-in for Apple's NetworkExtension (Xamarin.iOS's NetworkExtension namespace): NEHotspotConfiguration and
// NEHotspotConfigurationManager, with which the library joins a Wi-Fi network (Shared.Net.WifiUtil).
// After the checks iOS makes on the configuration, the stand-in phone joins the network, which CaptiveNetwork
// then reports as the current SSID.
using System;
using System.Linq;
using System.Text;
using Foundation;
using SystemConfiguration;

namespace NetworkExtension
{
	public class NEHotspotConfiguration : NSObject
	{
		/// <summary>A network protected by a WPA/WPA2 passphrase (isWep false) or a WEP key (isWep true);
		/// a null passphrase is an open network.</summary>
		public NEHotspotConfiguration(string ssid, string passphrase, bool isWep)
		{
			Ssid = ssid;
			Passphrase = passphrase;
			IsWep = isWep;
		}

		internal string Ssid { get; }
		internal string Passphrase { get; }
		internal bool IsWep { get; }
	}

	public class NEHotspotConfigurationManager : NSObject
	{
		NEHotspotConfigurationManager() { }

		public static NEHotspotConfigurationManager SharedManager { get; } = new NEHotspotConfigurationManager();

		/// <summary>
		/// Checks the configuration and joins its network; calls the completion (on the calling thread) with null
		/// when joined, or with the error: invalid SSID, invalid passphrase, or already associated.
		/// </summary>
		public void ApplyConfiguration(NEHotspotConfiguration configuration, Action<NSError> completionHandler)
		{
			if (configuration == null)
				throw new ArgumentNullException(nameof(configuration));
			NSError error = Check(configuration);
			if (error == null && !StandInWiFi.Join(configuration.Ssid))
				error = new NSError("already associated with the network \"" + configuration.Ssid + "\"");
			completionHandler?.Invoke(error);
		}

		static NSError Check(NEHotspotConfiguration configuration)
		{
			var ssid = configuration.Ssid;
			int ssidBytes = ssid == null ? 0 : Encoding.UTF8.GetByteCount(ssid);
			if (ssidBytes < 1 || ssidBytes > 32)
				return new NSError("invalid SSID: it must be 1 to 32 bytes long");
			var passphrase = configuration.Passphrase;
			if (passphrase == null)
				return null;
			if (configuration.IsWep)
			{
				bool hex = passphrase.All(Uri.IsHexDigit);
				bool ascii = passphrase.All(c => c >= 0x20 && c < 0x7f);
				if (!((ascii && (passphrase.Length == 5 || passphrase.Length == 13)) || (hex && (passphrase.Length == 10 || passphrase.Length == 26))))
					return new NSError("invalid WEP passphrase: it must be 5 or 13 characters, or 10 or 26 hexadecimal digits");
				return null;
			}
			if (passphrase.Length < 8 || passphrase.Length > 63)
				return new NSError("invalid WPA/WPA2 passphrase: it must be 8 to 63 characters long");
			return null;
		}
	}
}
