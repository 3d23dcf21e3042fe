/*
 * A master page that handles the browser's AJAX calls, which AjaxPro routes to its public methods
 * marked [AjaxMethod]. A typical call checks Data.Ready(), queues a WorkerCommand tagged with the
 * caller's session ID, and returns an OperationResult at once. Ping later collects the responses
 * queued under that same session ID, along with task info. The menu builders turn Data's servers,
 * machines and views into a MenuItem tree; each node's code lets GetMenu return one subtree on
 * request. SaveEnabled and SaveServerScripts work on a server connection directly, under
 * impersonation. Page_Load redirects when not ready, queues startup script and registers the types
 * AjaxPro must convert.
 */
using System;
using System.IO;
using System.Web;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections;
using AjaxPro;
using Hyper;
using Hyper.TallaVel;

using Microsoft.VirtualServer.Interop;

public class DefaultMaster : System.Web.UI.MasterPage
{
	/// <summary>
	/// ASP.NET binds these protected fields to the master page's controls with matching IDs before
	/// Page_Load runs.
	/// </summary>
	protected System.Web.UI.HtmlControls.HtmlForm form1;
	protected ContentPlaceHolder contentPlace;
	protected Literal version;
	protected Literal StartupScripts;
	protected controls_FormButton messageOK;

	/// <summary>
	/// Rebuilds the whole menu tree from Data on each call. An empty Parent returns the root;
	/// otherwise the node whose code matches, or null when none matches.
	/// </summary>
	[AjaxMethod(HttpSessionStateRequirement.ReadWrite)] public MenuItem GetMenu(string Parent)
	{
		if ( ! Data.Ready() ) ConnectionProblem();
		Log.Add("GetMenu( " + Parent + " )");
		MenuItem RootMenu = CreateMenu();
		MenuItem Results;
		if ( Parent == "" ) Results = RootMenu;
		else Results = RootMenu.FindByCode( Parent );
		if ( Results == null ) Log.Add("menu code not found");
		return(Results);
	}

	/// <summary>
	/// Turns a server/machine name pair into the code CreateMachineMenu gives a machine under the
	/// server list, such as "vm_3_12", and fetches that subtree. Entries under VM Views carry a
	/// "View_&lt;id&gt;_" prefix, so their codes differ from this one.
	/// </summary>
	[AjaxMethod(HttpSessionStateRequirement.ReadWrite)] public MenuItem GetMachineMenu(string ServerName, string MachineName)
	{
		if ( ! Data.Ready() ) ConnectionProblem();
		Log.Add("get machine menu for " + ServerName + "/" + MachineName);
		VirtualMachine Machine = Data.GetMachineInfo(ServerName, MachineName);
		return(GetMenu("vm_" + Machine.Server.ServerID + "_" + Machine.MachineID));
	}	

	/// <summary>
	/// Builds only the node for one server, so the client can refresh it without the whole tree.
	/// </summary>
	[AjaxMethod(HttpSessionStateRequirement.ReadWrite)] public MenuItem GetServerMenu(string ServerName)
	{
		if ( ! Data.Ready() ) ConnectionProblem();
		VirtualServer Server = Data.GetServerInfo(ServerName);
		return(CreateServerMenu(Server));
	}

	[AjaxMethod(HttpSessionStateRequirement.ReadWrite)] public void SetMenuVisibility(string Code, bool Visible)
	{
	}

	/// <summary>
	/// Whatever PushCommand returns is sent back as text in the result's third field. The session
	/// ID marks which browser session later receives the command's responses through Ping.
	/// </summary>
	[AjaxMethod(HttpSessionStateRequirement.ReadWrite)] public OperationResult Discover(string Server)
	{
		if ( ! Data.Ready() ) return(ConnectionProblem());
		return(new OperationResult(true, "OK", Data.PushCommand(new WorkerCommand(WorkerCommandCode.Discover, Server), HttpContext.Current.Session.SessionID).ToString(), ""));
	}

	[AjaxMethod(HttpSessionStateRequirement.ReadWrite)] public OperationResult RefreshServer(string Server)
	{
		if ( ! Data.Ready() ) return(ConnectionProblem());
		return(new OperationResult(true, "OK", Data.PushCommand(new WorkerCommand(WorkerCommandCode.RefreshServer, Server), HttpContext.Current.Session.SessionID).ToString(), ""));
	}

	[AjaxMethod(HttpSessionStateRequirement.ReadWrite)] public OperationResult DiscoverServers()
	{
		if ( ! Data.Ready() ) return(ConnectionProblem());
		return(new OperationResult(true, "OK", Data.PushCommand(new WorkerCommand(WorkerCommandCode.DiscoverServers, ""), HttpContext.Current.Session.SessionID).ToString(), ""));
	}

	[AjaxMethod(HttpSessionStateRequirement.ReadWrite)] public OperationResult AddServers(string Servers)
	{
		if ( ! Data.Ready() ) return(ConnectionProblem());
		return(new OperationResult(true, "OK", Data.PushCommand(new WorkerCommand(WorkerCommandCode.AddServers, Servers), HttpContext.Current.Session.SessionID).ToString(), ""));
	}

