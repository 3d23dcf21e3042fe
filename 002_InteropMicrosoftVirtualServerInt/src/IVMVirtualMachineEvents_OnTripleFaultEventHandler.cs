/*
 * Parameterless delegate matching OnTripleFault, hidden from COM.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.InteropServices;
    
    
    [ComVisibleAttribute(false)]
    public delegate void IVMVirtualMachineEvents_OnTripleFaultEventHandler();
}
