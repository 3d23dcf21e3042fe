// Part of a stand-in for Microsoft Virtual Server 2005 (Windows COM host program, not available on Linux).
// A machine's devices (hard disk connections, DVD drives, network adapters), hard disks and virtual networks.
using System;
using System.IO;

namespace Microsoft.VirtualServer.Interop
{
	internal class HardDisk : VMHardDisk
	{
		readonly string file;

		public HardDisk(string file)
		{
			this.file = file;
		}

		public string File { get { return file; } }

		/// <summary>
		/// These four disk operations throw NotImplementedException in this stub, while Virtual
		/// Server performs them and returns a task to track.
		/// </summary>
		public VMTask Merge() { throw new NotImplementedException(); }
		public VMTask MergeTo(string newDiskImagePath, VMHardDiskType newDiskImageType) { throw new NotImplementedException(); }
		public VMTask Compact() { throw new NotImplementedException(); }
		public VMTask Convert(string convertedDiskImagePath, VMHardDiskType convertedDiskImageType) { throw new NotImplementedException(); }
	}

	internal class HardDiskConnection : VMHardDiskConnection
	{
		public readonly string Path;
		public readonly VMDriveBusType BusType;
		public readonly int BusNumber, DeviceNumber;

		public HardDiskConnection(string path, VMDriveBusType busType, int busNumber, int deviceNumber)
		{
			Path = path;
			BusType = busType;
			BusNumber = busNumber;
			DeviceNumber = deviceNumber;
		}

		public VMHardDisk HardDisk { get { return new HardDisk(Path); } }

		public void SetBusLocation(VMDriveBusType busType, int busNumber, int deviceNumber) { throw new NotImplementedException(); }
	}

	internal class DVDDrive : VMDVDDrive
	{
		readonly VirtualMachine machine;
		public readonly VMDriveBusType BusType;
		public readonly int BusNumber, DeviceNumber;
		public string Image = "", HostDrive = "";

		public DVDDrive(VirtualMachine machine, VMDriveBusType busType, int busNumber, int deviceNumber)
		{
			this.machine = machine;
			BusType = busType;
			BusNumber = busNumber;
			DeviceNumber = deviceNumber;
		}

		public VMDVDDriveAttachmentType Attachment
		{
			get
			{
				lock (ServerState.Sync)
				{
					if (Image != "")
						return VMDVDDriveAttachmentType.vmDVDDrive_Image;
					return HostDrive != "" ? VMDVDDriveAttachmentType.vmDVDDrive_HostDrive : VMDVDDriveAttachmentType.vmDVDDrive_None;
				}
			}
		}

		public void AttachImage(string imagePath)
		{
			if (string.IsNullOrEmpty(imagePath) || !File.Exists(imagePath))
				throw new FileNotFoundException("The image file \"" + imagePath + "\" does not exist.", imagePath);
			lock (ServerState.Sync)
			{
				Image = System.IO.Path.GetFullPath(imagePath);
				HostDrive = "";
				machine.Write();
			}
		}

		public void ReleaseImage()
		{
			lock (ServerState.Sync)
			{
				Image = "";
				machine.Write();
			}
		}

		public void ReleaseHostDrive()
		{
			lock (ServerState.Sync)
			{
				HostDrive = "";
				machine.Write();
			}
		}

		public void SetBusLocation(VMDriveBusType busType, int busNumber, int deviceNumber) { throw new NotImplementedException(); }
		/// <summary>
		/// Attaching a host drive throws in this stub, unlike Virtual Server, which attaches the
		/// named host drive.
		/// </summary>
		public void AttachHostDrive(string driveLetter) { throw new NotImplementedException(); }
	}

	internal class NetworkAdapter : VMNetworkAdapter
	{
		readonly VirtualMachine machine;
		public string Network;

		public NetworkAdapter(VirtualMachine machine, string network)
		{
			this.machine = machine;
			Network = network;
		}

		public void AttachToVirtualNetwork(VMVirtualNetwork virtualNetwork)
		{
			if (virtualNetwork == null)
				throw new ArgumentNullException("virtualNetwork");
			string name = virtualNetwork.Name;
			lock (ServerState.Sync)
			{
				Network = name;
				machine.Write();
			}
		}

		public void _ID(out int identifier) { throw new NotImplementedException(); }
		/// <summary>
		/// Detaching throws in this stub, where Virtual Server disconnects the adapter from its
		/// network.
		/// </summary>
		public void DetachFromVirtualNetwork() { throw new NotImplementedException(); }
	}

	internal class VirtualNetwork : VMVirtualNetwork
	{
		readonly string name;

		public VirtualNetwork(string name)
		{
			this.name = name;
		}

		public string Name { get { return name; } }

		public void _ID(out object virtualNetworkID) { throw new NotImplementedException(); }
	}
}
