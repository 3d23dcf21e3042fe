/*
 * Holds the shared state and single worker loop behind a web front end that manages Virtual Server
 * hosts, their virtual machines and business views. Callers never touch server connections
 * directly: they queue WorkerCommand objects with PushCommand or PushCommandOnce, and one Worker
 * thread pops them by priority, impersonates the configured Windows account, talks to Virtual
 * Server through cached COM connections and records the outcome in memory and in the database.
 * Results flow back through a per-client response queue that browser clients drain with
 * PopClientResponse, while Discoverer and Thumbnailer threads refresh server data and machine
 * previews in the background. Init must run first: it reads configuration, migrates the database,
 * loads settings, servers and views, then starts the threads. Most cached data is guarded by
 * locking the Servers list, and the read methods hand out new objects built under that lock.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;
using System.Diagnostics;
using System.Net;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.Hosting;
using System.Threading;
using System.ComponentModel;
using System.Security.Principal;
using System.Web.Security;

using System.DirectoryServices;

using System.Security.Cryptography;
using System.Text;

using System.Runtime.InteropServices;


using Microsoft.VirtualServer.Interop;


namespace Hyper.TallaVel {

	public class Data {

		/// <summary>
		/// Compared with the number returned by CheckUpdate to decide whether a newer build is
		/// available; also written to the log at startup.
		/// </summary>
		public const int CurrentBuild = 6643;
		public const string CurrentVersion = "1.4";
		/// <summary>
		/// Extra entropy mixed into machine-scope data protection; EncryptPassword and
		/// DecryptPassword must use the same bytes or stored passwords stop decrypting and come
		/// back empty.
		/// </summary>
		private const string applicationEntropy = "<application-entropy>";

		/// <summary>
		/// Pixel size of the big host counter graph; GetServerCounterHTML writes it into the img
		/// tag so the page reserves space before the image loads.
		/// </summary>
		public const int BigGraphWidth = 207;
		public const int BigGraphHeight = 60;

		/// <summary>
		/// Pixel size of the small host counter graph, chosen in GetServerCounterHTML for any
		/// GraphSize other than Big.
		/// </summary>
		public const int SmallGraphWidth = 128;
		public const int SmallGraphHeight = 46;

		/// <summary>
		/// Width and height of each per-drive stacked bar in GetServerDrivesHTML, plus the width of
		/// the legend image appended after the bars.
		/// </summary>
		public const int StackChartWidth = 37;
		public const int StackChartHeight = 228;
		public const int StackChartSpacingX = 16;
		public const int StackChartLegendWidth = 89;

		public const int RememberServerEvents = 5;

		/// <summary>
		/// Physical path of the web application; CheckDatabase appends "library" to it to create
		/// the default image library folder.
		/// </summary>
		public static string VirtualPath;
		public static string PhysicalPath;

		/// <summary>
		/// Settings comes from the web.config section read in ReadConfiguration; GlobalSettings is
		/// loaded from the Param table and replaced as a whole by SetGlobalSettings.
		/// </summary>
		internal static HyperSettings Settings = null;
		internal static GlobalSettings GlobalSettings = null;

		/// <summary>
		/// Cached server and view lists, created once per process in Init; locking Servers is the
		/// global lock for nearly all shared data in this class, views included.
		/// </summary>
		internal static VirtualServerList Servers;
		internal static BusinessViewList Views;

		/// <summary>
		/// Values match the Win32 logon type codes passed to LogonUser; the unassigned members
		/// continue by one, so Network is 3, Batch 4, Service 5 and NewCredentials 9.
		/// </summary>
		private enum LogonSessionType : uint
		{
			Interactive = 2,
			Network,
			Batch,
			Service,
			NetworkCleartext = 8,
			NewCredentials
		}

		/// <summary>
		/// Win32 logon provider codes for LogonUser; WinNT35, WinNT40 and WinNT50 take 1, 2 and 3
		/// by implicit numbering.
		/// </summary>
		private enum LogonProvider: uint
		{
			Default = 0,    // Microsoft documentation incorrectly
							// lists LOGON32_PROVIDER_DEFAULT as 2.
			WinNT35,
			WinNT40,
			WinNT50
		}

		// TallaVel can connect to many Virtual Server from multiple account simultaneously
		// So we keep connections outselfs using Hashtable : ServerName (case-insensitive) -> ( ServerConnection )

		private static Hashtable ServerConnections = new Hashtable( StringComparer.CurrentCultureIgnoreCase );
		/// <summary>
		/// Per-command timing totals keyed by "&lt;command&gt;, server: &lt;name&gt;" without
		/// regard to case, filled in ProcessCommand's finally block and reset by ClearTimeStats.
		/// </summary>
		public static Hashtable TimeStats = new Hashtable( StringComparer.CurrentCultureIgnoreCase );
		public static int TimeStatsCommandCount = 0;
		public static DateTime TimeStatsStartDate ;

		/// <summary>
		/// Impersonation context, logon token and login name used only by the Worker thread through
		/// the parameterless Impersonate and StopImpersonating; other threads keep their own local
		/// context and token.
		/// </summary>
		private static WindowsImpersonationContext impersonatedUser = null;
		private static IntPtr token = IntPtr.Zero;
		private static string ImpersonatedLogin = "";

		// Worker performs all actions with virtual server connections
		// Single worker thread prevents multiple access to single virtual server connection

		private static Thread Worker = null;
		/// <summary>
		/// Background threads started only when ServerBrowserEnabled is set; each exits once the
		/// Worker is gone.
		/// </summary>
		private static Thread Discoverer = null;
		private static Thread Thumbnailer = null;
		/// <summary>
		/// Pending commands in insertion order, locked on itself; WorkerCommandID supplies the ID
		/// each pushed command receives and restarts at 1 on each Init.
		/// </summary>
		private static ArrayList WorkerCommands = new ArrayList();
		private static int WorkerCommandID = 0;

		/// <summary>
		/// Responses waiting for browser clients; entries older than 300 seconds are dropped in
		/// PopClientResponse. LastClientResponse records the time of the latest poll.
		/// </summary>
		private static ArrayList ClientResponses = new ArrayList();
		private static DateTime LastClientResponse = DateTime.Now;

		/// <summary>
		/// Maps client ID to the time that client last polled; responses for IDs not in this table
		/// are discarded, and idle clients drop out after 100 seconds.
		/// </summary>
		private static Hashtable Clients = new Hashtable();

		/// <summary>
		/// Set one day back so the first impersonation never waits; after a failed logon, the next
		/// attempt is delayed until one second has passed.
		/// </summary>
		private static DateTime LastImpersonationErrorTime = DateTime.Now.AddDays( -1 );
		/// <summary>
		/// Set 100 days back so WantCheckUpdate is true on the first check after startup.
		/// </summary>
		private static DateTime LastUpdateTime = DateTime.Now.AddDays( -100 );

		// Current worker task identifier 

		private static TaskInfo WorkerTask = null;

		// Running tasks information

		public static ArrayList Tasks = new ArrayList();

		// TallaVel license information

		public static License License = new License();

		// Check if user login and password are set

		public static bool UserSet() {
			// True when a global login is configured; GlobalSettings must already be loaded by
			// Init.
			return GlobalSettings.Login != "";
		}

		/// <summary>
		/// LogonUser fills token with a handle that must later be released with CloseHandle, which
		/// StopImpersonating does when the token is non-zero.
		/// </summary>
		[DllImport("advapi32.dll", SetLastError=true)]
		private static extern bool LogonUser( 
			string principal, 
			string authority, 
			string password, 
			LogonSessionType logonType, 
			LogonProvider logonProvider, 
			out IntPtr token 
		);

		[DllImport("kernel32.dll", SetLastError=true)] 
		private extern static bool CloseHandle(IntPtr handle);

		// Concrete login impersonation for current thread

		private static void Impersonate( ref WindowsImpersonationContext Context, ref IntPtr token, string Login, string Domain, string Password ) {

			// Throttles retries after a failed logon. If the last failure was 300 ms ago, the
			// remaining ticks divided by 10000 give about 700 ms of sleep.
			if ( LastImpersonationErrorTime.AddSeconds( 1 ) > DateTime.Now ) {
				Log.Add( "pause between impersonations", 7 );
				Thread.Sleep( Convert.ToInt32( ( LastImpersonationErrorTime.AddSeconds( 1 ).Ticks - DateTime.Now.Ticks ) / 10000 ) );
			}

			// Any failure, including a false result from LogonUser, is rethrown as
			// ImpersonationException and stamps the error time that drives the pause above.
			try {

				// Log on the user.
				bool Result = LogonUser( 
					Login, 
					Domain, 
					Password, 
					LogonSessionType.Interactive,  
					LogonProvider.Default,  
					out token );

				if ( Result == true ) {
					// The impersonation lasts until the returned context is undone by
					// StopImpersonating, so every successful call must be paired with it in a
					// finally block.
					Context = new WindowsIdentity( token ).Impersonate();
					Log.Add( "impersonated as " + WindowsIdentity.GetCurrent().Name , 8 );
				} else {
					// Retrieve the Windows Error and create an Exception.
					throw new Win32Exception( Marshal.GetLastWin32Error() );
				}
			} catch ( Exception e ) {
				LastImpersonationErrorTime = DateTime.Now;
				throw new ImpersonationException( e.Message );
			}

		}

		// Login impersonation for Worker thread

		private static void Impersonate( string ServerName ) {

			// The shared static context can only be safe with one user, so any other thread must
			// use the overload taking its own context and token.
			if ( Thread.CurrentThread != Worker )
				throw new Exception( "Impersonate without context can be called only from Worker" );

			Impersonate( ServerName, ref impersonatedUser, ref token );
		}

		// Login impersonation 

		public static void Impersonate( string ServerName, ref WindowsImpersonationContext Context, ref IntPtr token ) {

			// Global login and password
			string Login = GlobalSettings.Login;
			// The global account is the default; a server with its own non-empty Login replaces
			// all three values, and Source records which one was used for the error text.
			string Domain = GlobalSettings.Domain;
			string Password = GlobalSettings.Password;
			string Source = "global";

			// Overwrite login with server specific login if specified

			VirtualServer Server = Servers[ServerName];

			if ( Server != null && Server.Login != "" ) {
				Login = Server.Login;
				Domain = Server.Domain;
				Password = Server.Password;
				Source = "server " + ServerName;
			}

			// With no account at either level nothing can be impersonated, so the caller gets a
			// message pointing to Global Settings.
			if ( Login == "" ) 
				throw new Exception( "Please specify account to use for Virtual Server connections in Global Settings" );

			try {
				Impersonate( ref Context, ref token, Login, Domain, Password );
				ImpersonatedLogin = Domain + "\\" + Login;
			} catch ( Exception e ) {
				// A logon failure for a known server is recorded as its connect error, naming the
				// account and where it came from, and the server is marked Disconnected before the
				// exception propagates.
				if ( Server != null ) {
					Server.ConnectError = e.Message + " (trying to login as " + Domain + "\\" + Login + 
						", using " + Source + " settings)";
					UpdateServerState( Server, ServerState.Disconnected );
				}
				throw;
			}
		}

		// Stop impersonating (for current context)

		public static void StopImpersonating( ref WindowsImpersonationContext Context, ref IntPtr token ) {

			// Undo runs before the handle is closed so the thread returns to its own identity
			// first; both steps are skipped when the values were never set.
			if ( Context != null ) 
				Context.Undo();

			Log.Add( "stop impersonating, now as " + WindowsIdentity.GetCurrent().Name , 8 );

			if ( token != IntPtr.Zero )
				CloseHandle( token );

		}

		// Stop impersonating

		private static void StopImpersonating() {

			// Clears the login name as well, so connection log lines written after this no longer
			// show a stale account.
			if ( Thread.CurrentThread != Worker )
				throw new Exception( "StopImpersonating without context can be called only from Worker" );

			StopImpersonating( ref impersonatedUser, ref token );

			ImpersonatedLogin = "";
		}

		// Check worker thread state

		public static bool Ready() {
			// Logs the worker state on every call so the cause of a not-ready answer can be
			// traced.
			if ( Worker == null ) 
				Log.Add( "worker is null" );
			else 
				Log.Add( "worker state: " + Worker.ThreadState.ToString(), 7 );

			// An idle worker spends most of its time in Thread.Sleep, so WaitSleepJoin counts as
			// ready alongside Running.
			return Worker != null && ( Worker.ThreadState == System.Threading.ThreadState.Running || Worker.ThreadState == System.Threading.ThreadState.WaitSleepJoin );
		}
			
		// Check if database is good

		protected static void CheckDatabase() {
			// Brings the database schema up to the current version. Each block runs when the
			// stored version is below its number and bumps the stored value; the local
			// DatabaseVersion is not changed, so a database at version 15 runs blocks 16, 17 and
			// 18 in order.
			Log.Add( "checking database" );

			Log.Add( "looking for db version" );
			// The version lives as text in the Param table and is converted to an int; a missing
			// row stops startup with an exception.
			System.Data.OleDb.OleDbDataReader dr = Database.OpenQuery( "select Value from Param where Name = 'DatabaseVersion'" );

			if ( !dr.HasRows )
				throw new Exception( "Can't find database version" );

			dr.Read();
			int DatabaseVersion = Convert.ToInt32( dr.GetString( 0 ) );
			dr.Close();

			Log.Add( "database version is " + DatabaseVersion );

			if ( DatabaseVersion < 3 ) {
				Log.Add( "upgrade to version 3" );

				// Existing machine rows are deleted, leaving the table empty when the two not null
				// columns without defaults are added.
				Database.Execute( "delete from VirtualMachine" );
				Database.Execute( "alter table VirtualMachine add State int not null" );
				Database.Execute( "alter table VirtualMachine add ConfigID varchar(80) not null" );
				Database.Execute( "update Param set Value = '3' where Name = 'DatabaseVersion'" );

			}

			if ( DatabaseVersion < 4 ) {
				Log.Add( "upgrade to version 4" );
				Database.Execute( "alter table VirtualMachine add Notes text" );
				Database.Execute( "update Param set Value = '4' where Name = 'DatabaseVersion'" );
			}

			if ( DatabaseVersion < 5 ) {
				Log.Add( "upgrade to version 5" );

				Database.Execute( "insert into Param( Name, Value ) values( 'AutoUpdate', '1' )" );

				Database.Execute( "insert into Param( Name, Value ) values( 'ISOPath', 'C:\\Program Files\\Microsoft Virtual Server\\Virtual Machine Additions' )" );

				Database.Execute( "update Param set Value = '5' where Name = 'DatabaseVersion'" );
			}

			if ( DatabaseVersion < 6 ) {
				Log.Add( "upgrade to version 6" );
				Database.Execute( "alter table Param alter column Value text" );
				Database.Execute( "update Param set Value = '6' where Name = 'DatabaseVersion'" );
			}

			if ( DatabaseVersion < 7 ) {
				Log.Add( "upgrade to version 7" );
				Database.Execute( "alter table Server add ISOPath text" );
				Database.Execute( "update Param set Value = '7' where Name = 'DatabaseVersion'" );
			}

			if ( DatabaseVersion < 8 ) {
				Log.Add( "upgrade to version 8" );
				Database.Execute( "insert into Param( Name, Value ) values( 'WriteCheck', '1' )" );
				Database.Execute( "update Param set Value = '8' where Name = 'DatabaseVersion'" );
			}

			if ( DatabaseVersion < 9 ) {
				Log.Add( "upgrade to version 9" );
				// BusinessViewMachine links views to machines with cascading deletes on both keys,
				// so removing a view or a machine removes its links too.
				Database.Execute( "create table BusinessView(" +
					"BusinessViewID int not null identity," +
					"Name varchar(80) not null," +
					"constraint pk_BusinessView primary key( BusinessViewID )," +
					"constraint ak_BusinessView_Name unique( Name ))"
				);

				Database.Execute( "create table BusinessViewMachine(" +
					"BusinessViewMachineID int not null identity," +
					"BusinessViewID int not null," +
					"VirtualMachineID int not null," +
					"constraint pk_BusinessViewMachine primary key( BusinessViewMachineID )," +
					"constraint ak_BusinessViewMachine unique( BusinessViewID, VirtualMachineID )," +
					"constraint fk_BusinessViewMachine_ref_BusinessView foreign key( BusinessViewID ) references BusinessView( BusinessViewID ) on delete cascade," +
					"constraint fk_BusinessViewMachine_ref_VirtualMachine foreign key( VirtualMachineID ) references VirtualMachine( VirtualMachineID ) on delete cascade" +
				")" 
				);

				Database.Execute( "update Param set Value = '9' where Name = 'DatabaseVersion'" );
			}


			if ( DatabaseVersion < 10 ) {
				Log.Add( "upgrade to version 10" );

				Database.Execute( "alter table VirtualMachine add Undoable bit not null default 0" );

				Database.Execute( "update Param set Value = '10' where Name = 'DatabaseVersion'" );
			}

			if ( DatabaseVersion < 11 ) {
				Log.Add( "upgrade to version 11" );

				Database.Execute( "alter table VirtualMachine add ISOImage varchar(250) not null default ''" );

				Database.Execute( "update Param set Value = '11' where Name = 'DatabaseVersion'" );
			}

			if ( DatabaseVersion < 12 ) {
				Log.Add( "upgrade to version 12" );
				Database.Execute( "insert into Param( Name, Value ) values( 'License', '1' )" );
				Database.Execute( "update Param set Value = '12' where Name = 'DatabaseVersion'" );
			}

			if ( DatabaseVersion < 13 ) {
				Log.Add( "upgrade to version 13" );
				Database.Execute( "insert into Param( Name, Value ) values( 'Login', '' )" );
				Database.Execute( "insert into Param( Name, Value ) values( 'Password', '' )" );
				Database.Execute( "update Param set Value = '13' where Name = 'DatabaseVersion'" );
			}

			if ( DatabaseVersion < 14 ) {
				Log.Add( "upgrade to version 14" );
				Database.Execute( "insert into Param( Name, Value ) values( 'Domain', '' )" );
				Database.Execute( "update Param set Value = '14' where Name = 'DatabaseVersion'" );
			}

			if ( DatabaseVersion < 15 ) {
				Log.Add( "upgrade to version 15" );

				Database.Execute( "alter table Server add Login varchar(40)" );
				Database.Execute( "alter table Server add Domain varchar(40)" );
				Database.Execute( "alter table Server add Pass varchar(40)" );

				Database.Execute( "update Param set Value = '15' where Name = 'DatabaseVersion'" );
			}

			if ( DatabaseVersion < 16 ) {
				Log.Add( "upgrade to version 16" );

				Database.Execute( "alter table Server alter column Pass varchar(250)" );

				Database.Execute( "update Param set Value = '16' where Name = 'DatabaseVersion'" );
			}

			if ( DatabaseVersion < 17 ) {
				Log.Add( "upgrade to version 17" );

				Database.Execute( "alter table VirtualMachine add RAM int not null default 0" );

				Database.Execute( "update Param set Value = '17' where Name = 'DatabaseVersion'" );
			}

			if ( DatabaseVersion < 18 ) {
				Log.Add( "upgrade to version 18" );

				// create local library

				string Lib = PhysicalPath + "library";
				// The default image library is a "library" folder under the application's physical
				// path, stored as the LibPath parameter.
				Directory.CreateDirectory( Lib );
				Database.Execute( "insert into Param( Name, Value ) values( 'LibPath', '" + Database.SqlSafeStr( Lib ) + "' )" );

				Database.Execute( "update Param set Value = '18' where Name = 'DatabaseVersion'" );
			}

			// create local library if it's not specified

			string LibPath = Database.LoadParam( "LibPath" );
			// Also covers databases that reached version 18 with an empty LibPath, recreating the
			// folder if needed.
			if ( LibPath == "" ) {
				string Lib = PhysicalPath + "library";
				if ( !Directory.Exists( Lib ) )
					Directory.CreateDirectory( Lib );
				Database.SaveParam( "LibPath", Lib );
			}


			Log.Add( "write check" );
			// Writes the current time to the WriteCheck parameter so a database that cannot be
			// written fails here during startup.
			Database.Execute( "update [Param] set [Value] = '" + Database.SqlSafeStr( DateTime.Now.ToString() ) + "' where Name = 'WriteCheck'" );

			Log.Add( "database check complete." );
		}

		// Initialize internals

		public static void Init() {

			// Free a worker that has stopped
			if ( Worker != null && Worker.ThreadState == System.Threading.ThreadState.Stopped ) {
				// A worker that exited, for example after losing the database connection, is
				// cleared so the block below starts everything again.
				Log.Add("free worker");
				Worker = null;
			}

			// Re-initialize connections if not initialized before

			if ( Worker == null ) {

				// read config from tallaVel section in web.config file
				ReadConfiguration();

				// The order matters: configuration first because it sets up logging, then the
				// database connection, migrations, and only then the settings that the migrations
				// may have added.
				Log.Add( "TallaVel v" + CurrentVersion + ", build " + CurrentBuild + " starting" );

				// Connect to database
				Database.Init();

				// CheckDatabase must precede LoadGlobalSettings because parameters such as Login
				// and Domain are created by the migrations.
				CheckDatabase();

				// Load parameters from database
				LoadGlobalSettings();

				// Clear thread names on restart
				Log.ThreadNames.Clear();

				// Timing data and the client, impersonation and update timestamps are reset on
				// every restart of the worker.
				ClearTimeStats();

				LastClientResponse = DateTime.Now;
				LastImpersonationErrorTime = DateTime.Now.AddDays( -1 );
				LastUpdateTime = DateTime.Now.AddDays( -100 );

				// License limits are loaded before any discovery so DiscoverServer can check
				// server and machine counts.
				License.LoadFromDatabase();

				// On first start after delayed termination,
				// we need to clear all client commands

				WorkerCommandID = 1;
				Log.Add( "clearing command queue" );
				// Commands and responses queued before a restart are thrown away, and IDs restart
				// at 1.
				WorkerCommands.Clear();
				ClientResponses.Clear();

				ImpersonatedLogin = "";

				// Read servers and business views

				if ( Servers == null ) {
					// The server and view lists are built once per process; later restarts of the
					// worker keep the cached lists.
					Log.Add( "reading server information" );
					Servers = new VirtualServerList();
					Servers.Load();

					Log.Add( "reading views information" );
					Views = new BusinessViewList();
					Views.Load();
				}

				// Starts working thread
				Log.Add( "starting worker" );

				// The worker starts before the background threads because those threads exit as
				// soon as the worker is not alive.
				Worker = new Thread( new ThreadStart( Worker_DoWork ) );
				Worker.Start();

				Log.Add( "worker started" );

				// Starts background threads

				StartBackgroundThreads();
			}
		}

		/// <summary>
		/// Resets the timing statistics and starts a new measuring period from now.
		/// </summary>
		public static void ClearTimeStats() {
			Log.Add( "clear time stats" );
			TimeStats.Clear();
			TimeStatsStartDate = DateTime.Now;
			TimeStatsCommandCount = 0;
		}

		// Check if need to auto update

		public static bool WantCheckUpdate() {
			// True when automatic updates are on and the last check, successful or not, was more
			// than a day ago.
			return GlobalSettings.AutoUpdate && LastUpdateTime.AddDays( 1 ) < DateTime.Now;
		}

		// web.config file override settings

		private static void ReadConfiguration() {
			// Reads the tallaVel/hyperSettings section and sets up logging from it; startup fails
			// if the section is absent.
			Log.Add( "reading configuration" );

			Settings = System.Configuration.ConfigurationManager.GetSection( "tallaVel/hyperSettings" ) as HyperSettings;
			if ( Settings == null ) 
				throw new Exception( "Config section 'tallaVel/hyperSettings' not found" );

			// Logs go to a "logs" folder next to the application folder; with an application path
			// of "C:\site\app\" this is "C:\site\app\..\logs".
			Log.Dir = HostingEnvironment.ApplicationPhysicalPath + ".." + Path.DirectorySeparatorChar + "logs";
			Log.Level = Settings.Log.Level;
			Log.Enabled = true;
			Log.Add( "config loaded" );
			Log.Add( "log level: " + Settings.Log.Level );
			Log.Add( "server browser enabled: " + Settings.ServerBrowserEnabled );
			Log.Add( "server events enabled: " + Settings.ServerEventsEnabled );

		}

		// Load global settings

		private static void LoadGlobalSettings() {
			Log.Add( "loading global settings" );

			// Builds a new GlobalSettings object from Param rows, stored as text: AutoUpdate is on
			// only for "1", and the password is decrypted, becoming empty if decryption fails.
			GlobalSettings = new GlobalSettings();

			GlobalSettings.ISOPath = Database.LoadParam( "ISOPath" );
			GlobalSettings.LibPath = Database.LoadParam( "LibPath" );
			GlobalSettings.AutoUpdate = Database.LoadParam( "AutoUpdate" ) == "1";
			GlobalSettings.Login = Database.LoadParam( "Login" );
			GlobalSettings.Domain = Database.LoadParam( "Domain" );
			GlobalSettings.Password = DecryptPassword( Database.LoadParam( "Password" ) );
		}

		// Worker command queue

		private static WorkerCommand PopCommand() {
			// Picks the first queued command of the highest priority, counting down from High to
			// Idle, so commands of equal priority leave in the order they were pushed; returns
			// null when the queue is empty.
			lock ( WorkerCommands ) {
				if ( WorkerCommands.Count > 0 ) {
					// Removing inside the foreach is followed at once by return, so the
					// enumeration never resumes over the changed list.
					for ( WorkerCommandPriority priority = WorkerCommandPriority.High; priority >= WorkerCommandPriority.Idle; priority-- ) {
						foreach ( WorkerCommand Command in WorkerCommands ) {
							if ( Command.Priority == priority ) {
								WorkerCommands.Remove( Command );
								return Command;
							}
						}
					}
				}
			}
			return null;
		}

		// Push new command into queue

		public static int PushCommand( WorkerCommand Command ) {
			// Assigns the next sequential ID under the queue lock, so IDs are unique and
			// increasing among commands pushed since Init.
			lock ( WorkerCommands ) {
				Command.ID = WorkerCommandID;
				WorkerCommandID++;
				
				// Only client-originated commands are logged here, keeping internal background
				// commands out of the log.
				if ( Command.ClientID != "" )
					Log.Add( "push command: " + Command.CommandCode.ToString() + ", server: " + Command.ServerName + ", machine: " + Command.ConfigID + ", ID: " + Command.ID.ToString() );
				
				WorkerCommands.Add( Command );
			}
			return Command.ID;
		}

		/// <summary>
		/// Attaches the requesting client so ProcessCommand can send that client a completion or
		/// error response.
		/// </summary>
		public static int PushCommand( WorkerCommand Command, string ClientID ) {
			Command.ClientID = ClientID;
			return PushCommand( Command );
		}

		// Push new command into queue if not exists yet

		private static void PushCommandOnce( WorkerCommand Command ) {
			// Default overload: a duplicate replaces the queued command's Data1 and Data2 with the
			// new values.
			PushCommandOnce( Command, true );
		}

		/// <summary>
		/// Deduplicates by command code, server name and ConfigID. When a match is queued its ID is
		/// returned instead of a new one, and with Overwrite its data payloads are replaced, so the
		/// latest request wins.
		/// </summary>
		public static int PushCommandOnce( WorkerCommand Command, bool Overwrite ) {
			lock ( WorkerCommands ) {
				Log.Add( "push command once: " + Command.CommandCode.ToString() + ", server: " + Command.ServerName + ", machine: " + Command.ConfigID , 7);
				// FindCommand does no locking of its own and relies on this method already holding
				// the WorkerCommands lock; PushCommand takes the same lock again, which is allowed
				// for the same thread.
				WorkerCommand ExistingCommand = FindCommand( Command.CommandCode, Command.ServerName, Command.ConfigID );
				if ( ExistingCommand != null ) {
					Log.Add( "command already exists", 7 );
					if ( Overwrite ) {
						Log.Add( "overwrite existing command", 7 );
						ExistingCommand.Data1 = Command.Data1;
						ExistingCommand.Data2 = Command.Data2;
					}
					return ExistingCommand.ID;
				}
				return PushCommand( Command );
			}
		}

		// Find command in queue

		private static WorkerCommand FindCommand( WorkerCommandCode CommandCode, string ServerName, string ConfigID ) {
			// Exact, case-sensitive match on all three fields; null when nothing is queued.
			foreach ( WorkerCommand Command in WorkerCommands ) {
				if ( Command.CommandCode == CommandCode &&
						Command.ServerName == ServerName &&
						Command.ConfigID == ConfigID )
					return Command;
			}
			return null;
		}

		/// <summary>
		/// Used to avoid queuing the same notification twice for a client: matches on client,
		/// response code and message.
		/// </summary>
		private static ClientResponse FindClientResponse( string ClientID, ClientResponseCode Code, string Message ) {

			foreach ( ClientResponse response in ClientResponses ) {
				if ( response.Code == Code && response.ClientID == ClientID && response.Message == Message )
					return response;
			}

			return null;
		}

		// Execute virtual machine server command

		private static void ProcessCommand( WorkerCommand Command ) {

			// Commands with no client come from background code and are logged at a quieter level.
			int level;
			if ( Command.ClientID == "" )
				level = 7;
			else 
				level = 5;

			Log.Add( "processing command: " + Command.CommandCode.ToString() + ", server: " + Command.ServerName + ", machine: " + Command.ConfigID, level );

			// ProgressOperation is set by handlers that start a long Virtual Server task, and it
			// is reported to the client in the completion response.
			DateTime dtStart = DateTime.Now;
			bool ProgressOperation = false;

			string FriendlyErrorMessage = "";
			// When left true, a successful client command gets a CommandComplete response here;
			// CreateLibraryImage clears it, so no completion is pushed for that command at this
			// point.
			bool NoReply = true;

			// Run command
			try {

				// Dispatches on the command code; every handler runs on the Worker thread, which
				// is why they may use the parameterless Impersonate.
				switch ( Command.CommandCode ) {

				case WorkerCommandCode.ChangeMachineState:
					ChangeMachineState( Command.ServerName, Command.ConfigID, StringToMachineState( Command.Data1 ), ref ProgressOperation );
					break;

				case WorkerCommandCode.DeleteServer:
					DeleteServer( Command.ServerName, Command );
					break;

				case WorkerCommandCode.DeleteMachine:
					DeleteMachine( Command.ServerName, Command.ConfigID, Command );
					break;

				// Discovery connects with the stored account, so it is refused while no global
				// login is set.
				case WorkerCommandCode.Discover:
					if ( GlobalSettings.Login == "" )
						throw new Exception( "Please fill-in account information in global settings before discovering" );

					DiscoverServer( Command.ServerName, Command );
					break;

				case WorkerCommandCode.AddServers:
					AddServers( Command.ServerName, Command );
					break;

				case WorkerCommandCode.RegisterServer:
					RegisterServer( Command.ServerName, Command.ConfigID, Command );
					break;

				case WorkerCommandCode.RefreshServer:
					RefreshServer( Command.ServerName );
					break;

				case WorkerCommandCode.DiscoverDomain:
					DiscoverDomain( Command.ServerName, Command );
					break;
				
				case WorkerCommandCode.ExecuteAction:
					ExecuteMachineAction( Command.ServerName, Command.ConfigID, Command.Data1, Command, ref ProgressOperation );
					break;

				case WorkerCommandCode.SetMachineNotes:
					SetMachineNotes( Command.ServerName, Command.ConfigID, Command.Data1 );
					break;

				case WorkerCommandCode.UpdateMachineState:
					UpdateMachineState( Command.ServerName, Command.ConfigID, Command.Data1 );
					break;

				case WorkerCommandCode.SetGlobalSettings:
					SetGlobalSettings( Command.Data2 as GlobalSettings, Command );
					break;

				case WorkerCommandCode.SetServerSettings:
					SetServerSettings( Command.ServerName, Command.Data1, Command );
					break;

				case WorkerCommandCode.InsertISOImage:
					InsertISOImage( Command.ServerName, Command.ConfigID, Command.Data1, Command );
					break;

				case WorkerCommandCode.SetViewSettings:
					SetViewSettings( Command.Data2 as BusinessViewSettings, Command );
					break;

				case WorkerCommandCode.DeleteView:
					DeleteView( Convert.ToInt32( Command.ServerName ), Command );
					break;

				case WorkerCommandCode.SetUndoAction:
					SetUndoAction( Command.ServerName, Command.ConfigID, StringToVMUndoAction( Command.Data1 ), Command );
					break;

				case WorkerCommandCode.EnableVMRC:
					EnableVMRC( Command.ServerName, Command );
					break;

				case WorkerCommandCode.SaveServerState:
					SaveServerState( Command.ServerName );
					break;

				case WorkerCommandCode.ClearDatabase:
					ClearDatabase();
					break;

				case WorkerCommandCode.HandleServerEvent:
					HandleServerEvent( Command.Data2 as ServerEvent, Command );
					break;

				case WorkerCommandCode.SetServerAccount:
					// Gives the error response a script that reopens this server's dialog if
					// setting the account fails.
					FriendlyErrorMessage = "showServer( '" + 
						( Command.Data2 as SetServerAccountParam ).Server + "' )";

					SetServerAccount( Command.Data2 as SetServerAccountParam, Command );
					break;

				// These two codes only set flags; the Discoverer thread sees WantDiscover and
				// performs the discovery.
				case WorkerCommandCode.DiscoverServers:
					foreach ( VirtualServer Server in Servers ) 
						Server.WantDiscover = true;

					break;

				case WorkerCommandCode.DiscoverServer:
					VirtualServer server = Servers[ Command.ServerName ];

					if ( server != null ) 
						server.WantDiscover = true;

					break;

				case WorkerCommandCode.CreateVirtualMachine:
					CreateVirtualMachine( Command.Data2 as CreateMachineStruct, Command );
					break;

				case WorkerCommandCode.RemoveServers:
					RemoveServers( Command.ServerName, Command );
					break;

				case WorkerCommandCode.CreateLibraryImage:
					// CreateLibraryImage starts a separate task and returns at once, so no
					// completion response is sent here.
					NoReply = false;
					CreateLibraryImage( Command );
					break;

				case WorkerCommandCode.DeleteLibraryImage:
					DeleteLibraryImage( Command );
					break;

				default:
					throw new Exception( "Unknown command code: " + Command.CommandCode );
				}

				// Completion carries the command ID and whether a progress operation was started.
				if ( NoReply && Command.ClientID != "" )
					PushClientResponse( new ClientResponse( Command.ClientID, true, ClientResponseCode.CommandComplete, Command.ID.ToString(), ProgressOperation.ToString() ) );
			} catch ( ConnectionException ) {

				// We don't report about connection errors

				throw;
			} catch ( ThreadAbortException ) {
				throw;
			} catch ( Exception e ) {
				// Errors reach the client only when the command came from one; the exception is
				// still rethrown so the worker loop logs it. ConnectionException and
				// ThreadAbortException are rethrown earlier without a client error.
				if ( Command.ClientID != "" )
					PushClientResponse( new ClientResponse( Command.ClientID, false, ClientResponseCode.Error, e.Message, "", FriendlyErrorMessage ) );	

				throw;

			} finally {

				// Record time stats

				DateTime dtFinish = DateTime.Now;
				// Timing is recorded in finally, so failed commands are counted too; durations for
				// the same command and server are summed together with a call count.
				TimeSpan duration = dtFinish - dtStart;

				string key = Command.CommandCode.ToString() + ", server: " + Command.ServerName;

				if ( TimeStats[ key ] == null ) 
					TimeStats[ key ] = new TimeStatInfo( key, duration );
				else {
					TimeStatInfo TimeStat = TimeStats[ key ] as TimeStatInfo;
					TimeStat.Duration = TimeStat.Duration + duration;
					TimeStat.Count++;
				}

				TimeStatsCommandCount++;

			}
		}

		/// <summary>
		/// Deletes a library image folder named by the ServerName field of the command.
		/// </summary>
		private static void DeleteLibraryImage( WorkerCommand Command ) {
			Log.Add( "DeleteLibraryImage: " + Command.ServerName );

			// Only the last path segment is used, so "..\x\img" becomes "img" and only a direct
			// child of LibPath can be removed; empty, "." and ".." are refused.
			string Name = Path.GetFileName( Command.ServerName );
			if ( Name == "" || Name == "." || Name == ".." )
				throw new Exception( "Invalid library image name: " + Command.ServerName );

			// The recursive delete removes the image folder together with everything inside it.
			Directory.Delete( Path.Combine( GlobalSettings.LibPath, Name ), true );
		}

		/// <summary>
		/// Runs image creation on a new task thread registered in Tasks, so GetTasksInfo can show
		/// its progress while the worker goes on with other commands.
		/// </summary>
		private static void CreateLibraryImage( WorkerCommand Command ) {
			Log.Add( "CreateLibraryImage, Server: " + Command.ServerName + ", Machine: " + Command.ConfigID );

			Task task = new CreateLibraryImageTask( Command );
			Tasks.Add( task );
			task.Thread.Start();
		}

		/// <summary>
		/// The list holds server IDs, converted from a comma-separated string; each ID is resolved
		/// to a name and deleted without a command, so clients are notified only once at the end.
		/// </summary>
		private static void RemoveServers( string servers, WorkerCommand Command ) {
			Log.Add( "RemoveServers: " + servers );
			StringArrayConverter saConv = new StringArrayConverter();
			string[] serverList = saConv.ConvertFrom( servers ) as string[];

			foreach ( string serverIDString in serverList ) {
				DeleteServer( Servers.GetByID( Convert.ToInt32( serverIDString ) ).Name, null );
			}

			if ( Command.ClientID != "" ) {
				PushAllClientsResponse( new ClientResponse( Command.ClientID, true, ClientResponseCode.UpdateMenu, "Servers" ), true );
				PushAllClientsResponse( new ClientResponse( Command.ClientID, true, ClientResponseCode.UpdateMenu, "BusinessViews" ), true );
			}
		}

		/// <summary>
		/// Exact, case-sensitive match on the virtual network name; returns null when none matches,
		/// and the caller then leaves the adapter unattached.
		/// </summary>
		private static VMVirtualNetwork FindNetworkByName( IVMVirtualServer Server, string NetworkName ) {
			Log.Add( "looking for network: " + NetworkName );
			foreach ( VMVirtualNetwork network in Server.VirtualNetworks ) {
				if ( network.Name == NetworkName ) {
					Log.Add( "found" );
					return network;
				}
			}
			Log.Add( "not found" );
			return null;
		}

		/// <summary>
		/// Creates a machine with one dynamic disk, memory, a network adapter and a DVD drive, then
		/// rediscovers the server so the new machine appears in the cache before the client is
		/// told.
		/// </summary>
		private static void CreateVirtualMachine( CreateMachineStruct Info, WorkerCommand Command ) {
			Log.Add( "creating machine, server: " + Info.ServerName + ", MachineName: " + Info.MachineName + ", Memory: " + Info.Memory + ", Disk size: " + Info.DiskSize + ", Disk bus: " + Info.DiskBus + ", Network adapter :" + Info.NetworkAdapter + ", client id: " + Command.ClientID );

			// Impersonate as administrator user
			Impersonate( Info.ServerName );

			try {
				IVMVirtualServer Server = GetServerConnection( Info.ServerName );

				Log.Add( "creating machine" );

				// A bare name such as "web01" gets a folder of its own under the server's default
				// configuration path, giving DefaultVMConfigurationPath + "web01\"; a name with a
				// directory part is passed with a null path.
				string path = null;
				if ( Path.GetFileName( Info.MachineName ) == Info.MachineName ) {
					path = Server.DefaultVMConfigurationPath + Path.GetFileNameWithoutExtension( Info.MachineName ) + Path.DirectorySeparatorChar;
					Log.Add( "using default configuration path: " + path );
				} else {
					Log.Add( "machine name includes path" );
				}

				IVMVirtualMachine NewMachine = Server.CreateVirtualMachine( Info.MachineName, path );

				Log.Add( "creating disk" );
				// The disk sits next to the new configuration file and is named after the machine,
				// for example web01.vhd.
				string DiskFileName = Path.Combine( Path.GetDirectoryName( NewMachine.File ), Path.GetFileNameWithoutExtension( Info.MachineName ) + ".vhd" );
				Log.Add( "file name: " + DiskFileName );

				// DiskSize is multiplied by 1024 before it is passed, so a DiskSize of 20 becomes
				// 20480. The loop below polls every 500 ms until the disk task completes, since
				// the disk must exist before it is attached.
				IVMTask2 task = Server.CreateDynamicVirtualHardDisk( DiskFileName, Info.DiskSize * 1024 );
				
				while ( !task.IsComplete ) {
					Log.Add( "waiting for hard disk.." );
					Thread.Sleep( 500 );
				}

				Log.Add( "disk created" );

				// "IDE" selects the IDE bus; any other value puts the disk on SCSI. The disk goes
				// on bus 0, device 0.
				VMDriveBusType DriveBusType;
				if ( Info.DiskBus == "IDE" )
					DriveBusType = VMDriveBusType.vmDriveBusType_IDE;
				else
					DriveBusType = VMDriveBusType.vmDriveBusType_SCSI;

				NewMachine.AddHardDiskConnection( DiskFileName, DriveBusType, 0, 0 );

				Log.Add( "configuring memory" );
				NewMachine.Memory = Info.Memory;

				Log.Add( "connecting network" );
				IVMNetworkAdapter NetworkAdapter = null;
				// Virtual Server collections are indexed from 1, so index 1 is the first existing
				// adapter; a new adapter is added only when the machine has none.
				if ( NewMachine.NetworkAdapters.Count == 0 ) {
					Log.Add( "creating adapters" );
					NetworkAdapter = NewMachine.AddNetworkAdapter();
				} else {
					Log.Add( "configuring first adapter" );
					NetworkAdapter = NewMachine.NetworkAdapters[1];
				}
				VMVirtualNetwork virtualNetwork = FindNetworkByName( Server, Info.NetworkAdapter );
				if ( virtualNetwork != null )
					NetworkAdapter.AttachToVirtualNetwork( virtualNetwork );

				Log.Add( "adding cd/dvd" );
				// The DVD drive takes IDE bus 0, device 1, beside the disk at device 0 when IDE is
				// used.
				NewMachine.AddDVDROMDrive( VMDriveBusType.vmDriveBusType_IDE, 0, 1 );

				Log.Add( "machine created" );

				Log.Add( "rescan machines for server" );
				// Passing null as the command keeps discovery quiet toward the client; it only
				// brings the new machine into the cache and database.
				DiscoverServer( Info.ServerName, null );

				Log.Add( "send feedback to client" );
				// The menu entry id is "vs_" plus the server ID, and the message carries a script
				// that opens the new machine's details.
				PushClientResponse( new ClientResponse( Command.ClientID, true, ClientResponseCode.UpdateMenu, "vs_" + Servers[Info.ServerName].ServerID ) );
				PushClientResponse( new ClientResponse( Command.ClientID, true, ClientResponseCode.Message, "Virtual machine succesfully created", "", "showMachineInfo( '" + Info.ServerName + "', '" + NewMachine.ConfigID + "', '" + NewMachine.Name + "' )" ) );

			} finally {
				StopImpersonating();
			}
		}

		// Save server state in database

		private static void SaveServerState( string ServerName ) {
			// Writes the cached server state to the database as its integer enum value; the
			// Discoverer queues this instead of writing the database itself.
			Log.Add( "SaveServerState: " + ServerName );

			VirtualServer Server = Servers[ServerName];
			if ( Server != null ) {
				lock ( Servers ) {
					Database.Execute( "update Server set State = " + Convert.ToInt32( Server.State ).ToString() + " where ServerID = " + Server.ServerID.ToString() );
				}
			} else {
				Log.Add( "server not found" );
			}
		}

		/// <summary>
		/// The ConfigID slot of the command carries the connect error text to store on the newly
		/// registered server.
		/// </summary>
		private static void RegisterServer( string Server, string ConnectError, WorkerCommand Command ) {
			RegisterServer( Server );
			Servers[ Server ].ConnectError = ConnectError;
			PushAllClientsResponse( new ClientResponse( "", true, ClientResponseCode.UpdateMenu, "Servers" ), true );
		}

		/// <summary>
		/// Registers each name from a comma-separated list and queues one Discover command per
		/// server, so connection attempts happen later and one by one on the worker.
		/// </summary>
		private static void AddServers( string Servers, WorkerCommand Command ) {
			Log.Add( "AddServers: " + Servers );
			StringArrayConverter saConv = new StringArrayConverter();
			string[] serverList = saConv.ConvertFrom( Servers ) as string[];

			foreach ( string server in serverList ) {
				RegisterServer( server );
				PushCommandOnce( new WorkerCommand( WorkerCommandCode.Discover, server ) );
			}

			PushAllClientsResponse( new ClientResponse( "", true, ClientResponseCode.UpdateMenu, "Servers" ), true );
		}

		// Set server login and password in database

		private static void SetServerAccount( SetServerAccountParam Param, WorkerCommand Command ) {
			// The password is never written to the log.
			Log.Add( "SetServerAccount: Server:" + Param.Server +
				", Login: " + Param.Login + ", Domain: " + Param.Domain +
				", Password: *******" 
			);

			// The whole change runs under the Servers lock so no other thread can open a
			// connection while the account is half updated in memory and the database.
			lock ( Servers ) {

				VirtualServer Server = Servers[Param.Server];

				try {
					// Lock Servers here not to let other thread to get new connection
					// on incompleted database write

					if ( Server == null )
						throw new Exception( "Invalid server name: " + Param.Server );

					// Remove old connection
					ServerConnection connection = ServerConnections[ Server.Name ] as ServerConnection;
					// Dropping the cached connection forces the next GetServerConnection to
					// reconnect with the new account.
					if ( connection != null ) {
						Log.Add( "dropping connection" );
						ServerConnections.Remove( Server.Name );
						connection.Connection = null;
						connection = null;
					}

					// Save to memory

					Log.Add( "saving to memory" );
					Server.Login = Param.Login;
					Server.Domain = Param.Domain;

					// An empty password means "unchanged" and keeps the current one.
					if ( Param.Password != "" )
						Server.Password = Param.Password;

					// Save to database

					Log.Add( "saving to database" );
					// The password is stored encrypted with machine-scope data protection, like
					// the global password.
					Database.Execute( "update Server set Login = '" + Database.SqlSafeStr( Server.Login ) +
						"', Domain = '" + Database.SqlSafeStr( Server.Domain ) +
						"', Pass = '" + Database.SqlSafeStr( EncryptPassword( Server.Password ) ) +
						"' where ServerID = " + Server.ServerID );

					// Test connection

					Log.Add( "testing connection" );

					// MinValue clears the 30-second reconnect delay in GetServerConnection so the
					// test connection happens now.
					Server.ConnectTime = DateTime.MinValue;
					UpdateServerState( Server, ServerState.Processing );

					// A failed logon or connection propagates from here, so the following
					// discovery is skipped and the error goes back to the client.
					Impersonate( Server.Name );
					try {
						GetServerConnection( Param.Server );
					} finally {
						StopImpersonating();
					}

					Log.Add( "connected" );

					// After a successful test the server's machines are rediscovered with the same
					// command, so the client gets the discovery result.
					DiscoverServer( Server.Name, Command );

				} finally {
					// Send RPC that server list changed
					PushAllClientsResponse( new ClientResponse( "", true, ClientResponseCode.UpdateMenu, "Servers" ), true );

				}
			}
		}

		/// <summary>
		/// Only Error entries are broadcast to clients, each client at most once per identical
		/// message.
		/// </summary>
		private static void HandleServerEvent( ServerEvent Event, WorkerCommand Command ) {
			Log.Add( "server event: " + Event.Message );

			if ( Event.EntryType == EventLogEntryType.Error )
				PushAllClientsResponse( new ClientResponse( "", false, ClientResponseCode.Error, Event.Message ), true );
		}

		/// <summary>
		/// Empties the in-memory server and view lists and their tables, blanks the License
		/// parameter and resets ISOPath to the default Additions folder.
		/// </summary>
		private static void ClearDatabase() {

			Log.Add( "clear database" );

			Servers.Clear();
			Views.Clear();
			Database.Execute( "delete from BusinessView" );
			Database.Execute( "delete from Server" );
			Database.Execute( "update Param set Value = '' where Name = 'License'" );
			Database.Execute( "update Param set Value = 'C:\\Program Files\\Microsoft Virtual Server\\Virtual Machine Additions' where Name = 'ISOPath'" );
		}

		// Set VMRC flag for virtual server

		private static void EnableVMRC( string ServerName, WorkerCommand Command ) {
			// Turns on VMRC on the host first, then mirrors the flag into the cache, so the cache
			// changes only after the host call succeeds.
			Log.Add( "EnableVMRC, server: " + ServerName );
			Impersonate( ServerName );
			try {
				IVMVirtualServer VirtualServer = GetServerConnection( ServerName );
				VirtualServer.VMRCEnabled = true;
				lock ( Servers ) 
					Servers[ ServerName ].VMRCEnabled = true;
			} finally {
				StopImpersonating();
			}
		}

		// Set undo disks state

		private static void SetUndoAction( string ServerName, string ConfigID, VMUndoAction Action, WorkerCommand Command ) {
			// Applies the undo disk action to the live machine; nothing is stored locally.
			Log.Add( "SetUndoAction, server: " + ServerName + ", ConfigID: " + ConfigID + ", Action: " + Action.ToString() );
			Impersonate( ServerName );
			try {
				IVMVirtualMachine Machine = GetMachineByConfigID( ServerName, ConfigID );
				Machine.UndoAction = Action;
			} finally {
				StopImpersonating();
			}
		}

		/// <summary>
		/// Accepts exactly "Commit", "Discard" or "Keep"; any other text throws.
		/// </summary>
		private static VMUndoAction StringToVMUndoAction( string Action ) {
			switch ( Action ) {
				case "Commit": return VMUndoAction.vmUndoAction_Commit;
				case "Discard": return VMUndoAction.vmUndoAction_Discard;
				case "Keep": return VMUndoAction.vmUndoAction_Keep;
			}
			throw new Exception( "Unknowm Undo action: " + Action );
		}

		// Delete business view

		private static void DeleteView( int ViewID, WorkerCommand Command ) {
			// The view leaves memory first and then the database, where its BusinessViewMachine
			// links go too through the cascading key created in version 9.
			lock ( Servers ) {
				Log.Add( "deleting vm view " + ViewID );

				BusinessView View = Views.GetByID( ViewID );

				if ( View == null )
					throw new Exception( "View not found" );

				// Remove from memory

				Views.Remove( View );

				// Update database

				Database.Execute( "delete from BusinessView where BusinessViewID = " + ViewID );

				if ( Command.ClientID != "" ) 
					PushClientResponse( new ClientResponse( Command.ClientID, true, ClientResponseCode.UpdateMenu, "BusinessViews" ) );
			}
		}

		// Edit business view

		private static void SetViewSettings( BusinessViewSettings Settings, WorkerCommand Command ) {
			// ViewID 0 means create a new view; any other ID updates that view's name. Both paths
			// then sync the machine list.
			lock ( Servers ) {
				Log.Add( "setting vm view settings, ViewID: " + Settings.ViewID + ", Name: " + Settings.Name + ", Machines: " + Settings.Machines );

				BusinessView View = Views.GetByID( Settings.ViewID );

				// Names must be unique, which the database enforces as well; a duplicate gets an
				// error response and nothing changes.
				if ( Settings.ViewID == 0 ) {
					Log.Add( "creating new view" );

					// New view
					if ( Views[ Settings.Name ] != null ) {

						Log.Add( "view with name '" + Settings.Name + "' already exists" );

						if ( Command.ClientID != "" ) 
							PushClientResponse( new ClientResponse( Command.ClientID, false, ClientResponseCode.Error, "vm view with name '" + Settings.Name + "' already exists. Choose another name." ) );

						return;
					}

					Log.Add( "adding view" );
					// The new identity value is not returned, so the list is reloaded and the view
					// is looked up again by name to get its ID.
					Database.Execute( "insert into BusinessView( Name ) values( '" + Database.SqlSafeStr( Settings.Name ) + "' )" );

					// Reload new business view
					Views.Load();
					View = Views[ Settings.Name ];

					if ( View == null )
						throw new Exception( "Failed to create View '" + Settings.Name + "'" );

					// Send new view to client

					if ( Command.ClientID != "" ) 
						PushClientResponse( new ClientResponse( Command.ClientID, true, ClientResponseCode.UpdateMenu, "BusinessViews" ) );

				} else {

					Log.Add( "updating view" );

					// Edit view 

					View.Name = Settings.Name;

					Database.Execute( "update BusinessView set Name = '" + Database.SqlSafeStr( Settings.Name ) + "' where BusinessViewID = " + View.BusinessViewID );

					// Send edited view to client

					if ( Command.ClientID != "" )
						PushClientResponse( new ClientResponse( Command.ClientID, true, ClientResponseCode.UpdateMenu, "View_" + Settings.ViewID ) );

				}

				Log.Add( "updating view machines" );

				string[] MachineIDs;

				// Machines is a comma-separated list of machine IDs; an empty string means the
				// view should end up with no machines.
				if ( Settings.Machines == "" )
					MachineIDs = new string[ 0 ];
				else 
					MachineIDs = Settings.Machines.Split( ',' );

				// Adds a link for each listed ID not yet in the view and then deletes links for
				// machines not listed. With {3, 5} in the view and "5,7" requested, 7 is inserted
				// and 3 removed.
				foreach ( string MachineID in MachineIDs ) {
					if ( View.Machines.GetByID( Convert.ToInt32( MachineID ) ) == null ) {
						Log.Add( "adding machine " + MachineID );
						Database.Execute( "insert into BusinessViewMachine( BusinessViewID, VirtualMachineID ) values( " +
							View.BusinessViewID + ", " + MachineID + " )"
						);
					}
				}

				foreach ( VirtualMachine Machine in View.Machines ) {
					bool found = false;
					foreach ( string MachineID in MachineIDs ) {
						if ( MachineID == Machine.MachineID.ToString() )
							found = true;
					}
					if ( !found ) {
						Log.Add( "removing machine " + Machine.MachineID);
						Database.Execute( "delete from BusinessViewMachine where BusinessViewID = " + View.BusinessViewID +
							" and VirtualMachineID = " + Machine.MachineID
						);
					}
				}

				Log.Add( "reloading machine" );
				// Reloads the machine list from the database so memory matches the rows just
				// written.
				View.Machines.LoadByBusinessView( View );

				if ( Command.ClientID != "" )
					PushClientResponse( new ClientResponse( Command.ClientID, true, ClientResponseCode.Message, "VM View '" + Settings.Name + "' saved.", "", "showBusinessViews()" ) );
			}
		}

		// Insert ISO image

		private static void InsertISOImage( string ServerName, string ConfigID, string File, WorkerCommand Command ) {
			// Mounts File into the machine's first DVD drive, or only empties the drive when File
			// is "", and records the choice for the machine in memory and the database.
			Log.Add( "inserting ISO image " + File + " to " + ServerName + "/" + ConfigID );

			Impersonate( ServerName );
			try {

				IVMVirtualMachine Machine = GetMachineByConfigID( ServerName, ConfigID );
				if ( Machine != null ) {
					if ( Machine.DVDROMDrives.Count == 0 ) 
						throw new Exception( "Machine has no DVD drives" );

					// Index 1 is the first drive. Whatever is attached, image or host drive, is
					// released before the new image goes in.
					IVMDVDDrive Drive = Machine.DVDROMDrives[1];
					if ( Drive.Attachment == VMDVDDriveAttachmentType.vmDVDDrive_Image )
						Drive.ReleaseImage();

					if ( Drive.Attachment == VMDVDDriveAttachmentType.vmDVDDrive_HostDrive )
						Drive.ReleaseHostDrive();

					if ( File != "" ) {
						Drive.AttachImage( File );
						Log.Add( "ISO image loaded" );
					} else {
						Log.Add( "ISO image unmounted" );
					}

					VirtualMachine VirtualMachine = Servers[ServerName].Machines[ConfigID];

					// Errors are caught below and sent to the client as a message but not
					// rethrown, so ProcessCommand still sends its CommandComplete response
					// afterwards.
					lock ( Servers ) {
						VirtualMachine.ISOImage = File;
						Database.Execute( "update VirtualMachine set ISOImage = '" + Database.SqlSafeStr( File ) + 
							"' where VirtualMachineID = " + VirtualMachine.MachineID );
					}
				} else 
					Log.Add( "ERROR: can't find machine" );

			} catch ( Exception e ) {
				// The error is logged and, for a client command, reported with the image name; the
				// finally block still ends the impersonation.
				Log.Add( "ERROR: " + e.Message );

				if ( Command.ClientID != "" )
					PushClientResponse( new ClientResponse( Command.ClientID, false, ClientResponseCode.Error, "Can't insert ISO image '" + File + "': " + e.Message ) );
			} finally {
				StopImpersonating();
			}
		}

		// Set local server settings

		private static void SetServerSettings( string ServerName, string ISOPath, WorkerCommand Command ) {
			// Saves a newline-separated list of ISO folders for one server; an empty list makes
			// the server use the global path again.
			lock ( Servers ) {

				try {
					VirtualServer Server = Servers[ServerName];

					if ( Server == null )
						throw new Exception( "Server " + ServerName + " not found" );

					// Paths are trimmed and deduplicated, then each folder is listed as a check:
					// one that cannot be read throws before anything is saved.
					string[] ISOPaths = ParsePathList( ISOPath );

					GetISOImages( ISOPaths );

					ISOPath = string.Join( "\n", ISOPaths );

					// The success message is queued before the path is saved; the response is only
					// delivered when the client next polls.
					if ( Command.ClientID != "" )
						PushClientResponse( new ClientResponse( Command.ClientID, true, ClientResponseCode.Message, "Server settings saved" ) );

					if ( ISOPath == "" ) {
						Log.Add( "server " + ServerName + " ISOPath reset to global settings" );
						ISOPath = GlobalSettings.ISOPath;
					}

					SetServerISOPath( Server, ISOPath );

					Log.Add( "server " + ServerName + " settings saved" );

				} catch ( Exception e ) {

					if ( Command.ClientID != "" )
						PushClientResponse( new ClientResponse( Command.ClientID, false, ClientResponseCode.Error, e.Message ) );

					Log.Add( "ERROR: can't access ISO Path " + ISOPath + ", " + e.Message );
				}
			}
		}

		// Server settings are protected by global lock

		internal static void SetServerISOPath( VirtualServer Server, string ISOPath ) {
			// Updates the cached and stored ISO path together under the Servers lock, which the
			// same thread may already hold.
			lock ( Servers ) {
				Server.ISOPath = ISOPath;
				Log.Add( "server " + Server.Name + " ISOPath set to: " + ISOPath );
				Database.Execute( "update Server set ISOPath = '" + Database.SqlSafeStr( ISOPath ) + "' where ServerID = " + Server.ServerID );
			}
		}

		// Save global settings

		private static void SetGlobalSettings( GlobalSettings Settings, WorkerCommand Command ) {
			// Validates and saves new global settings. Servers still using the old global ISO path
			// follow the new one, and a rescan of every server is queued afterwards even if saving
			// failed.
			Log.Add( "SetGlobalSettings" );

			lock ( Servers ) {
				try {

					// The library folder must already exist; it is not created here.
					if ( !Directory.Exists( Settings.LibPath ) )
						throw new Exception( "Library path not found: " + Settings.LibPath );

					string[] ISOPaths = ParsePathList( Settings.ISOPath );

					Settings.ISOPath = string.Join( "\n", ISOPaths );

					// Servers with their own ISO path keep it; only those equal to the old global
					// value are changed.
					string OldISOPath = GlobalSettings.ISOPath;

					// Update server settings
					foreach ( VirtualServer Server in Servers ) 
						if ( Server.ISOPath == OldISOPath )
							SetServerISOPath( Server, Settings.ISOPath );

					// Update password if changed
					Log.Add( "login: " + Settings.Login );

					// An empty password in the form keeps the stored password.
					if ( Settings.Password == "" ) {
						Settings.Password = GlobalSettings.Password;
						Log.Add( "password not changed" );
					} else 
						Log.Add( "new password set" );

					// The new object replaces GlobalSettings as a whole and is then written to the
					// Param table.
					GlobalSettings = Settings;
					SaveGlobalSettings();

				} catch ( Exception e ) {

					if ( Command.ClientID != "" )
						PushClientResponse( new ClientResponse( Command.ClientID, false, ClientResponseCode.Error, e.Message, "", "showGlobalSettings()" ) );

					Log.Add( "ERROR: can't set global settings: " + e.Message );

				}

				// Rescan Servers
				PushCommand( new WorkerCommand( WorkerCommandCode.DiscoverServers, "" ) );

			}
		}

		// Helper function

		public static string[] ParsePathList( string List ) {
			// Splits on newlines, trims each entry and drops blanks and exact duplicates while
			// keeping first-seen order; "C:\a\n C:\b \n\nC:\a" gives ["C:\a", "C:\b"].
			string[] Paths = List.Split( '\n' );

			StringCollection Processed = new StringCollection();

			foreach ( string TempPath in Paths ) {
				string Path = TempPath.Trim();
				// StringCollection.Contains compares exactly, so paths differing only in case are
				// both kept.
				if ( Path != "" && !Processed.Contains( Path ) ) {
					Processed.Add( Path );
				}
			}

			string[] ISOPaths = new string[Processed.Count];
			Processed.CopyTo( ISOPaths, 0 );

			return ISOPaths;
		}

		// Helper function

		private static string BooleanToString( bool Value ) {
			// Produces the "1" or "0" form used for flags in the Param table, matching how
			// LoadGlobalSettings reads AutoUpdate.
			if ( Value ) return "1"; else return "0";
		}

		private static void SaveGlobalSettings() {
			// Every global setting is stored as a text parameter; only the password is encrypted
			// first.
			Database.SaveParam( "ISOPath", GlobalSettings.ISOPath );
			Database.SaveParam( "LibPath", GlobalSettings.LibPath );
			Database.SaveParam( "AutoUpdate", BooleanToString( GlobalSettings.AutoUpdate ) );
			Database.SaveParam( "Login", GlobalSettings.Login );
			Database.SaveParam( "Domain", GlobalSettings.Domain );
			Database.SaveParam( "Password", EncryptPassword( GlobalSettings.Password ) );
			Log.Add( "global settings saved" );
		}

		/// <summary>
		/// Encrypt a string with machine-scope data protection. Return a base64 cipher text
		/// </summary>
		/// <param name="plaintext">String to be encrypted</param>
		/// <returns>Encrypted Text</returns>
		private static string EncryptPassword( string plaintext ) {

			Log.Add( "encrypting password" );

			// Both the text and the entropy are turned into UTF-8 bytes before protection, and
			// DecryptPassword reverses these steps in the opposite order.
			byte[] plaintextBytes = Encoding.UTF8.GetBytes( plaintext );
			byte[] entropyBytes = Encoding.UTF8.GetBytes( applicationEntropy );

			// LocalMachine scope ties the ciphertext to this computer, so a database moved to
			// another machine yields empty passwords through DecryptPassword.
			byte[] ciphertextBytes = ProtectedData.Protect( plaintextBytes, entropyBytes, DataProtectionScope.LocalMachine );

			Log.Add( "encrypted" );

			return Convert.ToBase64String( ciphertextBytes );
		}

		/// <summary>
		/// Decrypt a base64 string encrypted with machine-scope data protection. Return a clear string
		/// </summary>
		/// <param name="base64Ciphertext">encrypted string</param>
		/// <returns>De-Encrypted Text, or empty string on failure</returns>
		public static string DecryptPassword( string base64Ciphertext ) {

			Log.Add( "decrypting password" );

			// An empty stored value means no password was set and is returned without decryption.
			if ( base64Ciphertext == "" ) return "";

			try {
				byte[] ciphertextBytes = Convert.FromBase64String( base64Ciphertext );
				byte[] entropyBytes = Encoding.UTF8.GetBytes( applicationEntropy );

				// Fails on bad base64, a different machine or different entropy; all of these fall
				// into the catch and give an empty password.
				byte[] plaintextBytes = ProtectedData.Unprotect( ciphertextBytes, entropyBytes, DataProtectionScope.LocalMachine );

				Log.Add( "decrypted" );

				return Encoding.UTF8.GetString( plaintextBytes );
			} catch ( Exception e ) {
				Log.Add( "ERROR: can't decrypt password: " + e.Message );
				return "";
			}
		}

		/// <summary>
		/// Opens the RSA key pair in the named CSP key container, which the provider creates when
		/// it does not exist.
		/// </summary>
		private static RSACryptoServiceProvider GetKeyFromContainer( string ContainerName ) {
			Log.Add( "opening key container: " + ContainerName );

			CspParameters CspParams = new CspParameters();

			CspParams.KeyContainerName = ContainerName;

			RSACryptoServiceProvider Result = new RSACryptoServiceProvider( CspParams );
			        
			Log.Add( "key loaded" );

			return Result;
		}


		// Returns list of ISO images

		public static string[] GetISOImages( string Path ) {
			// Lists the .iso files directly inside one folder, not its subfolders, as full paths,
			// while impersonating the global account so network shares can be read with it.
			Log.Add( "GetISOImages, path: " + Path );

			StringCollection imagesInfo = new StringCollection();

			// Log in user and impersonate virtual server user to load iso image names
			IntPtr token = IntPtr.Zero;
			WindowsImpersonationContext impersonatedUser = null;
			// Uses a local context and token instead of the worker's static ones, so it may be
			// called from any thread.
			Impersonate( ref impersonatedUser, ref token, GlobalSettings.Login, GlobalSettings.Domain, GlobalSettings.Password );

			try {
				DirectoryInfo Directory = new DirectoryInfo( Path );
				// A folder that does not exist or cannot be read throws here, which
				// SetServerSettings uses to reject bad paths.
				FileInfo[] Files = Directory.GetFiles( "*.iso" );
				foreach ( FileInfo File in Files ) {
					imagesInfo.Add( File.FullName );
				}
			} finally {
				StopImpersonating( ref impersonatedUser, ref token );
			}

			string[] List = new string[imagesInfo.Count];
			imagesInfo.CopyTo( List, 0 );

			return List;
		}

		/// <summary>
		/// Joins the image lists of all folders in order; any folder that cannot be read makes the
		/// whole call throw.
		/// </summary>
		public static string[] GetISOImages( string[] Paths ) {
			StringCollection All = new StringCollection();

			foreach ( string Path in Paths ) { 
				string[] Images = GetISOImages( Path );
				All.AddRange( Images );
			}

			string[] List = new string[All.Count];
			All.CopyTo( List, 0 );

			return List;
		}

		// Update machine state

		private static void UpdateMachineState( string ServerName, string ConfigID, string State ) {
			// Reads the machine's real state from the host into the cache; the State text from the
			// command is only logged.
			Log.Add( "update vm " + ServerName + "/" + ConfigID + " state to " + State );

			VirtualServer Server = Servers[ServerName];

			// Get exists state
			VirtualMachine VirtualMachine = null;
			if ( Server != null ) 
				VirtualMachine = Server.Machines[ConfigID];

			// Impersonate and get actual state
			Impersonate( Server.Name );
			try {
				// Get actual state
				IVMVirtualMachine Machine = GetMachineByConfigID( ServerName, ConfigID );
				
				// The live state overwrites the cached value without a database write, then
				// clients are told the machine changed.
				Log.Add( "actual machine state: " + Machine.State.ToString() );

				// Update server state
				Servers[ServerName].Machines[ConfigID].State = Machine.State;

			} finally {
				StopImpersonating();
			}

			// Notify client about changes

			if ( VirtualMachine != null ) 
				MachineChanged( VirtualMachine );
		}

		/// <summary>
		/// Asks every client to refresh the machine window "vm_&lt;ServerID&gt;_&lt;MachineID&gt;"
		/// and the copy shown in each view holding it; ServerID 2, MachineID 7 and view 3 give
		/// "vm_2_7" and "View_3_vm_2_7".
		/// </summary>
		private static void MachineChanged( VirtualMachine Machine ) {
			PushAllClientsResponse( new ClientResponse( "", true, ClientResponseCode.UpdateWindow, "vm_" + Machine.Server.ServerID + "_" + Machine.MachineID ), true );

			foreach ( BusinessView View in Views ) {
				if ( View.Machines.GetByID( Machine.MachineID ) != null ) 
					PushAllClientsResponse( new ClientResponse( "", true, ClientResponseCode.UpdateWindow, "View_" + View.BusinessViewID + "_vm_" + Machine.Server.ServerID + "_" + Machine.MachineID ), true );
			}
		}

		/// <summary>
		/// Plain push: duplicates of an already queued response are allowed.
		/// </summary>
		public static void PushClientResponse( ClientResponse Response ) {
			PushClientResponse( Response, false );
		}

		/// <summary>
		/// Queues a response for one client. Unknown client IDs are skipped, so a client must have
		/// polled at least once within the last 100 seconds to receive anything.
		/// </summary>
		public static void PushClientResponse( ClientResponse Response, bool OneMessagePerClient ) {
			lock ( ClientResponses ) {

				if ( Clients[ Response.ClientID ] == null ) { 
					Log.Add( "client " + Response.ClientID + " do not exist. skip sending response" );
					return;
				}

				// With OneMessagePerClient, a response matching an already queued one in client,
				// code and message is skipped, so repeated "refresh Servers" notices collapse into
				// one.
				if ( !OneMessagePerClient || ( OneMessagePerClient && ( FindClientResponse( Response.ClientID, Response.Code, Response.Message ) == null ) ) ) {
					Log.Add( "push client response: " + Response.Code + ", message: " + Response.Message + " to " + Response.ClientID );
					ClientResponses.Add( Response );
				} else {
					Log.Add( "client response: " + Response.Code + ", message: " + Response.Message + " to " + Response.ClientID + " already exists, skip sending" );
				}
			}
		}

		/// <summary>
		/// Sends a copy of the response to every known client; the ClientID of the template is
		/// ignored.
		/// </summary>
		internal static void PushAllClientsResponse( ClientResponse Response, bool OneMessagePerClient ) {
			Log.Add( "push all clients response: " + Response.Code + ", message: " + Response.Message );
			lock ( ClientResponses ) {
				// The outer lock keeps the client list from being replaced by PopClientResponse
				// while it is enumerated; the inner lock taken by PushClientResponse is allowed on
				// the same thread.
				foreach ( string ClientID in Clients.Keys ) {
					PushClientResponse( new ClientResponse( ClientID, Response.Success, Response.Code, Response.Message, Response.Log ), OneMessagePerClient );
				}
			}
		}

		// Connect all servers to check their configuration

		private static void UpdateServerConnections() {

			// Reconnects or checks every cached connection under its own account. It uses the
			// Worker-only Impersonate, so it must run on the Worker thread.
			lock ( Servers ) {

				// copy all server names here, not to modify connections while iterating
				StringCollection serverNames = new StringCollection();
				// Names are copied first because GetServerConnection may remove or add cache
				// entries, which would break an enumeration of the table itself.
				foreach ( DictionaryEntry de in ServerConnections ) {
					serverNames.Add( de.Key as string );
				}

				foreach( string ServerName in serverNames ) {
					Impersonate( ServerName );
					try {
						GetServerConnection( ServerName );
					} finally {
						StopImpersonating();
					}
				}
			}
		}

		// Get server events

		public static ArrayList ServerLastEvents( string ServerName ) {
			// Returns copies of the connection's recent events, or null when the server has no
			// cached connection.
			Log.Add( "ServerLastEvents: " + ServerName );

			ArrayList result = null;

			lock ( Servers ) {

				ServerConnection Connection = ServerConnections[ServerName] as ServerConnection;

				if ( Connection != null ) {

					result = new ArrayList();

					foreach ( EventEntry Entry in Connection.LastEvents ) 
						result.Add( new EventEntry( Entry ) );
				}
			}

			return result;
		}

		// Get host stats counter. Return null if not available

		public static HistoryCounter GetServerCounter( string ServerName, string CounterName, ref bool Ready ) {
			// Returns null before Init has loaded the server list. Ready reports whether the
			// connection's counters have been filled, and stays false when there is no connection.
			if ( Servers == null ) 
				return null;

			lock ( Servers ) {

				Ready = false;

				ServerConnection Connection = ServerConnections[ServerName] as ServerConnection;

				if ( Connection != null ) {
					Ready = Connection.CountersReady;
					return (HistoryCounter) Connection.Counters[ CounterName ];
				}

				return null;
			}
		}

		/// <summary>
		/// Worker loop: runs one queued command at a time, or sleeps 200 ms when the queue is
		/// empty, until the thread is aborted or the database stops answering.
		/// </summary>
		private static void Worker_DoWork() {

			// Names the thread in the log so entries can be told apart from those of the other
			// threads.
			Log.ThreadNames.Add( Thread.CurrentThread, "Worker" );

			Log.Add( "worker started" );
			// After Sleep returns the thread is Running again, so the loop keeps going until an
			// abort changes the state.
			while ( Thread.CurrentThread.ThreadState == System.Threading.ThreadState.Running ) {
				try {
					// Connection and impersonation errors were already recorded on the server and
					// reported where they happened, so the catches below swallow them without
					// logging.
					WorkerCommand Command = PopCommand();
					if ( Command != null ) {
						ProcessCommand( Command );
					} else {
						Thread.Sleep( 200 );
					}

				} catch ( ConnectionException ) {
					// no need to report it twice
				} catch ( ImpersonationException ) {
				} catch ( ThreadAbortException ) {
					Thread.CurrentThread.Abort();
					Log.Add( "thread aborted, exiting" );
					break;
				} catch ( Exception e ) {
					Log.Add( "ERROR: " + e.Message );
					Log.Add( "trace: " + e.StackTrace.ToString() );
				}

				// Losing the database stops the worker; Init sees the stopped thread on its next
				// call and starts a new one.
				if ( !Database.Ready() ) {
					Log.Add( "database connection broken, exiting" );
					Thread.CurrentThread.Abort();
				}
			}

			// Releases every cached Virtual Server connection and the database connection when the
			// loop ends.
			CloseConnections();

			Log.Add( "worker stopped" );
		}

		/// <summary>
		/// Every 500 ms, discovers each server whose WantDiscover flag is set. It runs discovery on
		/// this thread with its own impersonation, so the worker queue is not blocked.
		/// </summary>
		private static void Discoverer_DoWork() {

			Log.ThreadNames.Add( Thread.CurrentThread, "Discoverer" );

			Log.Add( "discoverer started" );
			while ( Thread.CurrentThread.ThreadState == System.Threading.ThreadState.Running ) {
				try {
					Thread.Sleep( 500 );

					// The flag is cleared before discovery, so a request made during this pass
					// triggers another pass.
					foreach ( VirtualServer Server in Servers ) {
						if ( Server.WantDiscover ) {
							Log.Add( "discover server: " + Server.Name );
							Server.WantDiscover = false;
							ServerState OldState = Server.State;

							// Connection and impersonation failures are left as they are: the
							// server's state and error text were already updated.
							try {
								DiscoverServer( Server.Name, null );
							} catch ( ConnectionException ) {
							} catch ( ImpersonationException ) {
							}

							// The new state is saved through the worker, and Overwrite false
							// leaves an already queued save untouched.
							if ( Server.State != OldState ) {
								Log.Add( "server state changed, notify worker to save" );
								PushCommandOnce( new WorkerCommand( WorkerCommandCode.SaveServerState, Server.Name ), false );
							}
						}
					}

				} catch ( ThreadAbortException ) {
					Thread.CurrentThread.Abort();
					Log.Add( "thread aborted, exiting" );
					break;
				} catch ( Exception e ) {
					Log.Add( "ERROR: " + e.Message );
					Log.Add( "trace: " + e.StackTrace.ToString() );
				}

				// Stops when the worker is gone, so Init can start a fresh set of threads.
				if ( Worker == null || !Worker.IsAlive ) {
					Log.Add( "worker stopped, exiting" );
					Thread.CurrentThread.Abort();
				}
			}

			Log.Add( "discoverer stopped" );
		}

		/// <summary>
		/// Once a second, refreshes the preview of the machine returned by Servers.LastThumbnailed.
		/// </summary>
		private static void Thumbnailer_DoWork() {

			Log.ThreadNames.Add( Thread.CurrentThread, "Thumbnailer" );

			Log.Add( "thumbnailer started" );
			while ( Thread.CurrentThread.ThreadState == System.Threading.ThreadState.Running ) {
				try {
					Thread.Sleep( 1000 );

					// Setting ThumbnailTime to now before the refresh moves this machine to the
					// back of the rotation even if the refresh fails.
					VirtualMachine Machine = Servers.LastThumbnailed();
					if ( Machine != null ) {

						// Make it first in queue
						lock ( Servers ) {
							Machine.ThumbnailTime = DateTime.Now;
						}

						// Running machines are refreshed on each turn; StillImage is cleared so a
						// later pause or save gets one more capture.
						if ( Machine.State == VMVMState.vmVMState_Running ) {
							RefreshMachineThumbnail( Machine );
							Machine.StillImage = false;
						}

						// If was stopped before, refresh again
						// This is needed because vm state change event comes after connection closed and
						// client can't retrieve new vm state.

						if ( Machine.State == VMVMState.vmVMState_Paused || Machine.State == VMVMState.vmVMState_Saved ) {
							// A paused or saved machine gets exactly one capture after leaving
							// Running, then StillImage blocks further refreshes until it runs
							// again.
							if ( !Machine.StillImage ) {
								RefreshMachineThumbnail( Machine );
								Machine.StillImage = true;
							}
						}

					}

				} catch ( ConnectionException ) {
				} catch ( ImpersonationException ) {
				} catch ( ThreadAbortException ) {
					Thread.CurrentThread.Abort();
					Log.Add( "thread aborted, exiting" );
					break;
				} catch ( Exception e ) {
					Log.Add( "ERROR: " + e.Message );
					Log.Add( "trace: " + e.StackTrace.ToString() );
				}

				if ( Worker == null || !Worker.IsAlive ) {
					Log.Add( "worker stopped, exiting" );
					Thread.CurrentThread.Abort();
				}
			}

			Log.Add( "thumbnailer stopped" );
		}

		// Cleaning

		private static void CloseConnections() {

			Log.Add( "closing server connections" );

			// Clears the COM references of every cached connection, then the cache itself and the
			// database connection.
			foreach ( DictionaryEntry Entry in ServerConnections ) {
				ServerConnection Connection = Entry.Value as ServerConnection;
				Log.Add( "close server connection to " + Connection.Host );
				Connection.Connection = null;
			}

			ServerConnections.Clear();

			Database.Connection = null;
		}

		// Update server state
		// This function doesn't impersonate

		internal static void UpdateServerState( VirtualServer Server, ServerState State ) {
			// Clients are notified only when the state really changes, and at most once per client
			// for each pending "Servers" refresh.
			if ( Server.State != State ) {
				Log.Add( "update server " + Server.Name + " state from " + Server.State.ToString() + " to " + State.ToString() );
				Server.State = State;
				PushAllClientsResponse( new ClientResponse( "", true, ClientResponseCode.UpdateMenu, "Servers" ), true );
			}
		}

		/// <summary>
		/// Marks a long worker operation so GetTasksInfo can show it. Calls from other threads are
		/// ignored, and a second task on the worker is refused while one is active.
		/// </summary>
		private static void StartWorkerTask( string Description ) {
			if ( Thread.CurrentThread != Worker ) return;

			// The exception text is shown to the user as the reason the action must wait.
			if ( WorkerTask != null )
				throw new Exception( "Please wait, other task is running: " + WorkerTask.Description );

			Log.Add( "starting worker task: " + Description );
			WorkerTask = new TaskInfo( "", "", "", Description, 0, false, "" );

		}

		/// <summary>
		/// Must pair with StartWorkerTask on the Worker; does nothing on other threads.
		/// </summary>
		private static void StopWorkerTask() {
			if ( Thread.CurrentThread != Worker ) return;

			if ( WorkerTask == null ) 
				throw new Exception( "No worker task to stop" );

			Log.Add( "stopping worker task: " + WorkerTask.Description );

			WorkerTask = null;
		}

		/// <summary>
		/// Returns a cached connection to the host or creates one, with the calling thread already
		/// impersonating. Failures become ConnectionException after the server's state and error
		/// text are updated.
		/// </summary>
		public static VMVirtualServerClass GetServerConnection( string host ) {
			VirtualServer Server = Servers[host];

			ServerConnection connection = ServerConnections[host] as ServerConnection;

			if ( connection == null ) {

				// A server tried less than 30 seconds ago is not reconnected automatically;
				// setting ConnectTime to MinValue or far back, as SetServerAccount, RefreshServer
				// and DiscoverServer do, lifts this delay.
				if ( Server != null && Server.ConnectTime.AddSeconds( 30 ) > DateTime.Now ) {
					Log.Add( "connection to " + host + " delayed to " + Server.ConnectTime.AddSeconds( 30 ).ToString() );
					throw new ConnectionException( "server auto connection delayed" );
				}
				
				if ( Server == null )
					Log.Add( "server is not found in database" );
				else
					Log.Add( "server exists in database" );

				// The percentages 30 and 60 below are fixed progress points for the UI, not
				// measured progress.
				StartWorkerTask( "Connecting to server " + host );

				try {

					// Virtual server

					if ( Server != null ) 
						Server.ConnectTime = DateTime.Now;

					// ConnectTime is stamped before connecting, so a failure starts the 30-second
					// delay.
					Log.Add( "creating connection to server " + host + " as " + ImpersonatedLogin );

					if ( WorkerTask != null ) WorkerTask.Percentage = 30;

					// Resolve name - check if we are already connected to this server using ip
					Log.Add( "dns lookup: " + host );
					// The host name is resolved so a server added twice under different names, for
					// example by name and by IP, is refused.
					IPAddress[] addresses = Dns.GetHostAddresses( host );

					if ( WorkerTask != null ) WorkerTask.Percentage = 60;

					if ( addresses.Length == 0 ) 
						throw new Exception( "Can't resolve address " + host );

					// Each resolved address is compared with the addresses stored on every cached
					// connection, which UpdateServerTasks fills from the host's network addresses.
					foreach ( IPAddress address in addresses ) {
						Log.Add( "ip: " + address.ToString() );

						lock ( Servers ) {
							foreach ( DictionaryEntry de in ServerConnections ) {
								ServerConnection serverConnection = de.Value as ServerConnection;
								if ( serverConnection.IPAddresses.Contains( address.ToString() ) )
									throw new Exception( "You are already connected to this Server under other server name: '" + serverConnection.Host + "'. Remove one of duplicated server names." );
							}
						}
					}

					InitVS initVS = new InitVS();
					// A local host gets the class created without a host name; remote hosts pass
					// the host name.
					if ( ServerConnection.IsLocal( host ) )
						connection = new ServerConnection( host, initVS.GetVMVirtualServerClass() );
					else
						connection = new ServerConnection( host, initVS.GetVMVirtualServerClass( host ) );
					Log.Add( "connected" );

					// A successful connection clears the old error and marks the server Online.
					if ( Server != null ) {

						Log.Add( "check server state" );
						Server.ConnectError = "";
						UpdateServerState( Server, ServerState.Online );

					}

				} catch ( ThreadAbortException ) {
					// Application is closing
					Thread.CurrentThread.Abort();
					Log.Add( "thread aborted, stop connecting" );

				} catch ( Exception e ) {
					Log.Add( "connection error: " + e.Message );
					if ( Server != null ) {
						Server.ConnectError = e.Message;
						// An error text containing 80070005, which FriendlyConnectError reports as
						// access denied, marks the server AccessDenied; any other error marks it
						// Disconnected.
						if ( Server.ConnectError.Contains( "80070005" ) )
							UpdateServerState( Server, ServerState.AccessDenied );
						else
							UpdateServerState( Server, ServerState.Disconnected );
					}
					// Converting to ConnectionException lets the worker and background loops skip
					// logging the error again.
					throw new ConnectionException( e.Message );
				} finally {
					StopWorkerTask();
				}

				// Add to list if connected
				if ( connection != null ) {
					// The new connection is stored only after every check has passed, under the
					// Servers lock.
					Log.Add( "store server connection in cache" );
					lock ( Servers ) {
						ServerConnections[host] = connection;
					}
				}
				
			} else {
				// Cached connections are checked at most once a second and only from the
				// Discoverer thread, so worker commands do not pay for the check.
				Log.Add( "using cached connection to server " + host, 7 );

				// Check server connection

				if ( connection.CheckDate.AddSeconds( 1 ) < DateTime.Now && Thread.CurrentThread == Discoverer ) {

					// A failing task refresh means the connection is broken: it is removed and one
					// reconnect is tried recursively while the thread is running, otherwise the
					// error is rethrown.
					Log.Add( "checking connection to " + host, 7 );

					try {
						UpdateServerTasks( connection );
					} catch ( Exception e ) {

						// Remove broken connection
						Log.Add( "failed to update server tasks: " + e.Message );
						lock ( Servers ) {
							ServerConnections.Remove( host );
						}
						connection = null;

						if ( Thread.CurrentThread.ThreadState == System.Threading.ThreadState.Running ) {
							Log.Add( "trying to reconnect " );
							return GetServerConnection( host );
						} else {
							throw;
						}
					}

					// Only a successful check moves CheckDate forward.
					connection.CheckDate = DateTime.Now;
				}
			}


			// The COM server object itself is returned; the ServerConnection wrapper stays inside
			// the cache.
			return connection.Connection;
		}

		// Update operations progress information

		internal static void UpdateServerTasks( ServerConnection Connection ) {

			// Rebuilds the connection's task list from the host, matches tasks to cached machines
			// by their last task ID, and refreshes VMRC state and host IP addresses.
			Log.Add( "updating server tasks for " + Connection.Host, 7 );

			// The COM task collection is fetched before the lock is taken; the rebuild happens
			// under the Servers lock.
			IVMTaskCollection Tasks = Connection.Connection.Tasks;

			lock ( Servers ) {

				// The list is cleared and refilled on each call, so finished tasks the host no
				// longer reports drop out.
				Connection.Tasks.Clear();

				ArrayList TasksProcessed = new ArrayList();

				VirtualServer Server = Servers[ Connection.Host ];

				VirtualMachineList Machines;

				if ( Server != null ) 
					Machines = Server.Machines;
				else 
					Machines = null;

				foreach ( IVMTask2 Task in Tasks ) {
					string Description = Task.Description;

					// Replacing characters that aren't supported by the scripting engine
					Description = Description.Replace( "”", "\"" );
					// Curly quotes are turned into plain double quotes so the description can be
					// placed inside client script strings.
					Description = Description.Replace( "“", "\"" );

					Log.Add( "task: " + Description ); 

					// Testing if machine belongs to TallaVel virtual server

					VirtualMachine Machine;

					if ( Machines != null ) {
						Log.Add( "get machine for task: " + Task.ID );
						// The task ID matched here was stored as LastTaskID by ChangeMachineState
						// when it started the operation.
						Machine = Machines.GetByLastTaskID( Task.ID );
					} else
						Machine = null;

					if ( Machine != null ) {
						// Add to progress information
						TasksProcessed.Add( Machine );
						Log.Add( "machine " + Connection.Host + "/" + Machine.Name + " progress is " + Task.PercentCompleted );
						Connection.Tasks.Add( new TaskInfo( Connection.Host, Machine.Name, Machine.ConfigID, Description, Task.PercentCompleted, Task.IsComplete, Machine.TargetState ) );
					} else {
						// Add to progress information
						Connection.Tasks.Add( new TaskInfo( Connection.Host, "", "", Description, Task.PercentCompleted, Task.IsComplete, "" ) );
					}
				}

				// A machine still holding a task ID that the host no longer lists is treated as
				// finished: its task ID returns to -1 and its target state is cleared.
				if ( Machines != null ) {
					// Set all machines that's not displayed as completed
					foreach ( VirtualMachine Machine in Machines ) {

						if ( Machine.LastTaskID != -1 && !TasksProcessed.Contains( Machine ) ) {
							Log.Add( "machine " + Connection.Host + "/" + Machine.Name + " progress completed" );
							Machine.LastTaskID = -1;
							Machine.TargetState = "";
						}
					}
				}

				// Update VMRC state
				if ( Server != null )
					Server.VMRCEnabled = Connection.Connection.VMRCEnabled;

				// Update IP addresses

				IVMHostInfo HostInfo = Connection.Connection.HostInfo;
				// Host addresses come back as an object array and are copied into strings one by
				// one.
				object[] NetworkAddresses = HostInfo.NetworkAddresses as object[];

				string[] IPAddresses = new string[ NetworkAddresses.Length ];
				for ( int i = 0; i < NetworkAddresses.Length; i++ ) 
					IPAddresses[ i ] = NetworkAddresses[ i ] as string;

				StringArrayConverter sac = new StringArrayConverter();

				string[] OldIPAddresses = new string[ Connection.IPAddresses.Count ];
				Connection.IPAddresses.CopyTo( OldIPAddresses, 0 );

				// Server can send events for multiple NICs, 
				// So we update IP addresses from it

				if ( sac.ConvertToString( IPAddresses ) != sac.ConvertToString( OldIPAddresses ) ) {
					// Both lists are compared in their comma-joined form, and the stored list is
					// replaced only when that text differs.
					Connection.IPAddresses.Clear();
					Connection.IPAddresses.AddRange( IPAddresses );
					Log.Add( "server " + Connection.Host + " ip addresses: " + sac.ConvertToString( IPAddresses ) );
				}
			}
		}

		/// <summary>
		/// Refreshes tasks only when the server already has a cached connection; otherwise does
		/// nothing.
		/// </summary>
		private static void UpdateServerTasks( string ServerName ) {
			ServerConnection Connection = ServerConnections[ServerName] as ServerConnection;
			if ( Connection != null ) {
				UpdateServerTasks( Connection );
			}
		}

		// Get Machine specified by configuration id


		private static IVMVirtualMachine GetMachineByConfigID( string host, string configId ) {
			// Linear search of the host's machines by ConfigID; returns null when none matches.
			VMVirtualServerClass Server = GetServerConnection( host );
			foreach ( IVMVirtualMachine Machine in Server.VirtualMachines ) {
				if ( Machine.ConfigID == configId ) 
					return Machine;
			}
			return null;
		}

		/// <summary>
		/// Returns the current settings object as a reference taken under the Servers lock.
		/// </summary>
		public static GlobalSettings GetGlobalSettings() {
			lock ( Servers ) {
				return GlobalSettings;
			}
		}

		/// <summary>
		/// Called when a client polls. Drops expired responses and idle clients, records this
		/// client as active, then hands out its oldest pending response or null.
		/// </summary>
		public static ClientResponse PopClientResponse( string ClientID ) {
			lock ( ClientResponses ) {

				// Save client refresh date
				LastClientResponse = DateTime.Now;

				// Clear old records
				ArrayList ActiveResponses = new ArrayList();
				foreach ( ClientResponse CR in ClientResponses ) {
					// Responses not collected within 300 seconds are discarded.
					if ( CR.CreateDate.AddSeconds( 300 ) > DateTime.Now ) {
						ActiveResponses.Add( CR );
					} else {
						Log.Add( "client response to  " + CR.ClientID + " is outdated, removing" );
					}
				}
				ClientResponses.Clear();
				ClientResponses.AddRange( ActiveResponses );

				// Save client ID
				if ( Clients[ClientID] == null ) {
					// The first poll registers the client; until then PushClientResponse ignores
					// responses addressed to it.
					Clients.Add( ClientID, DateTime.Now );
				} else {
					Clients[ClientID] = DateTime.Now;
				}

				// Remove outdated clients
				Hashtable newClients = new Hashtable();
				// A new table is built instead of deleting while enumerating; clients silent for
				// more than 100 seconds are left out.
				foreach ( string _ClientID in Clients.Keys ) {
					DateTime dt = (DateTime) Clients[_ClientID];
					if ( dt.AddSeconds( 100 ) < DateTime.Now ) {
						Log.Add( "client " + _ClientID + " is outdated, removing" );
					} else {
						newClients.Add( _ClientID, dt );
					}
				}
				Clients = newClients;

				// Return new client response
				foreach ( ClientResponse Response in ClientResponses ) {
					// Responses are taken in the order they were queued, one per poll.
					if ( Response.ClientID == ClientID ) {
						ClientResponses.Remove( Response );
						return Response;
					}
				}

				// No client response
				return null;
			}
		}

		// Get all information about specified machine by configId

		public static VirtualMachine GetMachineInfo( string ServerName, string ConfigID ) {
			// Returns a new VirtualMachine built from the cached one under the lock; throws when
			// the server or machine is unknown instead of returning null.
			Log.Add( "GetMachineInfo: " + ServerName + ", " + ConfigID, 7 );
			lock ( Servers ) {
				VirtualServer server = Servers[ServerName];
				if ( server == null ) 
					throw new Exception( "Server '" + ServerName + "' not found" );

				VirtualMachine Machine = server.Machines[ConfigID];

				if ( Machine == null )
					throw new Exception( "Machine not found" );

				return new VirtualMachine( Machine );
			}
		}

		// Get all information about specified server

		public static VirtualServer GetServerInfo( string ServerName ) {
			lock ( Servers ) {
				// Returns null for an unknown name, otherwise a new VirtualServer built from the
				// cached one.
				return Servers[ServerName] == null ? null : new VirtualServer( Servers[ServerName] );
			}
		}

		// Get all information about specified server

		public static VirtualServer GetServerInfo( int ServerID ) {
			lock ( Servers ) {
				// Looks the server up by its database ID and returns a new object built from it.
				return new VirtualServer( Servers.GetByID( ServerID ) );
			}
		}

		// Get all information about specified view

		public static BusinessView GetViewInfo( int ViewID ) {
			lock ( Servers ) {
				// Returns null for an unknown view ID, otherwise a new BusinessView built from the
				// cached one.
				BusinessView View = Views.GetByID( ViewID );
				if ( View == null ) 
					return null;

				return new BusinessView( View );
			}
		}


		// Get all server information

		public static VirtualServerList GetServersInfo() {
			lock ( Servers ) {
				// Builds a new list from the cached servers while the lock is held.
				return new VirtualServerList( Servers );
			}
		}

		// Get all business views

		public static BusinessViewList GetViewsInfo() {
			lock ( Servers ) {
				// Builds a new view list from the cached views while the lock is held.
				return new BusinessViewList( Views );
			}
		}

		// Convert string to enum

		public static VMVMState StringToMachineState( string State ) {
			// Removes spaces and then tries each enum value from Invalid up to DeleteMachine,
			// comparing the name after its ten-character "vmVMState_" prefix. "Turned Off" becomes
			// "TurnedOff" and matches vmVMState_TurnedOff.
			State = State.Replace( " ", "" );
			for ( VMVMState state = VMVMState.vmVMState_Invalid; state <= VMVMState.vmVMState_DeleteMachine; state++ )
				if ( state.ToString().Substring( 10 ) == State )
					return state;

			throw new Exception( "Unknown machine state: " + State );
		}

		// Convert enum to string

		public static string MachineStateToString( VMVMState state ) {
			// Display names for machine states; any state not listed becomes "Unknown".
			switch ( state ) {
			case VMVMState.vmVMState_DeleteMachine: return "Deleted";
			case VMVMState.vmVMState_Invalid: return "Invalid";
			case VMVMState.vmVMState_MergingDrives: return "Merging Drives";
			case VMVMState.vmVMState_Paused: return "Paused";
			case VMVMState.vmVMState_Restoring: return "Restoring";
			case VMVMState.vmVMState_Running: return "Running";
			case VMVMState.vmVMState_Saved: return "Saved";
			case VMVMState.vmVMState_Saving: return "Saving";
			case VMVMState.vmVMState_TurnedOff: return "Turned Off";
			case VMVMState.vmVMState_TurningOff: return "Turning Off";
			case VMVMState.vmVMState_TurningOn: return "Turning On";
			default: return "Unknown";
			}
		}

		// Get screen snapshot of specified machine

		public static Bitmap GetThumbnail( string ServerName, string ConfigID ) {

			// Returns the cached preview bitmap that the Thumbnailer keeps up to date; no host
			// call is made here.
			Log.Add( "get thumbnail for " + ServerName + "/" + ConfigID, 7 );

			if ( Servers == null )
				return null;

			// GetMachineInfo throws for an unknown server or machine, so the null check below only
			// covers a null result.
			VirtualMachine Machine = GetMachineInfo( ServerName, ConfigID );

			if ( Machine == null ) 
				return null;

			return Machine.Thumbnail;
		}

		// Change machine state

		private static void ChangeMachineState( string ServerName, string ConfigID, VMVMState State, ref bool ProgressOperation ) {
			// Allowed transitions: to Running from TurnedOff or Saved (startup) or from Paused
			// (resume); to Paused from Running; to Saved from Running; to TurnedOff from Running
			// or Paused. Everything else throws before any change is made.
			ProgressOperation = false;

			lock ( Servers ) {
				Log.Add( "ChangeMachineState: " + ServerName + "/" + ConfigID + " to " + State.ToString() );

				// The cached machine is fetched before impersonating; an unknown server or machine
				// makes this line throw.
				VirtualMachine VirtualMachine = Servers[ServerName].Machines[ConfigID];

				Impersonate( ServerName );
				try {

					IVMVirtualMachine Machine = GetMachineByConfigID( ServerName, ConfigID );
					Log.Add( "current machine state: " + Machine.State );

					switch ( State ) {
						case VMVMState.vmVMState_Running:
							switch ( Machine.State ) {
									case VMVMState.vmVMState_TurnedOff:
									case VMVMState.vmVMState_Saved:
										Log.Add( "starting up machine" );
										// Startup, Save and TurnOff return host tasks: their IDs
										// and target state are stored so UpdateServerTasks can
										// report progress, and ProgressOperation tells the client
										// to expect it.
										VirtualMachine.LastTaskID = Machine.Startup().ID;
										VirtualMachine.TargetState = MachineStateToString( State );
										Log.Add( "task id: " + VirtualMachine.LastTaskID );
										ProgressOperation = true;
										UpdateServerTasks( ServerName );
										break;
									case VMVMState.vmVMState_Paused:
										Log.Add( "resuming machine" );
										Machine.Resume();
										break;
									default:
										throw new Exception( "Invalid current machine state" );
							};
							break;
						case VMVMState.vmVMState_Paused:
							switch ( Machine.State ) {
									case VMVMState.vmVMState_Running:
										Log.Add( "pausing machine" );
										Machine.Pause();
										break;
									default:
										throw new Exception( "Invalid current machine state" );
							};
							break;
						case VMVMState.vmVMState_Saved:
							switch ( Machine.State ) {
								case VMVMState.vmVMState_Running:
									Log.Add( "saving machine" );
									VirtualMachine.LastTaskID = Machine.Save().ID;
									VirtualMachine.TargetState = MachineStateToString( State );
									Log.Add( "task id: " + VirtualMachine.LastTaskID );
									ProgressOperation = true;
									UpdateServerTasks( ServerName );
									break;
								default:
									throw new Exception( "Invalid current machine state" );
							};
							break;
						case VMVMState.vmVMState_TurnedOff:
							switch ( Machine.State ) {
									case VMVMState.vmVMState_Running:
									case VMVMState.vmVMState_Paused:
										Log.Add( "turning off machine" );
										VirtualMachine.LastTaskID = Machine.TurnOff().ID;
										VirtualMachine.TargetState = MachineStateToString( State );
										Log.Add( "task id: " + VirtualMachine.LastTaskID );
										ProgressOperation = true;
										UpdateServerTasks( ServerName );
										break;
									default:
										throw new Exception( "Invalid current machine state" );
							};
							break;
						default:
							throw new Exception( "Invalid new machine state" );
					}
				} finally {
					StopImpersonating();
				}

				// Update and save state
				lock ( Servers ) {
					// The requested state is cached and stored right away, even while a started
					// task may still be running on the host.
					VirtualMachine.State = State;
					Database.Execute( "update VirtualMachine set State = " + Convert.ToInt32( State ) + " where VirtualMachineID = " + VirtualMachine.MachineID );
				}

				Log.Add( "machine state set" );
			}
		}

		/// <summary>
		/// Aborts a live thread and sets the caller's reference to null, so later checks see no
		/// thread.
		/// </summary>
		private static void StopThread( ref Thread thread ) {
			if ( thread != null ) {
				if ( thread.IsAlive ) {
					Log.Add( "stopping thread" );
					thread.Abort();
					while ( thread.ThreadState == System.Threading.ThreadState.Aborted )
						Thread.Sleep( 100 );
					Log.Add( "stopped" );
				}
				thread = null;
			}
		}

		/// <summary>
		/// Used by DeleteServer so the Discoverer and Thumbnailer do not walk the server list while
		/// a server is being removed.
		/// </summary>
		private static void StopBackgroundThreads() {
			Log.Add( "stopping background threads" );
			StopThread( ref Discoverer );
			StopThread( ref Thumbnailer );
			Log.Add( "stopped all background threads" );
		}

		/// <summary>
		/// The Discoverer and Thumbnailer both depend on ServerBrowserEnabled and are started
		/// together.
		/// </summary>
		private static void StartBackgroundThreads() {
			Log.Add( "starting background threads" );

			if ( Settings.ServerBrowserEnabled ) {

				Log.Add( "starting discoverer" );
				Discoverer = new Thread( new ThreadStart( Discoverer_DoWork ) );
				Discoverer.Start();
				Log.Add( "discoverer started" );

				Log.Add( "starting thumbnailer" );
				Thumbnailer = new Thread( new ThreadStart( Thumbnailer_DoWork ) );
				Thumbnailer.Start();
				Log.Add( "thumbnailer started" );
			}

			Log.Add( "started all background threads" );
		}

		// Remove server registration

		private static void DeleteServer( string ServerName, WorkerCommand Command ) {
			// Removes one server from memory, the database and the connection cache, with the
			// background threads stopped during the removal.
			lock ( Servers ) {
				Log.Add( "delete server " + ServerName );

				VirtualServer Server = Servers[ServerName];
				if ( Server == null )
					throw new Exception( "Server '" + ServerName + "' not found" );
				
				// The threads are stopped while the Servers lock is held and started again near
				// the end; an exception in between leaves them stopped.
				StopBackgroundThreads();

				ServerConnection Connection = ServerConnections[ServerName] as ServerConnection;

				// Remove from database (on delete cascade removes machine)

				int ServerID = Server.ServerID;
			
				// The cached connection is removed and stopped before the database row is deleted.
				if ( Connection != null ) {
					Log.Add( "remove server connection" );
					ServerConnections.Remove( ServerName );

					Connection.Stop();
					Connection = null;
				}

				Log.Add( "deleting server from database" );
				Database.Execute( "delete from Server where ServerID = " + ServerID );
				
				// Views.UpdateByServer then refreshes views that contained this server's machines.
				Servers.Remove( Server );

				// Remove from views
				Views.UpdateByServer( Server );

				Log.Add( "server deleted" );

				// Per-client menu updates are sent only for direct requests; RemoveServers passes
				// null and notifies everyone once.
				StartBackgroundThreads();

				if ( Command != null && Command.ClientID != "" ) {
					PushClientResponse( new ClientResponse( Command.ClientID, true, ClientResponseCode.UpdateMenu, "Servers" ) );
					PushClientResponse( new ClientResponse( Command.ClientID, true, ClientResponseCode.UpdateMenu, "BusinessViews" ) );
				}

			}
		}

		// This will not cover removal from HD

		private static void DeleteMachine( string ServerName, string ConfigID, WorkerCommand Command ) {
			// Removes the machine's row, its cached entry and its view memberships, then asks
			// every client to refresh the server's menu "vs_<ServerID>".
			lock ( Servers ) {
				Log.Add( "delete machine " + ServerName + "/" + ConfigID );

				VirtualMachine Machine = Servers[ServerName].Machines[ConfigID];
				
				Database.Execute( "delete from VirtualMachine where VirtualMachineID = " + Machine.MachineID );

				Servers[ServerName].Machines.Remove( Machine );

				// Remove from views
				Views.UpdateByServer( Servers[ServerName] );

				Log.Add( "machine deleted" );

				// Update server info on client
				PushAllClientsResponse( new ClientResponse( "", true, ClientResponseCode.UpdateMenu, "vs_" + Servers[ServerName].ServerID ), true );

			}
		}

		// Execute machine action

		private static void ExecuteMachineAction( string ServerName, string ConfigID, string Action, WorkerCommand Command, ref bool ProgressOperation ) {
			// Runs one named action on the live machine: Reset, Shutdown, DiscardSavedState,
			// DiscardDisks or MergeDisks; any other name throws.
			Log.Add( "ExecuteMachineAction: " + ServerName + "/" + ConfigID + ": " + Action );

			Impersonate( ServerName );

			try {
				IVMVirtualMachine Machine = GetMachineByConfigID( ServerName, ConfigID );

				switch ( Action ) {
					case "Reset": 
						Log.Add( "reset machine" );
						Machine.Reset();
						UpdateServerTasks( ServerName );
						break;
					// A guest that cannot shut down now gets an error response for the client but
					// no exception, so the command still completes normally.
					case "Shutdown":
						// for Virtual Machines HAL must be Virtual Machine Additions Hardware
						if ( !Machine.GuestOS.CanShutdown ) {
							Log.Add( "machine can't shutdown at this time" );
							if ( Command.ClientID != "" )
								PushClientResponse( new ClientResponse( Command.ClientID, false, ClientResponseCode.Error, "machine " + Machine.Name + " can't shutdown at this time" ) );
						} else {
							Machine.GuestOS.Shutdown();
							UpdateServerTasks( ServerName );
						}
						break;
					case "DiscardSavedState":
						Log.Add( "discard machine saved state" );
						Machine.DiscardSavedState();
						break;
					case "DiscardDisks":
						Log.Add( "discard undo disks" );
						Machine.DiscardUndoDisks();
						break;
					// Only the undo disk merge is flagged as a progress operation for the client.
					case "MergeDisks":
						Log.Add( "merge undo disks" );
						Machine.MergeUndoDisks();
						ProgressOperation = true;
						UpdateServerTasks( ServerName );
						break;
					default:
						throw new Exception( "Unknown machine action: " + Action );
				}
			} finally {
				StopImpersonating();
			}
		}

		// Update notes

		private static void SetMachineNotes( string ServerName, string ConfigID, string Notes ) {

			Log.Add( "SetMachineNotes for " + ServerName + "/" + ConfigID + ": " + Notes );

			// Notes are trimmed, written to the live machine, then cached and stored, and clients
			// are told to refresh the machine window.
			Notes = Notes.Trim();

			// The cached machine is looked up before the lock; an unknown server or machine throws
			// here.
			VirtualMachine VirtualMachine = Servers[ServerName].Machines[ConfigID];

			lock ( Servers ) {

				Impersonate( ServerName );
				try {
					IVMVirtualMachine Machine = GetMachineByConfigID( ServerName, ConfigID );
					Machine.Notes = Notes;
				} finally {
					StopImpersonating();
				}

				// Memory and database change only after the host accepted the notes, so a host
				// failure leaves both as they were.
				VirtualMachine.Notes = Notes;
				Database.Execute( "update VirtualMachine set Notes = '" + Database.SqlSafeStr( Notes ) + "' where VirtualMachineID = " + VirtualMachine.MachineID );

			}

			// Update machine info
			
			MachineChanged( VirtualMachine );

		}

		// Refresh server information

		private static void RefreshServer( string host ) {
			// Moving ConnectTime five hours back removes the 30-second reconnect delay, so the
			// next connection attempt for this server proceeds at once.
			Log.Add( "RefreshServer: " + host );
			VirtualServer Server = Servers[host];
			if ( Server != null ) {

				lock ( Servers ) {
					Server.ConnectTime = DateTime.Now.AddHours( -5 );
				}

			} else {
				Log.Add( "server not found" );
			}
		}

		// Register server in database
		private static bool RegisterServer( string host ) {
			// Inserts a server row when no row with this name exists and adds it to the cached
			// list. Returns true when a new server was registered and false when the name was
			// already present.
			Log.Add( "RegisterServer: " + host );
			lock ( Servers ) {
				// Register server
				
				// After RenameServers user can't register new server due to server is already listed
				// in DB under renamed server name. So we need to get all column from database as ADO.NET does
				
				System.Data.OleDb.OleDbDataAdapter oleDbDataAdapter = Database.GetDataAdapter( "select * from Server where Name = '" + Database.SqlSafeStr( host ) + "'"  );

				// The adapter from a select * query builds the insert command from the table's
				// full column set, so the new row goes in through Update.
				DataTable dataTable = new DataTable();
				oleDbDataAdapter.Fill( dataTable );

				if ( dataTable.Rows.Count == 0 ) {

					// New servers start in the Processing state until a connection succeeds.
					DataRow dr = dataTable.NewRow();
					dr["Name"] = host;
					dr["State"] = ServerState.Processing;
					dataTable.Rows.Add( dr );
					oleDbDataAdapter.Update( dataTable );
					// Filling again reads the row back, so ServerID carries the value the database
					// assigned.
					dataTable.Clear();
					oleDbDataAdapter.Fill( dataTable );
					
					Log.Add( "New virtual server registered: " + host );

					VirtualServer Server = new VirtualServer( Convert.ToInt32( dataTable.Rows[0]["ServerID"] ), host, "" );
					// ConnectTime set to now means automatic connections wait 30 seconds;
					// DiscoverServer resets it and connects at once.
					Server.ConnectTime = DateTime.Now;
					Servers.Add( Server );

					// Apply server settings
					SetServerISOPath( Server, GlobalSettings.ISOPath );

					return true;
				} else {
					Log.Add( "server already exists: " + host );
					return false;
				}
			}
		}

		/// <summary>
		/// Searches Active Directory for computers whose service principal names contain "vssrvc"
		/// and sends the client an HTML table of servers not yet registered, for selection.
		/// </summary>
		private static void DiscoverDomain( string Domain, WorkerCommand Command ) {
			Log.Add( "discovering domain " + Domain );

			string log = "";
			string Message = "No New Servers Discovered";
			bool success = true;
			string List = "";

			// The search runs as a worker task, so another worker task already running makes this
			// fail with a "please wait" message.
			StartWorkerTask( "Discovering domain " + Domain );

			try {

				// An empty name uses the global account, unless a server is registered under an
				// empty name.
				Impersonate( "" );

				try {
					string ActiveDirectory = "LDAP://" + Domain;
					log += "searching in " + ActiveDirectory + "\n";
					int count = 0;

					DirectoryEntry ldapConnection = new DirectoryEntry( ActiveDirectory );
					DirectorySearcher directorySearcher = new DirectorySearcher( ldapConnection );
					// Matches directory objects with any service principal name containing
					// "vssrvc".
					directorySearcher.Filter = "(serviceprincipalname=*vssrvc*)";

					SearchResultCollection resultCollection = directorySearcher.FindAll();

					foreach ( SearchResult result in resultCollection ) {
						ResultPropertyCollection propertyCollection = result.Properties;
						foreach ( object principalName in propertyCollection["serviceprincipalname"] ) {
							string principal = principalName.ToString();
							// The server name is the text after the seven-character "vssrvc/"
							// prefix, so "vssrvc/host1" gives "host1"; the break keeps one name
							// per directory object.
							if ( principal.StartsWith( "vssrvc/" ) ) {
								string serverName = principal.Substring( 7 );
								log += "server found: " + serverName + "\n";

								// Don't show registered servers
								if ( Servers[serverName] == null ) {
									log += "server marked for addition\n";

									List += "<tr>" +
										"<td><input type=checkbox name=Server" + count + " value='" + serverName + "'></td>" +
										"<td>" + serverName + "</td>" +
										"<td>" + result.Path.Substring( ActiveDirectory.Length + 1 ) + "</td>" +
										"</tr>";

									count++;
								} else {
									log += "server already in list\n";
								}
								break;
							}
						}
					}

					// Finding nothing new counts as failure, so the client gets the warning and
					// the log and not an empty table.
					if ( count > 0 ) {
						Message = "Found " + count + " server(s)\n";
					} else {
						Message =  "[WARNING]No new servers found\n";
						success = false;
					}

					log += "finished\n";

					// The discovered domain travels in a hidden input so the client can send it
					// back when adding the chosen servers.
					if ( List != "" ) 
						List = "<table  cellpadding=5 cellspacing=0 class='sortable'>" +
							"<thead>" +
								"<tr class=serversHeader>" +
									"<th class=\"sorttable_nosort\">&nbsp;</th>" +
									"<th class=\"sorttable_sort\">Server Name</th>" +
									"<th class=\"sorttable_sort\">Path to Server</th>" +
								"</tr>" +
							"</thead>" +
							"<input type=hidden id=discoveredDomain value='" + Domain + "'>" +
							"<tbody>" +
							List +
							"</tbody>" +
							"<tfoot>"+
								"<tr>" + 
									"<td colspan=3>" +
										"<input type=checkbox name=selectAllServers id=selectAllServers onclick='selectServers(this.checked);'> Select All" +
									"</td>" +
								"</tr>" +
							"</tfoot>" +
							"</table>";
						
				} finally {
					StopImpersonating();
				}

			} catch ( Exception e ) {
				Log.Add( "discover domain error: " + e.Message );
				Message = e.Message;
				success = false;
			} finally {
				StopWorkerTask();
			}

			// On failure the client gets a message with the collected log and a script reopening
			// the wizard; on success, an AddServers response with the HTML table.
			if ( Command != null && Command.ClientID != "" ) {
				ClientResponse response;

				if ( !success ) 
					response = new ClientResponse( Command.ClientID, success, ClientResponseCode.Message, Message, log, "showDiscoveryWizard()" );
				else
					response = new ClientResponse( Command.ClientID, success, ClientResponseCode.AddServers, List );

				PushClientResponse( response );
			}
			
			Log.Add( "finished domain discovering" );
		}

		/// <summary>
		/// Replaces connection errors containing a known code with a readable sentence; when more
		/// than one code appears, the later check wins. Other messages pass through unchanged.
		/// </summary>
		public static string FriendlyConnectError( string Message, string host ) {

			if ( Message.Contains( "80070005" ) ) {
				Message = "Unable to connect to " + host + ". Access Denied.";
			}

			if ( Message.Contains( "80040154" ) ) {
				Message = "Unable to connect to " + host + ". Virtual Server is not installed on target host.";
			}

			if ( Message.Contains( "800706ba" ) ) {
				Message = "Unable to connect to " + host + ". This error can be cause if the " + host + " is not running or behind a firewall.";
			}

			return Message;
		}

		/// <summary>
		/// Connects to a host and syncs its machine list with the cache and database, registering
		/// the host first when the license allows. It uses its own impersonation context, so both
		/// the Worker and the Discoverer can call it.
		/// </summary>
		private static void DiscoverServer( string host, WorkerCommand Command ) {

			if ( Command != null && Command.ClientID != "" ) 
				Log.Add( "discover server " + host );

			// modified makes clients refresh and the machine list reload at the end; registered
			// chooses the whole Servers menu over one server's entry.
			bool modified = false;
			bool registered = false;

			// Multiple connection to this host, 
			// so passive approach is used here - 
			// snaking from already existing connection rather than connecting separately

			if ( host == "" || host.ToLower() == "localhost" || host.ToLower() == System.Environment.MachineName ) {
				// An empty name, "localhost" or the machine name in lowercase is replaced by
				// Environment.MachineName, so the local host is cached under a single key.
				host = System.Environment.MachineName;
				if ( Command != null && Command.ClientID != "" )
					Log.Add( "forcing to machine name: " + host );
			}

			ServerConnection ServerConnectionRef = ServerConnections[ host ] as ServerConnection;

			bool connected = ServerConnectionRef != null;

			if ( connected ) {
				// An existing connection is only flagged for refresh; the same cached connection
				// is used below, not a second one.
				ServerConnectionRef.WantRefresh = true;
			}
			
			VMVirtualServerClass VirtualServer = null;
			bool success = false;

			// Update check date for virtual server

			lock ( Servers ) {
				// MinValue lifts the 30-second reconnect delay so this discovery connects now.
				if ( Servers[ host ] != null ) 
					Servers[ host ].ConnectTime = DateTime.MinValue;
			}

			// Connect to Virtual Server using server specific or global account

			IntPtr token = IntPtr.Zero;

			WindowsImpersonationContext impersonatedUser = null;
			// Picks the server's own account when it has one, otherwise the global account; a
			// logon failure throws before the try block, so no undo is needed.
			Impersonate( host, ref impersonatedUser, ref token );


			try {

				try {
					// Any connection failure is caught here, so the code below runs only when
					// success is set.
					VirtualServer = GetServerConnection( host );

					success = true;

					// Register host

					if ( !connected ) {
						modified = true;
					}

				} catch ( Exception e ) {
					Log.Add( "can't connect to server " + host + ", " + e.Message );

					if ( Command != null && Command.ClientID != "" ) {

						string FriendlyMessage = FriendlyConnectError( e.Message, host );

						// An unregistered host that refuses access asks the client to confirm
						// adding it anyway, with the raw error attached.
						if ( e.Message.Contains( "80070005" ) && Servers[host] == null ) {
							Log.Add( "server exists, but access denied, sending confirmation to client" );
							PushClientResponse( new ClientResponse( Command.ClientID, true, ClientResponseCode.ConfirmAddServer, host, e.Message ), true );
						}

						// Send to client when lookup from Manage Server dialog
						if ( Command.CommandCode == WorkerCommandCode.Discover )
							PushClientResponse( new ClientResponse( Command.ClientID, false, ClientResponseCode.Error, "Can't connect to server " + host, FriendlyMessage, "showDiscoveryWizard( '" + host + "' )" ) );
					}

				}

				if ( success ) {

					string log = "";
					string Message = "No New Server Discovered";
					bool success2 = true;
					registered = false;

					// success2 tracks the outcome told to the client. It turns false when a
					// license limit blocks the server or one of its machines.
					log += "Connected to " + host + " Virtual Server, version " + VirtualServer.Version + "\n"; 

					// Register server if it wasn't registered before

					if ( Servers[host] == null ) {

						// Check license limit
						if ( Servers.Count >= License.ServerLimit ) {
							// The server limit is checked only for hosts not yet registered;
							// already registered hosts always pass.
							success2 = false;
							Message = "Licensing violation";
							log = "You cannot add a new server to TallaVel as your license is limited to " + License.ServerLimit + " physical server(s) and " + License.VMLimit + " virtual machines. By adding this server you would exceed your license count. Please visit <a target=\"_blank\" href=\"http://www.vendor.example/license/?ref=6\">www.vendor.example</a> to acquire additional licenses.\n";
							if ( Command != null && Command.ClientID != "" )
								Log.Add( "Can't add server. License limit." );
						} else {
							log += "Registering server " + host + "\n";
							Message = "New Virtual Server registered";
							// Registration happens only after a successful connection, unlike
							// AddServers, which registers first and connects later.
							Servers.AddServer( host );
							modified = true;
							registered = true;
							success2 = true;
						}

					} else {
						success2 = true;
						Message = "Virtual Server information updated";
					}

					// At this point the server is already registered in database

					if ( success2 ) {

						// Refresh server list

						string DeleteSQL = ""; // Store machines existing now in this list

						// Every machine reported by the host is added, updated or kept, and its
						// database ID is collected so the delete below spares it.
						foreach ( IVMVirtualMachine VirtualMachine in VirtualServer.VirtualMachines ) {
							if ( Command != null )
								Log.Add( "vm: " + VirtualMachine.Name + ", state: " + VirtualMachine.State.ToString() );

							// New machine found
							log += "Virtual Machine found: " + VirtualMachine.Name + "\n";
							bool Exempt = false;
							VirtualMachine NewMachine = null;

							if ( Servers[host].Machines[ VirtualMachine.ConfigID ] == null ) {

								// Check license limit
								if ( Servers.VMCount() >= License.VMLimit ) {
									if ( Command != null && Command.ClientID != "" )
										Log.Add( "VM Limit hit" );
									success2 = false;
									Message = "Licensing violation";
									log = "You cannot add a new server to TallaVel as your license is limited to " + License.ServerLimit + " physical server(s) and " + License.VMLimit + " virtual machines. By adding this server you would exceed your license count. Please visit <a target=\"_blank\" href=\"http://www.vendor.example/license/?ref=6\">www.vendor.example</a> to acquire additional licenses.\n";
								} else {

									// The new machine starts with the global ISO path and the
									// host's current name, state, notes, undo flag, uptime and
									// memory.
									Log.Add( "new virtual machine registered" );

									log += "Virtual Machine registered\n";
									NewMachine = new VirtualMachine(
										Servers[host],
										VirtualMachine.ConfigID,
										VirtualMachine.Name, 
										VirtualMachine.State,
										VirtualMachine.Notes, 
										VirtualMachine.Undoable, 
										GlobalSettings.ISOPath, 
										VirtualMachine.Accountant.UpTime, 
										VirtualMachine.Memory
									);
									NewMachine.Save();
									modified = true;
									Exempt = true;

								}

							} else {
								// Uptime is left out of the change check below so that it alone
								// never causes a database write.
								NewMachine = Servers[host].Machines[ VirtualMachine.ConfigID ];

								// Determine is there any change in machine information
								// We don't check for UpTime, since it will cause too many
								// database updates
								if ( VirtualMachine.Name != NewMachine.Name || 
										NewMachine.ConfigID != VirtualMachine.ConfigID || 
										NewMachine.Notes != VirtualMachine.Notes || 
										NewMachine.State != VirtualMachine.State || 
										NewMachine.RAM != VirtualMachine.Memory ||
										NewMachine.Undoable != VirtualMachine.Undoable
								) {
									lock ( Servers ) {
										NewMachine.Name = VirtualMachine.Name;
										NewMachine.ConfigID = VirtualMachine.ConfigID; 
										NewMachine.State = VirtualMachine.State;
										NewMachine.RAM = VirtualMachine.Memory;
										NewMachine.Undoable = VirtualMachine.Undoable;
										NewMachine.Notes = VirtualMachine.Notes;
										NewMachine.Save();
									}
									Log.Add( "virtual machine changed" );
									modified = true;
								}

								// Uptime is refreshed in memory on every discovery without being
								// saved.
								NewMachine.UpTime = VirtualMachine.Accountant.UpTime;
								Exempt = true;
							}

							// Each kept machine adds an exclusion: IDs 4 and 9 on server 2 give
							// "delete from VirtualMachine where ServerID = 2 and VirtualMachineID
							// <> 4 and VirtualMachineID <> 9", and with no kept machines every row
							// for the server is deleted.
							if ( Exempt && NewMachine != null ) 
								DeleteSQL = DeleteSQL + " and VirtualMachineID <> " + NewMachine.MachineID;
						}

						// Remove machines that wasn't listed

						DeleteSQL = "delete from VirtualMachine where ServerID = " + Servers[host].ServerID + DeleteSQL;

						// A positive row count means machines vanished from the host, which counts
						// as a change.
						lock ( Servers ) {
							if ( Database.Execute( DeleteSQL ) > 0 ) {
								Log.Add( "virtual machine deleted" );
								modified = true;
							}
						}

					} else {
						// Drop server connection if we didn't allow to register new server

						Log.Add( "server not registered, drop connection from cache" );
						// A connection opened for a server the license refused is removed from the
						// cache, so it is not reused.
						lock ( Servers ) {
							if ( ServerConnections[host] != null ) {
								ServerConnections.Remove( host );
								Log.Add( "dropped" );
							}
						}
					}

					// Clients are told first, then the server's machine list is reloaded from the
					// database so the cache matches what was just written.
					if ( modified ) {
						if ( registered ) {
							PushAllClientsResponse( new ClientResponse( "", true, ClientResponseCode.UpdateMenu, "Servers" ), true );
						} else if ( Servers[host] != null ) {
							PushAllClientsResponse( new ClientResponse( "", true, ClientResponseCode.UpdateMenu, "vs_" + Servers[host].ServerID ), true );
						}

						lock ( Servers ) {
							if ( Servers[host] != null ) 
								Servers[host].LoadMachines();
						}
					}

					// Only a Discover command from a client gets the detailed result; on success
					// the response also opens the server options.
					if ( Command != null && Command.ClientID != "" && Command.CommandCode == WorkerCommandCode.Discover ) {

						ClientResponse response = new ClientResponse( Command.ClientID, success2, ClientResponseCode.Message, Message, log );

						if ( success2 )
							response.Script = "showServerOptions( '" + host + "')";

						PushClientResponse( response );
					}

					// ConnectTime set to now at the end means the next automatic connection for
					// this server waits 30 seconds.
					lock ( Servers ) {
						if ( Servers[host] != null ) 
							Servers[host].ConnectTime = DateTime.Now;
					}
				}

			} finally {
				StopImpersonating( ref impersonatedUser, ref token );
			}
		}

		// Helper function: Converts object array to integer array

		public static int[] ObjectToIntArray( object objArray ) {
			// Each element is unboxed as a byte and widened to int, so the array must hold boxed
			// bytes or the cast throws.
			int[] result = new int[( (object[]) objArray ).Length];
			int i = 0;
			foreach ( Object obj in ( (object[]) objArray ) ) {
				result[i] = (byte) obj;
				i++;
			}
			return result;
		}

		// Helper function: Converts object array to string array

		public static string[] ObjectToStringArray( object objArray ) {
			// Each element is cast to string; other types make the cast throw, and null elements
			// stay null.
			string[] result = new string[( (object[]) objArray ).Length];
			int i = 0;
			foreach ( Object obj in ( (object[]) objArray ) ) {
				result[i] = (string) obj;
				i++;
			}
			return result;
		}

		// Check if server connection exists
		public static bool ServerConnected( string ServerName ) {
			// True only while a connection to the server sits in the cache.
			return ServerConnections[ServerName] != null;
		}

		// Helper function: Machine finding

		private static VirtualMachine FindMachineByConfigID( string ServerName, string ConfigID, bool ThrowException ) {

			// Looks a machine up in the cache; ThrowException chooses between throwing and
			// returning null when the server or machine is unknown, and both cases are logged.
			VirtualServer Server = Servers[ServerName];
			if ( Server == null ) {
				Log.Add( "server " + ServerName + " not found" );
				if ( ThrowException ) throw new Exception( "server " + ServerName + " not found" );
				return null;
			}

			VirtualMachine Machine = Server.Machines[ConfigID];
			if ( Machine == null ) {
				Log.Add( "machine " + ConfigID + " not found on server " + ServerName );
				if ( ThrowException ) throw new Exception( "machine " + ConfigID + " not found on server " + ServerName );
				return null;
			}

			return Machine;
		}

		// Generate preview window

		private static void RefreshMachineThumbnail( VirtualMachine Machine ) {

			// Captures a 64 by 48 preview of the machine's screen and refreshes its cached uptime,
			// using a local impersonation so the Thumbnailer thread can call it.
			Log.Add( "generating thumbnail for " + Machine.Server.Name + "/" + Machine.ConfigID, 7 );

			// 32bppPArgb has performance issues
			Bitmap Thumbnail = new Bitmap( 64, 48, PixelFormat.Format32bppRgb );

			WindowsImpersonationContext impersonatedUser = null;
			IntPtr token = IntPtr.Zero;
			// Uses the server's own account, or the global one.
			Impersonate( Machine.Server.Name, ref impersonatedUser, ref token );
			try {
				VMVirtualServerClass Server = GetServerConnection( Machine.Server.Name );
				// Finds the live machine by ConfigID; when none matches, the blank bitmap is still
				// stored as the thumbnail.
				foreach ( IVMVirtualMachine VirtualMachine in Server.VirtualMachines ) {
					if ( VirtualMachine.ConfigID == Machine.ConfigID ) {

						Machine.UpTime = VirtualMachine.Accountant.UpTime;

						// The host fills one uint per pixel, row by row: pixel (x, y) sits at y *
						// 64 + x.
						uint[] arr = new uint[64 * 48];
						VirtualMachine.Display._GenerateThumbnail( arr );
 
						// Generate 32-bit thumbnail
						for ( int y = 0; y < Thumbnail.Height; y++ ) {
							for ( int x = 0; x < Thumbnail.Width; x++ ) {
								// Shifting the unsigned value keeps the top byte from sign
								// extension. 0x11223344 gives byte3 0x11, byte2 0x22 and byte1
								// 0x33, which become red 0x33, green 0x22 and blue 0x11; the
								// lowest byte is dropped.
								uint val = arr[y * Thumbnail.Width + x]; // arr is unsigned 32 bit, and we need unsigned shifts here
								int byte3 = (int) ( ( val & 0xff000000 ) >> 24 );
								int byte2 = (int) ( ( val & 0x00ff0000 ) >> 16 );
								int byte1 = (int) ( ( val & 0x0000ff00 ) >> 8 );
								Thumbnail.SetPixel( x, y, Color.FromArgb( byte1, byte2, byte3 ) );
							}
						}


					}
				}
			} finally {
				StopImpersonating( ref impersonatedUser, ref token );
			}
			// The finished bitmap replaces the cached one in a single assignment after the
			// impersonation ends.
			Machine.Thumbnail = Thumbnail;
		}

		// Get running tasks

		public static ArrayList GetTasksInfo() {
			// Combines host tasks from every cached connection, the running task threads and the
			// current worker task into new TaskInfo objects built under the Servers lock.
			ArrayList TasksInfo = new ArrayList();
			lock ( Servers ) {
				foreach ( DictionaryEntry de in ServerConnections ) {
					ServerConnection Connection = de.Value as ServerConnection;
					foreach ( TaskInfo Task in Connection.Tasks ) {
						TasksInfo.Add( new TaskInfo(
							Task.ServerName,
							Task.MachineName,
							Task.ConfigID,
							Task.Description,
							Task.Percentage,
							Task.Complete,
							Task.TargetState
						)
							); 
					}
				}

				// Task thread entries carry no target state.
				foreach ( Task Task in Tasks ) {
					TasksInfo.Add( new TaskInfo(
						Task.ServerName,
						Task.MachineName,
						Task.ConfigID,
						Task.Description,
						Task.Percentage,
						Task.Complete,
						""
					)
						);
				}

				if ( WorkerTask != null ) {
					TasksInfo.Add( new TaskInfo(
						WorkerTask.ServerName,
						WorkerTask.MachineName,
						WorkerTask.ConfigID,
						WorkerTask.Description,
						WorkerTask.Percentage,
						WorkerTask.Complete,
						""
					)
						);
				}
			}
			return TasksInfo;
		}

		// Check login impersonating

		public static string CheckLogin() {
			// Returns an empty string when the global account can log on and an error message
			// otherwise; the impersonation is undone at once.
			string r = "";

			IntPtr token = IntPtr.Zero;

			WindowsImpersonationContext impersonatedUser = null;
			try {
				// A logon failure throws before StopImpersonating, so on that path there is
				// nothing to undo.
				Impersonate( ref impersonatedUser, ref token, GlobalSettings.Login, GlobalSettings.Domain, GlobalSettings.Password );
				StopImpersonating( ref impersonatedUser, ref token );
			} catch ( Exception e ) {
				r = e.Message;
			}

			return r;
		}

		// Check update availability

		public static OperationResult CheckUpdate( bool Interactive ) {

			// Code stays "Failure" unless the request succeeds; Log carries the Interactive flag
			// as text for the caller.
			OperationResult Result = new OperationResult( true );
			Result.Code = "Failure";
			Result.Log = Interactive.ToString();

			Log.Add( "CheckUpdate" );
			// The time is recorded before the request, so a failed check still postpones the next
			// automatic one by a day.
			LastUpdateTime = DateTime.Now;

			try {
				// Both timeouts are 10 seconds, so a slow update service cannot block the caller
				// for long.
				HttpWebRequest req = (HttpWebRequest)WebRequest.Create("http://www.vendor.example/checkVersion.php");
				req.Timeout = 10000; 
				req.ReadWriteTimeout = 10000;
				Log.Add( "making request" );
				WebResponse response = req.GetResponse();
				Log.Add( "reading response" );
				Stream stream = response.GetResponseStream();
				Encoding encode = System.Text.Encoding.GetEncoding( "utf-8" );
				StreamReader reader = new StreamReader( stream, encode );
				string newVersion = reader.ReadToEnd();
				Log.Add( "response: " + newVersion );

				// The response body must be a bare build number; anything else throws and is
				// reported as the failure message.
				int i = Convert.ToInt32( newVersion );

				// A build number at or below CurrentBuild means up to date; a higher one gives
				// code "Update" with that number as the message.
				if ( i <= CurrentBuild ) {
					Result.Code = "OK";
					Result.Message = "You are currently running latest version of TallaVel " + CurrentVersion + "." + CurrentBuild ;
				} else {
					Result.Code = "Update";
					Result.Message = newVersion;
				}
			} catch ( Exception e ) {
				Log.Add( "failed to get version: " + e.Message );
				Result.Message = e.Message;
			}

			return Result;
		}

		/// <summary>
		/// Builds an img tag for a server counter graph. The same URL goes into src and into a
		/// custom baseUrl attribute, and the size constants fix the box.
		/// </summary>
		internal static string GetServerCounterHTML( string ServerName, string Source, GraphSize Size ) {
			string url = "servers/Graph.aspx?Source=" + Source +
				"&ServerName=" + HttpUtility.UrlEncode( ServerName ) +
				"&Size=" + Size + "&F=.png";

			int width;
			int height;

			// Only GraphSize.Big uses the big dimensions; every other size uses the small ones.
			if ( Size == GraphSize.Big ) {
				width = Data.BigGraphWidth;
				height = Data.BigGraphHeight;
			} else {
				width = Data.SmallGraphWidth;
				height = Data.SmallGraphHeight;
			}

			return "<img class=graph baseUrl=\"" + url + "\" src=\"" + url + "\" width=" + width + " height=" + height + ">";
		}

		/// <summary>
		/// Builds one stacked bar per host drive counter plus a legend, or "Not available" when the
		/// server has no cached connection or no HDD counters.
		/// </summary>
		internal static string GetServerDrivesHTML( string ServerName ) {
			ArrayList Drives = GetServerCounters( ServerName, "HDD" );

			if ( Drives.Count == 0 )
				return "Not available";

			string Result = "<table border=0 cellpadding=0 cellspacing=0 id=drives><tr>";

			foreach ( HDDHistoryCounter HDD in Drives ) {

				string url = "servers/Drive.aspx?ServerName=" + HttpUtility.UrlEncode( ServerName ) +
					"&Drive=" + HttpUtility.UrlEncode( HDD.HostDrive ) +
					"&Ext=.png";

				// Counter values are divided by 1024 for the "Gb" figures, and free space is what
				// remains after VM use and other use. DriveSize 102400, other 40960 and VM 20480
				// show 100 Gb capacity and 40 Gb free.
				string title = "Drive " + HDD.HostDrive;
				title = title + "\r\nCapacity: " + ( HDD.DriveSize / 1024 ) + " Gb";
				title = title + "\r\nFree space: " + ( HDD.DriveSize / 1024 - HDD.Graph.LastValue() / 1024 - HDD.MachineGraph.LastValue() / 1024 ) + " Gb";
				title = title + "\r\nSpace used by virtual machines: " + ( HDD.MachineGraph.LastValue() / 1024 ) + " Gb";
				title = title + "\r\nSpace used by other: " + ( HDD.Graph.LastValue() / 1024 ) + " Gb";

				Result = Result + "<td>" +
				"<img title=\"" + title + "\" width=" + Data.StackChartWidth + " height=" + Data.StackChartHeight + " class=\'graph\' baseUrl=\"" + url + "\" src=\"" + url + "\">" +
				"</td>";
			}

			// The legend image has a fixed height of 68, beside the bars.
			Result = Result + "<td>" +
				"<img width=" + Data.StackChartLegendWidth + " height=68 src=\"images/legend.png\" class='png_trans'>" +
				"</td>";

			Result += "</tr></table>";

			return Result;
		}

		// helper function

		internal static ArrayList GetServerCounters( string ServerName, string Prefix ) {

			// Returns the connection's counters whose names start with Prefix, ordered by name, or
			// an empty list when the server has no cached connection.
			ArrayList Result = new ArrayList();

			lock ( Servers ) {

				ServerConnection Connection = ServerConnections[ServerName] as ServerConnection;

				if ( Connection != null ) {

					ArrayList List = new ArrayList();

					foreach ( DictionaryEntry de in Connection.Counters ) {
						if ( de.Key.ToString().StartsWith( Prefix ) ) 
							List.Add( de.Key );
					}

					// Sorting the names gives a stable order, which sets the left-to-right order
					// of the drive bars.
					List.Sort();

					foreach ( string Name in List )
						Result.Add( Connection.Counters[Name] );

				}
			}
			return Result;
		}

		// Helper function. Done to shorten records.

		internal static IVMVirtualMachine GetServerMachine( IVMVirtualServer Server, string ConfigID ) {

			// Returns the first machine on the given server object whose ConfigID matches exactly,
			// or null; unlike GetMachineByConfigID it takes an already opened connection.
			foreach ( IVMVirtualMachine VirtualMachine in Server.VirtualMachines ) {
				if ( VirtualMachine.ConfigID == ConfigID ) {
					return VirtualMachine;
				}
			}

			return null;
		}

	}
}
