/*
 * Declares a dual COM interface for mouse buttons: each member takes a VMMouseButton, with
 * GetButton returning a bool, SetButton taking a bool, and Click taking only the button.
 * ComAliasName on these parameters is metadata only; the enum travels as its integer value.
 */
namespace Microsoft.VirtualServer.Interop {
  using System.Runtime.InteropServices;
  
  
  [System.Runtime.InteropServices.ComImportAttribute()]
  [System.Runtime.InteropServices.GuidAttribute("D68F0073-E35B-4574-8266-49A4A067ADF8")]
  [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
  [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4176)))]
  public interface IVMMouse {
    
    [System.Runtime.InteropServices.DispIdAttribute(1610743808)]
    bool GetButton([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasName("Microsoft.VirtualServer.Interop.VMMouseButton")] Microsoft.VirtualServer.Interop.VMMouseButton buttonIndex);
    
    /// <summary>
    /// down is marshaled as a VARIANT_BOOL, so true reaches the server as -1 and false as 0.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1610743809)]
    void SetButton([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasName("Microsoft.VirtualServer.Interop.VMMouseButton")] Microsoft.VirtualServer.Interop.VMMouseButton buttonIndex, [System.Runtime.InteropServices.InAttribute()] bool down);
    
    /// <summary>
    /// Click has the same one-argument shape as GetButton but returns nothing; failure shows up
    /// only as an exception.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1610743810)]
    void Click([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasName("Microsoft.VirtualServer.Interop.VMMouseButton")] Microsoft.VirtualServer.Interop.VMMouseButton buttonIndex);
  }
}
