/*
 * Declares the COM class for a virtual DVD drive and the enums that describe its events and
 * attachment; the runtime forwards each extern member to the COM object. Attachment reports
 * whether the drive holds an image file, a host drive or nothing, and SetBusLocation places the
 * drive on a bus. Media insert and eject notifications reach managed code through the add_ and
 * remove_ methods, which hook delegates to the event source named in ComSourceInterfaces.
 */
using System;
using System.Runtime.InteropServices;

namespace Microsoft.VirtualServer.Interop {
	// CoClass: VMDVDDriveClass
	// Interfaces:
	//      VMDVDDrive
	// Events:
	//      IVMDVDDriveEvents

	[ComImport, ComSourceInterfaces("Microsoft.VirtualServer.Interop.IVMDVDDriveEvents\0\0"), Guid("DDF33EB6-AD8D-401D-A6DA-D270775DA855"), ClassInterface(ClassInterfaceType.None)] public class VMDVDDriveClass : IVMDVDDrive, VMDVDDrive, IVMDVDDriveEvents_Event {
		[DispId(0x60020000)]
		public virtual extern void SetBusLocation([In, ComAliasName("Microsoft.VirtualServer.Interop.VMDriveBusType")] VMDriveBusType busType, [In] int busNumber, [In] int deviceNumber);
		[DispId(0x60020003)]
		public virtual extern VMDVDDriveAttachmentType Attachment { [return: ComAliasName("Microsoft.VirtualServer.Interop.VMDVDDriveAttachmentType")] get; }
		[DispId(0x60020004)]
		public virtual extern void AttachImage([In, MarshalAs(UnmanagedType.BStr)] string imagePath);
		[DispId(0x60020005)]
		public virtual extern void ReleaseImage();
		[DispId(0x60020007)]
		public virtual extern void AttachHostDrive([In, MarshalAs(UnmanagedType.BStr)] string driveLetter);
		[DispId(0x60020008)]
		public virtual extern void ReleaseHostDrive();
		/// <summary>
		/// These add_ and remove_ pairs implement IVMDVDDriveEvents_Event. A delegate stays
		/// subscribed until the same instance is passed to the matching remove_ method.
		/// </summary>
		public virtual extern void add_OnMediaInsert(IVMDVDDriveEvents_OnMediaInsertEventHandler handler);
		public virtual extern void remove_OnMediaInsert(IVMDVDDriveEvents_OnMediaInsertEventHandler handler);
		public virtual extern void add_OnMediaEject(IVMDVDDriveEvents_OnMediaEjectEventHandler handler);
		public virtual extern void remove_OnMediaEject(IVMDVDDriveEvents_OnMediaEjectEventHandler handler);
	}

	[Guid("D46FCD9C-FB70-4B52-BB30-8324722C9674")] public enum VMDVDDriveEvent {
		/// <summary>
		/// Values start at 1, so 0 is not a named event.
		/// </summary>
		vmDVDDriveEvent_OnInsert = 1,
		vmDVDDriveEvent_OnEject = 2,
	}

	[Guid("D1A7E746-CFCC-407F-9D76-CEB213EEC6D9")] public enum VMDVDDriveAttachmentType {
		vmDVDDrive_None = 0,
		vmDVDDrive_Image = 1,
		vmDVDDrive_HostDrive = 2,
	}
}
