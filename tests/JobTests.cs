using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace TallaVel.Tests
{
	// One test for each job the console offers, driven as a user's clicks drive it.
	[Collection("Site")]
	public class JobTests
	{
		/// <summary>
		/// Shared with every other fact in the "Site" collection, so anything a fact changes here
		/// is seen by the facts that run after it.
		/// </summary>
		readonly SiteFixture Fixture;
		readonly Instance Site;
		readonly Client Browser;
		readonly string Host = Instance.Host;

		public JobTests(SiteFixture Fixture)
		{
			this.Fixture = Fixture;
			Site = Fixture.Site;
			Browser = new Client(Site);
			// Waits at most 60 × 500 ms = 30 s for the server to report Connected. The loop gives
			// up quietly, so a server that never connects shows up as a failing assertion in the
			// fact rather than here.
			for (int i = 0; i < 60 && (string) Browser.Result("GetServerState", "ServerName", Host)["State"] != "Connected"; i++)
				Thread.Sleep(500);
		}

		static string Esc(string value)
		{
			return Uri.EscapeDataString(value);
		}

		/// <summary>
		/// Builds the query string the machine pages expect; the config ID is escaped because it
		/// carries braces.
		/// </summary>
		string Machine(string configID)
		{
			return "?Server=" + Host + "&ConfigID=" + Esc(configID);
		}

		[Fact]
		public void StartAndInitialise()
		{
			// Connect.aspx is expected to send the browser on to default.aspx by script. The site
			// log must then hold each start-up step, which shows that initialisation ran to the
			// end.
			Assert.Contains("document.location.href=\"default.aspx\"", new Client(Site, false).Get("Connect.aspx"));
			string log = Site.LogText();
			foreach (string step in new string[] { "config loaded", "database check complete", "worker started", "discoverer started", "thumbnailer started" })
				Assert.Contains(step, log);
		}

		[Fact]
		public void MainWindow()
		{
			// The version string and the DefaultMaster registration show that the master page and
			// its ajax proxy were rendered.
			string page = Browser.Get("default.aspx");
			Assert.Contains("1.4.6643", page);
			Assert.Contains("showGlobalSettings();", page);
			Assert.Contains("AjaxPro.register(\"DefaultMaster\"", page);
			object[] root = (object[]) Browser.Result("GetMenu", "Parent", "")["SubMenu"];
			Assert.Single(root);
			Assert.Equal("Configuration", ((Dictionary<string, object>) root[0])["Code"]);
			Dictionary<string, object> server = Browser.Result("GetServerMenu", "ServerName", Host);
			Assert.Equal("serverSmall", server["Class"]);
			Dictionary<string, object> named = null;
			// If no menu entry matches Fixture.Named, named stays null and the caption check below
			// fails with a NullReferenceException instead of an assertion message.
			foreach (Dictionary<string, object> machine in (object[]) server["SubMenu"])
				if ((string) machine["ConfigID"] == Fixture.Named)
					named = machine;
			// The caption is HTML-encoded (apostrophe as &#39;, ampersand as &amp;), while the
			// OnClick script uses a JavaScript escape for the apostrophe and keeps & as it is.
			Assert.Equal("Bob&#39;s R&amp;D", named["Caption"]);
			Assert.Equal("clickMachineInfo( '" + Host + "', '" + Fixture.Named + "', 'Bob\\u0027s R&D' )", named["OnClick"]);
			Assert.Contains("Global Settings", Browser.Content("servers/GlobalSettings.aspx"));
		}

		[Fact]
		public void GlobalSettings()
		{
			string iso2 = Path.Combine(Site.Data, "iso2");
			Directory.CreateDirectory(iso2);
			string oldIso = (string) Site.Sql("select Value from Param where Name = 'ISOPath'");
			// The ISO path list is sent as the old path, the new folder padded with spaces, and
			// the old path again. The expected stored value is "old\nnew", so entries are trimmed
			// and the repeated one is dropped, keeping the first order.
			Browser.Command("SetGlobalSettings", "ISOPath", oldIso + "\n " + iso2 + " \n" + oldIso, "AutoUpdate", false, "Login", Environment.UserName,
				"Domain", "", "Password", "secret", "LibPath", Path.Combine(Site.Data, "library"));
			Assert.Equal(oldIso + "\n" + iso2, Site.Sql("select Value from Param where Name = 'ISOPath'"));
			// The global ISO path is also expected to be copied to the fixture's server row.
			Assert.Equal(oldIso + "\n" + iso2, Site.Sql("select ISOPath from Server where ServerID = " + Fixture.ServerID));
			Assert.Equal("0", Site.Sql("select Value from Param where Name = 'AutoUpdate'"));
			// The password must be stored, but not as the plain text that was sent.
			string password = (string) Site.Sql("select Value from Param where Name = 'Password'");
			Assert.NotEqual("", password);
			Assert.NotEqual("secret", password);
			string page = Browser.Content("servers/GlobalSettings.aspx");
			Assert.Contains(iso2, page);
			Assert.DoesNotContain("Please specify account", page);
			string library = Path.Combine(Site.Data, "library");
			// Moving the library away shows the "No images in library" state. The finally block
			// moves it back so later facts that use the shared library still find it.
			Directory.Move(library, library + ".away");
			try
			{
				Assert.Contains("No images in library", Browser.Content("servers/GlobalSettings.aspx"));
			}
			finally
			{
				Directory.Move(library + ".away", library);
			}
		}

		[Fact]
		public void LicenceCheck()
		{
			// With no licence installed, the global settings page, a machine page and the server
			// options page all show the unlicensed state, with a server limit of 0.
			Assert.Contains("No license", Browser.Content("servers/GlobalSettings.aspx"));
			Assert.Contains("No license", Browser.Content("machines/Info.aspx" + Machine(Fixture.Running)));
			Assert.Contains("your license allows only 0 servers", Browser.Content("servers/Options.aspx?ServerName=" + Host));
		}

		[Fact]
		public void UpdateCheck()
		{
			// An interactive update check is expected to fail, to be logged ("True") and to give a
			// message that is not empty.
			Dictionary<string, object> result = Browser.Result("CheckUpdate", "Interactive", true);
			Assert.Equal("Failure", result["Code"]);
			Assert.Equal("True", result["Log"]);
			Assert.NotEqual("", result["Message"]);
		}

		[Fact]
		public void DiscoverServer()
		{
			Browser.Result("Discover", "Server", Host);
			// Discovery of the live host is reported as a Message whose log names the connection
			// and the machine called Running.
			Dictionary<string, object> message = Browser.WaitFor("Message", "Virtual Server information updated");
			Assert.Contains("Connected to " + Host + " Virtual Server", (string) message["Log"]);
			Assert.Contains("Virtual Machine found: Running", (string) message["Log"]);
			Assert.Equal("showServerOptions( '" + Host + "')", message["Script"]);
			// A name under the .invalid top-level domain never resolves, so discovery must fail
			// with an Error that points back to the discovery wizard and must leave no Server row
			// behind.
			Browser.Result("Discover", "Server", "nohost.invalid");
			Assert.Equal("showDiscoveryWizard( 'nohost.invalid' )", Browser.WaitFor("Error", "Can't connect to server nohost.invalid")["Script"]);
			Assert.Equal(0L, Site.Count("Server where Name = 'nohost.invalid'"));
		}

		[Fact]
		public void ListAndRemoveServers()
		{
			string page = Browser.Content("servers/List.aspx");
			Assert.Contains("retired.example", page);
			Assert.Contains("Online", page);
			// Removing the retired server is expected to delete its machines as well; {OLD} is the
			// config ID of a machine kept for that server.
			Browser.Command("RemoveServers", "Servers", Fixture.RetiredID.ToString());
			Assert.Equal(0L, Site.Count("Server where ServerID = " + Fixture.RetiredID));
			Assert.Equal(0L, Site.Count("VirtualMachine where ConfigID = '{OLD}'"));
			Assert.DoesNotContain("retired.example", Browser.Content("servers/List.aspx"));
		}

		[Fact]
		public void ServerStatus()
		{
			string page = Browser.Content("servers/Status.aspx?ServerName=" + Host);
			Assert.Contains("<tr class='machine'><td>Running</td>", page);
			Assert.Contains("<tr class='machine'><td>Bob&#39;s R&amp;D</td>", page);
			Assert.Contains("Source=VM_" + Fixture.Running + "_CPU", page);
			Assert.Contains("Source=CPU", page);
			// Both images are decoded with System.Drawing, which throws on a body that is not an
			// image; the width check then rejects a tiny placeholder. Drive=%2F is the escaped
			// root path "/".
			foreach (string image in new string[] { "servers/Graph.aspx?Source=CPU&ServerName=" + Host + "&Size=Big", "servers/Drive.aspx?ServerName=" + Host + "&Drive=%2F" })
			{
				using (Bitmap bitmap = new Bitmap(new MemoryStream(Browser.GetBytes(image))))
					Assert.True(bitmap.Width > 30);
			}
		}

		[Fact]
		public void ServerOptions()
		{
			string iso3 = Path.Combine(Site.Data, "iso3");
			Directory.CreateDirectory(iso3);
			Assert.Contains("Server: " + Host, Browser.Content("servers/Options.aspx?ServerName=" + Host));
			// A real folder is stored as the server's own ISO path.
			Browser.Result("SetServerSettings", "ServerName", Host, "ISOPath", iso3);
			Browser.WaitFor("Message", "Server settings saved");
			Assert.Equal(iso3, Site.Sql("select ISOPath from Server where ServerID = " + Fixture.ServerID));
			// A blank path is expected to reset the server's ISO path to the global value kept in
			// Param.
			Browser.Result("SetServerSettings", "ServerName", Host, "ISOPath", " ");
			Browser.WaitFor("Message", "Server settings saved");
			Assert.Equal(Site.Sql("select Value from Param where Name = 'ISOPath'"), Site.Sql("select ISOPath from Server where ServerID = " + Fixture.ServerID));
		}

		[Fact]
		public void ServerAccount()
		{
			// The login and domain are stored as sent, the password only in a form that differs
			// from "pw" and is not empty, and the server stays connected with the new account.
			Browser.Command("SetServerAccount", "Server", Host, "Login", Environment.UserName, "Domain", "local", "Password", "pw");
			Assert.Equal(Environment.UserName, Site.Sql("select Login from Server where ServerID = " + Fixture.ServerID));
			Assert.Equal("local", Site.Sql("select Domain from Server where ServerID = " + Fixture.ServerID));
			string pass = (string) Site.Sql("select Pass from Server where ServerID = " + Fixture.ServerID);
			Assert.NotEqual("pw", pass);
			Assert.NotEqual("", pass);
			Assert.Equal("Connected", Browser.Result("GetServerState", "ServerName", Host)["State"]);
			// Clearing the account stores an empty login, not a null.
			Browser.Command("SetServerAccount", "Server", Host, "Login", "", "Domain", "", "Password", "");
			Assert.Equal("", Site.Sql("select Login from Server where ServerID = " + Fixture.ServerID));
		}

		[Fact]
		public void ReconnectOrDeleteServer()
		{
			// The server is registered with a stored connect error, and the reconnect page is
			// expected to show it as access denied.
			Browser.Command("RegisterServer", "Server", "denied.example", "ConnectError", "Error 80070005");
			Assert.Contains("Unable to connect to denied.example. Access Denied.", Browser.Content("servers/Reconnect.aspx?Server=denied.example"));
			Browser.Command("ReconnectServer", "ServerName", "denied.example");
			Browser.WaitFor("Error", "Can't connect to server denied.example");
			// After deletion, a second delete of the same name must report "not found" as an Error
			// message rather than succeed again.
			Browser.Command("DeleteServer", "ServerName", "denied.example");
			Assert.Equal(0L, Site.Count("Server where Name = 'denied.example'"));
			Browser.Result("DeleteServer", "ServerName", "denied.example");
			Browser.WaitFor("Error", "Server 'denied.example' not found");
		}

		[Fact]
		public void RefreshServers()
		{
			Browser.Command("DiscoverServers");
			Browser.Command("RefreshServer", "Server", Host);
			Assert.Equal("Connected", Browser.Result("GetServerState", "ServerName", Host)["State"]);
			// A server that was never registered is reported as Disconnected rather than as an
			// error.
			Assert.Equal("Disconnected", Browser.Result("GetServerState", "ServerName", "unknown.example")["State"]);
		}

		[Fact]
		public void RemoteControl()
		{
			Assert.Contains("enableVMRC( '" + Host + "' )", Browser.Content("servers/RemoteControl.aspx?ServerName=" + Host));
			Assert.Equal("VMRC", Browser.Call("CanRemoteControlServer", "ServerName", Host));
			// Enabling VMRC goes through ServerState.VMRCEnabled, whose setter rewrites
			// Options.xml at once, so the file can be read straight away. From then on the check
			// reports "License" in place of "VMRC".
			Browser.Command("EnableVMRC", "ServerName", Host);
			Assert.Contains("vmrcEnabled=\"true\"", File.ReadAllText(Path.Combine(Site.Machines, "Options.xml")));
			Assert.Equal("License", Browser.Call("CanRemoteControlServer", "ServerName", Host));
		}

		[Fact]
		public void ServerScripts()
		{
			Assert.Contains("Machine: " + Host, Browser.Content("machines/Configuration.aspx?ServerName=" + Host + "&ConfigID=" + Esc(Fixture.Running)));
			Assert.True((bool) Browser.Result("SaveEnabled", "ServerName", Host, "VSScriptsEnabled", true, "VMScriptsEnabled", false)["Success"]);
			// Pairs of names and values; index 7 is the command line paired with
			// VirtualMachineLaunched, and empty values leave their events without a script.
			object[] scripts = new object[] { "ServerName", Host, "VirtualServerStarted", "", "VirtualServerStopped", "", "VirtualMachineLaunched", "echo launched",
				"VirtualMachineStateRestored", "", "VirtualMachineStateSaved", "", "VirtualMachineTurnedOff", "", "VirtualMachineTurnedOffByGuest", "",
				"VirtualMachineReset", "", "VirtualMachineNoHeartbeat", "", "VirtualMachineProcessorError", "", "VirtualMachineHostDiskSpaceWarning", "",
				"VirtualMachineHostDiskSpaceError", "" };
			Assert.True((bool) Browser.Result("SaveServerScripts", scripts)["Success"]);
			string options = File.ReadAllText(Path.Combine(Site.Machines, "Options.xml"));
			// ServerState.WriteOptions sets vmrcEnabled, vsScriptsEnabled and vmScriptsEnabled in
			// that order, so the two script flags always sit next to each other in the file.
			Assert.Contains("vsScriptsEnabled=\"true\" vmScriptsEnabled=\"false\"", options);
			Assert.Contains("<script event=\"VirtualMachineLaunched\">echo launched</script>", options);
			// Replacing the launched script with a blank is expected to remove it, leaving no
			// script element in Options.xml at all.
			scripts[7] = " ";
			Browser.Result("SaveServerScripts", scripts);
			Assert.DoesNotContain("<script", File.ReadAllText(Path.Combine(Site.Machines, "Options.xml")));
		}

		[Fact]
		public void MachineInfo()
		{
			// The running machine's info page must offer Remove but no Pause button.
			string page = Browser.Content("machines/Info.aspx" + Machine(Fixture.Running));
			Assert.Contains("Server: " + Host, page);
			Assert.Contains(">Running<", page);
			Assert.Contains("id=\"btnRemove\"", page);
			Assert.DoesNotContain("id=\"btnPause\"", page);
		}

		[Fact]
		public void MachinePower()
		{
			Assert.Contains("Turn On", Browser.Content("machines/PowerOptions.aspx" + Machine(Fixture.Power)));
			Assert.Equal("True", Browser.Command("ChangeMachineState", "ServerName", Host, "MachineName", Fixture.Power, "NewState", "Running")["Log"]);
			Browser.WaitForTasks();
			Assert.Equal("Running", Browser.WaitForState(Fixture.Power, "Running"));
			// VirtualMachine.Write stores the state without its vmVMState_ prefix, which is why
			// the .vmc holds state="Running".
			Assert.Contains("state=\"Running\"", Site.MachineFile("Power"));
			Assert.Contains("Pause", Browser.Content("machines/PowerOptions.aspx" + Machine(Fixture.Power)));
			Browser.Command("ChangeMachineState", "ServerName", Host, "MachineName", Fixture.Power, "NewState", "TurnedOff");
			Assert.Equal("Turned Off", Browser.WaitForState(Fixture.Power, "Turned Off"));
		}

		[Fact]
		public void MachineNotes()
		{
			// The notes are sent with spaces at both ends. The .vmc and the database are expected
			// to hold them trimmed, with the inner newline kept.
			Browser.Command("SetMachineNotes", "ServerName", Host, "MachineName", Fixture.Notes, "Notes", "  first line\nsecond line  ");
			Assert.Contains("<notes>first line\nsecond line</notes>", Site.MachineFile("Notes"));
			Assert.Equal("first line\nsecond line", Site.Sql("select Notes from VirtualMachine where ConfigID = '" + Fixture.Notes + "'"));
			Assert.Contains("first line\nsecond line", Browser.Content("machines/Notes.aspx" + Machine(Fixture.Notes)));
			// Text holding < and & must come back HTML-encoded on both the notes page and the info
			// page.
			Browser.Command("SetMachineNotes", "ServerName", Host, "MachineName", Fixture.Notes, "Notes", "RAM < 2 GB & rising");
			Assert.Contains("RAM &lt; 2 GB &amp; rising", Browser.Content("machines/Notes.aspx" + Machine(Fixture.Notes)));
			Assert.Contains("RAM &lt; 2 GB &amp; rising", Browser.Content("machines/Info.aspx" + Machine(Fixture.Notes)));
		}

		[Fact]
		public void MachineMedia()
		{
			string image = Path.Combine(Site.Iso, "test.iso");
			Assert.Contains("test.iso", Browser.Get("machines/MediaOptions.aspx" + Machine(Fixture.Media)));
			// Inserting an ISO is asynchronous: the fact waits for CommandComplete before it reads
			// the .vmc. VirtualMachine.Write writes the image attribute only when it is not empty.
			Browser.Result("InsertISOImage", "ServerName", Host, "ConfigID", Fixture.Media, "File", image);
			Browser.WaitFor("CommandComplete", "");
			Assert.Contains("image=\"" + image + "\"", Site.MachineFile("Media"));
			Assert.Equal(image, Site.Sql("select ISOImage from VirtualMachine where ConfigID = '" + Fixture.Media + "'"));
			Assert.Contains("selectedCaption", Browser.Get("machines/MediaOptions.aspx" + Machine(Fixture.Media)));
			// Ejecting with an empty file name must therefore drop the image attribute from the
			// .vmc.
			Browser.Result("InsertISOImage", "ServerName", Host, "ConfigID", Fixture.Media, "File", "");
			Browser.WaitFor("CommandComplete", "");
			Assert.DoesNotContain("image=", Site.MachineFile("Media"));
		}

		[Fact]
		public void UndoDisksAction()
		{
			// The undo action is written to the .vmc by short name, so Commit appears as
			// undoAction="Commit".
			Browser.Result("SetUndoAction", "ServerName", Host, "ConfigID", Fixture.Undo, "Action", "Commit");
			Browser.WaitFor("CommandComplete", "");
			Assert.Contains("undoAction=\"Commit\"", Site.MachineFile("Undo"));
		}

		[Fact]
		public void Thumbnails()
		{
			Color pixel = Color.Black;
			// Polls up to 30 times, one second apart, until the pixel at (32, 4) of the 64×48
			// thumbnail has a colour sum of at least 60. A fully black picture (sum 0) keeps the
			// loop going.
			for (int i = 0; i < 30 && pixel.R + pixel.G + pixel.B < 60; i++)
			{
				Thread.Sleep(1000);
				using (Bitmap thumbnail = new Bitmap(new MemoryStream(Browser.GetBytes("machines/Thumbnail.aspx?ServerName=" + Host + "&ConfigID=" + Esc(Fixture.Running)))))
				{
					Assert.Equal(new Size(64, 48), thumbnail.Size);
					pixel = thumbnail.GetPixel(32, 4);
				}
			}
			Assert.True(pixel.R + pixel.G + pixel.B >= 60, "the running machine's picture");
			// The Notes machine is expected to give a dark thumbnail, with red plus green below 30
			// at the same pixel.
			using (Bitmap blank = new Bitmap(new MemoryStream(Browser.GetBytes("machines/Thumbnail.aspx?ServerName=" + Host + "&ConfigID=" + Esc(Fixture.Notes)))))
				Assert.True(blank.GetPixel(32, 4).R + blank.GetPixel(32, 4).G < 30);
		}

		[Fact]
		public void VMViews()
		{
			string running = Site.Sql("select VirtualMachineID from VirtualMachine where ConfigID = '" + Fixture.Running + "'").ToString();
			string notes = Site.Sql("select VirtualMachineID from VirtualMachine where ConfigID = '" + Fixture.Notes + "'").ToString();
			// View ID 0 creates a new view. The name holds & to test both the stored text and its
			// HTML encoding on the list and edit pages.
			Browser.Result("UpdateView", "ViewID", 0, "ViewName", "Web & farm", "Machines", running + "," + notes);
			Assert.Equal("showBusinessViews()", Browser.WaitFor("Message", "VM View 'Web & farm' saved.")["Script"]);
			string id = Site.Sql("select BusinessViewID from BusinessView where Name = 'Web & farm'").ToString();
			Assert.Equal(2L, Site.Count("BusinessViewMachine where BusinessViewID = " + id));
			Assert.Contains(">Web &amp; farm</a>", Browser.Content("views/List.aspx"));
			string edit = Browser.Content("views/Edit.aspx?ID=" + id);
			Assert.Contains("value=" + running + " checked", edit);
			Assert.Contains("> Bob&#39;s R&amp;D</div>", edit);
			// Saving again with the same ID renames the view and replaces its machine list, so one
			// link row remains and exactly one view is named Farm.
			Browser.Result("UpdateView", "ViewID", int.Parse(id), "ViewName", "Farm", "Machines", running);
			Browser.WaitFor("Message", "VM View 'Farm' saved.");
			Assert.Equal(1L, Site.Count("BusinessViewMachine where BusinessViewID = " + id));
			Assert.Equal(1L, Site.Count("BusinessView where Name = 'Farm'"));
			Browser.Command("DeleteBusinessView", "ViewID", int.Parse(id));
			Assert.Equal(0L, Site.Count("BusinessView where BusinessViewID = " + id));
		}

		[Fact]
		public void LibraryImages()
		{
			string folder = Path.Combine(Site.Data, "library/Library");
			// An empty image name must be refused with an Error, and the library folder must still
			// exist afterwards.
			Browser.Result("DeleteLibraryImage", "Image", "");
			Browser.WaitFor("Error", "Invalid library image name");
			Assert.True(Directory.Exists(Path.Combine(Site.Data, "library")));
			// Creating an image from the Library machine is expected to give a folder named after
			// it, holding the .vmc, the .vhd and info.xml, and to show as Ready.
			Browser.Command("CreateLibraryImage", "ServerName", Host, "ConfigID", Fixture.Library);
			Assert.True(File.Exists(Path.Combine(folder, "Library.vmc")));
			Assert.True(File.Exists(Path.Combine(folder, "Library.vhd")));
			Assert.True(File.Exists(Path.Combine(folder, "info.xml")));
			Assert.Contains("<td>Ready</td>", Browser.Content("servers/GlobalSettings.aspx"));
			Browser.Command("DeleteLibraryImage", "Image", "Library");
			Assert.False(Directory.Exists(folder));
		}

		[Fact]
		public void WorkerStatistics()
		{
			Browser.Command("RefreshServer", "Server", Host);
			string page = Browser.Get("info/workerStats.aspx");
			Assert.Contains("RefreshServer, server: " + Host, page);
			string form = "ResetButton=Reset";
			// Copies the page's hidden ASP.NET fields (names starting with two underscores and
			// upper-case letters, such as __VIEWSTATE) into the form, so the postback of the Reset
			// button is accepted. Each value is escaped.
			foreach (Match field in Regex.Matches(page, "name=\"(__[A-Z]+)\" id=\"__[A-Z]+\" value=\"([^\"]*)\""))
				form += "&" + field.Groups[1].Value + "=" + Esc(field.Groups[2].Value);
			// After the reset, the RefreshServer call recorded just above must be gone from the
			// statistics.
			Assert.DoesNotContain("RefreshServer, server: " + Host, Browser.Post("info/workerStats.aspx", form));
		}

		[Fact]
		public void HostEvents()
		{
			// Points Mono's EventLog at the local file store in Site.EventLogFolder. The source is
			// created here only if the site has not created it already.
			Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Site.EventLogFolder);
			if (!EventLog.SourceExists("Virtual Server"))
				EventLog.CreateEventSource("Virtual Server", "Virtual Server");
			// An Error entry in the "Virtual Server" log is expected to reach the console as an
			// Error message and to appear on the server status page.
			EventLog.WriteEntry("Virtual Server", "Disk space on the host is low", EventLogEntryType.Error);
			Browser.WaitFor("Error", "Disk space on the host is low");
			Assert.Contains("Disk space on the host is low", Browser.Content("servers/Status.aspx?ServerName=" + Host));
			Browser.Command("MachineAction", "ServerName", Host, "MachineName", Fixture.Guest, "Action", "Shutdown");
			for (int i = 0; i < 40 && !Site.LogText().Contains("update vm " + Host + "/" + Fixture.Guest + " state to Turned Off"); i++)
				Thread.Sleep(500);
			Assert.Contains("update vm " + Host + "/" + Fixture.Guest + " state to Turned Off", Site.LogText());
			Assert.Contains("hyperTurnedOffSmall\",\"OnClick\":\"clickMachineInfo( '" + Host + "', '" + Fixture.Guest, Client.Json.Serialize(Browser.Result("GetServerMenu", "ServerName", Host)).Replace("\\u0027", "'"));
		}
	}
}
