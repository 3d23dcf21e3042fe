/*
 * Declares the COM task interface with two calls, WaitForCompletion with an int timeout and
 * Cancel. With no InterfaceType attribute it is dual, so member order fixes vtable slots.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [ComImport]
    [GuidAttribute("D067FEFC-B460-4F9B-9C76-285B10C044E7")]
    [TypeLibTypeAttribute(((short)(4176)))]
    public interface IVMTask {
        
        [DispIdAttribute(1610743808)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void WaitForCompletion([In()] int timeout);
        
        [DispIdAttribute(1610743809)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void Cancel();
        
    }
}
