// Part of a stand-in for Microsoft Virtual Server 2005 (Windows COM host program, not available on Linux).
// Facts about the host: this machine's network addresses and fixed drives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Microsoft.VirtualServer.Interop
{
	internal class HostInfo : VMHostInfo
	{
		public object NetworkAddresses
		{
			get
			{
				List<string> addresses = new List<string>();
				List<string> others = new List<string>();
				try
				{
					foreach (IPAddress address in Dns.GetHostAddresses(Environment.MachineName))
						(address.AddressFamily == AddressFamily.InterNetwork ? addresses : others).Add(address.ToString());
				}
				catch (SocketException)
				{
				}
				addresses.AddRange(others);
				return addresses.ConvertAll<object>(delegate(string address) { return address; }).ToArray();
			}
		}

		public object HostDrives
		{
			get
			{
				List<string> names = new List<string>();
				foreach (DriveInfo drive in FixedDrives())
					names.Add(drive.Name);
				if (names.Count == 0)
					names.Add(Path.GetPathRoot(ServerState.Folder));
				return names.ConvertAll<object>(delegate(string name) { return name; }).ToArray();
			}
		}

		public bool IsHostDriveMounted(string HostDriveIdentifier)
		{
			DriveInfo drive = Find(HostDriveIdentifier);
			return drive != null && drive.IsReady;
		}

		public int GetHostDriveSize(string HostDriveIdentifier)
		{
			DriveInfo drive = Find(HostDriveIdentifier);
			if (drive == null)
				throw new ArgumentException("The host drive \"" + HostDriveIdentifier + "\" does not exist.", "HostDriveIdentifier");
			return (int) (drive.TotalSize / (1024 * 1024));
		}

		static List<DriveInfo> FixedDrives()
		{
			List<DriveInfo> drives = new List<DriveInfo>();
			foreach (DriveInfo drive in DriveInfo.GetDrives())
			{
				try
				{
					if (drive.DriveType == DriveType.Fixed && drive.IsReady && drive.TotalSize > 0 && Directory.Exists(drive.Name))
						drives.Add(drive);
				}
				catch (Exception)
				{
				}
			}
			return drives;
		}

		static DriveInfo Find(string name)
		{
			foreach (DriveInfo drive in DriveInfo.GetDrives())
				if (drive.Name == name)
					return drive;
			return null;
		}
	}
}