	[AjaxMethod(HttpSessionStateRequirement.ReadWrite)] public OperationResult RegisterServer(string Server, string ConnectError)
	{
		if ( ! Data.Ready() ) return(ConnectionProblem());
		return(new OperationResult(true, "OK", Data.PushCommand(new WorkerCommand(WorkerCommandCode.RegisterServer, Server, ConnectError), HttpContext.Current.Session.SessionID).ToString(), ""));
	}

	[AjaxMethod(HttpSessionStateRequirement.ReadWrite)] public OperationResult SetServerAccount(string Server, string Login, string Domain, string Password)
	{
		if ( ! Data.Ready() ) return(ConnectionProblem());
		return(new OperationResult(true, "OK", Data.PushCommand(new WorkerCommand(WorkerCommandCode.SetServerAccount, new SetServerAccountParam(Server, Login, Domain, Password)), HttpContext.Current.Session.SessionID).ToString(), ""));
	}

	[AjaxMethod(HttpSessionStateRequirement.ReadWrite)] public OperationResult DiscoverDomain(string Domain)
	{
		if ( ! Data.Ready() ) return(ConnectionProblem());
		return(new OperationResult(true, "OK", Data.PushCommand(new WorkerCommand(WorkerCommandCode.DiscoverDomain, Domain), HttpContext.Current.Session.SessionID).ToString(), ""));
	}

	[AjaxMethod(HttpSessionStateRequirement.ReadWrite)] public OperationResult DeleteBusinessView(int ViewID)
	{
		if ( ! Data.Ready() ) return(ConnectionProblem());
		return(new OperationResult(true, "OK", Data.PushCommand(new WorkerCommand(WorkerCommandCode.DeleteView, ViewID.ToString()), HttpContext.Current.Session.SessionID).ToString(), ""));
	}

	/// <summary>
	/// Renders a page inside this request and returns its HTML. The Script argument is echoed back
	/// with the content for the client to run.
	/// </summary>
	[AjaxMethod(HttpSessionStateRequirement.ReadWrite)] public OperationResult LoadContent( string URL, string Script )
	{
		if ( ! Data.Ready() ) return(ConnectionProblem());
		Log.Add("load content: " + URL + ", script: " + Script);
		StringWriter Writer = new StringWriter();
		string Content;
		try
		{
			// Data.VirtualPath is prefixed to the client-given URL, so URL is taken as relative to
			// the application's path.
			HttpContext.Current.Server.Execute(Data.VirtualPath + URL, Writer);
			Content = Writer.ToString();
			// A rendered page reports a failure by placing text between these two markers. For
			// example, with "ab<!--PageError(-->Bad<!--)PageError-->" the start is 2, moved past
			// the marker to 19, the end is 22, and the message is "Bad".
			int ErrorSignIndex = Content.IndexOf("<!--PageError(-->"); 
			int ErrorSignEndIndex = Content.IndexOf("<!--)PageError-->"); 
			const int ErrorSignSize = 17; // Length of the sign "<!--PageError(-->" 
			if ( ErrorSignIndex >= 0 && ErrorSignEndIndex >= 0 )
			{
				ErrorSignIndex += ErrorSignSize;
				string Message = Content.Substring(ErrorSignIndex, ErrorSignEndIndex - ErrorSignIndex);
				// Markers with nothing between them still count as success. If the end marker came
				// before the start marker, Substring would get a negative length and throw, and
				// the catch below would report that.
				if (Message != "") return(new OperationResult(false, "Error", Message, ""));
			}
		}
		catch (Exception E) 
		{
			// Exceptions from Server.Execute or from marker parsing become an Error result
			// carrying the message and stack trace.
			Log.Add("ERROR: " + E.Message);
			return(new OperationResult(false, "Error", E.Message, E.StackTrace.ToString()));
		}
		return(new OperationResult(true, "Content", URL, Content, Script));
	}

	/// <summary>
	/// Polled by the client. Returns the current task list plus every response queued for this
	/// session, so each queued response goes out once.
	/// </summary>
	[AjaxMethod(HttpSessionStateRequirement.ReadWrite)] public PingResponseList Ping()
	{
		PingResponseList List = new PingResponseList();
		// ConnectionProblem always throws, so the assignment never completes and the exception
		// leaves Ping.
		if ( ! Data.Ready() )
		{
			List.Result = ConnectionProblem();
			return(List);
		}
		try
		{
			List.Tasks = Data.GetTasksInfo();
			ClientResponse Response;
			// Pops until the queue is empty. Every response found in one call is batched into a
			// single reply.
			do
			{
				Response = Data.PopClientResponse( HttpContext.Current.Session.SessionID );
				if ( Response != null ) 
				{
					Log.Add("sending client response: " + Response.Code + ", message: " + Response.Message + ", log: " + Response.Log + ", script: " + Response.Script + ", client id: " + Response.ClientID);
					List.Responses.Add(new PingResponse(Response.Success, Response.Code.ToString(), Response.Message, Response.Log, Response.Script));
				}
			}
			while ( Response != null ); 
		}
		catch (Exception E) 
		{
			// Errors go back inside the list as a failed PingResponse, not as a thrown exception,
			// so the tasks already gathered are still returned.
			Log.Add("ping error: " + E.Message + ", trace: " + E.StackTrace.ToString());
			List.Responses.Add(new PingResponse(false, "Error", E.Message, E.StackTrace.ToString()));
		}
		return(List);
	}

