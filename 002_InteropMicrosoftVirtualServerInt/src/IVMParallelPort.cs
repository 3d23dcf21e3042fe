/*
 * Declares a dual COM interface for a parallel port whose only member, _ID, hands back an integer
 * portID through an out parameter written by the server.
 */
namespace Microsoft.VirtualServer.Interop {
  using System.Runtime.InteropServices;
  
  
  [System.Runtime.InteropServices.ComImportAttribute()]
  [System.Runtime.InteropServices.GuidAttribute("D8041A88-9EED-40FF-895C-EB914EB3FD3B")]
  [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
  [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4176)))]
  public interface IVMParallelPort {
    
    /// <summary>
    /// The int is returned by the server writing through a pointer the marshaler supplies; the
    /// value is copied into portID after the call.
    /// </summary>
    [System.Runtime.InteropServices.TypeLibFuncAttribute(((short)(65)))]
    [System.Runtime.InteropServices.DispIdAttribute(1610743808)]
    void _ID([System.Runtime.InteropServices.OutAttribute()] out int portID);
  }
}
