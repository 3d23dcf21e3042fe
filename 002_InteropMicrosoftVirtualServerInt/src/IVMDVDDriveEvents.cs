/*
 * Callback interface that DVD drive media notifications arrive on; each notification carries the
 * ISO file name as a BSTR.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [ComImport]
    [GuidAttribute("BCC795FE-FD6E-4377-9396-DEE4A250D16F")]
    [TypeLibTypeAttribute(((short)(4096)))]
    public interface IVMDVDDriveEvents {
        
        /// <summary>
        /// Dispatch number 1 must stay paired with insert, because the COM source calls the
        /// callbacks by number.
        /// </summary>
        [DispIdAttribute(1)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void OnMediaInsert([In()] [MarshalAs(UnmanagedType.BStr)] string isoFileName);
        
        /// <summary>
        /// Dispatch number 2, paired with eject.
        /// </summary>
        [DispIdAttribute(2)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void OnMediaEject([In()] [MarshalAs(UnmanagedType.BStr)] string isoFileName);
    }
}
