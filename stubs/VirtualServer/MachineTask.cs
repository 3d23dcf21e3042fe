// Part of a stand-in for Microsoft Virtual Server 2005 (Windows COM host program, not available on Linux).
// A task: a long operation run on a background thread, listed by the server while it runs and shortly after.
using System;
using System.Threading;

namespace Microsoft.VirtualServer.Interop
{
	internal class MachineTask : VMTask
	{
		const int Steps = 10;
		const int KeptAfterCompletion = 3000;
		static int lastID;

		readonly int id;
		readonly string description;
		readonly int duration;
		readonly ManualResetEvent done = new ManualResetEvent(false);
		volatile int percent;
		volatile bool complete;
		volatile VMTaskResult result = VMTaskResult.vmTaskResult_InProgress;
		public ThreadStart Work;

		public MachineTask(string description, int duration)
		{
			id = Interlocked.Increment(ref lastID);
			this.description = description;
			this.duration = duration;
		}

		public int ID { get { return id; } }
		public string Description { get { return description; } }
		public int PercentCompleted { get { return percent; } }
		public bool IsComplete { get { return complete; } }
		public VMTaskResult Result { get { return result; } }
		/// <summary>
		/// No task in this stub can be cancelled: IsCancelable is always false and Cancel throws,
		/// unlike Virtual Server's cancelable tasks.
		/// </summary>
		public bool IsCancelable { get { return false; } }

		public void Start()
		{
			ServerState.AddTask(this);
			Thread thread = new Thread(Run);
			thread.IsBackground = true;
			thread.Name = "Virtual Server task " + id;
			thread.Start();
		}

		public void WaitForCompletion(int timeout)
		{
			done.WaitOne(timeout < 0 ? Timeout.Infinite : timeout, false);
		}

		public void Cancel() { throw new NotImplementedException(); }

		void Run()
		{
			for (int step = 1; step <= Steps; step++)
			{
				Thread.Sleep(duration / Steps);
				if (step < Steps)
					percent = step * 100 / Steps;
			}
			VMTaskResult outcome = VMTaskResult.vmTaskResult_Succeeded;
			try
			{
				if (Work != null)
					Work();
			}
			catch (Exception)
			{
				outcome = VMTaskResult.vmTaskResult_Failed;
			}
			result = outcome;
			percent = 100;
			complete = true;
			done.Set();
			Thread.Sleep(KeptAfterCompletion);
			ServerState.RemoveTask(this);
		}
	}
}
