/*
 * Defines the floppy image formats used by CreateFloppyDiskImage and GetFloppyDiskImageType, and
 * the ways a floppy drive can be attached.
 */
using System;
using System.Runtime.InteropServices;

namespace Microsoft.VirtualServer.Interop {
	[Guid("D86B9595-1469-41CB-A02E-E603686C2440")] public enum VMFloppyDiskImageType {
		/// <summary>
		/// Zero is Unknown, so a default or uninitialized value of this enum reads as Unknown
		/// rather than as a real format.
		/// </summary>
		vmFloppyDiskImage_Unknown = 0,
		vmFloppyDiskImage_LowDensity = 1,
		vmFloppyDiskImage_HighDensity = 2,
		vmFloppyDiskImage_DMF = 3,
		vmFloppyDiskImage_LowDensitySingleSided = 4,
		vmFloppyDiskImage_MediumDensity = 5,
		vmFloppyDiskImage_HighDensityMSS = 6,
	}

	[Guid("DD20705F-C032-4D93-AD88-E130976195CD")] public enum VMFloppyDriveAttachmentType {
		vmFloppyDrive_None = 0,
		vmFloppyDrive_Image = 1,
		vmFloppyDrive_HostDrive = 2,
	}
}
