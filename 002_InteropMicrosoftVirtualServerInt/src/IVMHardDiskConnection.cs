/*
 * Declares a dispatch-only COM interface with two members: HardDisk returns the VMHardDisk wrapper
 * the server reports for this connection, and SetBusLocation sends a bus type, bus number and
 * device number.
 */
namespace Microsoft.VirtualServer.Interop {
  using System.Runtime.InteropServices;
  
  
  [System.Runtime.InteropServices.ComImportAttribute()]
  [System.Runtime.InteropServices.GuidAttribute("D4454260-B414-4CE3-BF8D-E516E21A3133")]
  [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
  [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4176)))]
  public interface IVMHardDiskConnection {
    
    [System.Runtime.InteropServices.DispIdAttribute(1610743808)]
    Microsoft.VirtualServer.Interop.VMHardDisk HardDisk {
      [System.Runtime.InteropServices.DispIdAttribute(1610743808)]
      [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
      get;
    }
    
    /// <summary>
    /// busNumber and deviceNumber go to the server as plain 32-bit ints with no managed-side
    /// checks, so out-of-range values fail only if the server rejects them, and then as an
    /// exception from the failing HRESULT.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1610743810)]
    void SetBusLocation([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasName("Microsoft.VirtualServer.Interop.VMDriveBusType")] Microsoft.VirtualServer.Interop.VMDriveBusType busType, [System.Runtime.InteropServices.InAttribute()] int busNumber, [System.Runtime.InteropServices.InAttribute()] int deviceNumber);
  }
}
