/*
 * Delegate for state-change events: it receives the machine's configuration string, marshaled from
 * a BSTR, and a VMVMState value.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.InteropServices;
    
    
    [ComVisibleAttribute(false)]
    public delegate void IVMVirtualServerEvents_OnVMStateChangeEventHandler([In()] [MarshalAs(UnmanagedType.BStr)] string virtualMachineConfig, [In()] [ComAliasName("Microsoft.VirtualServer.Interop.VMVMState")] VMVMState virtualMachineState);
}
