using System;
using System.Collections;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Threading;

using Microsoft.VirtualServer.Interop;

namespace Hyper.TallaVel
{
	/// <summary class="type">
	/// An open connection to a virtual server, with its performance counters, running tasks and last events.
	/// </summary>
	public class ServerConnection
	{
		public String                   Host;
		public VMVirtualServerClass     Connection;
		public StringCollection         IPAddresses = new StringCollection();
		public DateTime                 CheckDate = DateTime.MinValue;
		public Boolean                  WantRefresh = false;
		public ArrayList                Tasks = new ArrayList();
		public Hashtable                Counters = new Hashtable();
		public Boolean                  CountersReady = false;
		public ArrayList                LastEvents = new ArrayList();

		protected VMVirtualServerClass  Events;
		protected String                CounterMachine;
		protected ArrayList             RecordOrder = new ArrayList();
		protected Thread                Recorder;
		protected Boolean               Stopped = false;
		protected EventLog              ServerLog = null;
		protected Int32                 ServerLogCount = 0;
		protected Boolean               EventsChecked = false;


		/// <summary class="constructor">
		/// Constructor. Starts recording the counters and reading the server events.
		/// </summary>
		/// <param name="Host">The server name</param> 
		/// <param name="Connection">The virtual server object</param> 
		public ServerConnection(String Host, VMVirtualServerClass Connection)
		{
			this.Host = Host;
			this.Connection = Connection;

			// "." addresses this machine for PerformanceCounter and EventLog. It also enables the
			// counters below that can only be read locally.
			CounterMachine = IsLocal(Host) ? "." : Host;

			// Events stays null when server events are disabled, so Stop() then has nothing to
			// unsubscribe.
			if (Data.Settings.ServerEventsEnabled)
			{
				Events = Connection;
				Events.OnVMStateChange += new IVMVirtualServerEvents_OnVMStateChangeEventHandler(OnVMStateChange);
			}

			Recorder = new Thread(new ThreadStart(Recorder_DoWork));
			// A background thread, so it does not keep the process alive at shutdown.
			Recorder.IsBackground = true;
			Recorder.Start();
		}


		/// <summary class="method">
		/// True when the host name is this machine's.
		/// </summary>
		public static Boolean IsLocal(String Host)
		{
			// Only these exact names count as local. An IP address or a fully qualified name is
			// treated as a remote host.
			return Host.Equals("localhost", StringComparison.OrdinalIgnoreCase) || Host.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase);
		}


		/// <summary class="method">
		/// Stops recording and listening to the server.
		/// </summary>
		public void Stop()
		{
			// The recorder loop sees this on its next check, after its current pass and up to one
			// second of sleep.
			Stopped = true;

			if (Events != null)
			{
				// Event removal matches by target and method, so this new delegate removes the one
				// added in the constructor.
				Events.OnVMStateChange -= new IVMVirtualServerEvents_OnVMStateChangeEventHandler(OnVMStateChange);
				Events = null;
			}
		}


		private void OnVMStateChange(String virtualMachineConfig, VMVMState virtualMachineState)
		{
			if (Connection == null)
				return;

			Data.PushCommandOnce(new WorkerCommand(WorkerCommandCode.UpdateMachineState, Host, virtualMachineConfig, Data.MachineStateToString(virtualMachineState)), true);
		}


		private void Recorder_DoWork()
		{
			// Log.ThreadNames is shared by all threads, so it is locked while this thread's name
			// is set.
			lock (Log.ThreadNames)
			{
				Log.ThreadNames[Thread.CurrentThread] = "Counters_" + Host;
			}

			Log.Add("counters started");

			CreateServerCounters();

			while (!Stopped && Connection != null)
			{
				try
				{
					// The flag is cleared before the rebuild, so a request made during the rebuild
					// is still served on the next pass.
					if (WantRefresh || !CountersReady)
					{
						WantRefresh = false;
						CreateMachineCounters();
					}

					foreach (HistoryCounter Counter in RecordOrder)
					{
						try
						{
							// Each counter has its own catch, so one failing source does not stop
							// the others from being recorded.
							Counter.Record();
						}
						catch (Exception e)
						{
							Log.Add("ERROR: can't record counter: " + e.Message, 7);
						}
					}

					// Set after the first full pass even when some counters failed.
					CountersReady = true;

					Data.UpdateServerTasks(this);

					ReadEvents();
				}
				catch (Exception e)
				{
					Log.Add("ERROR: " + e.Message);
				}

				// The loop also sleeps after an error, so a failing server is retried every second
				// instead of ending the thread.
				Thread.Sleep(1000);
			}

			// Called again here so the event subscription is also removed when the loop ended
			// because Connection became null.
			Stop();

			Log.Add("counters stopped");
		}


