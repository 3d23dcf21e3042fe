/*
 * Display control of a COM object: it sets the pixel dimensions and produces a thumbnail into a
 * caller-supplied array. Both calls are forwarded to COM.
 */
namespace Microsoft.VirtualServer.Interop {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [ComImport]
    [GuidAttribute("457FC517-0997-49B5-99E9-17155E91A288")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibTypeAttribute(((short)(4176)))]
    public interface IVMDisplay {
        
        /// <summary>
        /// Width and height are passed together in pixels.
        /// </summary>
        [DispIdAttribute(1610743808)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void SetDimensions([In()] int displayPixelWidth, [In()] int displayPixelHeight);
        
        /// <summary>
        /// The caller passes the uint array; it is marshaled as a fixed 3072-element unmanaged
        /// array and filled on return.
        /// </summary>
        [DispIdAttribute(1610743812)]
        [TypeLibFuncAttribute(((short)(65)))]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void _GenerateThumbnail([Out()] [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0, SizeConst=3072)] uint[] thumbnailImage);
    }
}
