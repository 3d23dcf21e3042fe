/*
 * COM interface reached through IDispatch, with one method for access masks; the runtime forwards
 * the call, since no .NET body exists.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [ComImport]
    [GuidAttribute("99270FAB-AE98-49A0-93F5-B6BA96C82B93")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibTypeAttribute(((short)(4176)))]
    public interface IVMAccessRights {
        
        /// <summary>
        /// The mapping is passed by reference, and the resulting mask comes back only through the
        /// out parameter.
        /// </summary>
        [DispIdAttribute(1610743830)]
        [TypeLibFuncAttribute(((short)(65)))]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void _GetAccessMask([In()] ref _GENERIC_MAPPING genericMapping, [Out()] out uint accessMask);
    }
}
