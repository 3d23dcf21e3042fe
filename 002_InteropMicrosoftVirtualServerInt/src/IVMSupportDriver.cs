/*
 * Same pattern for another COM interface: only its GUID identifies it, and it declares no members.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [ComImport]
    [GuidAttribute("F9689644-41CC-4204-9160-159A20A4C20F")]
    [TypeLibTypeAttribute(((short)(4176)))]
    public interface IVMSupportDriver {
    }
}
