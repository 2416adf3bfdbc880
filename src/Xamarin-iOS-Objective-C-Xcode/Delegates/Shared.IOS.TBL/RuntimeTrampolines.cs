/*
 * Bridges Objective-C blocks and .NET delegates for three signatures: Action, Action<Action>, and
 * Shared.CommunSmartPlugBolck with one string argument. For each signature, an SD class's static
 * Handler is placed in a BlockLiteral, so native code that calls the block reaches the managed
 * delegate stored as its Target. An NID class wraps a block received from native code so managed
 * code can call it. The Action<Action> pair builds on SDAction and NIDAction for its inner
 * argument.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using CoreFoundation;
using Foundation;
using UIKit;
using ObjCRuntime;

namespace ObjCRuntime {
	[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
	static class Trampolines {
		/// <summary>
		/// Each NID constructor copies the incoming block with this call so the block outlives the
		/// native call that passed it in. The NID finalizer releases that copy.
		/// </summary>
		[DllImport ("/usr/lib/libobjc.dylib")]
		extern static IntPtr _Block_copy (IntPtr ptr);

		/// <summary>
		/// Under the block calling convention, the block pointer arrives as the first argument,
		/// ahead of the real parameters.
		/// </summary>
		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		[UserDelegateType (typeof (global::System.Action))]
		internal delegate void DAction (IntPtr block);

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		[UserDelegateType (typeof (global::System.Action<global::System.Action>))]
		internal delegate void DActionArity1V0 (IntPtr block, IntPtr obj);

		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		[UserDelegateType (typeof (global::Shared.CommunSmartPlugBolck))]
		internal delegate void DCommunSmartPlugBolck (IntPtr block, IntPtr arg0);

		static class SDCommunSmartPlugBolck {
			[MonoPInvokeCallback (typeof (DCommunSmartPlugBolck))]
			static unsafe void Invoke (IntPtr block, IntPtr arg0)
			{
				// The block pointer is read as a BlockLiteral whose Target holds the managed
				// delegate; a null Target makes the call a no-op.
				var descriptor = (BlockLiteral *) block;
				var del = (global::Shared.CommunSmartPlugBolck) descriptor->Target;
				if (del != null)
					del (NSString.FromHandle (arg0));
			}
			/// <summary>
			/// Holding the delegate in a static readonly field keeps it reachable, so the function
			/// pointer given to native code stays valid.
			/// </summary>
			internal readonly static DCommunSmartPlugBolck Handler = Invoke;
		}

		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		internal class NIDCommunSmartPlugBolck {
			IntPtr blockPtr;
			DCommunSmartPlugBolck invoker;

			[Preserve (Conditional = true)]
			[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
			public unsafe NIDCommunSmartPlugBolck (BlockLiteral *block)
			{
				blockPtr = _Block_copy ((IntPtr) block);
				invoker = block->GetDelegateForBlock<DCommunSmartPlugBolck> ();
			}

			[Preserve (Conditional = true)]
			[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
			~NIDCommunSmartPlugBolck ()
			{
				// Releases the block copied in the constructor. The release is handed to the main
				// thread because finalizers run on a separate thread.
				Runtime.ReleaseBlockOnMainThread (blockPtr);
			}

			[Preserve (Conditional = true)]
			[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
			void Invoke (string arg0)
			{
				// The native NSString exists only for the duration of the call and is released
				// right after, so a block that keeps the argument must retain it.
				var nsarg0 = NSString.CreateNative (arg0);
				invoker (blockPtr, nsarg0);
				NSString.ReleaseNative (nsarg0);
			}
		}

		internal static class SDAction {
			[MonoPInvokeCallback (typeof (DAction))]
			static unsafe void Invoke (IntPtr block)
			{
				var descriptor = (BlockLiteral *) block;
				var del = (global::System.Action) descriptor->Target;
				if (del != null)
					del ();
			}
			internal readonly static DAction Handler = Invoke;
		}

		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		internal class NIDAction {
			IntPtr blockPtr;
			DAction invoker;

			[Preserve (Conditional = true)]
			[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
			public unsafe NIDAction (BlockLiteral *block)
			{
				blockPtr = _Block_copy ((IntPtr) block);
				invoker = block->GetDelegateForBlock<DAction> ();
			}

			[Preserve (Conditional = true)]
			[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
			~NIDAction ()
			{
				Runtime.ReleaseBlockOnMainThread (blockPtr);
			}

			[Preserve (Conditional = true)]
			[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
			internal void Invoke ()
			{
				invoker (blockPtr);
			}
		}

		static class SDActionArity1V0 {
			[MonoPInvokeCallback (typeof (DActionArity1V0))]
			static unsafe void Invoke (IntPtr block, IntPtr obj)
			{
				var descriptor = (BlockLiteral *) block;
				var del = (global::System.Action<global::System.Action>) descriptor->Target;
				if (del != null)
					del (obj == IntPtr.Zero ? null : new NIDAction ((BlockLiteral *) obj).Invoke);
			}
			internal readonly static DActionArity1V0 Handler = Invoke;
		}

		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		internal class NIDActionArity1V0 {
			IntPtr blockPtr;
			DActionArity1V0 invoker;

			[Preserve (Conditional = true)]
			[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
			public unsafe NIDActionArity1V0 (BlockLiteral *block)
			{
				blockPtr = _Block_copy ((IntPtr) block);
				invoker = block->GetDelegateForBlock<DActionArity1V0> ();
			}

			[Preserve (Conditional = true)]
			[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
			~NIDActionArity1V0 ()
			{
				Runtime.ReleaseBlockOnMainThread (blockPtr);
			}

			[Preserve (Conditional = true)]
			[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
			unsafe void Invoke ([BlockProxy (typeof (NIDAction))] global::System.Action obj)
			{
				// The Action is wrapped in a stack BlockLiteral that points at SDAction.Handler
				// with obj as its Target. CleanupBlock releases the managed reference after the
				// call, so native code that keeps the block must copy it.
				BlockLiteral block_obj;
				block_obj = new BlockLiteral ();
				block_obj.SetupBlockUnsafe (global::ObjCRuntime.Trampolines.SDAction.Handler, obj);

				invoker (blockPtr, (IntPtr) (&block_obj));
				block_obj.CleanupBlock ();
			}
		}
	}
}
