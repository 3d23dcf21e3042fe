/*
 * Declares a dispatch-only COM interface for a hard disk image: read its file path and start
 * merge, merge-to, compact and convert operations, each of which returns a VMTask wrapper. Because
 * the interface is InterfaceIsIDispatch, every call goes through IDispatch::Invoke with the
 * member's DispId, so the order of members here does not matter, but each DispId must match the
 * server's.
 */
namespace Microsoft.VirtualServer.Interop {
  using System;
  using System.Runtime.InteropServices;
  
  
  [System.Runtime.InteropServices.ComImportAttribute()]
  [System.Runtime.InteropServices.GuidAttribute("DDE45EFD-EF3A-4923-951B-A3F7FF963F07")]
  [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
  [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4176)))]
  public interface IVMHardDisk {
    
    /// <summary>
    /// File is listed first yet carries the highest DispId of this interface; that is harmless only
    /// because binding is by DispId rather than by vtable slot.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1610743812)]
    string File {
      [System.Runtime.InteropServices.DispIdAttribute(1610743812)]
      [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
      get;
    }
    
    [System.Runtime.InteropServices.DispIdAttribute(1610743808)]
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
    Microsoft.VirtualServer.Interop.VMTask Merge();
    
    /// <summary>
    /// ComAliasName only records the type library's name for the enum and does not change
    /// marshaling, so newDiskImageType is passed as its underlying integer value alongside the BSTR
    /// path.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1610743809)]
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
    Microsoft.VirtualServer.Interop.VMTask MergeTo([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string newDiskImagePath, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasName("Microsoft.VirtualServer.Interop.VMHardDiskType")] Microsoft.VirtualServer.Interop.VMHardDiskType newDiskImageType);
    
    [System.Runtime.InteropServices.DispIdAttribute(1610743810)]
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
    Microsoft.VirtualServer.Interop.VMTask Compact();
    
    /// <summary>
    /// Convert mirrors MergeTo in shape: a destination path as a BSTR and a VMHardDiskType, with
    /// the server's VMTask returned as a wrapper.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1610743811)]
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
    Microsoft.VirtualServer.Interop.VMTask Convert([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string convertedDiskImagePath, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasName("Microsoft.VirtualServer.Interop.VMHardDiskType")] Microsoft.VirtualServer.Interop.VMHardDiskType convertedDiskImageType);
  }
}