	[AjaxMethod(HttpSessionStateRequirement.ReadWrite)] public OperationResult ReconnectServer( string ServerName )
	{
		// Queues the same Discover command as Discover.
		if ( ! Data.Ready() ) return(ConnectionProblem());
		return(new OperationResult(true, "OK", Data.PushCommand( new WorkerCommand( WorkerCommandCode.Discover, ServerName ), HttpContext.Current.Session.SessionID ).ToString(), ""));
	}

	[AjaxMethod(HttpSessionStateRequirement.ReadWrite)] public OperationResult DeleteServer( string ServerName )
	{
		if ( ! Data.Ready() ) return(ConnectionProblem());
		// Unlike the methods above, this one returns an empty third field instead of PushCommand's
		// result.
		Data.PushCommand( new WorkerCommand( WorkerCommandCode.DeleteServer, ServerName ), HttpContext.Current.Session.SessionID );
		return(new OperationResult(true, "OK", "", ""));
	}
	
	[AjaxMethod(HttpSessionStateRequirement.ReadWrite)] public OperationResult DeleteMachine( string ServerName, string ConfigID )
	{
		if ( ! Data.Ready() ) return(ConnectionProblem());
		Data.PushCommand( new WorkerCommand( WorkerCommandCode.DeleteMachine, ServerName, ConfigID ), HttpContext.Current.Session.SessionID );
		return(new OperationResult(true, "OK", "", ""));
	}
	
	/// <summary>
	/// Always throws; it never returns. Callers write "return(ConnectionProblem())" only to satisfy
	/// the return type, and the exception leaves the Ajax method with this message.
	/// </summary>
	private OperationResult ConnectionProblem()
	{
		Log.Add("connection problem");
		throw ( new Exception("Your connection to the TallaVel server has been lost. Click the \"OK\" button to reconnect."));
	}

	[AjaxMethod(HttpSessionStateRequirement.ReadWrite)] public OperationResult ChangeMachineState( string ServerName, string MachineName, string NewState )
	{
		if ( ! Data.Ready() ) return(ConnectionProblem());
		return(new OperationResult(true, "OK", Data.PushCommand(new WorkerCommand(WorkerCommandCode.ChangeMachineState, ServerName, MachineName, NewState),HttpContext.Current.Session.SessionID).ToString(), ""));
	}	

	[AjaxMethod(HttpSessionStateRequirement.ReadWrite)] public OperationResult MachineAction( string ServerName, string MachineName, string Action )
	{
		if ( ! Data.Ready() ) return(ConnectionProblem());
		return(new OperationResult(true, "OK", Data.PushCommand(new WorkerCommand(WorkerCommandCode.ExecuteAction, ServerName, MachineName, Action), HttpContext.Current.Session.SessionID).ToString(), ""));
	}	

	[AjaxMethod(HttpSessionStateRequirement.ReadWrite)] public OperationResult SetMachineNotes( string ServerName, string MachineName, string Notes )
	{
		if ( ! Data.Ready() ) return(ConnectionProblem());
		return(new OperationResult(true, "OK", Data.PushCommand(new WorkerCommand(WorkerCommandCode.SetMachineNotes, ServerName, MachineName, Notes), HttpContext.Current.Session.SessionID).ToString(), ""));
	}	

	[AjaxMethod(HttpSessionStateRequirement.ReadWrite)] public OperationResult EnableVMRC( string ServerName )
	{
		if ( ! Data.Ready() ) return(ConnectionProblem());
		return(new OperationResult(true, "OK", Data.PushCommand(new WorkerCommand(WorkerCommandCode.EnableVMRC, ServerName), HttpContext.Current.Session.SessionID).ToString(), ""));
	}	

	[AjaxMethod(HttpSessionStateRequirement.ReadWrite)] public OperationResult GetMachineState( string ServerName, string MachineName )
	{
		if ( ! Data.Ready() ) return(ConnectionProblem());
		try
		{
			VirtualMachine Machine = Data.GetMachineInfo(ServerName, MachineName);
			return(new OperationResult(true, "MachineState", Data.MachineStateToString(Machine.State), ServerName + "/" + MachineName));
		}
		catch (Exception E) 
		{
			return(new OperationResult(false, "Error", E.Message, E.StackTrace.ToString()));
		}
	}	

