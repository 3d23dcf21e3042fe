/*
 * Declares a dispatch-only event interface for a virtual machine with six callbacks: state change,
 * shutdown request, reset, triple fault, stopped heartbeat and configuration change. The interface
 * is IDispatch-only, so calls bind by DispIds 1 to 6, and those numbers must stay fixed.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [ComImport]
    [GuidAttribute("D413CA60-3086-4657-83EA-99696B60ED78")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibTypeAttribute(((short)(4096)))]
    public interface IVMVirtualMachineEvents {
        
        /// <summary>
        /// The new state arrives as a VMVMState value, keeping its type library alias.
        /// </summary>
        [DispIdAttribute(1)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void OnStateChange([In()] [ComAliasName("Microsoft.VirtualServer.Interop.VMVMState")] VMVMState virtualMachineState);
        
        [DispIdAttribute(2)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void OnRequestShutdown();
        
        [DispIdAttribute(3)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void OnReset();
        
        [DispIdAttribute(4)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void OnTripleFault();
        
        [DispIdAttribute(5)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void OnHeartbeatStopped();
        
        /// <summary>
        /// The key arrives as a BSTR and the data as a VARIANT. The runtime type of configData is
        /// not fixed by this signature.
        /// </summary>
        [DispIdAttribute(6)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void OnConfigurationChanged([In()] [MarshalAs(UnmanagedType.BStr)] string configKey, [In()] [MarshalAs(UnmanagedType.Struct)] object configData);
    }
}
