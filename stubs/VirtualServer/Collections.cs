// Part of a stand-in for Microsoft Virtual Server 2005 (Windows COM host program, not available on Linux).
// The COM collections: snapshots of machines, tasks, networks and devices, indexed from 1 like Virtual Server's.
using System;
using System.Collections;

namespace Microsoft.VirtualServer.Interop
{
	internal class ComCollection<T>
	{
		readonly T[] items;

		public ComCollection(T[] items)
		{
			this.items = items;
		}

		public int Count { get { return items.Length; } }

		public T this[int index]
		{
			get
			{
				if (index < 1 || index > items.Length)
					throw new ArgumentOutOfRangeException("index", "The index must be between 1 and " + items.Length + ".");
				return items[index - 1];
			}
		}

		public IEnumerator GetEnumerator()
		{
			return items.GetEnumerator();
		}
	}

	internal class VirtualMachineCollection : ComCollection<VMVirtualMachine>, IVMVirtualMachineCollection
	{
		public VirtualMachineCollection(VMVirtualMachine[] items) : base(items) { }
	}

	internal class TaskCollection : ComCollection<VMTask>, IVMTaskCollection
	{
		public TaskCollection(VMTask[] items) : base(items) { }
	}

	internal class VirtualNetworkCollection : ComCollection<VMVirtualNetwork>, IVMVirtualNetworkCollection
	{
		public VirtualNetworkCollection(VMVirtualNetwork[] items) : base(items) { }
	}

	internal class HardDiskConnectionCollection : ComCollection<VMHardDiskConnection>, IVMHardDiskConnectionCollection
	{
		public HardDiskConnectionCollection(VMHardDiskConnection[] items) : base(items) { }
	}

	internal class DVDDriveCollection : ComCollection<VMDVDDrive>, IVMDVDDriveCollection
	{
		public DVDDriveCollection(VMDVDDrive[] items) : base(items) { }
	}

	internal class NetworkAdapterCollection : ComCollection<VMNetworkAdapter>, IVMNetworkAdapterCollection
	{
		public NetworkAdapterCollection(VMNetworkAdapter[] items) : base(items) { }
	}
}