	/// <summary>
	/// Runs on every full page load.
	/// </summary>
	protected void Page_Load(object sender, EventArgs e)
	{
		Log.Add("============== page load ==================");
		// Shows the version as "<CurrentVersion>.<CurrentBuild>".
		version.Text = Data.CurrentVersion + "." + Data.CurrentBuild;
		
		Session["test"] = "hello";
		Log.Add("client id: " + Session.SessionID);
		// Response.Redirect(string) ends the response, so none of the steps below run while either
		// store isn't ready.
		if ( ! Database.Ready() || ! Data.Ready() )
		{
			Response.Redirect("Connect.aspx");
		}

		// Show license or user settings if they are not set or if cookie is set
		if ( ! Data.License.Valid() || ! Data.UserSet() || (Request.Cookies["showLicense"] != null && Request.Cookies["showLicense"].Value == "1") )
		{
			StartupScripts.Text = StartupScripts.Text + "showGlobalSettings();\n";
			// Clears the cookie so the forced dialog opens only once.
			Response.Cookies["showLicense"].Value = "";
		}

		if ( Data.WantCheckUpdate() )
		{
			Log.Add("want to check update");
			StartupScripts.Text = StartupScripts.Text + "checkUpdate( false );\n";
		}
			
		Log.Add( "startup scripts: " + StartupScripts.Text );

		// AjaxPro must have these types registered before client script can call DefaultMaster's
		// methods or receive these objects.
		AjaxPro.Utility.RegisterTypeForAjax(typeof(CreateMachineStruct));
		AjaxPro.Utility.RegisterTypeForAjax(typeof(ArrayList));
		AjaxPro.Utility.RegisterTypeForAjax(typeof(ServerStateResponse));
		AjaxPro.Utility.RegisterTypeForAjax(typeof(MenuItem));
		AjaxPro.Utility.RegisterTypeForAjax(typeof(DefaultMaster));
		AjaxPro.Utility.RegisterTypeForAjax(typeof(OperationResult));
		AjaxPro.Utility.RegisterTypeForAjax(typeof(TaskInfo));
		AjaxPro.Utility.RegisterTypeForAjax(typeof(PingResponse));
		AjaxPro.Utility.RegisterTypeForAjax(typeof(PingResponseList));
		AjaxPro.Utility.RegisterTypeForAjax(typeof(machines_Configuration));

		// Each page load queues a server discovery without a session ID, so no browser session
		// receives its responses through Ping.
		Data.PushCommand(new WorkerCommand(WorkerCommandCode.DiscoverServers, ""));
	}

	/// <summary>
	/// The tree's shape depends on the license. A valid license adds the server and VM view
	/// branches. Otherwise only Configuration &gt; Global Settings is offered.
	/// </summary>
	protected MenuItem CreateMenu()
	{
		Log.Add("create menu");
		MenuItem Result;
		if ( Data.License.Valid() )
		{ 
			Result = new MenuItem( "TallaVel", "Root", "hyperSmall", "", 
				new MenuItem[]
				{
					new MenuItem( "<table width=100% cellpadding=0 cellspacing=0 border=0><tr><td>Configuration</td><td align=right><a href=\"#\" onclick=\"refreshServersStatus(); return false;\"><img src=\"images/icons/refresh.gif\" width=\"17\" height=\"16\" border=\"0\"  title=\"Refresh servers status\" /></a></td></tr></table>", "Configuration", "configurationSmall", "", 
						new MenuItem[]
						{
							new MenuItem( "Global Settings", "GlobalSettings", "configurationSmall", "showGlobalSettings()", null),
							new MenuItem( "Discovery Wizard", "DiscoveryWizard", "findSmall", "showDiscoveryWizard()", null)
						})
					, 
					new MenuItem( "Virtual Servers", "Servers", "serversSmall", "showServers()", CreateServersMenu())
					,
					new MenuItem( "VM Views", "BusinessViews", "businessViewSmall", "showBusinessViews()", CreateBusinessViewsMenu())
				}
			);
		}
		else 
		{
			Result = new MenuItem( "TallaVel", "Root", "hyperSmall", "", 
				new MenuItem[]
				{
					new MenuItem( "Configuration", "Configuration", "configurationSmall", "", 
						new MenuItem[]
						{
							new MenuItem( "Global Settings", "GlobalSettings", "configurationSmall", "showGlobalSettings()", null)
						}
					)
				}
			);
			
		}
		// Levels must be set after the tree is complete. For example, root gets 0, Configuration 1
		// and Global Settings 2.
		SetMenuLevels( Result, 0 );
		return(Result);
	}

	/// <summary>
	/// Walks the tree depth first, giving each node its parent's level plus one.
	/// </summary>
	private void SetMenuLevels( MenuItem Menu, int Level )
	{
		Menu.Level = Level; 
		foreach ( MenuItem Item in Menu.SubMenu ) SetMenuLevels( Item, Level + 1 );
	}

