// Part of a stand-in for Microsoft Virtual Server 2005 (Windows COM host program, not available on Linux).
// The server object TallaVel connects to; every instance in the process works on the one shared server state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using System.Xml;

namespace Microsoft.VirtualServer.Interop
{
	public class VMVirtualServerClass : IVMVirtualServer, IVMVirtualServerEvents_Event
	{
		internal const string InternalNetworkName = "Internal Network";

		/// <summary>
		/// This is a fixed string, where Virtual Server reports the version actually installed.
		/// </summary>
		public string Version { get { return "1.1 (TallaVel stand-in for Microsoft Virtual Server 2005)"; } }
		public VMHostInfo HostInfo { get { return new HostInfo(); } }
		public IVMVirtualMachineCollection VirtualMachines { get { lock (ServerState.Sync) { return new VirtualMachineCollection(ServerState.Machines.ToArray()); } } }

		public IVMVirtualNetworkCollection VirtualNetworks
		{
			get
			{
				List<VMVirtualNetwork> networks = new List<VMVirtualNetwork>();
				networks.Add(new VirtualNetwork(InternalNetworkName));
				foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
					if (adapter.OperationalStatus == OperationalStatus.Up && adapter.NetworkInterfaceType != NetworkInterfaceType.Loopback)
						networks.Add(new VirtualNetwork("External Network (" + adapter.Name + ")"));
				return new VirtualNetworkCollection(networks.ToArray());
			}
		}

		public IVMTaskCollection Tasks { get { return new TaskCollection(ServerState.Tasks); } }
		/// <summary>
		/// The default path comes from the stub's shared folder and cannot be changed: the setter
		/// throws, unlike Virtual Server's writable property.
		/// </summary>
		public string DefaultVMConfigurationPath { get { return ServerState.Folder + Path.DirectorySeparatorChar; } set { throw new NotImplementedException(); } }
		public bool VSScriptsEnabled { get { return ServerState.VSScriptsEnabled; } set { ServerState.VSScriptsEnabled = value; } }
		public bool VMScriptsEnabled { get { return ServerState.VMScriptsEnabled; } set { ServerState.VMScriptsEnabled = value; } }
		public bool VMRCEnabled { get { return ServerState.VMRCEnabled; } set { ServerState.VMRCEnabled = value; } }

		public event IVMVirtualServerEvents_OnVMStateChangeEventHandler OnVMStateChange
		{
			add { ServerState.AddStateHandler(value); }
			remove { ServerState.RemoveStateHandler(value); }
		}

		void IVMVirtualServerEvents_Event.add_OnVMStateChange(IVMVirtualServerEvents_OnVMStateChangeEventHandler handler)
		{
			OnVMStateChange += handler;
		}

		void IVMVirtualServerEvents_Event.remove_OnVMStateChange(IVMVirtualServerEvents_OnVMStateChangeEventHandler handler)
		{
			OnVMStateChange -= handler;
		}

		public void AttachScriptToEvent(VMEventType inEventType, string inCommandLine)
		{
			ServerState.SetScript(inEventType, inCommandLine);
		}

		public void RemoveScriptFromEvent(VMEventType inEventType)
		{
			ServerState.SetScript(inEventType, null);
		}

		public string FetchScriptByEvent(VMEventType inEventType)
		{
			return ServerState.GetScript(inEventType);
		}

		public VMVirtualMachine CreateVirtualMachine(string configurationName, string configurationPath)
		{
			if (string.IsNullOrEmpty(configurationName))
				throw new ArgumentException("A configuration name is required.", "configurationName");
			string name, file;
			string folder = ServerState.Folder;
			if (!string.IsNullOrEmpty(configurationPath))
			{
				name = WithoutVmc(Path.GetFileName(configurationName));
				file = Path.Combine(ServerState.FullPath(folder, configurationPath), name + ".vmc");
			}
			else
			{
				file = ServerState.FullPath(folder, configurationName);
				name = WithoutVmc(Path.GetFileName(file));
				if (Path.GetFileName(configurationName) == configurationName)
					file = Path.Combine(Path.Combine(folder, name), name);
				file = WithoutVmc(file) + ".vmc";
			}
			if (name.Length == 0)
				throw new ArgumentException("The configuration name \"" + configurationName + "\" names no machine.", "configurationName");
			lock (ServerState.Sync)
			{
				if (ServerState.FindMachine(name) != null)
					throw new InvalidOperationException("A virtual machine named \"" + name + "\" is already registered.");
				if (File.Exists(file))
					throw new IOException("The configuration file \"" + file + "\" already exists.");
				VirtualMachine machine = new VirtualMachine(file, name);
				machine.Write();
				ServerState.Register(machine);
				return machine;
			}
		}

		static string WithoutVmc(string path)
		{
			return path.EndsWith(".vmc", StringComparison.OrdinalIgnoreCase) ? path.Substring(0, path.Length - 4) : path;
		}

