/*
 * Declares a dispatch-only COM interface for querying the host: two properties hand back raw
 * VARIANT results as object, and two methods take a host drive identifier string to ask whether
 * that drive is mounted and what size the server reports for it.
 */
namespace Microsoft.VirtualServer.Interop {
  using System.Runtime.InteropServices;
  
  
  [System.Runtime.InteropServices.ComImportAttribute()]
  [System.Runtime.InteropServices.GuidAttribute("D26FDA0B-8C65-42B6-84D3-B8B0620BF54B")]
  [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
  [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4176)))]
  public interface IVMHostInfo {
    
    /// <summary>
    /// Typed as object, this and HostDrives come back as whatever managed type the marshaler builds
    /// from the VARIANT's content, so callers must check or cast the value before use.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1610743827)]
    object NetworkAddresses {
      [System.Runtime.InteropServices.DispIdAttribute(1610743827)]
      get;
    }
    
    [System.Runtime.InteropServices.DispIdAttribute(1610743837)]
    object HostDrives {
      [System.Runtime.InteropServices.DispIdAttribute(1610743837)]
      get;
    }
    
    [System.Runtime.InteropServices.DispIdAttribute(1610743830)]
    bool IsHostDriveMounted([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string HostDriveIdentifier);
    
    /// <summary>
    /// The size is a signed 32-bit int, so any value above int.MaxValue cannot be carried in this
    /// return type.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1610743831)]
    int GetHostDriveSize([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string HostDriveIdentifier);
  }
}
