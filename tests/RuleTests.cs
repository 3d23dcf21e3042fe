/*
 * Checks TallaVel's own helpers in the test process rather than over HTTP. It covers machine state
 * names, path list parsing, the worker command queue and the client response queue held in Data's
 * static state, the one-minute Graph history, connect error wording, licence checks against a
 * temporary database, and chunked file copying. Tests that touch the shared static state first
 * drain it or use a fresh client ID, because that state outlives each test.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using Hyper;
using Hyper.TallaVel;
using Microsoft.VirtualServer.Interop;
using Mono.Data.Sqlite;
using Xunit;

namespace TallaVel.Tests
{
	// The rules the jobs rest on, run on TallaVel's own classes in this process.
	public class RuleTests
	{
		[Fact]
		public void MachineStateNamesBothWays()
		{
			// Both the spaced display name and the bare enum-style name parse; an unknown name
			// throws an Exception whose message holds the name.
			Assert.Equal(VMVMState.vmVMState_TurnedOff, Data.StringToMachineState("Turned Off"));
			Assert.Equal(VMVMState.vmVMState_MergingDrives, Data.StringToMachineState("MergingDrives"));
			Assert.Equal(VMVMState.vmVMState_Running, Data.StringToMachineState(Data.MachineStateToString(VMVMState.vmVMState_Running)));
			Assert.Equal("Turning On", Data.MachineStateToString(VMVMState.vmVMState_TurningOn));
			Assert.Equal("Deleted", Data.MachineStateToString(VMVMState.vmVMState_DeleteMachine));
			Assert.Equal("Unknown machine state: Flying", Assert.Throws<Exception>(delegate { Data.StringToMachineState("Flying"); }).Message);
		}

		[Fact]
		public void IsoPathListsAreTrimmedWithoutDuplicatesOrBlanks()
		{
			// Each line is trimmed, blank lines and repeats are dropped, and first-seen order is
			// kept, so this input gives /srv/iso, then /media/cd.
			Assert.Equal(new string[] { "/srv/iso", "/media/cd" }, Data.ParsePathList(" /srv/iso\r\n\n/media/cd \n/srv/iso\n"));
			Assert.Empty(Data.ParsePathList(" \n"));
		}

		static WorkerCommand Pop()
		{
			// PopCommand is non-public and static, so it is reached by reflection; it returns null
			// once the queue is empty.
			return (WorkerCommand) typeof(Data).GetMethod("PopCommand", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
		}

		[Fact]
		public void CommandQueueTakesPriorityAndPushOnceOverwrites()
		{
			while (Pop() != null) { }
			Data.PushCommand(new WorkerCommand(WorkerCommandCode.DiscoverServers, "idle", "", WorkerCommandPriority.Idle));
			Data.PushCommand(new WorkerCommand(WorkerCommandCode.DiscoverServers, "normal"));
			Data.PushCommand(new WorkerCommand(WorkerCommandCode.DiscoverServers, "high", "", WorkerCommandPriority.High));
			// PushCommandOnce with true replaces the matching queued command and returns the same
			// id; with false, the third push leaves the queued second one in place.
			int id = Data.PushCommandOnce(new WorkerCommand(WorkerCommandCode.SetMachineNotes, "normal", "vm", "first"), true);
			Assert.Equal(id, Data.PushCommandOnce(new WorkerCommand(WorkerCommandCode.SetMachineNotes, "normal", "vm", "second"), true));
			Data.PushCommandOnce(new WorkerCommand(WorkerCommandCode.SetMachineNotes, "normal", "vm", "third"), false);
			// Pops come by priority, then in push order: high, the normal DiscoverServers, the
			// SetMachineNotes now holding second, then idle, then null.
			Assert.Equal("high", Pop().ServerName);
			Assert.Equal("normal", Pop().ServerName);
			Assert.Equal("second", Pop().Data1);
			Assert.Equal("idle", Pop().ServerName);
			Assert.Null(Pop());
		}

		[Fact]
		public void ClientResponsesGoOnlyToPingingClientsOnceAndNotWhenOutdated()
		{
			string client = Guid.NewGuid().ToString();
			Data.PushClientResponse(new ClientResponse(client, true, ClientResponseCode.UpdateMenu, "Servers"));
			// Without the second argument set to true, a push yields nothing for this client.
			Assert.Null(Data.PopClientResponse(client));
			Data.PushClientResponse(new ClientResponse(client, true, ClientResponseCode.UpdateMenu, "Servers"), true);
			Data.PushClientResponse(new ClientResponse(client, true, ClientResponseCode.UpdateMenu, "Servers"), true);
			Data.PushClientResponse(new ClientResponse(client, true, ClientResponseCode.UpdateMenu, "vs_1"), true);
			// The two equal Servers pushes come out once, followed by vs_1.
			Assert.Equal("Servers", Data.PopClientResponse(client).Message);
			Assert.Equal("vs_1", Data.PopClientResponse(client).Message);
			Assert.Null(Data.PopClientResponse(client));
			ClientResponse old = new ClientResponse(client, true, ClientResponseCode.Message, "old");
			// A response just over five minutes old is not handed out.
			old.CreateDate = DateTime.Now.AddSeconds(-301);
			Data.PushClientResponse(old);
			Assert.Null(Data.PopClientResponse(client));
		}

		[Fact]
		public void GraphShiftsByTheSecondsPassedAndResetsAfterAMinute()
		{
			Graph graph = new Graph();
			graph.Add(5);
			graph.LastValueDate = DateTime.Now.AddSeconds(-3);
			graph.Add(7);
			// History holds 60 slots, one per second. After the three-second shift, 5 covers slots
			// 56 to 58, 7 lands in slot 59, and slot 55 keeps -1.
			Assert.Equal(new int[] { -1, 5, 5, 5, 7 }, new ArraySegment<int>(graph.History, 55, 5));
			graph.LastValueDate = DateTime.Now.AddSeconds(-60);
			graph.Add(9);
			// A gap of a full minute resets every slot to -1 except the newest value in slot 59.
			Assert.Equal(59, Array.FindAll(graph.History, delegate(int value) { return value == -1; }).Length);
			Assert.Equal(9, graph.History[59]);
		}

		[Fact]
		public void FriendlyConnectErrors()
		{
			// Known codes found in the error text, with or without a 0x or HRESULT prefix, become
			// a sentence naming the host; unknown text comes back unchanged.
			Assert.Equal("Unable to connect to h1. Access Denied.", Data.FriendlyConnectError("HRESULT 0x80070005", "h1"));
			Assert.Equal("Unable to connect to h1. Virtual Server is not installed on target host.", Data.FriendlyConnectError("80040154", "h1"));
			Assert.Contains("h1 is not running or behind a firewall", Data.FriendlyConnectError("800706ba", "h1"));
			Assert.Equal("Could not resolve host", Data.FriendlyConnectError("Could not resolve host", "h1"));
		}

		static License LoadLicense(string text)
		{
			string folder = Path.Combine(Path.GetTempPath(), "tallavel-licence-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(folder, "database"));
			try
			{
				using (SqliteConnection connection = new SqliteConnection("Data Source=" + Path.Combine(folder, "database/TallaVel.mdb")))
				{
					connection.Open();
					new SqliteCommand(File.ReadAllText(Path.Combine(Instance.Root, "001_TallaVel/database/TallaVel.sql")), connection).ExecuteNonQuery();
					SqliteCommand update = new SqliteCommand("update Param set Value = @text where Name = 'License'", connection);
					update.Parameters.AddWithValue("@text", text);
					update.ExecuteNonQuery();
				}
				// Pointing PhysicalPath here and clearing Database.Connection makes Init open this
				// file instead of any earlier one.
				Data.PhysicalPath = folder + "/";
				Database.Connection = null;
				Database.Init();
				License license = new License();
				license.LoadFromDatabase();
				// None of the texts used grants anything: the limits stay zero and a warning is
				// raised in every case.
				Assert.Equal(0, license.VMLimit);
				Assert.Equal(0, license.ServerLimit);
				Assert.True(license.HaveWarnings());
				return license;
			}
			finally
			{
				// Clearing the static connection again leaves no reference to the file that is
				// about to be deleted.
				Database.Connection = null;
				Directory.Delete(folder, true);
			}
		}

		static string LicenceText(string expiration)
		{
			return "<License><Owner>Test Owner</Owner><LicenseExpirationDate>" + expiration + "</LicenseExpirationDate><SupportExpirationDate>2099-01-01</SupportExpirationDate>" +
				"<VMLimit>50</VMLimit><ServerLimit>5</ServerLimit><Signature>" + Convert.ToBase64String(new byte[128]) + "</Signature></License>";
		}

		[Fact]
		public void LicenceIsRefusedWithItsReason()
		{
			Assert.Equal("No license", LoadLicense("").Warning());
			License garbled = LoadLicense("<License><Owner>x</Owner>");
			// Loaded means text was read from the database; Parsed stays false when the XML is
			// incomplete.
			Assert.True(garbled.Loaded);
			Assert.False(garbled.Parsed);
			Assert.StartsWith("Can't parse license: ", garbled.Warning());
			License unsigned = LoadLicense(LicenceText("2099-01-01"));
			Assert.True(unsigned.Parsed);
			Assert.False(unsigned.Valid());
			Assert.StartsWith("Can't verify license signature", unsigned.Error);
			Assert.Equal("Test Owner", unsigned.OwnerText());
			// This licence carries the same signature as the unsigned case, yet the error names
			// the expiry, so expiry is checked before the signature.
			License expired = LoadLicense(LicenceText("2020-01-01"));
			Assert.False(expired.Valid());
			Assert.StartsWith("License expired on", expired.Error);
			Assert.StartsWith("Invalid license: License expired", expired.Warning());
		}

		[Fact]
		public void CopyFileHonoursItsOptionsAndCallbackActions()
		{
			string folder = Path.Combine(Path.GetTempPath(), "tallavel-copy-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			try
			{
				FileInfo source = new FileInfo(Path.Combine(folder, "disk.vhd"));
				// 2,500,000 bytes make two full 1,048,576-byte chunks and a 402,848-byte
				// remainder, hence three progress reports.
				File.WriteAllBytes(source.FullName, new byte[2500000]);
				FileInfo destination = new FileInfo(Path.Combine(folder, "copy.vhd"));
				ArrayList reports = new ArrayList();
				FileUtilities.CopyFile(source, destination, CopyFileOptions.None, delegate(FileInfo s, FileInfo d, object state, long total, long done) { reports.Add(done); return CopyFileCallbackAction.Continue; });
				Assert.Equal(new object[] { 1048576L, 2097152L, 2500000L }, reports.ToArray());
				Assert.Equal(2500000L, new FileInfo(destination.FullName).Length);
				Assert.Throws<IOException>(delegate { FileUtilities.CopyFile(source, destination, CopyFileOptions.FailIfDestinationExists, null); });
				reports.Clear();
				FileUtilities.CopyFile(source, destination, CopyFileOptions.None, delegate(FileInfo s, FileInfo d, object state, long total, long done) { reports.Add(done); return CopyFileCallbackAction.Quiet; });
				// Quiet stops further callbacks after the first report.
				Assert.Single(reports);
				Assert.Throws<OperationCanceledException>(delegate { FileUtilities.CopyFile(source, destination, CopyFileOptions.None, delegate(FileInfo s, FileInfo d, object state, long total, long done) { return CopyFileCallbackAction.Stop; }); });
				// Stop aborts after the first chunk and keeps a partial destination of one chunk.
				Assert.Equal(1048576L, new FileInfo(destination.FullName).Length);
				Assert.Throws<OperationCanceledException>(delegate { FileUtilities.CopyFile(source, destination, CopyFileOptions.None, delegate(FileInfo s, FileInfo d, object state, long total, long done) { return CopyFileCallbackAction.Cancel; }); });
				// Cancel also throws, but it removes the destination file.
				Assert.False(File.Exists(destination.FullName));
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}
	}
}
