/*
 * Machine states as COM integers, also handed to state-change delegates. 0, the default, is
 * vmVMState_Invalid; casting 11 or more yields an unnamed value, not an error.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.InteropServices;
    
    
    [GuidAttribute("AF32D8B2-6161-4FB7-AAC0-80ABCBECFCA2")]
    public enum VMVMState {
        
        vmVMState_Invalid = 0,
        
        vmVMState_TurnedOff = 1,
        
        vmVMState_Saved = 2,
        
        vmVMState_TurningOn = 3,
        
        vmVMState_Restoring = 4,
        
        vmVMState_Running = 5,
        
        vmVMState_Paused = 6,
        
        vmVMState_Saving = 7,
        
        vmVMState_TurningOff = 8,
        
        vmVMState_MergingDrives = 9,
        
        vmVMState_DeleteMachine = 10,
    }
}
