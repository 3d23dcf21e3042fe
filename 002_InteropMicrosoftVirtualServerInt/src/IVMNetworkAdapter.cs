/*
 * Declares a dispatch-only COM interface for a network adapter: _ID reports an integer through an
 * out parameter, and the other two members attach the adapter to a given virtual network or detach
 * it.
 */
namespace Microsoft.VirtualServer.Interop {
  using System.Runtime.InteropServices;
  
  
  [System.Runtime.InteropServices.ComImportAttribute()]
  [System.Runtime.InteropServices.GuidAttribute("DCD5D2EB-8776-4EEC-9A3C-F899136AD1CA")]
  [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
  [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4176)))]
  public interface IVMNetworkAdapter {
    
    /// <summary>
    /// The identifier comes back through an out int: the marshaler passes a pointer to a local and
    /// copies the written value back after the call.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1610743808)]
    [System.Runtime.InteropServices.TypeLibFuncAttribute(((short)(65)))]
    void _ID([System.Runtime.InteropServices.OutAttribute()] out int identifier);
    
    /// <summary>
    /// virtualNetwork is marshaled as a COM interface pointer, so the argument must be an object
    /// the runtime can expose as that interface.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1610743810)]
    void AttachToVirtualNetwork([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] Microsoft.VirtualServer.Interop.VMVirtualNetwork virtualNetwork);
    
    [System.Runtime.InteropServices.DispIdAttribute(1610743811)]
    void DetachFromVirtualNetwork();
  }
}
