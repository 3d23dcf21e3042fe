/*
 * Builds one shared site on port 8090 for the tests. It registers this machine as a server with
 * nine machines in assorted states, disk and drive setups, and adds a second server whose one
 * machine row goes straight into the database. Then it starts the site. Every test class in the
 * "Site" collection shares this single fixture, and the assembly attribute runs tests one at a
 * time because they all act on the same site.
 */
using System;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TallaVel.Tests
{
	// The main test instance: this machine registered as a Virtual Server host with the stand-in's machines,
	// as a licensed discovery leaves them, plus a retired server that no longer answers.
	public class SiteFixture : IDisposable
	{
		public readonly Instance Site = new Instance(8090);
		public readonly long ServerID, RetiredID;
		public readonly string Power, Notes, Media, NoDrive, Undo, Running, Guest, Library, Named;

		public SiteFixture()
		{
			ServerID = Site.AddServer(Instance.Host);
			Power = Site.AddMachine(ServerID, "Power", "TurnedOff", "undoable=\"true\"", "<hardDisk file=\"Power.vhd\" />");
			Notes = Site.AddMachine(ServerID, "Notes", "TurnedOff", "", "");
			Media = Site.AddMachine(ServerID, "Media", "TurnedOff", "", "<dvdDrive bus=\"IDE\" busNumber=\"0\" device=\"1\" />");
			NoDrive = Site.AddMachine(ServerID, "NoDrive", "TurnedOff", "", "");
			Undo = Site.AddMachine(ServerID, "Undo", "TurnedOff", "undoable=\"true\"", "<hardDisk file=\"Undo.vhd\" />");
			Running = Site.AddMachine(ServerID, "Running", "Running", "", "");
			Guest = Site.AddMachine(ServerID, "Guest", "Running", "", "");
			Library = Site.AddMachine(ServerID, "Library", "TurnedOff", "", "<hardDisk file=\"Library.vhd\" />");
			// The display name holds an apostrophe and an ampersand, which need escaping in SQL
			// and markup.
			Named = Site.AddMachine(ServerID, "Bob's R&D", "TurnedOff", "", "");
			RetiredID = Site.AddServer("retired.example");
			// This row goes in by raw SQL rather than AddMachine, so the retired server's machine
			// exists only as a database record.
			Site.Sql("insert into VirtualMachine(ServerID, Name, State, ConfigID, Notes, Undoable, ISOImage, RAM) values(" + RetiredID + ", 'Old', 1, '{OLD}', '', 0, '', 128)");
			// Start is called only after every server and machine row is in place.
			Site.Start();
		}

		public void Dispose()
		{
			// The site is disposed of once, after every test in the collection has run.
			Site.Dispose();
		}
	}

	[CollectionDefinition("Site")]
	public class SiteCollection : ICollectionFixture<SiteFixture>
	{
	}
}