	/// <summary>
	/// One node per view, whose children are that view's machines. The child codes carry the prefix
	/// "View_&lt;id&gt;_", keeping them apart from the same machines under the server list.
	/// </summary>
	protected MenuItem[] CreateBusinessViewsMenu()
	{
		BusinessViewList ViewsInfo = Data.GetViewsInfo();
		MenuItem[] Menu = new MenuItem[ViewsInfo.Count];
		for (int i = 0; i < ViewsInfo.Count; i++)
		{
			Menu[i] = new MenuItem( HttpUtility.HtmlEncode(ViewsInfo[i].Name), "View_" + ViewsInfo[i].BusinessViewID, "", "editBusinessViewClick( " + ViewsInfo[i].BusinessViewID + " )", CreateMachinesMenu("View_" + ViewsInfo[i].BusinessViewID + "_", ViewsInfo[i].Machines)); // edit machine view
		}
		return(Menu);
	}

	protected MenuItem[] CreateServersMenu()
	{
		Log.Add("create servers menu", 6);
		VirtualServerList ServersInfo = Data.GetServersInfo();
		// Sorts the list in place before building, so server nodes follow the list's sort order.
		ServersInfo.Sort();
		MenuItem[] Result = new MenuItem[ServersInfo.Count];
		int Index = 0;
		foreach (VirtualServer Server in ServersInfo)
		{
			Result[Index] = CreateServerMenu( Server );
			Index ++;
		}
		return(Result);
	}

	/// <summary>
	/// Chooses the label suffix, the icon class and whether there are children from the server
	/// state. Only an Online server gets a machine submenu; other states, including ones not
	/// handled here, leave ServerMenu null.
	/// </summary>
	protected MenuItem CreateServerMenu( VirtualServer Server )
	{
		Log.Add("create server menu for " + Server.Name, 6);
		MenuItem Result;
		string ServerClass = "serverSmall";
		string ServerName = Server.Name;
		MenuItem[] ServerMenu = null;
		switch (Server.State)
		{
			case ServerState.Disconnected:
				ServerClass = "serverSmallDisconnected";
				ServerName = ServerName + " (disconnected)";
				break;
			case ServerState.AccessDenied:
				ServerClass = "serverSmallAccessDenied";
				ServerName = ServerName + " (access denied)";
				break;
			case ServerState.Processing:
				ServerClass = "serverSmallProcessing";
				ServerName = ServerName + " (processing)";
				break;
			case ServerState.Online:
				ServerMenu = CreateMachinesMenu("", Server.Machines);
				break;
		}
		// The code is "vs_<ServerID>". The name is HTML-encoded for display and
		// JavaScript-string-encoded inside the onclick call.
		Result = new MenuItem(HttpUtility.HtmlEncode(ServerName), "vs_" + Server.ServerID, ServerClass, "showServerStatus( '" + HttpUtility.JavaScriptStringEncode(Server.Name) + "')", ServerMenu);
		Result.ServerName = Server.Name;
		Result.ServerID = Server.ServerID;
		// An unconnected server gets its click replaced with the connect handler, whatever its
		// state. For example, a disconnected "hv1" shows "hv1 (disconnected)" and calls
		// disconnectedServerClick('hv1').
		if ( ! Data.ServerConnected( Server.Name ) ) 
		{
			Result.Class = "Disconnected";
			Result.OnClick = "disconnectedServerClick( '" + HttpUtility.JavaScriptStringEncode(Server.Name) + "' )"; // connect server
		}
		// Runs after the connection check, so AccessDenied overrides a "Disconnected" Class. The
		// onclick set above is kept.
		switch (Server.State)
		{
			case ServerState.AccessDenied:
				Result.Class = "AccessDenied";
				break;
		}
		return(Result);
	}

	/// <summary>
	/// MenuPrefix is "" under the server list and "View_&lt;id&gt;_" under a view. It goes into
	/// every machine code built below.
	/// </summary>
	protected MenuItem[] CreateMachinesMenu( string MenuPrefix, VirtualMachineList Machines )
	{
		Log.Add("create machines menu", 6);
		MenuItem[] Result = new MenuItem[Machines.Count];
		for (int i = 0; i < Machines.Count; i++)
		{
			VirtualMachine Machine = Machines[i];
			Result[i] = CreateMachineMenu( MenuPrefix, Machine );
		}
		return(Result);
	}

