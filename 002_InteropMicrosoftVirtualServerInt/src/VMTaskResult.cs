/*
 * Task outcomes as COM integers; 0 is vmTaskResult_Failed, so an unset VMTaskResult reads as
 * failed, not in progress.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.InteropServices;
    
    
    [GuidAttribute("1B66E76F-C6B4-43CB-B7A5-351D3798A43C")]
    public enum VMTaskResult {
        
        vmTaskResult_Failed = 0,
        
        vmTaskResult_Succeeded = 1,
        
        vmTaskResult_Cancelled = 2,
        
        vmTaskResult_InProgress = 3,
    }
}
