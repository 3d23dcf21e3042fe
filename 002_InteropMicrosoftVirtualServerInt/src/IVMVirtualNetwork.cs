/*
 * Declares the dispatch-only COM interface for a virtual network. Its name is a read-only string,
 * and its identifier is fetched through a separate method.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [ComImport]
    [GuidAttribute("DA95E811-078B-4F87-8D16-8BB7FA5AEF58")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibTypeAttribute(((short)(4176)))]
    public interface IVMVirtualNetwork {
        
        [DispIdAttribute(1610743809)]
        string Name {
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [DispIdAttribute(1610743809)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        
        /// <summary>
        /// _ID delivers the identifier through an out VARIANT rather than a return value. Callers
        /// receive it as object and must cast it themselves.
        /// </summary>
        [DispIdAttribute(1610743808)]
        [TypeLibFuncAttribute(((short)(65)))]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void _ID([MarshalAs(UnmanagedType.Struct)] out object virtualNetworkID);
    }
}
