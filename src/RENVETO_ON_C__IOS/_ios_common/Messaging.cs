// Definition of some Obj-C APIs

using System;
using System.Runtime.InteropServices;
using System.Reflection;
using CoreGraphics;
using UIKit;

namespace ApiDefinition {

	/* @interface Messaging */
	internal class Messaging {
		const string LIBOBJC_DYLIB = "/usr/lib/libobjc.dylib";

		// IntPtr objc_msgSend (IntPtr receiever, IntPtr selector)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		static public extern IntPtr IntPtr_objc_msgSend (IntPtr receiever, IntPtr selector);

		// IntPtr objc_msgSendSuper (IntPtr receiever, IntPtr selector)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		static public extern IntPtr IntPtr_objc_msgSendSuper (IntPtr receiever, IntPtr selector);

		// IntPtr objc_msgSend (IntPtr receiever, IntPtr selector, IntPtr arg1)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		static public extern IntPtr IntPtr_objc_msgSend_IntPtr (IntPtr receiever, IntPtr selector, IntPtr arg1);

		// IntPtr objc_msgSendSuper (IntPtr receiever, IntPtr selector, IntPtr arg1)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		static public extern IntPtr IntPtr_objc_msgSendSuper_IntPtr (IntPtr receiever, IntPtr selector, IntPtr arg1);

		// void objc_msgSend (IntPtr receiver, IntPtr selector, IntPtr arg1)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		static public extern void void_objc_msgSend_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1);

		// void objc_msgSendSuper (IntPtr receiver, IntPtr selector, IntPtr arg1)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		static public extern void void_objc_msgSendSuper_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1);

		// int objc_msgSend (IntPtr receiver, IntPtr selector)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		static public extern int int_objc_msgSend (IntPtr receiver, IntPtr selector);

		// int objc_msgSendSuper (IntPtr receiver, IntPtr selector)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		static public extern int int_objc_msgSendSuper (IntPtr receiver, IntPtr selector);

		// long objc_msgSend (IntPtr receiver, IntPtr selector)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		static public extern Int64 Int64_objc_msgSend (IntPtr receiver, IntPtr selector);

		// long objc_msgSendSuper (IntPtr receiver, IntPtr selector)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		static public extern Int64 Int64_objc_msgSendSuper (IntPtr receiver, IntPtr selector);

		// void objc_msgSend (IntPtr receiver, IntPtr selector, int arg1)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		static public extern void void_objc_msgSend_int (IntPtr receiver, IntPtr selector, int arg1);

		// void objc_msgSendSuper (IntPtr receiver, IntPtr selector, int arg1)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		static public extern void void_objc_msgSendSuper_int (IntPtr receiver, IntPtr selector, int arg1);

		// void objc_msgSend (IntPtr receiver, IntPtr selector, long arg1)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		static public extern void void_objc_msgSend_Int64 (IntPtr receiver, IntPtr selector, Int64 arg1);

		// void objc_msgSendSuper (IntPtr receiver, IntPtr selector, long arg1)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		static public extern void void_objc_msgSendSuper_Int64 (IntPtr receiver, IntPtr selector, Int64 arg1);

		// nfloat objc_msgSend (IntPtr receiver, IntPtr selector)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		static public extern nfloat nfloat_objc_msgSend (IntPtr receiver, IntPtr selector);

		// nfloat objc_msgSendSuper (IntPtr receiver, IntPtr selector)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		static public extern nfloat nfloat_objc_msgSendSuper (IntPtr receiver, IntPtr selector);

		// void objc_msgSend (IntPtr receiver, IntPtr selector, nfloat arg1)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		static public extern void void_objc_msgSend_nfloat (IntPtr receiver, IntPtr selector, nfloat arg1);

		// void objc_msgSendSuper (IntPtr receiver, IntPtr selector, nfloat arg1)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		static public extern void void_objc_msgSendSuper_nfloat (IntPtr receiver, IntPtr selector, nfloat arg1);

		// bool objc_msgSend (IntPtr receiver, IntPtr selector)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		static public extern bool bool_objc_msgSend (IntPtr receiver, IntPtr selector);

		// bool objc_msgSendSuper (IntPtr receiver, IntPtr selector)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		static public extern bool bool_objc_msgSendSuper (IntPtr receiver, IntPtr selector);

		// void objc_msgSend (IntPtr receiver, IntPtr selector, bool arg1)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		static public extern void void_objc_msgSend_bool (IntPtr receiver, IntPtr selector, bool arg1);

		// void objc_msgSendSuper (IntPtr receiver, IntPtr selector, bool arg1)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		static public extern void void_objc_msgSendSuper_bool (IntPtr receiver, IntPtr selector, bool arg1);

		// UIEdgeInsets objc_msgSend (IntPtr receiver, IntPtr selector)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		static public extern UIEdgeInsets UIEdgeInsets_objc_msgSend (IntPtr receiver, IntPtr selector);

