/*
 * Controls one DVD drive of a COM object: where it sits on its bus, and which image file or host
 * drive is attached. Every member is forwarded to COM, and string arguments cross as BSTRs.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [ComImport]
    [GuidAttribute("69F67A7A-075A-4C70-AC06-9CFD77C20C2E")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibTypeAttribute(((short)(4176)))]
    public interface IVMDVDDrive {
        
        /// <summary>
        /// Bus type, bus number and device number are passed together, so a new location is set in
        /// one call.
        /// </summary>
        [DispIdAttribute(1610743808)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void SetBusLocation([In()] [ComAliasName("Microsoft.VirtualServer.Interop.VMDriveBusType")] VMDriveBusType busType, [In()] int busNumber, [In()] int deviceNumber);
        
        /// <summary>
        /// Read-only; the attachment can change only through the attach and release methods below.
        /// </summary>
        [ComAliasNameAttribute("Microsoft.VirtualServer.Interop.VMDVDDriveAttachmentType")]
        [DispIdAttribute(1610743811)]
        VMDVDDriveAttachmentType Attachment {
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [DispIdAttribute(1610743811)]
            [return: ComAliasNameAttribute("Microsoft.VirtualServer.Interop.VMDVDDriveAttachmentType")]
            get;
        }
        
        /// <summary>
        /// The image path goes across unchanged as a BSTR; the caller builds the full path.
        /// </summary>
        [DispIdAttribute(1610743812)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void AttachImage([In()] [MarshalAs(UnmanagedType.BStr)] string imagePath);
        
        /// <summary>
        /// Counterpart of AttachImage.
        /// </summary>
        [DispIdAttribute(1610743813)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void ReleaseImage();
        
        /// <summary>
        /// Takes the drive letter as a string, in the same way AttachImage takes a path.
        /// </summary>
        [DispIdAttribute(1610743815)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void AttachHostDrive([In()] [MarshalAs(UnmanagedType.BStr)] string driveLetter);
        
        /// <summary>
        /// Counterpart of AttachHostDrive.
        /// </summary>
        [DispIdAttribute(1610743816)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void ReleaseHostDrive();
    }
}
