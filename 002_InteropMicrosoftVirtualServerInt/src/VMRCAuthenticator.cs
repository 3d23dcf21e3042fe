/*
 * VMRCAuthenticator wraps IVMRCAuthenticator, which declares nothing, so this type exposes no
 * callable members at all.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [ComImport]
    [GuidAttribute("A0A0FDD5-EA0C-4453-8E15-6A04FC12E5C8")]
    [TypeLibTypeAttribute(((short)(0)))]
    public interface VMRCAuthenticator : IVMRCAuthenticator {
    }
}
