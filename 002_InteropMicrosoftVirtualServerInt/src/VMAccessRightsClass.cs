/*
 * Declares a COM class for access rights and two enums whose values cross the COM boundary as
 * plain integers, so each numeric value must match the server's.
 */
using System;
using System.Runtime.InteropServices;

namespace Microsoft.VirtualServer.Interop {
	// CoClass: VMAccessRightsClass
	// Interfaces:
	//      VMAccessRights

	[ComImport, ClassInterface(ClassInterfaceType.None), Guid("D95AA058-9250-4883-BC99-70102237FD97")] public class VMAccessRightsClass : IVMAccessRights, VMAccessRights {
		/// <summary>
		/// Restricted and hidden. The caller supplies a GENERIC_MAPPING by reference and receives
		/// the computed mask through the out parameter.
		/// </summary>
		[DispId(0x60020016), TypeLibFunc(TypeLibFuncFlags.FRestricted | TypeLibFuncFlags.FHidden)]
		public virtual extern void _GetAccessMask([In] ref _GENERIC_MAPPING genericMapping, out uint accessMask);
	}

	[Guid("DC759AF1-347E-4A37-80C2-72C7F1882E66")] public enum VMAccessRightsType {
		vmAccessRights_Allowed = 0,
		vmAccessRights_Denied = 1,
	}

	[Guid("DFDEE064-E545-4DC3-AEF1-B2BDB7A3CBF7")] public enum VMAutoStartType {
		vmAutoStart_Never = 0,
		vmAutoStart_Always = 1,
		vmAutoStart_IfRunningAtQuit = 2,
	}
}
