/*
 * Because this ComImport interface names VMDVDDriveClass as its coclass, C# code can write new
 * VMDVDDrive() to create that class.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [ComImport]
    [GuidAttribute("DE3A580E-5702-4B4D-85CC-98817891F7A4")]
    [CoClassAttribute(typeof(VMDVDDriveClass))]
    [TypeLibTypeAttribute(((short)(0)))]
    public interface VMDVDDrive : IVMDVDDrive {
    }
}
