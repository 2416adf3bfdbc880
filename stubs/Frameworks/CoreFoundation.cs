// Stand-in for Apple's CoreFoundation (Xamarin.iOS's CoreFoundation namespace). The library only imports the
// namespace (Shared/Net/MyNetWorkStatus.cs and the generated RuntimeTrampolines.cs) and uses none of its types,
// so the namespace exists and offers nothing.
namespace CoreFoundation
{
	/// <summary>Makes the namespace exist for `using CoreFoundation;`; not part of CoreFoundation's API.</summary>
	internal static class NamespaceAnchor { }
}
