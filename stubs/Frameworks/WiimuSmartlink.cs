// Stand-in for Wiimu's device-provisioning SDK (WiimuSmartlink, bound in namespace Shared; see the binding
// definition src/Shared/ios/ApiDefinition.cs): sends the Wi-Fi network's SSID and password to a Wiimu device
// waiting to be set up, and reports the device's answer. A device answering comes from the host or a test through
// DeviceAnswered; with no device there, nobody answers.
using Foundation;

namespace Shared
{
	/// <summary>The SDK's result block (named by the generated RuntimeTrampolines.cs).</summary>
	public delegate void CommunSmartPlugBolck(string arg0);

	public class WiimuSmartlink : NSObject
	{
		/// <summary>What StopProvision's block receives.</summary>
		public const string StopText = "stop";

		readonly object gate = new object();
		CommunSmartPlugBolck pending;

		WiimuSmartlink() { }

		public static WiimuSmartlink SharedInstance { get; } = new WiimuSmartlink();

		/// <summary>Stand-in state: a provisioning is under way (started, not stopped or answered).</summary>
		public bool IsProvisioning { get { lock (gate) return pending != null; } }

		/// <summary>Stand-in state: the SSID the last provisioning sends.</summary>
		public string ProvisionSsid { get; private set; }

		/// <summary>Stand-in state: the password the last provisioning sends.</summary>
		public string ProvisionPassword { get; private set; }

		/// <summary>Starts sending the network's SSID and password; the block is called when a device answers.</summary>
		public void StartProvision(string ssidStr, string passwdStr, CommunSmartPlugBolck block)
		{
			lock (gate)
			{
				ProvisionSsid = ssidStr;
				ProvisionPassword = passwdStr;
				pending = block;
			}
		}

		/// <summary>Stops the provisioning under way (its block is not called any more) and calls this block with StopText.</summary>
		public void StopProvision(CommunSmartPlugBolck block)
		{
			lock (gate)
				pending = null;
			block?.Invoke(StopText);
		}

		/// <summary>
		/// Host/test entry: a Wiimu device answered the provisioning under way. Calls the pending StartProvision
		/// block with the answer, on the calling thread, and ends the provisioning. Returns false when no
		/// provisioning is under way (nobody hears the answer).
		/// </summary>
		public bool DeviceAnswered(string answer)
		{
			CommunSmartPlugBolck block;
			lock (gate)
			{
				block = pending;
				pending = null;
			}
			if (block == null)
				return false;
			block(answer);
			return true;
		}
	}
}
