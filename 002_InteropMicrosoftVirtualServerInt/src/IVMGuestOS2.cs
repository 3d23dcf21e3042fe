/*
 * Declares a COM interface that managed code calls through a runtime callable wrapper to act on a
 * guest operating system: install additions, run a command, set and get named parameters, request
 * a shutdown and read heartbeat, time sync and version state. Because it is dual and extends
 * IVMGuestOS, callers can bind early through vtable slots or late through IDispatch using the
 * DispIds given here. Strings cross as BSTRs, and since no signature exposes the HRESULT, a
 * failing HRESULT from the server surfaces as an exception.
 */
namespace Microsoft.VirtualServer.Interop {
  using System.Runtime.InteropServices;
  
  
  /// <summary>
  /// The GUID must equal the interface id the server implements; with ComImport the runtime uses it
  /// in QueryInterface when a wrapper is cast to this type, and a mismatch makes the cast throw
  /// InvalidCastException.
  /// </summary>
  [System.Runtime.InteropServices.ComImportAttribute()]
  [System.Runtime.InteropServices.GuidAttribute("CF482EF3-C304-4FD4-AF97-FF59410B42A8")]
  [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
  [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4176)))]
  public interface IVMGuestOS2 : Microsoft.VirtualServer.Interop.IVMGuestOS {
    
    [System.Runtime.InteropServices.DispIdAttribute(1610743808)]
    void InstallAdditions();
    
    /// <summary>
    /// inCommand is copied into a new BSTR for the duration of the call and released by the
    /// marshaler afterwards; a null string reaches the server as a null BSTR.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1610743809)]
    void ExecuteCommand([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string inCommand);
    
    [System.Runtime.InteropServices.DispIdAttribute(1610743810)]
    void SetParameter([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string inParameterName, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string inParameterValue);
    
    /// <summary>
    /// The returned COM pointer is wrapped by the runtime as a VMTask object, and a failing HRESULT
    /// throws instead of returning.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1610743811)]
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
    Microsoft.VirtualServer.Interop.VMTask Shutdown();
    
    /// <summary>
    /// Getter and setter share one DispId; late-bound callers tell them apart by invoke kind
    /// (property get or put), not by id.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1610743812)]
    bool IsHostTimeSyncEnabled {
      [System.Runtime.InteropServices.DispIdAttribute(1610743812)]
      get;
      // bool is marshaled as a COM VARIANT_BOOL on this interface, so the server receives -1 for
      // true and 0 for false.
      [System.Runtime.InteropServices.DispIdAttribute(1610743812)]
      [param: System.Runtime.InteropServices.InAttribute()]
      set;
    }
    
    [System.Runtime.InteropServices.DispIdAttribute(1610743814)]
    int HeartbeatPercentage {
      [System.Runtime.InteropServices.DispIdAttribute(1610743814)]
      get;
    }
    
    [System.Runtime.InteropServices.DispIdAttribute(1610743815)]
    bool IsHeartbeating {
      [System.Runtime.InteropServices.DispIdAttribute(1610743815)]
      get;
    }
    
    [System.Runtime.InteropServices.DispIdAttribute(1610743816)]
    string OSName {
      [System.Runtime.InteropServices.DispIdAttribute(1610743816)]
      [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
      get;
    }
    
    [System.Runtime.InteropServices.DispIdAttribute(1610743817)]
    string AdditionsVersion {
      [System.Runtime.InteropServices.DispIdAttribute(1610743817)]
      [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
      get;
    }
    
    [System.Runtime.InteropServices.DispIdAttribute(1610743818)]
    bool CanShutdown {
      [System.Runtime.InteropServices.DispIdAttribute(1610743818)]
      get;
    }
    
    /// <summary>
    /// The returned BSTR is turned into a managed string and its native copy freed by the
    /// marshaler; a null BSTR comes back as null.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1610809344)]
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
    string GetParameter([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string inParameterName);
  }
}