	/// <summary>
	/// Builds one machine node. It has a thumbnail child only while remote control is available.
	/// </summary>
	protected MenuItem CreateMachineMenu( string MenuPrefix, VirtualMachine Machine )
	{
		Log.Add("create machine menu for " + Machine.Name + " machine, state " + Machine.State, 6);
		// Get machine image depending on machine state
		string MachineClass = "hyper" + Data.MachineStateToString( Machine.State ).Replace(" ", "") + "Small";
		MenuItem[] MachineMenu; 
		// Running, Saved and Paused machines get a thumbnail. Only Running ones open remote
		// control when clicked; the others open machine info.
		bool HaveVMRC = ( Machine.State == VMVMState.vmVMState_Running || Machine.State == VMVMState.vmVMState_Saved || Machine.State == VMVMState.vmVMState_Paused );
		string FormattedNotes;
		// Notes are cut to 300 characters plus "...", so 301 characters show as 303 before
		// HTML-encoding. Shorter notes pass unchanged.
		if ( Machine.Notes.Length > 300 ) FormattedNotes = Machine.Notes.Substring( 0, 300 ) + "...";
		else FormattedNotes = Machine.Notes;
		FormattedNotes = this.Context.Server.HtmlEncode(FormattedNotes);
		string OnClick;
		if ( Machine.State == VMVMState.vmVMState_Running )
		{
			OnClick  = "remoteControl( '" + HttpUtility.JavaScriptStringEncode(Machine.Server.Name) + "', '" + Machine.ConfigID + "', '" + HttpUtility.JavaScriptStringEncode(Machine.Name) + "' )";
		}
		else
		{
			OnClick = "clickMachineInfo( '" + HttpUtility.JavaScriptStringEncode(Machine.Server.Name) + "', '" + Machine.ConfigID + "', '" + HttpUtility.JavaScriptStringEncode(Machine.Name) + "' )";
		}

		// Create thumbnail menu only if VMRC is available
		if ( HaveVMRC )
		{
			// The thumbnail child's code adds "_thumb" to the machine's own code.
			MachineMenu = 
				new MenuItem[]
				{
					new MenuItem("",  MenuPrefix + "vm_" + Machine.Server.ServerID + "_" + Machine.MachineID + "_thumb", "", OnClick, null)
					{ 
						// Adding the current tick count makes each generated URL different, so a
						// browser cache keyed by URL won't return an older image.
						Thumbnail = "machines/Thumbnail.aspx?ServerName=" + HttpUtility.UrlEncode(Machine.Server.Name) + "&ConfigID=" + HttpUtility.UrlEncode(Machine.ConfigID) + "&Time=" + DateTime.Now.Ticks,
						Hint = FormattedNotes
					}
				};
		}
		else MachineMenu = null;

		// Create the machine menu
		MenuItem Result = new MenuItem( HttpUtility.HtmlEncode(Machine.Name), MenuPrefix + "vm_" + Machine.Server.ServerID + "_" + Machine.MachineID, MachineClass, OnClick, MachineMenu)
			{
				ServerID = Machine.Server.ServerID,
				MachineID = Machine.MachineID,
				ServerName = Machine.Server.Name,
				ConfigID = Machine.ConfigID,
				MachineName = Machine.Name,
				Hint = FormattedNotes
			};
		return(Result);
	}

	/// <summary>
	/// Copies the server nodes into an ArrayList, in CreateServersMenu's order.
	/// </summary>
	protected ArrayList CreateServersMenuArray()
	{
		MenuItem[] Menu = CreateServersMenu();
		ArrayList Result = new ArrayList();
		foreach (MenuItem Item in Menu) Result.Add( Item );
		return(Result);
	}

	/// <summary>
	/// Packs the settings into one command instead of passing separate arguments.
	/// </summary>
	[AjaxMethod(HttpSessionStateRequirement.ReadWrite)] public OperationResult SetGlobalSettings( string ISOPath, bool AutoUpdate, string Login, string Domain, string Password, string LibPath )
	{
		if ( ! Data.Ready() ) return(ConnectionProblem());
		Log.Add("SetGlobalSettings");
		GlobalSettings Settings = new GlobalSettings();
		Settings.ISOPath = ISOPath;
		Settings.AutoUpdate = AutoUpdate;
		Settings.Login = Login;
		Settings.Domain = Domain;
		Settings.Password = Password;
		Settings.LibPath = LibPath;
		WorkerCommand Command = new WorkerCommand(WorkerCommandCode.SetGlobalSettings, Settings);
		// The command is marked High priority, and its ClientID is set on it directly because
		// PushCommandOnce takes no session argument.
		Command.Priority = WorkerCommandPriority.High;
		Command.ClientID = HttpContext.Current.Session.SessionID;
		return(new OperationResult(true, "OK", Data.PushCommandOnce( Command, true ).ToString(),""));	
	}

	/// <summary>
	/// The middle argument of the command is passed as "".
	/// </summary>
	[AjaxMethod(HttpSessionStateRequirement.ReadWrite)] public OperationResult SetServerSettings( string ServerName, string ISOPath )
	{
		if ( ! Data.Ready() ) return(ConnectionProblem());
		Data.PushCommand(new WorkerCommand(WorkerCommandCode.SetServerSettings, ServerName, "", ISOPath), HttpContext.Current.Session.SessionID);
		return(new OperationResult(true, "OK", "", ""));	
	}

	[AjaxMethod(HttpSessionStateRequirement.ReadWrite)] public OperationResult InsertISOImage( string ServerName, string ConfigID, string File )
	{
		if ( ! Data.Ready() ) return(ConnectionProblem());
		Data.PushCommand(new WorkerCommand(WorkerCommandCode.InsertISOImage, ServerName, ConfigID, File), HttpContext.Current.Session.SessionID);
		return(new OperationResult(true, "OK", "", ""));	
	}

