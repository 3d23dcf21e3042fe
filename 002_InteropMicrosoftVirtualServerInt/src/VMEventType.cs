/*
 * Lists the server and machine events to which a script command line can be attached through
 * AttachScriptToEvent, RemoveScriptFromEvent and FetchScriptByEvent. The numbers run from 0 to 11
 * and must match the server's.
 */
using System;
using System.Runtime.InteropServices;

namespace Microsoft.VirtualServer.Interop {
	[Guid("D46FE107-F979-4D6D-96E4-26CAC90F94F8")] public enum VMEventType {
		vmEvent_VirtualServerStarted = 0,
		vmEvent_VirtualServerStopped = 1,
		vmEvent_VirtualMachineLaunched = 2,
		vmEvent_VirtualMachineStateRestored = 3,
		vmEvent_VirtualMachineStateSaved = 4,
		vmEvent_VirtualMachineTurnedOff = 5,
		vmEvent_VirtualMachineTurnedOffByGuest = 6,
		vmEvent_VirtualMachineReset = 7,
		vmEvent_VirtualMachineNoHeartbeat = 8,
		vmEvent_VirtualMachineProcessorError = 9,
		vmEvent_VirtualMachineHostDiskSpaceWarning = 10,
		vmEvent_VirtualMachineHostDiskSpaceError = 11,
	}
}
