/*
 * Serial port kinds as COM integers; 0, the default, is vmSerialPort_Null, and values above 3 name
 * no member.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.InteropServices;
    
    
    [GuidAttribute("982F96F3-C073-4EDE-95DD-4F2CD8A3F350")]
    public enum VMSerialPortType {
        
        vmSerialPort_Null = 0,
        
        vmSerialPort_HostPort = 1,
        
        vmSerialPort_NamedPipe = 2,
        
        vmSerialPort_TextFile = 3,
    }
}
