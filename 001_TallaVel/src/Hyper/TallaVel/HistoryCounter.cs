using System;
using System.Diagnostics;

using Microsoft.VirtualServer.Interop;

namespace Hyper.TallaVel
{
	/// <summary class="type">
	/// Records a value of a server or of one of its machines once a second into a graph.
	/// </summary>
	public class HistoryCounter
	{
		public IVMVirtualServer         Server;
		public PerformanceCounter       Counter;
		public IVMVirtualMachine        Machine;
		public Graph                    Graph;

		/// <summary class="constructor">
		/// Constructor.
		/// </summary>
		/// <param name="Server">The server connection</param> 
		/// <param name="Counter">The performance counter read, may be null</param> 
		/// <param name="Machine">The virtual machine, may be null</param> 
		public HistoryCounter(IVMVirtualServer Server, PerformanceCounter Counter, IVMVirtualMachine Machine)
		{
			this.Server = Server;
			this.Counter = Counter;
			this.Machine = Machine;

			Graph = new Graph();
		}

		/// <summary class="method">
		/// Returns the current value of the counter.
		/// </summary>
		public virtual int GetCurrentValue()
		{
			// The sample is rounded to an int. A counter built with a null Counter must override
			// this or Record.
			return Convert.ToInt32(Counter.NextValue());
		}

		/// <summary class="method">
		/// Adds the current value to the graph.
		/// </summary>
		public virtual void Record()
		{
			// Each call adds one slot. Calling less than once a second repeats the previous value
			// through Graph.Shift.
			Graph.Add(GetCurrentValue());
		}
	}
}
