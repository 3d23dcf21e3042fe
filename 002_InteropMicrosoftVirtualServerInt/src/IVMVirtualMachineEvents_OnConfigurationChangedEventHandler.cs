/*
 * Delegate matching OnConfigurationChanged, with a BSTR key and VARIANT data. ComVisible(false)
 * hides it from COM.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.InteropServices;
    
    
    [ComVisibleAttribute(false)]
    public delegate void IVMVirtualMachineEvents_OnConfigurationChangedEventHandler([In()] [MarshalAs(UnmanagedType.BStr)] string configKey, [In()] [MarshalAs(UnmanagedType.Struct)] object configData);
}
