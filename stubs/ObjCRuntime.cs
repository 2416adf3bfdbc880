// Stand-in for Xamarin.iOS's ObjCRuntime (binding attributes, blocks, runtime helpers) and System.WeakAttribute.
using System;
using System.Runtime.InteropServices;

namespace System
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class WeakAttribute : Attribute { }
}

namespace ObjCRuntime
{
	[Flags]
	public enum BindingImplOptions { GeneratedCode = 1, Optimizable = 2 }

	[AttributeUsage(AttributeTargets.All)]
	public sealed class BindingImplAttribute : Attribute
	{
		public BindingImplAttribute(BindingImplOptions options) { Options = options; }
		public BindingImplOptions Options { get; }
	}

	[AttributeUsage(AttributeTargets.All)]
	public sealed class PreserveAttribute : Attribute
	{
		public bool Conditional;
	}

	[AttributeUsage(AttributeTargets.Delegate)]
	public sealed class UserDelegateTypeAttribute : Attribute
	{
		public UserDelegateTypeAttribute(Type userDelegateType) { UserDelegateType = userDelegateType; }
		public Type UserDelegateType { get; }
	}

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class MonoPInvokeCallbackAttribute : Attribute
	{
		public MonoPInvokeCallbackAttribute(Type delegateType) { DelegateType = delegateType; }
		public Type DelegateType { get; }
	}

	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
	public sealed class BlockProxyAttribute : Attribute
	{
		public BlockProxyAttribute(Type type) { Type = type; }
		public Type Type { get; }
	}

	/// <summary>A block: the function it invokes and the managed delegate it carries.</summary>
	public struct BlockLiteral
	{
		/// <summary>
		/// Holds only the function pointer and a GCHandle to the delegate, unlike Xamarin.iOS's
		/// BlockLiteral, which also carries the block header and descriptor.
		/// </summary>
		IntPtr invoke;
		IntPtr target;

		public object Target => target == IntPtr.Zero ? null : GCHandle.FromIntPtr(target).Target;

		public T GetDelegateForBlock<T>() where T : Delegate => Marshal.GetDelegateForFunctionPointer<T>(invoke);

		public void SetupBlockUnsafe(Delegate trampoline, Delegate userDelegate)
		{
			invoke = Marshal.GetFunctionPointerForDelegate(trampoline);
			target = GCHandle.ToIntPtr(GCHandle.Alloc(userDelegate));
		}

		public void CleanupBlock()
		{
			if (target != IntPtr.Zero)
				GCHandle.FromIntPtr(target).Free();
			target = IntPtr.Zero;
		}
	}

	public static class Runtime
	{
		/// <summary>
		/// An empty body: the block is not released, unlike Xamarin.iOS, which releases it on the
		/// main thread.
		/// </summary>
		public static void ReleaseBlockOnMainThread(IntPtr block) { }
	}
}

namespace Foundation
{
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor)]
	public sealed class ExportAttribute : Attribute
	{
		public ExportAttribute(string selector) { Selector = selector; }
		public string Selector { get; }
	}
}