		// UIEdgeInsets objc_msgSendSuper (IntPtr receiver, IntPtr selector)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		static public extern UIEdgeInsets UIEdgeInsets_objc_msgSendSuper (IntPtr receiver, IntPtr selector);

		// void objc_msgSend_stret (out UIEdgeInsets retval, IntPtr receiver, IntPtr selector)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend_stret")]
		static public extern void UIEdgeInsets_objc_msgSend_stret (out UIEdgeInsets retval, IntPtr receiver, IntPtr selector);

		// void objc_msgSendSuper_stret (out UIEdgeInsets retval, IntPtr receiver, IntPtr selector)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper_stret")]
		static public extern void UIEdgeInsets_objc_msgSendSuper_stret (out UIEdgeInsets retval, IntPtr receiver, IntPtr selector);

		// void objc_msgSend (IntPtr receiver, IntPtr selector, UIEdgeInsets arg1)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		static public extern void void_objc_msgSend_UIEdgeInsets (IntPtr receiver, IntPtr selector, UIEdgeInsets arg1);

		// void objc_msgSendSuper (IntPtr receiver, IntPtr selector, UIEdgeInsets arg1)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		static public extern void void_objc_msgSendSuper_UIEdgeInsets (IntPtr receiver, IntPtr selector, UIEdgeInsets arg1);

		// CGSize objc_msgSend (IntPtr receiver, IntPtr selector)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		static public extern CGSize CGSize_objc_msgSend (IntPtr receiver, IntPtr selector);

		// CGSize objc_msgSendSuper (IntPtr receiver, IntPtr selector)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		static public extern CGSize CGSize_objc_msgSendSuper (IntPtr receiver, IntPtr selector);

		// void objc_msgSend_stret (out CGSize retval, IntPtr receiver, IntPtr selector)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend_stret")]
		static public extern void CGSize_objc_msgSend_stret (out CGSize retval, IntPtr receiver, IntPtr selector);

		// void objc_msgSendSuper_stret (out CGSize retval, IntPtr receiver, IntPtr selector)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper_stret")]
		static public extern void CGSize_objc_msgSendSuper_stret (out CGSize retval, IntPtr receiver, IntPtr selector);

		// void objc_msgSend (IntPtr receiver, IntPtr selector, CGSize arg1)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		static public extern void void_objc_msgSend_CGSize (IntPtr receiver, IntPtr selector, CGSize arg1);

		// void objc_msgSendSuper (IntPtr receiver, IntPtr selector, CGSize arg1)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		static public extern void void_objc_msgSendSuper_CGSize (IntPtr receiver, IntPtr selector, CGSize arg1);

		// double objc_msgSend (IntPtr receiver, IntPtr selector)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		static public extern double Double_objc_msgSend (IntPtr receiver, IntPtr selector);

		// double objc_msgSendSuper (IntPtr receiver, IntPtr selector)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		static public extern double Double_objc_msgSendSuper (IntPtr receiver, IntPtr selector);

		// void objc_msgSend (IntPtr receiver, IntPtr selector, double arg1)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		static public extern void void_objc_msgSend_Double (IntPtr receiver, IntPtr selector, double arg1);

		// void objc_msgSendSuper (IntPtr receiver, IntPtr selector, double arg1)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		static public extern void void_objc_msgSendSuper_Double (IntPtr receiver, IntPtr selector, double arg1);

		// CGRect objc_msgSend (IntPtr receiver, IntPtr selector)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		static public extern CGRect CGRect_objc_msgSend (IntPtr receiver, IntPtr selector);

		// CGRect objc_msgSendSuper (IntPtr receiver, IntPtr selector)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		static public extern CGRect CGRect_objc_msgSendSuper (IntPtr receiver, IntPtr selector);

		// void objc_msgSend_stret (out CGRect retval, IntPtr receiver, IntPtr selector)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend_stret")]
		static public extern void CGRect_objc_msgSend_stret (out CGRect retval, IntPtr receiver, IntPtr selector);

		// void objc_msgSendSuper_stret (out CGRect retval, IntPtr receiver, IntPtr selector)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper_stret")]
		static public extern void CGRect_objc_msgSendSuper_stret (out CGRect retval, IntPtr receiver, IntPtr selector);

		// void objc_msgSend (IntPtr receiver, IntPtr selector, CGRect arg1)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		static public extern void void_objc_msgSend_CGRect (IntPtr receiver, IntPtr selector, CGRect arg1);

		// void objc_msgSendSuper (IntPtr receiver, IntPtr selector, CGRect arg1)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		static public extern void void_objc_msgSendSuper_CGRect (IntPtr receiver, IntPtr selector, CGRect arg1);

		// uint objc_msgSend (IntPtr receiver, IntPtr selector)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		static public extern uint UInt32_objc_msgSend (IntPtr receiver, IntPtr selector);

		// uint objc_msgSendSuper (IntPtr receiver, IntPtr selector)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		static public extern uint UInt32_objc_msgSendSuper (IntPtr receiver, IntPtr selector);

