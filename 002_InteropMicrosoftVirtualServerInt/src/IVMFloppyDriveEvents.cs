/*
 * Callback interface that floppy drive media notifications arrive on; each notification carries
 * the image file name as a BSTR.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [ComImport]
    [GuidAttribute("52998014-7950-4083-ACCB-4E021FEFAEAE")]
    [TypeLibTypeAttribute(((short)(4096)))]
    public interface IVMFloppyDriveEvents {
        
        /// <summary>
        /// Dispatch number 1 must stay paired with insert, because the COM source calls the
        /// callbacks by number.
        /// </summary>
        [DispIdAttribute(1)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void OnMediaInsert([In()] [MarshalAs(UnmanagedType.BStr)] string imageFileName);
        
        /// <summary>
        /// Dispatch number 2, paired with eject.
        /// </summary>
        [DispIdAttribute(2)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void OnMediaEject([In()] [MarshalAs(UnmanagedType.BStr)] string imageFileName);
    }
}
