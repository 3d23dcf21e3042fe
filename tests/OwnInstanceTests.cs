/*
 * Runs end-to-end jobs against TallaVel instances over HTTP: domain discovery against the test
 * LDAP directory, plus two fixtures that each start their own instance on a separate port and data
 * folder. Clearing the database, running without a licence or leaving an unregistered machine
 * therefore stays within that instance's data. Each test class receives its instance through an
 * xUnit class fixture, which all tests of that class share, and drives it through a Client
 * session.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace TallaVel.Tests
{
	// Domain discovery against an LDAP directory.
	[Collection("Site")]
	public class DomainJobTests : IClassFixture<Ldap>
	{
		readonly Instance Site;

		public DomainJobTests(SiteFixture Fixture)
		{
			Site = Fixture.Site;
		}

		[Fact]
		public void DiscoverDomain()
		{
			Client browser = new Client(Site);
			browser.Result("DiscoverDomain", "Domain", Ldap.Address);
			// WaitFor pings until an AddServers response mentions the host; its message is
			// expected to list the found servers as table cells, with vshost and without the
			// fileserver entry.
			string found = (string) browser.WaitFor("AddServers", "vshost.example")["Message"];
			Assert.Contains("<td>cn=vshost</td>", found);
			Assert.DoesNotContain("fileserver", found);
			// Command returns only after the worker reports completion, so the Server row can be
			// counted right after.
			browser.Command("AddServers", "Servers", "vshost.example");
			Assert.Equal(1L, Site.Count("Server where Name = 'vshost.example'"));
		}
	}

	// A second instance with no server registered, for the jobs that clear everything.
	public class EmptySite : IDisposable
	{
		public readonly Instance Site = new Instance(8092);

		public EmptySite()
		{
			// Starting in the constructor makes the instance ready before the first test of the
			// class runs; nothing is seeded beyond the Instance constructor's defaults.
			Site.Start();
		}

		public void Dispose()
		{
			Site.Dispose();
		}
	}

	public class EmptySiteTests : IClassFixture<EmptySite>
	{
		readonly Instance Site;
		readonly Client Browser;

		public EmptySiteTests(EmptySite Fixture)
		{
			Site = Fixture.Site;
			Browser = new Client(Site);
		}

		[Fact]
		public void ClearDatabase()
		{
			Browser.Command("RegisterServer", "Server", "gone.example", "ConnectError", "");
			Browser.Command("UpdateView", "ViewID", 0, "ViewName", "Gone", "Machines", "");
			Site.Sql("update Param set Value = 'text' where Name = 'License'");
			Browser.Get("admin/clearDatabase.aspx");
			// An empty text accepts the first CommandComplete response, whatever its message.
			Browser.WaitFor("CommandComplete", "");
			Assert.Equal(0L, Site.Count("Server"));
			Assert.Equal(0L, Site.Count("BusinessView"));
			Assert.Equal("", Site.Sql("select Value from Param where Name = 'License'"));
			// ISOPath ends up at a fixed default path rather than the Iso folder that the Instance
			// constructor stored.
			Assert.Equal("C:\\Program Files\\Microsoft Virtual Server\\Virtual Machine Additions", Site.Sql("select Value from Param where Name = 'ISOPath'"));
		}

		[Fact]
		public void DiscoveryStaysWithinTheLicenceLimits()
		{
			Browser.Result("Discover", "Server", Instance.Host);
			Dictionary<string, object> message = Browser.WaitFor("Message", "Licensing violation");
			Assert.False((bool) message["Success"]);
			// The limits of zero come from the missing licence; discovery is refused and the host
			// is not stored.
			Assert.Contains("your license is limited to 0 physical server(s) and 0 virtual machines", (string) message["Log"]);
			Assert.Equal(0L, Site.Count("Server where Name = '" + Instance.Host + "'"));
		}
	}

	// A third instance for the jobs that leave a stand-in machine unregistered (created without a licence,
	// or deleted from TallaVel only), which turns every later discovery into a licensing violation.
	public class CreateSite : IDisposable
	{
		public readonly Instance Site = new Instance(8096);

		public readonly long ServerID;
		public readonly string Remove;

		public CreateSite()
		{
			// Server and machine rows and files are seeded before Start, so the application finds
			// them when it starts.
			ServerID = Site.AddServer(Instance.Host);
			Remove = Site.AddMachine(ServerID, "Remove", "TurnedOff", "", "");
			Site.Start();
		}

		public void Dispose()
		{
			Site.Dispose();
		}
	}

	public class CreateSiteTests : IClassFixture<CreateSite>
	{
		readonly Instance Site;
		readonly Client Browser;
		readonly string Host = Instance.Host;

		readonly long ServerID;
		readonly string Remove;

		public CreateSiteTests(CreateSite Fixture)
		{
			Site = Fixture.Site;
			ServerID = Fixture.ServerID;
			Remove = Fixture.Remove;
			Browser = new Client(Site);
		}

		[Fact]
		public void CreateMachine()
		{
			Assert.Contains("Internal Network", Browser.Content("machines/createNew.aspx?ServerName=" + Host));
			Dictionary<string, object> info = new Dictionary<string, object>();
			info["ServerName"] = Host;
			info["MachineName"] = "Created";
			info["Memory"] = 512;
			info["DiskSize"] = 1;
			info["DiskBus"] = "SCSI";
			info["NetworkAdapter"] = "Internal Network";
			Browser.Result("CreateVirtualMachine", "Info", info);
			Assert.StartsWith("showMachineInfo( '" + Host + "', '{", (string) Browser.WaitFor("Message", "Virtual machine succesfully created")["Script"]);
			string machine = Site.MachineFile("Created");
			Assert.Contains("memory=\"512\"", machine);
			Assert.Contains("<hardDisk bus=\"SCSI\"", machine);
			Assert.Contains("<dvdDrive", machine);
			Assert.Contains("<networkAdapter network=\"Internal Network\" />", machine);
			// A DiskSize of 1 shows up as a maximumSizeMB of 1024 in the disk file, so the size is
			// given in units of 1024 MB.
			Assert.Contains("maximumSizeMB=\"1024\"", File.ReadAllText(Path.Combine(Site.Machines, "Created/Created.vhd")));
		}

		[Fact]
		public void DeleteMachine()
		{
			Browser.Command("DeleteMachine", "ServerName", Host, "ConfigID", Remove);
			// The menu update for this server, named vs_ plus its ServerID, marks the end of the
			// deletion.
			Browser.WaitFor("UpdateMenu", "vs_" + ServerID);
			Assert.Equal(0L, Site.Count("VirtualMachine where ConfigID = '" + Remove + "'"));
			Assert.DoesNotContain(Remove, Client.Json.Serialize(Browser.Result("GetServerMenu", "ServerName", Host)));
		}
	}
}
