/*
 * Exposes a COM collection of virtual machines with a count, an int indexer returning
 * VMVirtualMachine interfaces, and an enumerator, so it can be read by index or with foreach.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.CompilerServices;
    using System.Collections;
    using System;
    using System.Runtime.InteropServices;
    
    
    [ComImport]
    [GuidAttribute("D2A0BCAD-A318-4D87-922F-59D3D42DDDAA")]
    [TypeLibTypeAttribute(((short)(4160)))]
    public interface IVMVirtualMachineCollection : IEnumerable {
        [DispIdAttribute(1610743808)]
        int Count {
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [DispIdAttribute(1610743808)]
            get;
        }
        
        /// <summary>
        /// DispId 0 makes this indexer the collection's default member in COM.
        /// </summary>
        [DispIdAttribute(0)]
        VMVirtualMachine this[[In()] int index] {
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [DispIdAttribute(0)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// DispId -4 is the standard new-enum id. The custom marshaler wraps the COM enumerator as
        /// an IEnumerator, and new hides the IEnumerable method.
        /// </summary>
        [DispIdAttribute(-4)]
        [TypeLibFuncAttribute(((short)(1)))]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, " +
            "CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3" +
            "a")]
        new IEnumerator GetEnumerator();
    }
}
