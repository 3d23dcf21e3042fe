/*
 * Because of CoClass, C# code may write new VMAccessRights(), which creates a VMAccessRightsClass
 * object; its members come from IVMAccessRights.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [ComImport]
    [GuidAttribute("07B61431-C4A3-4B12-B43E-1506181D71F5")]
    [CoClassAttribute(typeof(VMAccessRightsClass))]
    [TypeLibTypeAttribute(((short)(0)))]
    public interface VMAccessRights : IVMAccessRights {
    }
}
