using System;
using System.Diagnostics;
using System.Security.Principal;
using System.Web;
using System.Web.Security;
using Microsoft.VirtualServer.Interop;

namespace Hyper
{
	namespace TallaVel
	{
		/// <summary>
		/// A History Counter creates a graph of a certain attribute of a virtual machine (or a machine reported by Virtual Server)
		/// over time.
		/// </summary>
		public class MachineMemoryHistoryCounter: HistoryCounter
		{
			public MachineMemoryHistoryCounter(IVMVirtualServer Server,IVMVirtualMachine Machine,PerformanceCounter Counter):base(Server,Counter,Machine)
			{}
		
			public override int GetCurrentValue()
			{
				// This gives the percentage of the machine's memory. With 256 of 512 it gives 50,
				// so the counter must report the same unit as Machine.Memory.
				return Convert.ToInt32(Convert.ToDouble(Counter.NextValue())/Machine.Memory*100);
			}
		}

		public class MachineCPUHistoryCounter: HistoryCounter
		{
			public MachineCPUHistoryCounter(IVMVirtualServer Server,IVMVirtualMachine Machine):base(Server,null,Machine)
			{}

			public override void Record()
			{
				// The whole History array is replaced rather than added to, so its length follows
				// the machine's array and LastValueDate is not updated.
				Graph.History=Data.ObjectToIntArray(Machine.Accountant.CPUUtilizationHistory);
			}

		
		}

		public class MachineHeartBeatHistoryCounter: HistoryCounter
		{
			public MachineHeartBeatHistoryCounter(IVMVirtualServer Server,IVMVirtualMachine Machine):base(Server,null,Machine)
			{
				// Heartbeat percentage is shown as tubes instead of a line.
				Graph.Mode=GraphMode.X;
			}
		
			public override int GetCurrentValue()
			{
				int result;

				// -1 equals the graph's unset marker, so a stopped machine or a failed query
				// leaves a gap rather than a zero.
				if (Machine.State!=VMVMState.vmVMState_Running)
					return -1;

				try
				{
					result=Machine.GuestOS.HeartbeatPercentage;
				}
				catch
				{
					result=-1;
				}

				return result;
			}

		}

		public class DiffHistoryCounter: HistoryCounter
		{
			protected HistoryCounter A,B;

			/// <summary>
			/// No server or counter is needed, because the value comes only from the newest values
			/// of A and B.
			/// </summary>
			public DiffHistoryCounter(HistoryCounter A,HistoryCounter B) : base(null,null,null)
			{
				this.A=A;this.B=B;
			}

			public override int GetCurrentValue()
			{
				// These are the last values A and B already hold, so A and B should be recorded
				// before this counter to be current.
				int bA=A.Graph.LastValue();
				int bB=B.Graph.LastValue();
				
				// If either input is unset, the result is unset too.
				if (bA<0 || bB<0)
					return -1;

				// For example 70 and 30 give 40; a larger B gives 0.
				return Math.Max(bA-bB,0);
			}

		}

		public class DiffRemainHistoryCounter: HistoryCounter
		{
			protected HistoryCounter A,B;

			public DiffRemainHistoryCounter(HistoryCounter A,HistoryCounter B) : base(null,null,null)
			{
				this.A=A;this.B=B;
			}

			public override int GetCurrentValue()
			{
				int bA=A.Graph.LastValue();
				int bB=B.Graph.LastValue();
				
				if (bA<0 || bB<0)
					return -1;

				// This is what remains of 100 after both inputs. For example 30 and 45 give 25,
				// and a sum over 100 gives 0.
				return Math.Max(100-bA-bB,0);
			}
		}

		/// <summary>
		/// Task Slot is used with the Progress Window to report on machine addition (which involves shipping an entire file).  Normal tasks are usually reported through the machine display.
		/// <seealso cref="ProgressWindow"/>
		/// </summary>
		public class TaskSlot: Object
		{
			/// <summary>
			/// The name of the HA server.
			/// </summary>
			public string ServerName;
			/// <summary>
			/// The name of the machine being added.
			/// </summary>
			public string MachineName;
			/// <summary>
			/// The data-store ID for the new VM.
			/// </summary>
			public string ConfigID;
			/// <summary>
			/// The VM task that reports on the progress of the file transfer.
			/// </summary>
			public VMTask Task;

			/// <summary>
			/// Creates a Task Slot.  This doenst associate the task with the ProgressWindow, you have to do that manually.
			/// </summary>
			/// <param name="ServerName">The name of the HA server.</param>
			/// <param name="MachineName">The name of the machine being added.</param>
			/// <param name="ConfigID">The data-store ID for the new VM.</param>
			/// <param name="Task">The VM task that reports on the progress of the file transfer.</param>
			public TaskSlot(string ServerName,string MachineName,string ConfigID,VMTask Task)
			{
				this.ServerName=ServerName;
				this.MachineName=MachineName;
				this.ConfigID=ConfigID;
				this.Task=Task;
			}
		}


		/// <summary>
		/// A ServerEvent is used to report on events in the event logs on managed VS hosts.  It's the
		/// result of a call to GetServerEvents()
		/// <seealso cref="Data.GetServerEvents"/>
		/// <see cref="EventLog"/>
		/// </summary>
		public class ServerEvent: Object
		{
			/// <summary> The message's severity (critical, information, or error).
			/// </summary>
			public EventLogEntryType EntryType;
			/// <summary>
			///  The machine that generated the message.
			/// </summary>
			public string Host;
			/// <summary>
			///  The actual message.
			/// </summary>
			public string Message;

			/// <summary>
			/// Creates a Server Event.
			/// </summary>
			/// <param name="EntryType">The EventLogEntryType, used to create an icon.</param>
			/// <param name="Host">The host that generated the event.</param>
			/// <param name="Message">The message.</param>
			public ServerEvent(EventLogEntryType EntryType,string Host,string Message)
			{
				this.EntryType=EntryType;
				this.Host=Host;
				this.Message=Message;
			}
		}

	}



}