		private void AddCounter(Hashtable NewCounters, String Name, HistoryCounter Counter)
		{
			// The indexer replaces an earlier counter with the same name.
			NewCounters[Name] = Counter;
			Log.Add("counter " + Name + " added for " + Host, 7);
		}


		private void SetCounters(Hashtable NewCounters, String Prefix)
		{
			lock (Data.Servers)
			{
				ArrayList Remove = new ArrayList();
				foreach (DictionaryEntry Entry in Counters)
				{
					// An empty prefix matches every key, so CreateServerCounters replaces all
					// counters, machine counters included. "VM_" replaces only the machine
					// counters.
					if (Entry.Key.ToString().StartsWith(Prefix))
						Remove.Add(Entry.Key);
				}

				foreach (String Name in Remove)
				{
					RecordOrder.Remove(Counters[Name]);
					Counters.Remove(Name);
				}

				foreach (DictionaryEntry Entry in NewCounters)
				{
					Counters[Entry.Key] = Entry.Value;
				}

				// Differences are recorded after the counters they read
				ArrayList Diffs = new ArrayList();
				foreach (HistoryCounter Counter in NewCounters.Values)
				{
					// Plain counters are inserted at the front, ahead of any older differences,
					// and the new differences are appended.
					if (Counter is DiffHistoryCounter)
						Diffs.Add(Counter);
					else
						RecordOrder.Insert(0, Counter);
				}
				RecordOrder.AddRange(Diffs);
			}
		}


		/// <summary class="method">
		/// Creates the counters of the host: processor, memory and, when the host is this machine, the
		/// Virtual Server process and the drives. A counter that has no source on the host is left out.
		/// </summary>
		private void CreateServerCounters()
		{
			Hashtable NewCounters = new Hashtable();

			try
			{
				AddCounter(NewCounters, "CPU", new HistoryCounter(Connection, new PerformanceCounter("Processor", "% Processor Time", "_Total", CounterMachine), null));

				// The total is read once, when the counters are created. Remain true turns
				// available memory into used memory: 2 GB free of 8 GB gives 100 - 25 = 75.
				float TotalMemory = new PerformanceCounter("Mono Memory", "Total Physical Memory", "", CounterMachine).RawValue;
				AddCounter(NewCounters, "Memory", new PercentHistoryCounter(Connection, new PerformanceCounter("Mono Memory", "Available Physical Memory", "", CounterMachine), TotalMemory, true));

				// The Virtual Server this connection reaches runs in this process
				if (CounterMachine == ".")
				{
					String Prefix = Process.GetCurrentProcess().Id + "/";
					foreach (String Instance in new PerformanceCounterCategory("Process").GetInstanceNames())
					{
						if (Instance.StartsWith(Prefix))
						{
							// Process CPU time adds up across processors, so the total is 100 per
							// processor. With 4 processors, a raw 200 gives 200 * 100 / 400 = 50.
							AddCounter(NewCounters, "VSCPU", new PercentHistoryCounter(Connection, new PerformanceCounter("Process", "% Processor Time", Instance), 100 * Environment.ProcessorCount, false));
							AddCounter(NewCounters, "VSMemory", new PercentHistoryCounter(Connection, new PerformanceCounter("Process", "Working Set", Instance), TotalMemory, false));
							// The differences read the CPU and Memory counters added above. If
							// creating one of those threw, the catch below has already skipped
							// these lines.
							AddCounter(NewCounters, "OtherCPU", new DiffHistoryCounter(NewCounters["CPU"] as HistoryCounter, NewCounters["VSCPU"] as HistoryCounter));
							AddCounter(NewCounters, "OtherMemory", new DiffHistoryCounter(NewCounters["Memory"] as HistoryCounter, NewCounters["VSMemory"] as HistoryCounter));
						}
					}
				}
			}
			catch (Exception e)
			{
				// Counters added before the failure are kept; the ones after it are left out.
				Log.Add("ERROR: performance counters of " + Host + " not available: " + e.Message);
			}

			// Free space and file sizes are read from this machine's file system
			if (CounterMachine == ".")
			{
				try
				{
					// The string form of each drive becomes the key "HDD_" + drive, the same key
					// Drive.aspx builds to find the counter.
					foreach (Object Drive in (Object[]) Connection.HostInfo.HostDrives)
					{
						AddCounter(NewCounters, "HDD_" + Drive, new HDDHistoryCounter(Connection, Drive.ToString()));
					}
				}
				catch (Exception e)
				{
					Log.Add("ERROR: drives of " + Host + " not available: " + e.Message);
				}
			}

			// The empty prefix replaces every existing counter.
			SetCounters(NewCounters, "");
		}


