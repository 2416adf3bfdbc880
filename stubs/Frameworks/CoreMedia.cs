// Stand-in for Apple's CoreMedia (Xamarin.iOS's CoreMedia namespace). The library only imports the namespace
// (Source/Shared_iOS_New/RootView.cs) and uses none of its types, so the namespace exists and offers nothing.
namespace CoreMedia
{
	/// <summary>Makes the namespace exist for `using CoreMedia;`; not part of CoreMedia's API.</summary>
	internal static class NamespaceAnchor { }
}
