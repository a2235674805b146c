// Stand-in: native IUnknown::QueryInterface slot for the vault's stream objects.
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>IUnknown::QueryInterface.</summary>
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	internal delegate int QueryInterfaceProc(IntPtr self, ref Guid iid, out IntPtr ppv);
}