		/// <summary>
		/// Unlike Virtual Server, which writes a VHD image file, this stub writes only a small XML
		/// description of the disk that records its maximum size in megabytes.
		/// </summary>
		public VMTask CreateDynamicVirtualHardDisk(string imagePath, int size)
		{
			if (string.IsNullOrEmpty(imagePath))
				throw new ArgumentException("An image path is required.", "imagePath");
			if (size <= 0)
				throw new ArgumentOutOfRangeException("size", "The size must be a positive number of megabytes.");
			string file = ServerState.FullPath(ServerState.Folder, imagePath);
			if (File.Exists(file))
				throw new IOException("The file \"" + file + "\" already exists.");
			MachineTask task = new MachineTask("Creating the dynamically expanding virtual hard disk \"" + file + "\"", 1000);
			task.Work = delegate
			{
				Directory.CreateDirectory(Path.GetDirectoryName(file));
				XmlDocument doc = new XmlDocument();
				XmlElement root = doc.CreateElement("virtualHardDisk");
				root.SetAttribute("type", "dynamic");
				root.SetAttribute("maximumSizeMB", size.ToString());
				root.SetAttribute("created", XmlConvert.ToString(DateTime.UtcNow, XmlDateTimeSerializationMode.Utc));
				doc.AppendChild(root);
				using (FileStream stream = new FileStream(file, FileMode.CreateNew))
					ServerState.WriteXml(doc, stream);
			};
			task.Start();
			return task;
		}

		public uint QueryLocale(string inLanguage) { throw new NotImplementedException(); }
		/// <summary>
		/// This and the remaining members throw NotImplementedException in this stub. Finding,
		/// deleting, registering or unregistering machines and networks, creating other kinds of
		/// disk and reading configuration values therefore all fail, where Virtual Server would
		/// carry them out.
		/// </summary>
		public VMVirtualMachine FindVirtualMachine(string configurationName) { throw new NotImplementedException(); }
		public void DeleteVirtualMachine(VMVirtualMachine VirtualMachine) { throw new NotImplementedException(); }
		public VMVirtualMachine RegisterVirtualMachine(string configurationName, string configurationPath) { throw new NotImplementedException(); }
		public void UnregisterVirtualMachine(VMVirtualMachine VirtualMachine) { throw new NotImplementedException(); }
		public VMVirtualNetwork FindVirtualNetwork(string virtualNetworkName) { throw new NotImplementedException(); }
		public VMVirtualNetwork CreateVirtualNetwork(string virtualNetworkName, string virtualNetworkPath) { throw new NotImplementedException(); }
		public void DeleteVirtualNetwork(VMVirtualNetwork virtualNetwork) { throw new NotImplementedException(); }
		public VMVirtualNetwork RegisterVirtualNetwork(string configurationName, string configurationPath) { throw new NotImplementedException(); }
		public void UnregisterVirtualNetwork(VMVirtualNetwork virtualNetwork) { throw new NotImplementedException(); }
		public VMTask CreateFixedVirtualHardDisk(string imagePath, int size) { throw new NotImplementedException(); }
		public VMTask CreateDifferencingVirtualHardDisk(string imagePath, string parentPath) { throw new NotImplementedException(); }
		public VMTask CreateHostDriveVirtualHardDisk(string imagePath, string HostDriveIdentifier, bool reserved) { throw new NotImplementedException(); }
		public VMHardDisk GetHardDisk(string imagePath) { throw new NotImplementedException(); }
		public void CreateFloppyDiskImage(string imagePath, VMFloppyDiskImageType imageType) { throw new NotImplementedException(); }
		public VMFloppyDiskImageType GetFloppyDiskImageType(string imagePath) { throw new NotImplementedException(); }
		public object GetConfigurationValue(string preferenceKey) { throw new NotImplementedException(); }
		public void SetConfigurationValue(string preferenceKey, object preferenceValue) { throw new NotImplementedException(); }
		public void RemoveConfigurationValue(string preferenceKey) { throw new NotImplementedException(); }
		public string VMRCCreateEncryptionCertificateRequest(string distinguishedName, int keyLength) { throw new NotImplementedException(); }
		public object GetHardDiskFiles(object inAdditionalSearchPaths) { throw new NotImplementedException(); }
		public object GetVirtualMachineFiles(object inAdditionalSearchPaths, bool inExcludedRegisteredVMs) { throw new NotImplementedException(); }
		public object GetVirtualNetworkFiles(object inAdditionalSearchPaths, bool inExcludedRegisteredVNs) { throw new NotImplementedException(); }
		public object GetFloppyDiskFiles(object inAdditionalSearchPaths) { throw new NotImplementedException(); }
		public object GetDVDFiles(object inAdditionalSearchPaths) { throw new NotImplementedException(); }
		/// <summary>
		/// Subscribing to these events throws here, while Virtual Server accepts the handlers; in
		/// this stub only OnVMStateChange can be subscribed.
		/// </summary>
		void IVMVirtualServerEvents_Event.add_OnServiceEvent(IVMVirtualServerEvents_OnServiceEventEventHandler handler) { throw new NotImplementedException(); }
		void IVMVirtualServerEvents_Event.remove_OnServiceEvent(IVMVirtualServerEvents_OnServiceEventEventHandler handler) { throw new NotImplementedException(); }
		void IVMVirtualServerEvents_Event.add_OnEventLogged(IVMVirtualServerEvents_OnEventLoggedEventHandler handler) { throw new NotImplementedException(); }
		void IVMVirtualServerEvents_Event.remove_OnEventLogged(IVMVirtualServerEvents_OnEventLoggedEventHandler handler) { throw new NotImplementedException(); }
		void IVMVirtualServerEvents_Event.add_OnHeartbeatStopped(IVMVirtualServerEvents_OnHeartbeatStoppedEventHandler handler) { throw new NotImplementedException(); }
		void IVMVirtualServerEvents_Event.remove_OnHeartbeatStopped(IVMVirtualServerEvents_OnHeartbeatStoppedEventHandler handler) { throw new NotImplementedException(); }
	}
}
