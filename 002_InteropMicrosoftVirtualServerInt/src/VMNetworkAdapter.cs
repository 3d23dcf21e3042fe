/*
 * VMNetworkAdapter adds only the GUID below to IVMNetworkAdapter; with no CoClass, it cannot be
 * constructed with new.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [ComImport]
    [GuidAttribute("07CFC5B0-C77D-43C7-8ADB-4BC274B1A77E")]
    [TypeLibTypeAttribute(((short)(0)))]
    public interface VMNetworkAdapter : IVMNetworkAdapter {
    }
}
