// Stand-in: native IUnknown::AddRef and Release slot for the vault's stream objects.
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>IUnknown::AddRef or IUnknown::Release.</summary>
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	internal delegate uint RefCountProc(IntPtr self);
}
