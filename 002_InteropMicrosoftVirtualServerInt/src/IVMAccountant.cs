/*
 * Read-only accounting figures from a COM object; both properties have getters only, so nothing
 * can be set through this interface.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [ComImport]
    [GuidAttribute("87694FFE-70CA-4487-855D-392A37FAFBF0")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibTypeAttribute(((short)(4176)))]
    public interface IVMAccountant {
        
        /// <summary>
        /// Each DispId ties a member to its dispatch slot on the COM side, so changing it breaks
        /// the binding.
        /// </summary>
        [DispIdAttribute(1610743810)]
        int UpTime {
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [DispIdAttribute(1610743810)]
            get;
        }
        
        /// <summary>
        /// Typed as object, so callers must cast or unpack the returned history themselves.
        /// </summary>
        [DispIdAttribute(1610743812)]
        object CPUUtilizationHistory {
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [DispIdAttribute(1610743812)]
            get;
        }
    }
}
