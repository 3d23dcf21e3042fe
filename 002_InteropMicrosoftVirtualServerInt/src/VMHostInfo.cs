/*
 * IVMHostInfo under the GUID below; with no CoClass, an instance cannot be obtained through new.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [ComImport]
    [GuidAttribute("D90E07BA-8F97-435D-9ADF-1C463B753B96")]
    [TypeLibTypeAttribute(((short)(0)))]
    public interface VMHostInfo : IVMHostInfo {
    }
}
