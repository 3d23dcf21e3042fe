/*
 * Same shape for IVMParallelPort: a GUID, no members of its own, and no CoClass.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [ComImport]
    [GuidAttribute("5D2E718E-F401-4D63-AF11-AFE0BA1C23BA")]
    [TypeLibTypeAttribute(((short)(0)))]
    public interface VMParallelPort : IVMParallelPort {
    }
}
