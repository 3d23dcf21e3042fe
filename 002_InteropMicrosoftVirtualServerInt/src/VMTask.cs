/*
 * Adds a GUID to IVMTask2, whose members callers use; with no CoClass, it cannot be created with
 * new.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [ComImport]
    [GuidAttribute("D0F91690-3B7C-41F2-A559-728148BC7285")]
    [TypeLibTypeAttribute(((short)(0)))]
    public interface VMTask : IVMTask2 {
    }
}
