// Part of a stand-in for Microsoft Virtual Server 2005 (Windows COM host program, not available on Linux).
// A machine's accountant (uptime, CPU history), guest operating system (heartbeat, shutdown) and display (thumbnail).
using System;

namespace Microsoft.VirtualServer.Interop
{
	internal class Accountant : VMAccountant
	{
		readonly VirtualMachine machine;

		public Accountant(VirtualMachine machine)
		{
			this.machine = machine;
		}

		public int UpTime { get { return machine.UpTime; } }

		// The stand-in machine executes nothing: its processor use is 0 for every second.
		public object CPUUtilizationHistory
		{
			get
			{
				object[] history = new object[60];
				for (int i = 0; i < history.Length; i++)
					history[i] = (byte) 0;
				return history;
			}
		}
	}

	internal class GuestOS : VMGuestOS
	{
		readonly VirtualMachine machine;

		public GuestOS(VirtualMachine machine)
		{
			this.machine = machine;
		}

		bool Running { get { return machine.State == VMVMState.vmVMState_Running; } }

		public bool CanShutdown { get { return Running; } }
		public int HeartbeatPercentage { get { return Running ? 100 : 0; } }
		public bool IsHeartbeating { get { return Running; } }

		public VMTask Shutdown()
		{
			return machine.ShutdownGuest();
		}

		public void InstallAdditions() { throw new NotImplementedException(); }
		public void ExecuteCommand(string inCommand) { throw new NotImplementedException(); }
		public void SetParameter(string inParameterName, string inParameterValue) { throw new NotImplementedException(); }
		public bool IsHostTimeSyncEnabled { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public string OSName { get { throw new NotImplementedException(); } }
		public string AdditionsVersion { get { throw new NotImplementedException(); } }
		public string GetParameter(string inParameterName) { throw new NotImplementedException(); }
	}

	internal class Display : VMDisplay
	{
		public const int Width = 64, Height = 48;
		readonly VirtualMachine machine;

		public Display(VirtualMachine machine)
		{
			this.machine = machine;
		}

		// A console picture drawn pixel by pixel (libgdiplus text drawing is not thread-safe): a screen
		// coloured by state with a title bar and a frame. Each pixel is packed as (R << 8) | (G << 16) | (B << 24).
		public void _GenerateThumbnail(uint[] thumbnailImage)
		{
			VMVMState state = machine.State;
			bool on = state == VMVMState.vmVMState_Running || state == VMVMState.vmVMState_Paused;
			uint screen = on ? Pixel(0, 0, 96) : Pixel(16, 16, 16);
			uint title = state == VMVMState.vmVMState_Paused ? Pixel(160, 120, 0) : (on ? Pixel(0, 96, 192) : Pixel(64, 64, 64));
			uint frame = Pixel(105, 105, 105);
			int count = Math.Min(thumbnailImage.Length, Width * Height);
			for (int i = 0; i < count; i++)
			{
				int x = i % Width, y = i / Width;
				if (x == 0 || y == 0 || x == Width - 1 || y == Height - 1)
					thumbnailImage[i] = frame;
				else if (y < 8)
					thumbnailImage[i] = title;
				else
					thumbnailImage[i] = screen;
			}
		}

		static uint Pixel(uint r, uint g, uint b)
		{
			return (r << 8) | (g << 16) | (b << 24);
		}

		public void SetDimensions(int displayPixelWidth, int displayPixelHeight) { throw new NotImplementedException(); }
	}
}
