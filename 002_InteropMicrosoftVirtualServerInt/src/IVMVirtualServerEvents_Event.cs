/*
 * Lets managed code subscribe to four server events by passing delegates to add and remove
 * methods, one pair per event. Because these are plain methods and not C# events, callers invoke
 * add_OnVMStateChange and the like directly; += does not compile against this interface.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// ComVisible false keeps this interface out of what is exposed to COM.
    /// </summary>
    [ComVisibleAttribute(false)]
    [TypeLibTypeAttribute(((short)(16)))]
    public interface IVMVirtualServerEvents_Event {
        
        void add_OnServiceEvent(IVMVirtualServerEvents_OnServiceEventEventHandler handler);
        
        void remove_OnServiceEvent(IVMVirtualServerEvents_OnServiceEventEventHandler handler);
        
        void add_OnVMStateChange(IVMVirtualServerEvents_OnVMStateChangeEventHandler handler);
        
        void remove_OnVMStateChange(IVMVirtualServerEvents_OnVMStateChangeEventHandler handler);
        
        void add_OnEventLogged(IVMVirtualServerEvents_OnEventLoggedEventHandler handler);
        
        void remove_OnEventLogged(IVMVirtualServerEvents_OnEventLoggedEventHandler handler);
        
        void add_OnHeartbeatStopped(IVMVirtualServerEvents_OnHeartbeatStoppedEventHandler handler);
        
        void remove_OnHeartbeatStopped(IVMVirtualServerEvents_OnHeartbeatStoppedEventHandler handler);
    }
}
