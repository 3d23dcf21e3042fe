/*
 * .NET-side subscription surface for the DVD drive notifications: one add and one remove method
 * per notification, each taking its matching delegate type.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.InteropServices;
    
    
    [ComVisibleAttribute(false)]
    [TypeLibTypeAttribute(((short)(16)))]
    public interface IVMDVDDriveEvents_Event {
        
        /// <summary>
        /// Register and unregister the insert handler with this pair.
        /// </summary>
        void add_OnMediaInsert(IVMDVDDriveEvents_OnMediaInsertEventHandler handler);
        
        void remove_OnMediaInsert(IVMDVDDriveEvents_OnMediaInsertEventHandler handler);
        
        void add_OnMediaEject(IVMDVDDriveEvents_OnMediaEjectEventHandler handler);
        
        void remove_OnMediaEject(IVMDVDDriveEvents_OnMediaEjectEventHandler handler);
    }
}
