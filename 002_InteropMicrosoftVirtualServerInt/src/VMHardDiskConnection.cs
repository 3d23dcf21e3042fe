/*
 * VMHardDiskConnection is IVMHardDiskConnection under the GUID below; without a CoClass attribute,
 * C# rejects new on it.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [ComImport]
    [GuidAttribute("A0BC5C09-9759-4770-A35F-010E739FFEBF")]
    [TypeLibTypeAttribute(((short)(0)))]
    public interface VMHardDiskConnection : IVMHardDiskConnection {
    }
}
