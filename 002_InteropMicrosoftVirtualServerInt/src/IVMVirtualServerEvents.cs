/*
 * Declares the outgoing dispatch interface the server calls to report service events, logged
 * events, machine state changes and stopped heartbeats, each bound to a fixed DispId. It also
 * declares managed delegate types that match its two int-only callbacks.
 */
using System;
using System.Runtime.InteropServices;

namespace Microsoft.VirtualServer.Interop {
	[ComImport, Guid("DF46B133-F14F-4168-BE23-82971D826A1E"), TypeLibType(TypeLibTypeFlags.FDispatchable), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)] public interface IVMVirtualServerEvents {
		[DispId(1)]
		void OnServiceEvent([In] int logMessageID);
		[DispId(2)]
		void OnVMStateChange([In, MarshalAs(UnmanagedType.BStr)] string virtualMachineConfig, [In, ComAliasName("Microsoft.VirtualServer.Interop.VMVMState")] VMVMState virtualMachineState);
		[DispId(3)]
		void OnEventLogged([In] int logMessageID);
		[DispId(4)]
		void OnHeartbeatStopped([In, MarshalAs(UnmanagedType.BStr)] string virtualMachineConfig);
	}

	/// <summary>
	/// ComVisible(false) keeps these delegates out of COM; each carries only the log message id.
	/// </summary>
	[ComVisible(false)]
	public delegate void IVMVirtualServerEvents_OnEventLoggedEventHandler([In] int logMessageID);
	[ComVisible(false)]
	public delegate void IVMVirtualServerEvents_OnServiceEventEventHandler([In] int logMessageID);
}
