/*
 * Disk kinds as integers passed across COM, so renumbering a member would misread them;
 * default(VMHardDiskType) is 0, vmDiskType_Unknown.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.InteropServices;
    
    
    [GuidAttribute("F3B12EC4-070E-4D12-9330-A0A547375F00")]
    public enum VMHardDiskType {
        
        vmDiskType_Unknown = 0,
        
        vmDiskType_FixedSize = 1,
        
        vmDiskType_Dynamic = 2,
        
        vmDiskType_Differencing = 3,
        
        vmDiskType_HostDrive = 4,
    }
}
