/*
 * Extends the task interface with read-only status: percentage completed, description, result,
 * whether the task can be cancelled, an ID and whether it is complete. None of these properties
 * has a setter, so callers can only poll them.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [ComImport]
    [GuidAttribute("388E691F-8F36-4133-94DE-C3DAB0D52795")]
    [TypeLibTypeAttribute(((short)(4176)))]
    public interface IVMTask2 : IVMTask {
        
        /// <summary>
        /// The two base methods are declared again with new and their original DispIds because a
        /// ComImport interface does not place its base interface's members in its own vtable.
        /// Dropping or reordering them would shift every later slot and send calls to the wrong COM
        /// method.
        /// </summary>
        [DispIdAttribute(1610743808)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        new void WaitForCompletion([In()] int timeout);
        
        [DispIdAttribute(1610743809)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        new void Cancel();
        
        [DispIdAttribute(1610743810)]
        int PercentCompleted {
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [DispIdAttribute(1610743810)]
            get;
        }
        
        /// <summary>
        /// Description comes back as a BSTR and is marshaled to a managed string.
        /// </summary>
        [DispIdAttribute(1610743811)]
        string Description {
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [DispIdAttribute(1610743811)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        
        [ComAliasNameAttribute("Microsoft.VirtualServer.Interop.VMTaskResult")]
        [DispIdAttribute(1610743812)]
        VMTaskResult Result {
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [DispIdAttribute(1610743812)]
            [return: ComAliasNameAttribute("Microsoft.VirtualServer.Interop.VMTaskResult")]
            get;
        }
        
        [DispIdAttribute(1610743813)]
        bool IsCancelable {
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [DispIdAttribute(1610743813)]
            get;
        }
        
        [DispIdAttribute(1610743814)]
        int ID {
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [DispIdAttribute(1610743814)]
            get;
        }
        
        [DispIdAttribute(1610743815)]
        bool IsComplete {
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [DispIdAttribute(1610743815)]
            get;
        }
    }
}
