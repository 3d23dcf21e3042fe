/*
 * Undo actions as COM integers; 0 is vmUndoAction_Discard, which a default VMUndoAction therefore
 * holds.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.InteropServices;
    
    
    [GuidAttribute("4D4B6C5B-E1EC-4F15-A95E-C431CC59DE4C")]
    public enum VMUndoAction {
        
        vmUndoAction_Discard = 0,
        
        vmUndoAction_Commit = 1,
        
        vmUndoAction_Keep = 2,
    }
}
