/*
 * Declares a dual COM interface for an access control list: AddEntry and FindEntry take a name or
 * SID string and a VMAccessRightsType and return a VMAccessRights entry, and RemoveEntry takes
 * such an entry back to delete it. _ToSecurityDescriptor converts the list into a security
 * descriptor using a caller-supplied generic mapping. An entry passed to RemoveEntry is therefore
 * one first obtained from AddEntry or FindEntry.
 */
namespace Microsoft.VirtualServer.Interop {
  using System;
  using System.Runtime.InteropServices;
  
  
  /// <summary>
  /// ComConversionLoss marks that some type information did not carry over into this managed
  /// declaration; here it sits beside a member that passes raw memory as an IntPtr.
  /// </summary>
  [System.Runtime.InteropServices.ComImportAttribute()]
  [System.Runtime.InteropServices.ComConversionLossAttribute()]
  [System.Runtime.InteropServices.GuidAttribute("D996A9A1-5E82-4AA7-83C9-EBE4BFD48CC6")]
  [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
  [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
  public interface IVMSecurity {
    
    [System.Runtime.InteropServices.DispIdAttribute(1610743808)]
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
    Microsoft.VirtualServer.Interop.VMAccessRights AddEntry([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string nameOrSid, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasName("Microsoft.VirtualServer.Interop.VMAccessRightsType")] Microsoft.VirtualServer.Interop.VMAccessRightsType Type);
    
    /// <summary>
    /// FindEntry takes the same name-or-SID string and type as AddEntry, so the same pair can be
    /// used to look up an entry that AddEntry created.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1610743809)]
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
    Microsoft.VirtualServer.Interop.VMAccessRights FindEntry([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string nameOrSid, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasName("Microsoft.VirtualServer.Interop.VMAccessRightsType")] Microsoft.VirtualServer.Interop.VMAccessRightsType Type);
    
    /// <summary>
    /// entryToDelete is marshaled as a COM interface pointer, so it must be a wrapper the runtime
    /// can hand to the server as VMAccessRights.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1610743810)]
    void RemoveEntry([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] Microsoft.VirtualServer.Interop.VMAccessRights entryToDelete);
    
    /// <summary>
    /// genericMapping is passed by reference, so the server receives a pointer to the caller's
    /// structure; securityDescriptor is an IntPtr passed by value, so any descriptor bytes can
    /// reach the caller only through memory that pointer already refers to, with the length
    /// reported through securityDescriptorLength.
    /// </summary>
    [System.Runtime.InteropServices.TypeLibFuncAttribute(((short)(65)))]
    [System.Runtime.InteropServices.DispIdAttribute(1610743811)]
    void _ToSecurityDescriptor([System.Runtime.InteropServices.InAttribute()] ref Microsoft.VirtualServer.Interop._GENERIC_MAPPING genericMapping, [System.Runtime.InteropServices.OutAttribute()] out int securityDescriptorLength, [System.Runtime.InteropServices.OutAttribute()] System.IntPtr securityDescriptor);
  }
}
