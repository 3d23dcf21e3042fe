/*
 * IVMSerialPort under this type's own GUID; having no CoClass, it cannot be created by new.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [ComImport]
    [GuidAttribute("A7430B89-4C3A-4FE6-AC89-4DE981C569F0")]
    [TypeLibTypeAttribute(((short)(0)))]
    public interface VMSerialPort : IVMSerialPort {
    }
}
