/*
 * Defines the bus kinds a drive can sit on, with -1 as an invalid marker, and the kinds of drive a
 * slot can hold.
 */
using System;
using System.Runtime.InteropServices;

namespace Microsoft.VirtualServer.Interop {
	[Guid("D5F194F3-5276-4201-BB79-A4E56563A3F2")] public enum VMDriveBusType {
		vmDriveBusType_Invalid = -1,
		vmDriveBusType_IDE = 0,
		vmDriveBusType_SCSI = 1,
	}

	[Guid("DF95B344-34C9-40BB-A08C-D43555EA7A67")] public enum VMDriveType {
		vmDriveType_Null = 0,
		vmDriveType_HardDisk = 1,
		vmDriveType_DVD = 2,
	}
}
