/*
 * Checks the refusals and error paths of site commands by driving the site through a Client and
 * waiting for the Error or Message responses it sends back. The Change, Action and Refused helpers
 * wrap the machine commands and their waits. The fixture is shared, so machine, view and folder
 * changes made here stay visible to later tests. For that reason the state-rule test takes the
 * Undo machine back to Turned Off before it ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Xunit;

namespace TallaVel.Tests
{
	// The rules and error paths the jobs rest on, through the site.
	[Collection("Site")]
	public class SiteRuleTests
	{
		readonly SiteFixture Fixture;
		readonly Instance Site;
		readonly Client Browser;
		readonly string Host = Instance.Host;

		public SiteRuleTests(SiteFixture Fixture)
		{
			this.Fixture = Fixture;
			Site = Fixture.Site;
			// xUnit builds a new test class instance per test, so each test gets its own Client
			// and its own list of responses.
			Browser = new Client(Site);
		}

		void Change(string configID, string state, string expected)
		{
			Browser.Command("ChangeMachineState", "ServerName", Host, "MachineName", configID, "NewState", state);
			// Waiting for the queued tasks first keeps the state check from reading the state
			// before the command has run.
			Browser.WaitForTasks();
			Assert.Equal(expected, Browser.WaitForState(configID, expected));
		}

		void Action(string configID, string action)
		{
			Browser.Command("MachineAction", "ServerName", Host, "MachineName", configID, "Action", action);
			Browser.WaitForTasks();
		}

		string Refused(string method, string configID, string argument, string value)
		{
			// Result is used here instead of Command, and the refusal comes back as a separate
			// Error response whose Message is returned.
			Browser.Result(method, "ServerName", Host, "MachineName", configID, argument, value);
			return (string) Browser.WaitFor("Error", "")["Message"];
		}

		[Fact]
		public void MachineStateChangesFollowTheStateRules()
		{
			string machine = Fixture.Undo;
			// Undo starts as TurnedOff, so pausing or saving it is refused until it runs.
			Assert.Equal("Invalid current machine state", Refused("ChangeMachineState", machine, "NewState", "Paused"));
			Assert.Equal("Invalid current machine state", Refused("ChangeMachineState", machine, "NewState", "Saved"));
			Assert.Contains("not allowed in the current state", Refused("MachineAction", machine, "Action", "Reset"));
			Assert.Contains("can't shutdown at this time", Refused("MachineAction", machine, "Action", "Shutdown"));
			Assert.Equal("Unknown machine action: Fly", Refused("MachineAction", machine, "Action", "Fly"));
			Change(machine, "Running", "Running");
			// Starting an undoable machine creates an undo disk file next to Undo.vhd.
			Assert.True(File.Exists(Path.Combine(Site.Machines, "Undo/Undo.vhd.vud")));
			Change(machine, "Paused", "Paused");
			// Saving straight from Paused is refused, so the test resumes the machine before it
			// saves.
			Assert.Equal("Invalid current machine state", Refused("ChangeMachineState", machine, "NewState", "Saved"));
			Change(machine, "Running", "Running");
			Action(machine, "Reset");
			Change(machine, "Saved", "Saved");
			Change(machine, "Running", "Running");
			Change(machine, "Saved", "Saved");
			Action(machine, "DiscardSavedState");
			// State checks use the display form "Turned Off", with a space, not the fixture's
			// "TurnedOff".
			Assert.Equal("Turned Off", Browser.WaitForState(machine, "Turned Off"));
			Action(machine, "MergeDisks");
			Assert.Equal("Turned Off", Browser.WaitForState(machine, "Turned Off"));
			// MergeDisks folds the undo disk back in, so the file is gone afterwards.
			Assert.False(File.Exists(Path.Combine(Site.Machines, "Undo/Undo.vhd.vud")));
			Action(machine, "DiscardDisks");
		}

		[Fact]
		public void LoadContentReportsThePageError()
		{
			// ConfigID=none matches no machine, so the page fails and LoadContent passes its
			// message back with Success false.
			Dictionary<string, object> result = Browser.Result("LoadContent", "URL", "machines/Notes.aspx?Server=" + Host + "&ConfigID=none", "Script", "");
			Assert.False((bool) result["Success"]);
			Assert.Equal("Machine not found", result["Message"]);
		}

		[Fact]
		public void SettingsWithAMissingFolderAreRefused()
		{
			Browser.Result("SetGlobalSettings", "ISOPath", Site.Iso, "AutoUpdate", true, "Login", Environment.UserName, "Domain", "", "Password", "", "LibPath", "/nonexistent/library");
			Dictionary<string, object> error = Browser.WaitFor("Error", "Library path not found: /nonexistent/library");
			Assert.Equal("showGlobalSettings()", error["Script"]);
			// The refused library path must not reach the Param table.
			Assert.NotEqual("/nonexistent/library", Site.Sql("select Value from Param where Name = 'LibPath'"));
			Browser.Result("SetServerSettings", "ServerName", Host, "ISOPath", "/nonexistent/iso");
			Browser.WaitFor("Error", "/nonexistent/iso");
			// A missing server ISO folder is refused in the same way, and the Server row keeps its
			// old path.
			Assert.NotEqual("/nonexistent/iso", Site.Sql("select ISOPath from Server where ServerID = " + Fixture.ServerID));
		}

		[Fact]
		public void AViewNameAlreadyTakenIsRefused()
		{
			Browser.Result("UpdateView", "ViewID", 0, "ViewName", "Taken", "Machines", "");
			Browser.WaitFor("Message", "VM View 'Taken' saved.");
			// The lowercase name still clashes with "Taken", so names are compared without regard
			// to case and only one view remains.
			Browser.Result("UpdateView", "ViewID", 0, "ViewName", "taken", "Machines", "");
			Browser.WaitFor("Error", "vm view with name 'taken' already exists. Choose another name.");
			Assert.Equal(1L, Site.Count("BusinessView where Name = 'Taken'"));
		}

		[Fact]
		public void MediaAndUndoActionsNeedWhatTheyActOn()
		{
			Browser.Result("InsertISOImage", "ServerName", Host, "ConfigID", Fixture.NoDrive, "File", Path.Combine(Site.Iso, "test.iso"));
			Browser.WaitFor("Error", "Machine has no DVD drives");
			Browser.Result("SetUndoAction", "ServerName", Host, "ConfigID", Fixture.Undo, "Action", "Forget");
			Browser.WaitFor("Error", "Unknowm Undo action: Forget");
		}

		[Fact]
		public void ALibraryImageIsNotWrittenOverAnExistingFolder()
		{
			// The target folder is created first, so the image job finds it already there.
			Directory.CreateDirectory(Path.Combine(Site.Data, "library/Notes"));
			// The Message of the result is the id of the command, which later completion responses
			// refer to.
			string id = (string) Browser.Result("CreateLibraryImage", "ServerName", Host, "ConfigID", Fixture.Notes)["Message"];
			Browser.WaitFor("Error", "Folder already exists: " + Path.Combine(Site.Data, "library/Notes"));
			// The pause and ping collect any late responses before the test checks that the
			// command never completed and wrote nothing into the folder.
			Thread.Sleep(1000);
			Browser.Ping();
			Assert.DoesNotContain(Browser.Responses, response => (string) response["Code"] == "CommandComplete" && (string) response["Message"] == id);
			Assert.Empty(Directory.GetFiles(Path.Combine(Site.Data, "library/Notes")));
		}
	}
}
