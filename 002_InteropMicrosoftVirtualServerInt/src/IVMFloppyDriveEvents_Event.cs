/*
 * .NET-side subscription surface for the floppy drive notifications: one add and one remove method
 * per notification, each taking its matching floppy delegate type.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.InteropServices;
    
    
    [ComVisibleAttribute(false)]
    [TypeLibTypeAttribute(((short)(16)))]
    public interface IVMFloppyDriveEvents_Event {
        
        /// <summary>
        /// Register and unregister the insert handler with this pair.
        /// </summary>
        void add_OnMediaInsert(IVMFloppyDriveEvents_OnMediaInsertEventHandler handler);
        
        void remove_OnMediaInsert(IVMFloppyDriveEvents_OnMediaInsertEventHandler handler);
        
        void add_OnMediaEject(IVMFloppyDriveEvents_OnMediaEjectEventHandler handler);
        
        void remove_OnMediaEject(IVMFloppyDriveEvents_OnMediaEjectEventHandler handler);
    }
}
