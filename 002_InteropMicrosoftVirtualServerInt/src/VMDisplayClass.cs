/*
 * Declares the COM class for a virtual machine display, which can set its pixel dimensions and
 * produce a thumbnail, and an enum listing four video modes.
 */
using System;
using System.Runtime.InteropServices;

namespace Microsoft.VirtualServer.Interop {
	// CoClass: VMDisplayClass
	// Interfaces:
	//      VMDisplay

	[ComImport, Guid("D3212526-00FB-4339-983D-57C123DD68D2"), ClassInterface(ClassInterfaceType.None)] public class VMDisplayClass : IVMDisplay, VMDisplay {
		[DispId(0x60020000)]
		public virtual extern void SetDimensions([In] int displayPixelWidth, [In] int displayPixelHeight);
		/// <summary>
		/// Restricted and hidden. The server writes the thumbnail into a caller-supplied uint
		/// array, and the MarshalAs attribute sets how many elements are marshaled back.
		/// </summary>
		[DispId(0x60020004), TypeLibFunc(TypeLibFuncFlags.FRestricted | TypeLibFuncFlags.FHidden)]
		public virtual extern void _GenerateThumbnail([Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0, SizeConst = 3072)] uint[] thumbnailImage);
	}

	[Guid("D9A2F7C3-5A1A-4D25-91A5-0EDB2E309A57")] public enum VMDisplayVideoMode {
		vmVideoMode_TextMode = 0,
		vmVideoMode_CGAMode = 1,
		vmVideoMode_VGAMode = 2,
		vmVideoMode_SVGAMode = 3,
	}
}
