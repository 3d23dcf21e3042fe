/*
 * A COM interface known to managed code only by the GUID below; it declares no callable members.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [ComImport]
    [GuidAttribute("C984EE6E-0797-4A99-BCE2-10C3D69496AB")]
    [TypeLibTypeAttribute(((short)(4176)))]
    public interface IVMRCAuthenticator {
    }
}