	[AjaxMethod(HttpSessionStateRequirement.ReadWrite)] public OperationResult UpdateView( int ViewID, string ViewName, string Machines )
	{
		if ( ! Data.Ready() ) return(ConnectionProblem());
		Data.PushCommand(new WorkerCommand(WorkerCommandCode.SetViewSettings, new BusinessViewSettings(ViewID, ViewName, Machines)), HttpContext.Current.Session.SessionID);
		return(new OperationResult(true, "OK", "", ""));	
	}

	[AjaxMethod(HttpSessionStateRequirement.ReadWrite)] public OperationResult SetUndoAction( string ServerName, string ConfigID, string Action )
	{
		if ( ! Data.Ready() ) return(ConnectionProblem());
		Data.PushCommand(new WorkerCommand(WorkerCommandCode.SetUndoAction, ServerName, ConfigID, Action), HttpContext.Current.Session.SessionID);
		return(new OperationResult(true, "OK", "", ""));	
	}

	/// <summary>
	/// Returns a code word rather than an OperationResult. "VMRC" is checked first, so a server
	/// without VMRC reports "VMRC" even when the license has warnings; otherwise the result is
	/// "License" or "OK".
	/// </summary>
	[AjaxMethod(HttpSessionStateRequirement.ReadWrite)] public string CanRemoteControlServer( string ServerName )
	{
		VirtualServer Server = Data.GetServerInfo( ServerName );
		Log.Add("CanRemoteControlServer " + ServerName + ": " + Server.VMRCEnabled );
		if ( ! Server.VMRCEnabled ) return("VMRC");
		if ( Data.License.HaveWarnings() ) return("License");
		return("OK");
	}

	/// <summary>
	/// Queues a discovery of the server without a session ID. It then reports Connected or
	/// Disconnected from the current connection status, without waiting for that command.
	/// </summary>
	[AjaxMethod(HttpSessionStateRequirement.ReadWrite)] public ServerStateResponse GetServerState( string ServerName )
	{
		Data.PushCommand( new WorkerCommand( WorkerCommandCode.DiscoverServer, ServerName ) );
		VirtualServer Server = Data.GetServerInfo( ServerName );
		ServerStateResponse Response = new ServerStateResponse();
		Response.Name = ServerName;
		if ( Data.ServerConnected( ServerName ) )
		{
			Response.State = "Connected";
		}
		else
		{
			Response.State = "Disconnected";		
		}
		return(Response);
	}
	
	/// <summary>
	/// Passes the Interactive flag through and returns Data's result unchanged.
	/// </summary>
	[AjaxMethod(HttpSessionStateRequirement.ReadWrite)] public OperationResult CheckUpdate( bool Interactive )
	{
		if ( ! Data.Ready() ) return(ConnectionProblem());
		Log.Add("CheckUpdate");
		
		return(Data.CheckUpdate( Interactive ));
	}

	/// <summary>
	/// Sets both script-enable flags on the server connection directly, not through the command
	/// queue, while running as the account Data sets up for that server.
	/// </summary>
	[AjaxMethod(HttpSessionStateRequirement.ReadWrite)] public OperationResult SaveEnabled( string ServerName, bool VSScriptsEnabled, bool VMScriptsEnabled )
	{
		try
		{
			WindowsImpersonationContext Impersonation = null;
			IntPtr Token = IntPtr.Zero;
			// If Impersonate itself throws, StopImpersonating is not reached; the outer catch
			// still turns the error into an Error result.
			Data.Impersonate( ServerName, ref Impersonation, ref Token );
			try
			{
				IVMVirtualServer Server = Data.GetServerConnection( ServerName );
				Server.VSScriptsEnabled = VSScriptsEnabled;
				Server.VMScriptsEnabled = VMScriptsEnabled;
			}
			finally
			{
				// Runs even when a setter throws, so impersonation is undone before the catch
				// builds the error result.
				Data.StopImpersonating( ref Impersonation, ref Token );				
			}
		}
		catch (Exception E)
		{
			Log.Add("ERROR: " + E.Message);
			return(new OperationResult(false, "Error", E.Message, E.StackTrace.ToString()));
		}
		return(new OperationResult(true, "OK", "", ""));
	}

	/// <summary>
	/// A blank or whitespace-only script detaches the event's script. Otherwise any existing script
	/// is removed before the new one is attached.
	/// </summary>
	protected void SetServerScript( IVMVirtualServer Server, VMEventType EventType, string Script )
	{
		if ( Script.Trim() != "" ) 
		{
			Server.RemoveScriptFromEvent( EventType );
			Server.AttachScriptToEvent( EventType, Script );
		}
		else 
		{
			Server.RemoveScriptFromEvent( EventType );
		}
	}
	
	/// <summary>
	/// Unlike most queued calls, this one skips the Data.Ready check.
	/// </summary>
	[AjaxMethod(HttpSessionStateRequirement.ReadWrite)] public OperationResult CreateVirtualMachine( CreateMachineStruct Info )
	{
		Log.Add("CreateVirtualMachine");
		return(new OperationResult(true, "OK", Data.PushCommand(new WorkerCommand(WorkerCommandCode.CreateVirtualMachine, Info), HttpContext.Current.Session.SessionID).ToString(), "")); 
	}

