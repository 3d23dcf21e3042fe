// Part of a stand-in for Microsoft Virtual Server 2005 (Windows COM host program, not available on Linux).
// The server state shared by every connection in the process: configuration folder, settings (Options.xml),
// registered machines, running tasks, state change events and the "Virtual Server" event log.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;

namespace Microsoft.VirtualServer.Interop
{
	internal static class ServerState
	{
		public const string LogName = "Virtual Server";
		public const string OptionsFileName = "Options.xml";
		public static readonly object Sync = new object();
		static readonly object logSync = new object();

		static bool loaded;
		static string folder;
		static bool vmrcEnabled, vsScriptsEnabled, vmScriptsEnabled;
		static readonly Dictionary<VMEventType, string> scripts = new Dictionary<VMEventType, string>();
		static readonly List<string> outsideFiles = new List<string>();
		static readonly List<VirtualMachine> machines = new List<VirtualMachine>();
		static readonly List<MachineTask> tasks = new List<MachineTask>();
		static IVMVirtualServerEvents_OnVMStateChangeEventHandler stateChanged;

		public static string Folder { get { lock (Sync) { Load(); return folder; } } }
		public static List<VirtualMachine> Machines { get { Load(); return machines; } }

		public static bool VMRCEnabled
		{
			get { lock (Sync) { Load(); return vmrcEnabled; } }
			set { lock (Sync) { Load(); vmrcEnabled = value; WriteOptions(); } }
		}

		public static bool VSScriptsEnabled
		{
			get { lock (Sync) { Load(); return vsScriptsEnabled; } }
			set { lock (Sync) { Load(); vsScriptsEnabled = value; WriteOptions(); } }
		}

		public static bool VMScriptsEnabled
		{
			get { lock (Sync) { Load(); return vmScriptsEnabled; } }
			set { lock (Sync) { Load(); vmScriptsEnabled = value; WriteOptions(); } }
		}

		public static void SetScript(VMEventType eventType, string commandLine)
		{
			lock (Sync)
			{
				Load();
				if (string.IsNullOrEmpty(commandLine))
					scripts.Remove(eventType);
				else
					scripts[eventType] = commandLine;
				WriteOptions();
			}
		}

		public static string GetScript(VMEventType eventType)
		{
			lock (Sync)
			{
				Load();
				string commandLine;
				return scripts.TryGetValue(eventType, out commandLine) ? commandLine : "";
			}
		}

		public static VirtualMachine FindMachine(string name)
		{
			foreach (VirtualMachine machine in Machines)
				if (string.Equals(machine.Name, name, StringComparison.OrdinalIgnoreCase))
					return machine;
			return null;
		}

		public static void Register(VirtualMachine machine)
		{
			Machines.Add(machine);
			if (!IsInFolder(machine.File))
			{
				outsideFiles.Add(machine.File);
				WriteOptions();
			}
		}

		public static VMTask[] Tasks { get { lock (Sync) { return tasks.ToArray(); } } }

		public static void AddTask(MachineTask task)
		{
			lock (Sync) { tasks.Add(task); }
		}

		public static void RemoveTask(MachineTask task)
		{
			lock (Sync) { tasks.Remove(task); }
		}

		public static void AddStateHandler(IVMVirtualServerEvents_OnVMStateChangeEventHandler handler)
		{
			lock (Sync) { stateChanged += handler; }
		}

		public static void RemoveStateHandler(IVMVirtualServerEvents_OnVMStateChangeEventHandler handler)
		{
			lock (Sync) { stateChanged -= handler; }
		}

		// Called outside the lock once a machine's state has changed.
		public static void Notify(string configID, string name, VMVMState state)
		{
			IVMVirtualServerEvents_OnVMStateChangeEventHandler handlers;
			lock (Sync) { handlers = stateChanged; }
			if (handlers != null)
			{
				foreach (IVMVirtualServerEvents_OnVMStateChangeEventHandler handler in handlers.GetInvocationList())
				{
					try
					{
						handler(configID, state);
					}
					catch (Exception)
					{
					}
				}
			}
			WriteLog("Virtual machine \"" + name + "\" changed state to " + ShortName(state, "vmVMState_") + ".");
		}

		static void WriteLog(string message)
		{
			lock (logSync)
			{
				try
				{
					if (!EventLog.SourceExists(LogName))
						EventLog.CreateEventSource(LogName, LogName);
					EventLog.WriteEntry(LogName, message, EventLogEntryType.Information);
				}
				catch (Exception)
				{
				}
			}
		}

