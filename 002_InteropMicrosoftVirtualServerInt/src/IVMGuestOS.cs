/*
 * COM interface identified by its GUID alone; it declares no members to call.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [ComImport]
    [GuidAttribute("924655FF-FFAD-4F25-91B1-97A8039EA933")]
    [TypeLibTypeAttribute(((short)(4176)))]
    public interface IVMGuestOS {
    }
}
