/*
 * Declares a dual COM interface for a serial port: Configure sends a port type, a port name and a
 * connect-immediately flag, and _ID returns an integer through an out parameter.
 */
namespace Microsoft.VirtualServer.Interop {
  using System.Runtime.InteropServices;
  
  
  [System.Runtime.InteropServices.ComImportAttribute()]
  [System.Runtime.InteropServices.GuidAttribute("DCC026D3-DF80-4203-834E-E5F54939B181")]
  [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
  [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4176)))]
  public interface IVMSerialPort {
    
    /// <summary>
    /// portName travels as a BSTR and connectImmediately as a VARIANT_BOOL; the VMSerialPortType
    /// value goes as its integer, with ComAliasName only recording its type library name.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1610743808)]
    void Configure([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasName("Microsoft.VirtualServer.Interop.VMSerialPortType")] Microsoft.VirtualServer.Interop.VMSerialPortType portType, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string portName, [System.Runtime.InteropServices.InAttribute()] bool connectImmediately);
    
    /// <summary>
    /// The port identifier comes back through an out int that the marshaler copies into portID
    /// after the server writes it.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1610743809)]
    [System.Runtime.InteropServices.TypeLibFuncAttribute(((short)(65)))]
    void _ID([System.Runtime.InteropServices.OutAttribute()] out int portID);
  }
}
