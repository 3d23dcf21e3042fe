/*
 * Adds only a GUID to IVMHardDisk; having no CoClass, it cannot be created with new.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [ComImport]
    [GuidAttribute("DF20C0CB-4B90-418F-B660-CBDAFE9ED3B3")]
    [TypeLibTypeAttribute(((short)(0)))]
    public interface VMHardDisk : IVMHardDisk {
    }
}
