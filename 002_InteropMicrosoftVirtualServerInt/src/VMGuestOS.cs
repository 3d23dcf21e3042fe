/*
 * Adds a GUID to IVMGuestOS2, whose members callers see; lacking CoClass, it cannot be constructed
 * with new.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [ComImport]
    [GuidAttribute("56215925-C6D8-4FB3-9B50-F47A0F1EFD1D")]
    [TypeLibTypeAttribute(((short)(0)))]
    public interface VMGuestOS : IVMGuestOS2 {
    }
}
