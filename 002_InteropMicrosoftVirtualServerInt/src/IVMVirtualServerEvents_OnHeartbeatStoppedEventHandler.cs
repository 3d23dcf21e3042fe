/*
 * Delegate for the heartbeat-stopped event; the machine's configuration string arrives marshaled
 * from a COM BSTR.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.InteropServices;
    
    
    [ComVisibleAttribute(false)]
    public delegate void IVMVirtualServerEvents_OnHeartbeatStoppedEventHandler([In()] [MarshalAs(UnmanagedType.BStr)] string virtualMachineConfig);
}
