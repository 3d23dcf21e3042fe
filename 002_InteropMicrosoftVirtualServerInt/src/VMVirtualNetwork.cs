/*
 * IVMVirtualNetwork under the GUID below; it has no CoClass attribute, so C# code cannot
 * instantiate it with new.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [ComImport]
    [GuidAttribute("21B3E4F4-9810-445B-AEB4-4082752708D5")]
    [TypeLibTypeAttribute(((short)(0)))]
    public interface VMVirtualNetwork : IVMVirtualNetwork {
    }
}
