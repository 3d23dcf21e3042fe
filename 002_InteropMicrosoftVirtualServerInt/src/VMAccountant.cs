/*
 * Adds only a GUID to IVMAccountant; with no CoClass, new VMAccountant() does not compile.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [ComImport]
    [GuidAttribute("414B2EA2-77BC-4050-8AE9-E5FAE9FC8C46")]
    [TypeLibTypeAttribute(((short)(0)))]
    public interface VMAccountant : IVMAccountant {
    }
}