		// ulong objc_msgSend (IntPtr receiver, IntPtr selector)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		static public extern UInt64 UInt64_objc_msgSend (IntPtr receiver, IntPtr selector);

		// ulong objc_msgSendSuper (IntPtr receiver, IntPtr selector)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		static public extern UInt64 UInt64_objc_msgSendSuper (IntPtr receiver, IntPtr selector);

		// void objc_msgSend (IntPtr receiver, IntPtr selector, uint arg1)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		static public extern void void_objc_msgSend_UInt32 (IntPtr receiver, IntPtr selector, uint arg1);

		// void objc_msgSendSuper (IntPtr receiver, IntPtr selector, uint arg1)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		static public extern void void_objc_msgSendSuper_UInt32 (IntPtr receiver, IntPtr selector, uint arg1);

		// void objc_msgSend (IntPtr receiver, IntPtr selector, ulong arg1)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		static public extern void void_objc_msgSend_UInt64 (IntPtr receiver, IntPtr selector, UInt64 arg1);

		// void objc_msgSendSuper (IntPtr receiver, IntPtr selector, ulong arg1)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		static public extern void void_objc_msgSendSuper_UInt64 (IntPtr receiver, IntPtr selector, UInt64 arg1);

		// CGPoint objc_msgSend (IntPtr receiver, IntPtr selector)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		static public extern CGPoint CGPoint_objc_msgSend (IntPtr receiver, IntPtr selector);

		// CGPoint objc_msgSendSuper (IntPtr receiver, IntPtr selector)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		static public extern CGPoint CGPoint_objc_msgSendSuper (IntPtr receiver, IntPtr selector);

		// void objc_msgSend_stret (out CGPoint retval, IntPtr receiver, IntPtr selector)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend_stret")]
		static public extern void CGPoint_objc_msgSend_stret (out CGPoint retval, IntPtr receiver, IntPtr selector);

		// void objc_msgSendSuper_stret (out CGPoint retval, IntPtr receiver, IntPtr selector)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper_stret")]
		static public extern void CGPoint_objc_msgSendSuper_stret (out CGPoint retval, IntPtr receiver, IntPtr selector);

		// void objc_msgSend (IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2, nfloat arg3, IntPtr arg4, CGRect arg5)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		static public extern void void_objc_msgSend_IntPtr_int_nfloat_IntPtr_CGRect (IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2, nfloat arg3, IntPtr arg4, CGRect arg5);

		// void objc_msgSendSuper (IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2, nfloat arg3, IntPtr arg4, CGRect arg5)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		static public extern void void_objc_msgSendSuper_IntPtr_int_nfloat_IntPtr_CGRect (IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2, nfloat arg3, IntPtr arg4, CGRect arg5);

		// void objc_msgSend (IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2, IntPtr arg3, CGRect arg4)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		static public extern void void_objc_msgSend_IntPtr_int_IntPtr_CGRect (IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2, IntPtr arg3, CGRect arg4);

		// void objc_msgSendSuper (IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2, IntPtr arg3, CGRect arg4)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		static public extern void void_objc_msgSendSuper_IntPtr_int_IntPtr_CGRect (IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2, IntPtr arg3, CGRect arg4);

		// void objc_msgSend (IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2, nfloat arg3, IntPtr arg4, CGRect arg5, double arg6)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		static public extern void void_objc_msgSend_IntPtr_int_nfloat_IntPtr_CGRect_Double (IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2, nfloat arg3, IntPtr arg4, CGRect arg5, double arg6);

		// void objc_msgSendSuper (IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2, nfloat arg3, IntPtr arg4, CGRect arg5, double arg6)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		static public extern void void_objc_msgSendSuper_IntPtr_int_nfloat_IntPtr_CGRect_Double (IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2, nfloat arg3, IntPtr arg4, CGRect arg5, double arg6);

		// void objc_msgSend (IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2, IntPtr arg3, CGRect arg4, double arg5)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		static public extern void void_objc_msgSend_IntPtr_int_IntPtr_CGRect_Double (IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2, IntPtr arg3, CGRect arg4, double arg5);

		// void objc_msgSendSuper (IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2, IntPtr arg3, CGRect arg4, double arg5)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		static public extern void void_objc_msgSendSuper_IntPtr_int_IntPtr_CGRect_Double (IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2, IntPtr arg3, CGRect arg4, double arg5);

		// void objc_msgSend (IntPtr receiver, IntPtr selector)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		static public extern void void_objc_msgSend (IntPtr receiver, IntPtr selector);

		// void objc_msgSendSuper (IntPtr receiver, IntPtr selector)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		static public extern void void_objc_msgSendSuper (IntPtr receiver, IntPtr selector);

		// void objc_msgSend (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		static public extern void void_objc_msgSend_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3);

		// void objc_msgSendSuper (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3)
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		static public extern void void_objc_msgSendSuper_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3);

		static internal Assembly this_assembly = typeof (Messaging).Assembly;
	}
}