		/// <summary class="method">
		/// Creates the counters of the server's virtual machines again.
		/// </summary>
		private void CreateMachineCounters()
		{
			Hashtable NewCounters = new Hashtable();

			foreach (IVMVirtualMachine Machine in Connection.VirtualMachines)
			{
				// Each machine gets two counters, keyed "VM_<ConfigID>_CPU" and
				// "VM_<ConfigID>_HB".
				AddCounter(NewCounters, "VM_" + Machine.ConfigID + "_CPU", new MachineCPUHistoryCounter(Connection, Machine));
				AddCounter(NewCounters, "VM_" + Machine.ConfigID + "_HB", new MachineHeartBeatHistoryCounter(Connection, Machine));
			}

			SetCounters(NewCounters, "VM_");
		}


		/// <summary class="method">
		/// Reads the new entries of the host's Virtual Server event log.
		/// </summary>
		private void ReadEvents()
		{
			// Entries already written when the connection opened are not news
			Boolean Initial = !EventsChecked;
			EventsChecked = true;

			if (ServerLog == null)
			{
				// ServerLog stays null, so the check repeats on every pass. EventsChecked is
				// already set, so entries in a log that appears later are handled as new.
				if (!EventLog.Exists("Virtual Server", CounterMachine))
					return;

				ServerLog = new EventLog("Virtual Server", CounterMachine);
			}

			EventLogEntryCollection Entries = ServerLog.Entries;
			int Count = Entries.Count;

			// Starts at the first unread entry, but never more than RememberServerEvents from the
			// end. With 500 entries, 100 remembered and none read, it starts at 400.
			for (int i = Math.Max(ServerLogCount, Count - Data.RememberServerEvents); i < Count; i++)
			{
				EventLogEntry Entry = Entries[i];

				lock (Data.Servers)
				{
					LastEvents.Add(new EventEntry(Entry));
					// Keeps only the newest RememberServerEvents entries and drops the oldest
					// first.
					if (LastEvents.Count > Data.RememberServerEvents)
						LastEvents.RemoveAt(0);
				}

				// The first pass only fills LastEvents and pushes no commands.
				if (!Initial)
					Data.PushCommand(new WorkerCommand(WorkerCommandCode.HandleServerEvent, new ServerEvent(Entry.EntryType, Host, Entry.Message)));
			}

			ServerLogCount = Count;
		}
	}


	/// <summary class="type">
	/// A counter shown as a percentage of a total (or of what remains of it).
	/// </summary>
	internal class PercentHistoryCounter : HistoryCounter
	{
		protected Single                Total;
		protected Boolean               Remain;

		/// <summary>
		/// Total is the value that counts as 100 percent. With Remain true, the counter reports 100
		/// minus the percentage. It has no second counter for display.
		/// </summary>
		public PercentHistoryCounter(IVMVirtualServer Server, PerformanceCounter Counter, Single Total, Boolean Remain) : base(Server, Counter, null)
		{
			this.Total = Total;
			this.Remain = Remain;
		}

		public override int GetCurrentValue()
		{
			// A Total of 0 gives infinity or NaN, and Convert.ToInt32 then throws
			// OverflowException. Otherwise the value is rounded half to even, so 62.5 becomes 62.
			Single Percent = Counter.NextValue() * 100 / Total;

			return Convert.ToInt32(Remain ? 100 - Percent : Percent);
		}
	}
}
