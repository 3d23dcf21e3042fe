/*
 * Handler signature for floppy eject notifications, taking the image file name.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.InteropServices;
    
    
    [ComVisibleAttribute(false)]
    public delegate void IVMFloppyDriveEvents_OnMediaEjectEventHandler([In()] [MarshalAs(UnmanagedType.BStr)] string imageFileName);
}
