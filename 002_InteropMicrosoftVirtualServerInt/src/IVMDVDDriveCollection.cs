/*
 * Collection of DVD drives that C# can walk with foreach, because its COM enumerator is wrapped by
 * a custom marshaler as an IEnumerator.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Collections;
    using System;
    
    
    [ComImport]
    [GuidAttribute("D8F31EA0-C3EC-4A2D-B469-0906C7DF0FCE")]
    [TypeLibTypeAttribute(((short)(4160)))]
    public interface IVMDVDDriveCollection : IEnumerable {
        
        /// <summary>
        /// Read-only count of the drives in the collection.
        /// </summary>
        [DispIdAttribute(1610743808)]
        int Count {
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [DispIdAttribute(1610743808)]
            get;
        }
        
        /// <summary>
        /// DispId 0 makes this the default member, so indexing is the COM collection's value call.
        /// </summary>
        [DispIdAttribute(0)]
        VMDVDDrive this[[In()] int index] {
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [DispIdAttribute(0)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// DispId -4 is the COM new-enum slot; the marshaler turns the returned enumerator into an
        /// IEnumerator, and new hides the IEnumerable version.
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
