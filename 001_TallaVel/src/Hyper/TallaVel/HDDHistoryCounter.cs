using System;
using System.Drawing;
using System.IO;

using Microsoft.VirtualServer.Interop;

namespace Hyper.TallaVel
{
	/// <summary class="type">
	/// Space of a drive of this machine, the host: Graph holds the megabytes used by other files,
	/// MachineGraph the megabytes used by the files of the server's virtual machines.
	/// </summary>
	public class HDDHistoryCounter : HistoryCounter
	{
		public String                   HostDrive;
		public Int32                    DriveSize;
		public Graph                    MachineGraph;

		/// <summary class="constructor">
		/// Constructor.
		/// </summary>
		/// <param name="Server">The server connection</param> 
		/// <param name="HostDrive">The host drive identifier</param> 
		public HDDHistoryCounter(IVMVirtualServer Server, String HostDrive) : base(Server, null, null)
		{
			this.HostDrive = HostDrive;
			MachineGraph = new Graph();
		}

		/// <summary class="method">
		/// Adds the current space usage to the graphs.
		/// </summary>
		public override void Record()
		{
			// DriveSize is subtracted from megabyte figures below, so it is taken as megabytes.
			DriveSize = Server.HostInfo.GetHostDriveSize(HostDrive);

			long machineBytes = 0;
			foreach (IVMVirtualMachine VM in Server.VirtualMachines)
			{
				machineBytes += FileSize(VM.File);
				foreach (IVMHardDiskConnection Connection in VM.HardDiskConnections)
				{
					machineBytes += FileSize(Connection.HardDisk.File);
				}
			}

			// Integer division truncates, so 1.5 MB counts as 1.
			int machines = (int) (machineBytes / (1024 * 1024));
			int free = (int) (new DriveInfo(HostDrive).AvailableFreeSpace / (1024 * 1024));

			MachineGraph.Add(machines);
			// Other use is derived as size minus free minus machine files. It is floored at 0 so a
			// mismatch between sources never gives a negative value.
			Graph.Add(Math.Max(DriveSize - free - machines, 0));
		}

		private long FileSize(String FileName)
		{
			// Only files whose path starts with this drive string count; a missing file counts as
			// 0.
			if (FileName.StartsWith(HostDrive) && File.Exists(FileName))
				return new FileInfo(FileName).Length;

			return 0;
		}

		/// <summary class="method">
		/// Draws the drive as a stacked bar, bottom up: machine files, other files, free space.
		/// </summary>
		internal Bitmap GetBitmap()
		{
			Bitmap outputBitmap = new Bitmap(Data.StackChartWidth, Data.StackChartHeight);
			Graphics outputGraphics = Graphics.FromImage(outputBitmap);

			outputGraphics.Clear(Color.FromArgb(220, 220, 220));

			// A zero size leaves only the grey background and avoids dividing by zero.
			if (DriveSize > 0)
			{
				// LastValue may be -1, hence the floor at 0. For a height of 100 and a size of
				// 200000, 50000 MB gives 25 pixels.
				int machines = Convert.ToInt32((double) Data.StackChartHeight * Math.Max(MachineGraph.LastValue(), 0) / DriveSize);
				int other = Convert.ToInt32((double) Data.StackChartHeight * Math.Max(Graph.LastValue(), 0) / DriveSize);

				outputGraphics.FillRectangle(new SolidBrush(Color.FromArgb(0, 160, 0)), 0, 0, Data.StackChartWidth, machines);
				// The other-files bar starts where the machine bar ends; what remains shows the
				// background as free space.
				outputGraphics.FillRectangle(new SolidBrush(Color.FromArgb(35, 38, 53)), 0, machines, Data.StackChartWidth, other);
			}

			return outputBitmap;
		}
	}
}
