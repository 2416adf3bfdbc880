// Stand-in for Xamarin.Essentials (namespace Xamarin.Essentials): the device information the library reads.
namespace Xamarin.Essentials
{
	public static class DeviceInfo
	{
		/// <summary>The stand-in phone's model identifier (an iPhone 8, like UIScreen's 375 x 667 points); Application.PhoneType reads the number before the comma.</summary>
		public static string Model => "iPhone10,1";
	}
}
