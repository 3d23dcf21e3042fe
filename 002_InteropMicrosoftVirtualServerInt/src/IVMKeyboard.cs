/*
 * Declares a dual COM interface that drives keyboard input: single keys are pressed, released,
 * pressed and released, or queried, and text or key sequences are sent as whole strings. Every
 * argument travels as a BSTR passed through unchanged, so the format of key names and sequences is
 * whatever the server parses.
 */
namespace Microsoft.VirtualServer.Interop {
  using System.Runtime.InteropServices;
  
  
  [System.Runtime.InteropServices.ComImportAttribute()]
  [System.Runtime.InteropServices.GuidAttribute("DED94C45-FFC2-41F8-B0AD-F6DD5512164E")]
  [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
  [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4176)))]
  public interface IVMKeyboard {
    
    /// <summary>
    /// As a dual interface, early-bound calls use vtable slots in declaration order, so inserting
    /// or reordering members here would route calls to the wrong server method even though the
    /// DispIds stay correct.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1610743808)]
    void PressKey([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string key);
    
    [System.Runtime.InteropServices.DispIdAttribute(1610743809)]
    void ReleaseKey([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string key);
    
    [System.Runtime.InteropServices.DispIdAttribute(1610743810)]
    void PressAndReleaseKey([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string key);
    
    /// <summary>
    /// The result arrives as a VARIANT_BOOL and is converted to a managed bool, so any nonzero
    /// value from the server reads as true.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1610743811)]
    bool IsPressed([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string key);
    
    /// <summary>
    /// Each of these calls blocks the managed caller until the server method returns, and a failing
    /// HRESULT is raised as an exception rather than returned.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1610743812)]
    void TypeAsciiText([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string text);
    
    [System.Runtime.InteropServices.DispIdAttribute(1610743813)]
    void TypeKeySequence([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string keySequence);
  }
}
