/*
 * Exposes a read-only dual COM collection of VMParallelPort objects: Count reports how many there
 * are, the integer indexer fetches one, and GetEnumerator supports foreach. Every item returned is
 * a runtime callable wrapper whose lifetime the garbage collector handles unless it is released
 * explicitly.
 */
namespace Microsoft.VirtualServer.Interop {
  using System.Collections;
  using System;
  using System.Runtime.InteropServices;
  
  
  [System.Runtime.InteropServices.ComImportAttribute()]
  [System.Runtime.InteropServices.GuidAttribute("DD0B7436-9AA2-46E1-867F-E99A62FE459F")]
  [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
  [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
  public interface IVMParallelPortCollection : System.Collections.IEnumerable {
    
    [System.Runtime.InteropServices.DispIdAttribute(1610743808)]
    int Count {
      [System.Runtime.InteropServices.DispIdAttribute(1610743808)]
      get;
    }
    
    /// <summary>
    /// DispId 0 marks this as the default member; an index the server rejects produces a failing
    /// HRESULT that the runtime throws as an exception.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(0)]
    Microsoft.VirtualServer.Interop.VMParallelPort this[[System.Runtime.InteropServices.InAttribute()] int index] {
      [System.Runtime.InteropServices.DispIdAttribute(0)]
      [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
      get;
    }
    
    /// <summary>
    /// DispId -4 is the standard enumerator id; the returned IEnumerator is a managed adapter over
    /// the server's IEnumVARIANT, created by the custom marshaler named in the attribute.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(-4)]
    [System.Runtime.InteropServices.TypeLibFuncAttribute(((short)(1)))]
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType=@"System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    System.Collections.IEnumerator GetEnumerator();
  }
}
