// Part of a stand-in for Microsoft Virtual Server 2005 (Windows COM host program, not available on Linux).
// A virtual machine: its settings and devices kept in its .vmc file, and its state changes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Microsoft.VirtualServer.Interop
{
	internal delegate VMVMState MachineFinish(VMVMState previous);

	internal class VirtualMachine : VMVirtualMachine
	{
		readonly string file;
		readonly string name;
		string configID, notes = "";
		int memory = 128;
		bool undoable;
		VMUndoAction undoAction = VMUndoAction.vmUndoAction_Discard;
		VMVMState state = VMVMState.vmVMState_TurnedOff;
		DateTime started = DateTime.MinValue;
		MachineTask pending;
		readonly List<HardDiskConnection> disks = new List<HardDiskConnection>();
		readonly List<DVDDrive> dvdDrives = new List<DVDDrive>();
		readonly List<NetworkAdapter> adapters = new List<NetworkAdapter>();

		public VirtualMachine(string file, string name)
		{
			this.file = file;
			this.name = name;
			configID = "{" + Guid.NewGuid().ToString().ToUpperInvariant() + "}";
		}

		public string Folder { get { return Path.GetDirectoryName(file); } }
		public string Name { get { return name; } }
		public string ConfigID { get { return configID; } }
		public string File { get { return file; } }
		public VMVMState State { get { lock (ServerState.Sync) { return state; } } }
		public bool Undoable { get { return undoable; } }

		public string Notes
		{
			get { lock (ServerState.Sync) { return notes; } }
			set { lock (ServerState.Sync) { notes = value == null ? "" : value; Write(); } }
		}

		public int Memory
		{
			get { lock (ServerState.Sync) { return memory; } }
			set
			{
				if (value <= 0)
					throw new ArgumentOutOfRangeException("value", "The memory size must be a positive number of megabytes.");
				lock (ServerState.Sync) { memory = value; Write(); }
			}
		}

		public VMUndoAction UndoAction
		{
			get { lock (ServerState.Sync) { return undoAction; } }
			set { lock (ServerState.Sync) { undoAction = value; Write(); } }
		}

		public int UpTime
		{
			get
			{
				lock (ServerState.Sync)
				{
					if ((state != VMVMState.vmVMState_Running && state != VMVMState.vmVMState_Paused) || started == DateTime.MinValue)
						return 0;
					return (int) Math.Max(0, (DateTime.UtcNow - started).TotalSeconds);
				}
			}
		}

		public VMAccountant Accountant { get { return new Accountant(this); } }
		public VMGuestOS GuestOS { get { return new GuestOS(this); } }
		public VMDisplay Display { get { return new Display(this); } }
		public IVMHardDiskConnectionCollection HardDiskConnections { get { lock (ServerState.Sync) { return new HardDiskConnectionCollection(disks.ToArray()); } } }
		public IVMDVDDriveCollection DVDROMDrives { get { lock (ServerState.Sync) { return new DVDDriveCollection(dvdDrives.ToArray()); } } }
		public IVMNetworkAdapterCollection NetworkAdapters { get { lock (ServerState.Sync) { return new NetworkAdapterCollection(adapters.ToArray()); } } }

		public VMHardDiskConnection AddHardDiskConnection(string hardDiskPath, VMDriveBusType busType, int busNumber, int deviceNumber)
		{
			if (string.IsNullOrEmpty(hardDiskPath))
				throw new ArgumentException("A hard disk path is required.", "hardDiskPath");
			lock (ServerState.Sync)
			{
				HardDiskConnection disk = new HardDiskConnection(ServerState.FullPath(Folder, hardDiskPath), busType, busNumber, deviceNumber);
				disks.Add(disk);
				Write();
				return disk;
			}
		}

		public VMDVDDrive AddDVDROMDrive(VMDriveBusType busType, int busNumber, int deviceNumber)
		{
			lock (ServerState.Sync)
			{
				DVDDrive drive = new DVDDrive(this, busType, busNumber, deviceNumber);
				dvdDrives.Add(drive);
				Write();
				return drive;
			}
		}

		public VMNetworkAdapter AddNetworkAdapter()
		{
			lock (ServerState.Sync)
			{
				NetworkAdapter adapter = new NetworkAdapter(this, "");
				adapters.Add(adapter);
				Write();
				return adapter;
			}
		}

		public VMTask Startup()
		{
			return Begin("Starting", new VMVMState[] { VMVMState.vmVMState_TurnedOff, VMVMState.vmVMState_Saved },
				new VMVMState[] { VMVMState.vmVMState_TurningOn, VMVMState.vmVMState_Restoring },
				delegate(VMVMState previous)
				{
					DeleteFile(SavedStateFile);
					if (undoable)
						foreach (HardDiskConnection disk in disks)
							if (!System.IO.File.Exists(disk.Path + ".vud"))
								WriteSmallXml(disk.Path + ".vud", "undoDisk", "parent", disk.Path);
					started = DateTime.UtcNow;
					return VMVMState.vmVMState_Running;
				});
		}

		public VMTask Save()
		{
			return Begin("Saving the state of", new VMVMState[] { VMVMState.vmVMState_Running, VMVMState.vmVMState_Paused },
				new VMVMState[] { VMVMState.vmVMState_Saving, VMVMState.vmVMState_Saving },
				delegate(VMVMState previous)
				{
					WriteSavedState();
					started = DateTime.MinValue;
					return VMVMState.vmVMState_Saved;
				});
		}

		public VMTask TurnOff()
		{
			return Begin("Turning off", new VMVMState[] { VMVMState.vmVMState_Running, VMVMState.vmVMState_Paused },
				new VMVMState[] { VMVMState.vmVMState_TurningOff, VMVMState.vmVMState_TurningOff },
				delegate(VMVMState previous)
				{
					started = DateTime.MinValue;
					return VMVMState.vmVMState_TurnedOff;
				});
		}

		public VMTask Reset()
		{
			return Begin("Resetting", new VMVMState[] { VMVMState.vmVMState_Running, VMVMState.vmVMState_Paused },
				new VMVMState[] { VMVMState.vmVMState_Running, VMVMState.vmVMState_Running },
				delegate(VMVMState previous)
				{
					started = DateTime.UtcNow;
					return VMVMState.vmVMState_Running;
				});
		}

		public VMTask ShutdownGuest()
		{
			return Begin("Shutting down the guest operating system of", new VMVMState[] { VMVMState.vmVMState_Running },
				new VMVMState[] { VMVMState.vmVMState_Running },
				delegate(VMVMState previous)
				{
					started = DateTime.MinValue;
					return VMVMState.vmVMState_TurnedOff;
				});
		}

		public VMTask MergeUndoDisks()
		{
			CheckUndoable();
			return Begin("Merging the undo disks of", new VMVMState[] { VMVMState.vmVMState_TurnedOff, VMVMState.vmVMState_Saved },
				new VMVMState[] { VMVMState.vmVMState_MergingDrives, VMVMState.vmVMState_MergingDrives },
				delegate(VMVMState previous)
				{
					foreach (HardDiskConnection disk in disks)
					{
						if (!System.IO.File.Exists(disk.Path + ".vud"))
							continue;
						if (System.IO.File.Exists(disk.Path))
							System.IO.File.SetLastWriteTimeUtc(disk.Path, DateTime.UtcNow);
						System.IO.File.Delete(disk.Path + ".vud");
					}
					return previous;
				});
		}

		public void Pause()
		{
			Change(VMVMState.vmVMState_Running, VMVMState.vmVMState_Paused, null);
		}

		public void Resume()
		{
			Change(VMVMState.vmVMState_Paused, VMVMState.vmVMState_Running, null);
		}

		public void DiscardSavedState()
		{
			Change(VMVMState.vmVMState_Saved, VMVMState.vmVMState_TurnedOff, delegate { DeleteFile(SavedStateFile); });
		}

		public void DiscardUndoDisks()
		{
			Change(VMVMState.vmVMState_TurnedOff, VMVMState.vmVMState_TurnedOff, delegate
			{
				CheckUndoable();
				foreach (HardDiskConnection disk in disks)
					DeleteFile(disk.Path + ".vud");
			});
		}

		void Change(VMVMState from, VMVMState to, System.Threading.ThreadStart action)
		{
			lock (ServerState.Sync)
			{
				CheckState(new VMVMState[] { from });
				if (action != null)
					action();
				state = to;
				Write();
			}
			if (from != to)
				ServerState.Notify(configID, name, to);
		}

		MachineTask Begin(string verb, VMVMState[] from, VMVMState[] during, MachineFinish finish)
		{
			MachineTask task;
			VMVMState previous, now;
			lock (ServerState.Sync)
			{
				CheckState(from);
				previous = state;
				now = during[Array.IndexOf(from, state)];
				task = new MachineTask(verb + " virtual machine \"" + name + "\"", 2000);
				task.Work = delegate { Finish(previous, finish); };
				state = now;
				try
				{
					Write();
				}
				catch (Exception)
				{
					state = previous;
					throw;
				}
				pending = task;
			}
			if (now != previous)
				ServerState.Notify(configID, name, now);
			task.Start();
			return task;
		}

		void Finish(VMVMState previous, MachineFinish finish)
		{
			VMVMState before, after;
			Exception error = null;
			lock (ServerState.Sync)
			{
				before = state;
				try
				{
					after = finish(previous);
				}
				catch (Exception e)
				{
					after = previous;
					error = e;
				}
				state = after;
				pending = null;
				Write();
			}
			if (after != before)
				ServerState.Notify(configID, name, after);
			if (error != null)
				throw error;
		}

		void CheckState(VMVMState[] allowed)
		{
			if (pending != null || Array.IndexOf(allowed, state) < 0)
				throw new InvalidOperationException("The operation is not allowed in the current state of virtual machine \"" + name + "\" (" + ServerState.ShortName(state, "vmVMState_") + (pending != null ? ", busy" : "") + ").");
		}

		void CheckUndoable()
		{
			if (!undoable)
				throw new InvalidOperationException("The operation is not allowed in the current state of virtual machine \"" + name + "\": it has no undo disks.");
		}

		string SavedStateFile
		{
			get { return Path.Combine(Folder, name + ".vsv"); }
		}

		void WriteSavedState()
		{
			WriteSmallXml(SavedStateFile, "savedState", "memory", memory.ToString());
		}

		static void WriteSmallXml(string path, string element, string attribute, string value)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement(element);
			root.SetAttribute(attribute, value);
			root.SetAttribute("created", XmlConvert.ToString(DateTime.UtcNow, XmlDateTimeSerializationMode.Utc));
			doc.AppendChild(root);
			ServerState.SaveXml(doc, path);
		}

		static void DeleteFile(string path)
		{
			if (System.IO.File.Exists(path))
				System.IO.File.Delete(path);
		}

		public static VirtualMachine Read(string file)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(file);
			XmlElement root = doc.DocumentElement;
			if (root.Name != "virtualMachine")
				throw new InvalidDataException(file + " is not a virtual machine configuration.");
			string folder = Path.GetDirectoryName(Path.GetFullPath(file));
			VirtualMachine machine = new VirtualMachine(Path.GetFullPath(file), ServerState.Attribute(root, "name", Path.GetFileNameWithoutExtension(file)));
			bool dirty = !root.HasAttribute("configID");
			if (!dirty)
				machine.configID = root.GetAttribute("configID");
			machine.memory = int.Parse(ServerState.Attribute(root, "memory", "128"));
			machine.undoable = XmlConvert.ToBoolean(ServerState.Attribute(root, "undoable", "false"));
			machine.undoAction = ServerState.ParseEnum<VMUndoAction>("vmUndoAction_", ServerState.Attribute(root, "undoAction", "Discard"));
			machine.state = ServerState.ParseEnum<VMVMState>("vmVMState_", ServerState.Attribute(root, "state", "TurnedOff"));
			if (root.HasAttribute("started"))
				machine.started = XmlConvert.ToDateTime(root.GetAttribute("started"), XmlDateTimeSerializationMode.Utc);
			XmlNode notes = root.SelectSingleNode("notes");
			if (notes != null)
				machine.notes = notes.InnerText;
			foreach (XmlElement element in root.SelectNodes("hardDisk"))
				machine.disks.Add(new HardDiskConnection(ServerState.FullPath(folder, element.GetAttribute("file")),
					ReadBus(element), ReadInt(element, "busNumber"), ReadInt(element, "device")));
			foreach (XmlElement element in root.SelectNodes("dvdDrive"))
			{
				DVDDrive drive = new DVDDrive(machine, ReadBus(element), ReadInt(element, "busNumber"), ReadInt(element, "device"));
				drive.Image = ServerState.FullPath(folder, element.GetAttribute("image"));
				drive.HostDrive = element.GetAttribute("hostDrive");
				machine.dvdDrives.Add(drive);
			}
			foreach (XmlElement element in root.SelectNodes("networkAdapter"))
				machine.adapters.Add(new NetworkAdapter(machine, element.GetAttribute("network")));
			dirty |= machine.Settle();
			if (dirty)
				machine.Write();
			return machine;
		}

		bool Settle()
		{
			VMVMState settled = state;
			switch (state)
			{
				case VMVMState.vmVMState_TurningOn:
				case VMVMState.vmVMState_Restoring:
					settled = VMVMState.vmVMState_Running;
					break;
				case VMVMState.vmVMState_Saving:
					WriteSavedState();
					settled = VMVMState.vmVMState_Saved;
					break;
				case VMVMState.vmVMState_TurningOff:
				case VMVMState.vmVMState_MergingDrives:
				case VMVMState.vmVMState_Invalid:
				case VMVMState.vmVMState_DeleteMachine:
					settled = VMVMState.vmVMState_TurnedOff;
					break;
			}
			if ((settled == VMVMState.vmVMState_Running || settled == VMVMState.vmVMState_Paused) && started == DateTime.MinValue)
				started = DateTime.UtcNow;
			if (settled == state)
				return false;
			state = settled;
			return true;
		}

		static VMDriveBusType ReadBus(XmlElement element)
		{
			return ServerState.ParseEnum<VMDriveBusType>("vmDriveBusType_", ServerState.Attribute(element, "bus", "IDE"));
		}

		static int ReadInt(XmlElement element, string attribute)
		{
			return int.Parse(ServerState.Attribute(element, attribute, "0"));
		}

		// Called with the lock held.
		public void Write()
		{
			XmlDocument doc = new XmlDocument();
			doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
			XmlElement root = doc.CreateElement("virtualMachine");
			doc.AppendChild(root);
			root.SetAttribute("name", name);
			root.SetAttribute("configID", configID);
			root.SetAttribute("memory", memory.ToString());
			root.SetAttribute("state", ServerState.ShortName(state, "vmVMState_"));
			root.SetAttribute("undoable", XmlConvert.ToString(undoable));
			root.SetAttribute("undoAction", ServerState.ShortName(undoAction, "vmUndoAction_"));
			if (started != DateTime.MinValue)
				root.SetAttribute("started", XmlConvert.ToString(started, XmlDateTimeSerializationMode.Utc));
			XmlElement element = doc.CreateElement("notes");
			element.InnerText = notes;
			root.AppendChild(element);
			foreach (HardDiskConnection disk in disks)
			{
				element = AddDevice(root, "hardDisk", disk.BusType, disk.BusNumber, disk.DeviceNumber);
				element.SetAttribute("file", disk.Path);
			}
			foreach (DVDDrive drive in dvdDrives)
			{
				element = AddDevice(root, "dvdDrive", drive.BusType, drive.BusNumber, drive.DeviceNumber);
				if (drive.Image != "")
					element.SetAttribute("image", drive.Image);
				if (drive.HostDrive != "")
					element.SetAttribute("hostDrive", drive.HostDrive);
			}
			foreach (NetworkAdapter adapter in adapters)
			{
				element = doc.CreateElement("networkAdapter");
				element.SetAttribute("network", adapter.Network);
				root.AppendChild(element);
			}
			Directory.CreateDirectory(Folder);
			ServerState.SaveXml(doc, file);
		}

		static XmlElement AddDevice(XmlElement root, string kind, VMDriveBusType busType, int busNumber, int deviceNumber)
		{
			XmlElement element = root.OwnerDocument.CreateElement(kind);
			element.SetAttribute("bus", ServerState.ShortName(busType, "vmDriveBusType_"));
			element.SetAttribute("busNumber", busNumber.ToString());
			element.SetAttribute("device", deviceNumber.ToString());
			root.AppendChild(element);
			return element;
		}

		/// <summary>
		/// These members throw NotImplementedException in this stub, whereas Virtual Server's
		/// VMVirtualMachine removes the given device, adds or removes a SCSI controller, and
		/// stores, returns or removes scripts and configuration values.
		/// </summary>
		public void RemoveHardDiskConnection(VMHardDiskConnection hardDiskConnection) { throw new NotImplementedException(); }
		public void RemoveDVDROMDrive(VMDVDDrive dvdDrive) { throw new NotImplementedException(); }
		public void RemoveNetworkAdapter(VMNetworkAdapter networkAdapter) { throw new NotImplementedException(); }
		public VMSCSIController AddSCSIController() { throw new NotImplementedException(); }
		public void RemoveSCSIController(VMSCSIController controller) { throw new NotImplementedException(); }
		public void AttachScriptToEvent(VMEventType inEventType, string inCommandLine) { throw new NotImplementedException(); }
		public void RemoveScriptFromEvent(VMEventType inEventType) { throw new NotImplementedException(); }
		public string FetchScriptByEvent(VMEventType inEventType) { throw new NotImplementedException(); }
		public void SetAccountNameAndPassword(string AccountName, string accountPassword) { throw new NotImplementedException(); }
		public object GetConfigurationValue(string configurationKey) { throw new NotImplementedException(); }
		public void SetConfigurationValue(string configurationKey, object configurationValue) { throw new NotImplementedException(); }
		public void RemoveConfigurationValue(string configurationKey) { throw new NotImplementedException(); }
		public object GetActivationValue(string activationKey) { throw new NotImplementedException(); }
		public void SetActivationValue(string activationKey, object activationValue) { throw new NotImplementedException(); }
		public void RemoveActivationValue(string activationKey) { throw new NotImplementedException(); }
	}
}
