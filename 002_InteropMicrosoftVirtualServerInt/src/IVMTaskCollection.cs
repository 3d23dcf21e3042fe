/*
 * Exposes a COM collection of tasks with a count, an int indexer that returns each item as a
 * VMTask interface, and an enumerator. Managed code can therefore read it by index or with
 * foreach.
 */
namespace Microsoft.VirtualServer.Interop {
    using System;
    using System.Runtime.CompilerServices;
    using System.Collections;
    using System.Runtime.InteropServices;
    
    
    [ComImport]
    [GuidAttribute("316B0352-642E-42F5-AF50-241A5D38E150")]
    [TypeLibTypeAttribute(((short)(4160)))]
    public interface IVMTaskCollection : IEnumerable {
        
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
        VMTask this[[In()] int index] {
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [DispIdAttribute(0)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// DispId -4 is the standard new-enum id. The custom marshaler wraps the returned COM
        /// enumerator as an IEnumerator, and new hides the IEnumerable method.
        /// </summary>
        [TypeLibFuncAttribute(((short)(1)))]
        [DispIdAttribute(-4)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, " +
            "CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3" +
            "a")]
        new IEnumerator GetEnumerator();
    }
}
