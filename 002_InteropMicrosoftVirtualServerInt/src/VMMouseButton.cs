/*
 * Mouse buttons are numbered from 1, so 0, the enum's default value, names no member.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.InteropServices;
    
    
    [GuidAttribute("D43BD785-59B2-44DD-968F-666E54AF95CD")]
    public enum VMMouseButton {
        
        vmMouseButton_Left = 1,
        
        vmMouseButton_Right = 2,
        
        vmMouseButton_Center = 3,
    }
}
