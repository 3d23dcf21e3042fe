/*
 * VMSCSIController is IVMSCSIController plus the GUID below; without CoClass, new
 * VMSCSIController() does not compile.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [ComImport]
    [GuidAttribute("5179CCCC-DE13-48C4-86FB-58CE08C4E782")]
    [TypeLibTypeAttribute(((short)(0)))]
    public interface VMSCSIController : IVMSCSIController {
    }
}
