/*
 * Managed copy of the Windows GENERIC_MAPPING structure: four 32-bit access masks laid out in
 * order at offsets 0, 4, 8 and 12, 16 bytes in all.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.InteropServices;
    
    
    [StructLayoutAttribute(LayoutKind.Sequential, Pack=4)]
    public struct _GENERIC_MAPPING {
        
        public uint GenericRead;
        
        public uint GenericWrite;
        
        public uint GenericExecute;
        
        public uint GenericAll;
    }
}