		static void Load()
		{
			lock (Sync)
			{
				if (loaded)
					return;
				string path = Environment.GetEnvironmentVariable("VIRTUAL_SERVER_PATH");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Virtual Server");
				folder = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
				if (folder.Length == 0)
					folder = Path.DirectorySeparatorChar.ToString();
				Directory.CreateDirectory(folder);
				loaded = true;
				ReadOptions();
				List<string> files = new List<string>(Directory.GetFiles(folder, "*.vmc", SearchOption.AllDirectories));
				files.Sort(StringComparer.Ordinal);
				files.AddRange(outsideFiles);
				foreach (string file in files)
				{
					if (!string.Equals(Path.GetExtension(file), ".vmc", StringComparison.OrdinalIgnoreCase) || !File.Exists(file))
						continue;
					try
					{
						VirtualMachine machine = VirtualMachine.Read(file);
						if (FindMachine(machine.Name) == null)
							machines.Add(machine);
					}
					catch (Exception)
					{
					}
				}
			}
		}

		static bool IsInFolder(string file)
		{
			return Path.GetFullPath(file).StartsWith(folder + Path.DirectorySeparatorChar, StringComparison.Ordinal);
		}

		static void ReadOptions()
		{
			string file = Path.Combine(folder, OptionsFileName);
			if (!File.Exists(file))
				return;
			XmlDocument doc = new XmlDocument();
			doc.Load(file);
			XmlElement root = doc.DocumentElement;
			vmrcEnabled = XmlConvert.ToBoolean(Attribute(root, "vmrcEnabled", "false"));
			vsScriptsEnabled = XmlConvert.ToBoolean(Attribute(root, "vsScriptsEnabled", "false"));
			vmScriptsEnabled = XmlConvert.ToBoolean(Attribute(root, "vmScriptsEnabled", "false"));
			foreach (XmlElement element in root.SelectNodes("script"))
				scripts[ParseEnum<VMEventType>("vmEvent_", element.GetAttribute("event"))] = element.InnerText;
			foreach (XmlElement element in root.SelectNodes("registeredMachine"))
				outsideFiles.Add(element.GetAttribute("file"));
		}

		static void WriteOptions()
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("virtualServer");
			doc.AppendChild(root);
			root.SetAttribute("vmrcEnabled", XmlConvert.ToString(vmrcEnabled));
			root.SetAttribute("vsScriptsEnabled", XmlConvert.ToString(vsScriptsEnabled));
			root.SetAttribute("vmScriptsEnabled", XmlConvert.ToString(vmScriptsEnabled));
			foreach (KeyValuePair<VMEventType, string> script in scripts)
			{
				XmlElement element = doc.CreateElement("script");
				element.SetAttribute("event", ShortName(script.Key, "vmEvent_"));
				element.InnerText = script.Value;
				root.AppendChild(element);
			}
			foreach (string file in outsideFiles)
			{
				XmlElement element = doc.CreateElement("registeredMachine");
				element.SetAttribute("file", file);
				root.AppendChild(element);
			}
			SaveXml(doc, Path.Combine(folder, OptionsFileName));
		}

		public static void WriteXml(XmlDocument doc, Stream stream)
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			settings.IndentChars = "\t";
			settings.NewLineHandling = NewLineHandling.Entitize;
			settings.Encoding = new UTF8Encoding(false);
			using (XmlWriter writer = XmlWriter.Create(stream, settings))
				doc.Save(writer);
		}

		public static void SaveXml(XmlDocument doc, string file)
		{
			string temp = file + ".tmp";
			using (FileStream stream = new FileStream(temp, FileMode.Create))
				WriteXml(doc, stream);
			if (File.Exists(file))
				File.Replace(temp, file, null);
			else
				File.Move(temp, file);
		}

		public static string Attribute(XmlElement element, string name, string fallback)
		{
			return element.HasAttribute(name) ? element.GetAttribute(name) : fallback;
		}

		public static T ParseEnum<T>(string prefix, string text)
		{
			text = text.Trim();
			if (text.Length > 0 && !char.IsDigit(text[0]) && text[0] != '-' && !text.StartsWith(prefix))
				text = prefix + text;
			return (T) Enum.Parse(typeof(T), text, true);
		}

		public static string ShortName(object value, string prefix)
		{
			string text = value.ToString();
			return text.StartsWith(prefix) ? text.Substring(prefix.Length) : text;
		}

		public static string FullPath(string baseFolder, string path)
		{
			return string.IsNullOrEmpty(path) ? "" : Path.GetFullPath(Path.Combine(baseFolder, path));
		}
	}
}
