/*
 * Handler signature for DVD eject notifications, taking the ISO file name.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.InteropServices;
    
    
    [ComVisibleAttribute(false)]
    public delegate void IVMDVDDriveEvents_OnMediaEjectEventHandler([In()] [MarshalAs(UnmanagedType.BStr)] string isoFileName);
}
