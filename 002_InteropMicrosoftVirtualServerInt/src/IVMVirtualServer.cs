/*
 * Declares the dispatch-only COM interface for the top-level server object. Through it, callers
 * reach host information and the collections of virtual machines, networks and tasks, and they
 * create, find, register or remove machines, networks and disk images. Every call is routed
 * through IDispatch by the DispId on each member, so those ids, not the order of declaration, must
 * match the server's type library. Strings cross as BSTRs, object parameters and results cross as
 * VARIANTs, and returned objects arrive as runtime callable wrappers over the server's COM
 * objects.
 */
using System;
using System.Runtime.InteropServices;

namespace Microsoft.VirtualServer.Interop {
	/// <summary>
	/// InterfaceIsIDispatch makes the runtime late-bind each call by its DispId. FDual records that
	/// the server also exposes a vtable, and FHidden keeps the interface out of type-library
	/// browsers.
	/// </summary>
	[ComImport, Guid("D1E64C50-A25D-450F-BE0B-9CA5A354CFF4"), TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IVMVirtualServer {
		[DispId(0x60020002)]
		string Version { [return: MarshalAs(UnmanagedType.BStr)] get; }
		[DispId(0x60020003)]
		VMHostInfo HostInfo { [return: MarshalAs(UnmanagedType.Interface)] get; }
		[DispId(0x60020009)]
		IVMVirtualMachineCollection VirtualMachines { [return: MarshalAs(UnmanagedType.Interface)] get; }
		[DispId(0x6002000f)]
		IVMVirtualNetworkCollection VirtualNetworks { [return: MarshalAs(UnmanagedType.Interface)] get; }
		[DispId(0x60020010)]
		IVMTaskCollection Tasks { [return: MarshalAs(UnmanagedType.Interface)] get; }
		[DispId(0x60020011)]
		string DefaultVMConfigurationPath { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		[DispId(0x6002001a)]
		bool VSScriptsEnabled { get; [param: In] set; }
		[DispId(0x6002001b)]
		bool VMScriptsEnabled { get; [param: In] set; }
		[DispId(0x60020025)]
		bool VMRCEnabled { get; [param: In] set; }
		[DispId(0x60020001)]
		uint QueryLocale([In, MarshalAs(UnmanagedType.BStr)] string inLanguage);
		[DispId(0x60020004)]
		[return: MarshalAs(UnmanagedType.Interface)]
		VMVirtualMachine FindVirtualMachine([In, MarshalAs(UnmanagedType.BStr)] string configurationName);
		[DispId(0x60020005)]
		[return: MarshalAs(UnmanagedType.Interface)]
		VMVirtualMachine CreateVirtualMachine([In, MarshalAs(UnmanagedType.BStr)] string configurationName, [In, MarshalAs(UnmanagedType.BStr)] string configurationPath);
		[DispId(0x60020006)]
		void DeleteVirtualMachine([In, MarshalAs(UnmanagedType.Interface)] VMVirtualMachine VirtualMachine);
		[DispId(0x60020007)]
		[return: MarshalAs(UnmanagedType.Interface)]
		VMVirtualMachine RegisterVirtualMachine([In, MarshalAs(UnmanagedType.BStr)] string configurationName, [In, MarshalAs(UnmanagedType.BStr)] string configurationPath);
		[DispId(0x60020008)]
		void UnregisterVirtualMachine([In, MarshalAs(UnmanagedType.Interface)] VMVirtualMachine VirtualMachine);
		[DispId(0x6002000a)]
		[return: MarshalAs(UnmanagedType.Interface)]
		VMVirtualNetwork FindVirtualNetwork([In, MarshalAs(UnmanagedType.BStr)] string virtualNetworkName);
		[DispId(0x6002000b)]
		[return: MarshalAs(UnmanagedType.Interface)]
		VMVirtualNetwork CreateVirtualNetwork([In, MarshalAs(UnmanagedType.BStr)] string virtualNetworkName, [In, MarshalAs(UnmanagedType.BStr)] string virtualNetworkPath);
		[DispId(0x6002000c)]
		void DeleteVirtualNetwork([In, MarshalAs(UnmanagedType.Interface)] VMVirtualNetwork virtualNetwork);
		[DispId(0x6002000d)]
		[return: MarshalAs(UnmanagedType.Interface)]
		VMVirtualNetwork RegisterVirtualNetwork([In, MarshalAs(UnmanagedType.BStr)] string configurationName, [In, MarshalAs(UnmanagedType.BStr)] string configurationPath);
		[DispId(0x6002000e)]
		void UnregisterVirtualNetwork([In, MarshalAs(UnmanagedType.Interface)] VMVirtualNetwork virtualNetwork);
		[DispId(0x60020013)]
		[return: MarshalAs(UnmanagedType.Interface)]
		VMTask CreateDynamicVirtualHardDisk([In, MarshalAs(UnmanagedType.BStr)] string imagePath, [In] int size);
		[DispId(0x60020014)]
		[return: MarshalAs(UnmanagedType.Interface)]
		VMTask CreateFixedVirtualHardDisk([In, MarshalAs(UnmanagedType.BStr)] string imagePath, [In] int size);
		[DispId(0x60020015)]
		[return: MarshalAs(UnmanagedType.Interface)]
		VMTask CreateDifferencingVirtualHardDisk([In, MarshalAs(UnmanagedType.BStr)] string imagePath, [In, MarshalAs(UnmanagedType.BStr)] string parentPath);
		[DispId(0x60020016)]
		[return: MarshalAs(UnmanagedType.Interface)]
		VMTask CreateHostDriveVirtualHardDisk([In, MarshalAs(UnmanagedType.BStr)] string imagePath, [In, MarshalAs(UnmanagedType.BStr)] string HostDriveIdentifier, [In] bool reserved);
		[DispId(0x60020017)]
		[return: MarshalAs(UnmanagedType.Interface)]
		VMHardDisk GetHardDisk([In, MarshalAs(UnmanagedType.BStr)] string imagePath);
		[DispId(0x60020018)]
		void CreateFloppyDiskImage([In, MarshalAs(UnmanagedType.BStr)] string imagePath, [In, ComAliasName("Microsoft.VirtualServer.Interop.VMFloppyDiskImageType")] VMFloppyDiskImageType imageType);
		[DispId(0x60020019)]
		[return: ComAliasName("Microsoft.VirtualServer.Interop.VMFloppyDiskImageType")]
		VMFloppyDiskImageType GetFloppyDiskImageType([In, MarshalAs(UnmanagedType.BStr)] string imagePath);
		[DispId(0x6002001e)]
		void AttachScriptToEvent([In, ComAliasName("Microsoft.VirtualServer.Interop.VMEventType")] VMEventType inEventType, [In, MarshalAs(UnmanagedType.BStr)] string inCommandLine);
		[DispId(0x6002001f)]
		void RemoveScriptFromEvent([In, ComAliasName("Microsoft.VirtualServer.Interop.VMEventType")] VMEventType inEventType);
		[DispId(0x60020020)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string FetchScriptByEvent([In, ComAliasName("Microsoft.VirtualServer.Interop.VMEventType")] VMEventType inEventType);
		[DispId(0x60020021)]
		[return: MarshalAs(UnmanagedType.Struct)]
		object GetConfigurationValue([In, MarshalAs(UnmanagedType.BStr)] string preferenceKey);
		[DispId(0x60020022)]
		void SetConfigurationValue([In, MarshalAs(UnmanagedType.BStr)] string preferenceKey, [In, MarshalAs(UnmanagedType.Struct)] object preferenceValue);
		[DispId(0x60020023)]
		void RemoveConfigurationValue([In, MarshalAs(UnmanagedType.BStr)] string preferenceKey);
		[DispId(0x60020024)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string VMRCCreateEncryptionCertificateRequest([In, MarshalAs(UnmanagedType.BStr)] string distinguishedName, [In] int keyLength);
		[DispId(0x60020049)]
		[return: MarshalAs(UnmanagedType.Struct)]
		object GetHardDiskFiles([In, MarshalAs(UnmanagedType.Struct)] object inAdditionalSearchPaths);
		[DispId(0x6002004a)]
		[return: MarshalAs(UnmanagedType.Struct)]
		object GetVirtualMachineFiles([In, MarshalAs(UnmanagedType.Struct)] object inAdditionalSearchPaths, [In] bool inExcludedRegisteredVMs);
		[DispId(0x6002004b)]
		[return: MarshalAs(UnmanagedType.Struct)]
		object GetVirtualNetworkFiles([In, MarshalAs(UnmanagedType.Struct)] object inAdditionalSearchPaths, [In] bool inExcludedRegisteredVNs);
		[DispId(0x6002004c)]
		[return: MarshalAs(UnmanagedType.Struct)]
		object GetFloppyDiskFiles([In, MarshalAs(UnmanagedType.Struct)] object inAdditionalSearchPaths);
		[DispId(0x6002004d)]
		[return: MarshalAs(UnmanagedType.Struct)]
		object GetDVDFiles([In, MarshalAs(UnmanagedType.Struct)] object inAdditionalSearchPaths);
	}
}