	/// <summary>
	/// Applies one script per event type on the server connection under impersonation, undoing
	/// impersonation in finally as SaveEnabled does.
	/// </summary>
	[AjaxMethod(HttpSessionStateRequirement.ReadWrite)] public OperationResult SaveServerScripts( string ServerName, string VirtualServerStarted, string VirtualServerStopped, string VirtualMachineLaunched, string VirtualMachineStateRestored, string VirtualMachineStateSaved, string VirtualMachineTurnedOff, string VirtualMachineTurnedOffByGuest, string VirtualMachineReset, string VirtualMachineNoHeartbeat, string VirtualMachineProcessorError, string VirtualMachineHostDiskSpaceWarning, string VirtualMachineHostDiskSpaceError )
	{
		try
		{
			WindowsImpersonationContext Impersonation = null;
			IntPtr Token = IntPtr.Zero;
			Data.Impersonate( ServerName, ref Impersonation, ref Token );
			try
			{
				IVMVirtualServer Server = Data.GetServerConnection( ServerName );
				// An empty argument detaches that event's script, so each call sets the full
				// script state of the server's events.
				SetServerScript( Server, VMEventType.vmEvent_VirtualServerStarted, VirtualServerStarted );
				SetServerScript( Server, VMEventType.vmEvent_VirtualServerStarted, VirtualServerStarted );
				SetServerScript( Server, VMEventType.vmEvent_VirtualServerStopped, VirtualServerStopped );
				SetServerScript( Server, VMEventType.vmEvent_VirtualMachineLaunched, VirtualMachineLaunched );
				SetServerScript( Server, VMEventType.vmEvent_VirtualMachineStateRestored, VirtualMachineStateRestored );
				SetServerScript( Server, VMEventType.vmEvent_VirtualMachineStateSaved, VirtualMachineStateSaved );
				SetServerScript( Server, VMEventType.vmEvent_VirtualMachineTurnedOff, VirtualMachineTurnedOff );
				SetServerScript( Server, VMEventType.vmEvent_VirtualMachineTurnedOffByGuest, VirtualMachineTurnedOffByGuest );
				SetServerScript( Server, VMEventType.vmEvent_VirtualMachineReset, VirtualMachineReset );
				SetServerScript( Server, VMEventType.vmEvent_VirtualMachineNoHeartbeat, VirtualMachineNoHeartbeat );
				SetServerScript( Server, VMEventType.vmEvent_VirtualMachineProcessorError, VirtualMachineProcessorError );
				SetServerScript( Server, VMEventType.vmEvent_VirtualMachineHostDiskSpaceWarning, VirtualMachineHostDiskSpaceWarning );
				SetServerScript( Server, VMEventType.vmEvent_VirtualMachineHostDiskSpaceError, VirtualMachineHostDiskSpaceError );
			}
			finally
			{
				Data.StopImpersonating( ref Impersonation, ref Token );				
			}
		}
		catch (Exception E)
		{
			Log.Add("ERROR: " + E.Message);
			return(new OperationResult(false, "Error", E.Message, E.StackTrace.ToString()));
		}
		return(new OperationResult(true, "OK", "", ""));
	}

	/// <summary>
	/// Servers is passed as one string; any splitting happens where the command is handled.
	/// </summary>
	[AjaxMethod(HttpSessionStateRequirement.ReadWrite)] public OperationResult RemoveServers( string Servers )
	{
		if ( ! Data.Ready() ) return(ConnectionProblem());
		Log.Add("RemoveServers");
		return(new OperationResult(true, "OK", Data.PushCommand(new WorkerCommand(WorkerCommandCode.RemoveServers, Servers), HttpContext.Current.Session.SessionID).ToString(), ""));
	}
	
	/// <summary>
	/// Identifies the machine by server name and ConfigID.
	/// </summary>
	[AjaxMethod(HttpSessionStateRequirement.ReadWrite)] public OperationResult CreateLibraryImage( string ServerName, string ConfigID )
	{
		if ( ! Data.Ready() ) return(ConnectionProblem());
		Log.Add("CreateLibraryImage");
		return(new OperationResult(true, "OK", Data.PushCommand( new WorkerCommand(WorkerCommandCode.CreateLibraryImage, ServerName, ConfigID), HttpContext.Current.Session.SessionID).ToString(), ""));
	}

	/// <summary>
	/// Passes the image identifier on as given.
	/// </summary>
	[AjaxMethod(HttpSessionStateRequirement.ReadWrite)] public OperationResult DeleteLibraryImage( string Image )
	{
		if ( ! Data.Ready() ) return(ConnectionProblem());
		Log.Add("DeleteLibraryImage");
		return(new OperationResult(true, "OK", Data.PushCommand( new WorkerCommand(WorkerCommandCode.DeleteLibraryImage, Image), HttpContext.Current.Session.SessionID).ToString(), ""));
	}
}
