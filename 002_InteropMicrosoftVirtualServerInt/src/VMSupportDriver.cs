/*
 * Wraps IVMSupportDriver, which is empty, so VMSupportDriver declares and inherits no members; it
 * has no CoClass.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [ComImport]
    [GuidAttribute("DADF7725-B688-4FF0-A8A1-1696C4F4B0D9")]
    [TypeLibTypeAttribute(((short)(0)))]
    public interface VMSupportDriver : IVMSupportDriver {
    }
}
