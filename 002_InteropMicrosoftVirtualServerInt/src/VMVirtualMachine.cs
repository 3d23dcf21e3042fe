/*
 * VMVirtualMachine is IVMVirtualMachine tagged with the GUID below; lacking CoClass, instances
 * cannot be made with new.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [ComImport]
    [GuidAttribute("AF750B97-1A69-46EA-A764-E362FC0BF2BB")]
    [TypeLibTypeAttribute(((short)(0)))]
    public interface VMVirtualMachine : IVMVirtualMachine {
    }
}
