/*
 * Declares a dual COM interface for a SCSI controller: Configure sends a bus-sharing flag and a
 * SCSI ID, and _ID hands back an integer index through an out parameter.
 */
namespace Microsoft.VirtualServer.Interop {
  using System.Runtime.InteropServices;
  
  
  [System.Runtime.InteropServices.ComImportAttribute()]
  [System.Runtime.InteropServices.GuidAttribute("DD0315AB-1919-47CB-9887-7132CA99A62D")]
  [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
  [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4176)))]
  public interface IVMSCSIController {
    
    /// <summary>
    /// isBusShared goes across as a VARIANT_BOOL and SCSIID as a plain 32-bit int; the managed side
    /// checks neither, so invalid values fail only through the server's HRESULT.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1610743808)]
    void Configure([System.Runtime.InteropServices.InAttribute()] bool isBusShared, [System.Runtime.InteropServices.InAttribute()] int SCSIID);
    
    [System.Runtime.InteropServices.TypeLibFuncAttribute(((short)(65)))]
    [System.Runtime.InteropServices.DispIdAttribute(1610743809)]
    void _ID([System.Runtime.InteropServices.OutAttribute()] out int index);
  }
}
