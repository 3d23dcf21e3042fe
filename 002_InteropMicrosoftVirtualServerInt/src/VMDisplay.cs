/*
 * Adds a GUID to IVMDisplay; CoClass makes new VMDisplay() create a VMDisplayClass object.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [ComImport]
    [GuidAttribute("2724C1B2-EF2C-4E52-86DB-535A83C3E1C8")]
    [CoClassAttribute(typeof(VMDisplayClass))]
    [TypeLibTypeAttribute(((short)(0)))]
    public interface VMDisplay : IVMDisplay {
    }
}
