/*
 * Test harness for running TallaVel over HTTP. Instance builds a private data folder with a fresh
 * SQLite database, seeds rows and machine files directly, starts the web application on its port
 * and polls until it answers; Dispose stops it and deletes the folder. Client keeps a cookie
 * session, posts JSON calls to the AjaxPro endpoint, and collects the responses Ping returns so
 * that WaitFor and Command can match and consume them. Seeding with AddServer or AddMachine before
 * Start lets the application find that data when it starts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using Mono.Data.Sqlite;

namespace TallaVel.Tests
{
	// A private TallaVel instance: a fresh temporary data folder, seeded, then served by scripts/start.sh.
	public class Instance : IDisposable
	{
		public static readonly string Root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(Instance).Assembly.Location), "../.."));
		public static readonly string Host = Environment.MachineName;
		public readonly string Data;
		public readonly string Url;
		public readonly int Port;
		Process Server;

		public Instance(int Port)
		{
			this.Port = Port;
			Url = "http://127.0.0.1:" + Port + "/";
			Data = Path.Combine(Path.GetTempPath(), "tallavel-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(Data, "database"));
			Directory.CreateDirectory(Path.Combine(Data, "iso"));
			File.WriteAllText(Path.Combine(Data, "iso/test.iso"), "iso");
			Sql(File.ReadAllText(Path.Combine(Root, "001_TallaVel/database/TallaVel.sql")));
			// Login gets the current user name, and ISOPath gets the instance's own iso folder,
			// which holds one small test file.
			Sql("update Param set Value = '" + Environment.UserName + "' where Name = 'Login'; update Param set Value = '" + Iso + "' where Name = 'ISOPath'");
		}

		public string Iso { get { return Path.Combine(Data, "iso"); } }
		public string Machines { get { return Path.Combine(Data, "run/VirtualServer"); } }
		public string EventLogFolder { get { return Path.Combine(Data, "run/eventlog"); } }

		public object Sql(string sql)
		{
			using (SqliteConnection connection = new SqliteConnection("Data Source=" + Path.Combine(Data, "database/TallaVel.mdb")))
			{
				connection.Open();
				// Foreign keys are a per-connection setting in SQLite, so every call turns them on
				// again; ExecuteScalar returns the first column of the first row, or null when
				// there is none.
				using (SqliteCommand command = new SqliteCommand("PRAGMA foreign_keys = ON; " + sql, connection))
					return command.ExecuteScalar();
			}
		}

		public long Count(string sql)
		{
			// The argument is a table plus an optional filter: Count("Server where Name = 'x'")
			// runs select count(*) from Server where Name = 'x'.
			return Convert.ToInt64(Sql("select count(*) from " + sql));
		}

		// A registered server (as a licensed discovery leaves it); returns its ServerID.
		public long AddServer(string name)
		{
			Sql("insert into Server(Name, State, ISOPath) values('" + name + "', 0, '" + Iso + "')");
			return (long) Sql("select ServerID from Server where Name = '" + name + "'");
		}

		// A machine of the Virtual Server stand-in, registered with a server; returns its ConfigID.
		public string AddMachine(long serverID, string name, string state, string extra, string devices)
		{
			// ConfigID is an upper-case GUID in braces, the form that the .vmc file and the
			// VirtualMachine row share.
			string configID = "{" + Guid.NewGuid().ToString().ToUpper() + "}";
			string folder = Path.Combine(Machines, name);
			Directory.CreateDirectory(folder);
			// extra is pasted in as raw attributes and devices as raw child elements; only the
			// name is XML-escaped.
			File.WriteAllText(Path.Combine(folder, name + ".vmc"), "<virtualMachine name=\"" + SecurityElement.Escape(name) + "\" configID=\"" + configID + "\" memory=\"128\" state=\"" + state + "\" " + extra + ">" + devices + "</virtualMachine>");
			File.WriteAllText(Path.Combine(folder, name + ".vhd"), "<virtualHardDisk type=\"dynamic\" maximumSizeMB=\"16\" />");
			// The state word is mapped to the VMVMState value by name, so TurnedOff becomes
			// vmVMState_TurnedOff, and an unknown word makes Enum.Parse throw. Undoable is 1 only
			// when extra carries undoable="true".
			Sql("insert into VirtualMachine(ServerID, Name, State, ConfigID, Notes, Undoable, ISOImage, RAM) values(" + serverID + ", '" + name.Replace("'", "''") + "', " +
				(int) Enum.Parse(typeof(Microsoft.VirtualServer.Interop.VMVMState), "vmVMState_" + state) + ", '" + configID + "', '', " + (extra.Contains("undoable=\"true\"") ? 1 : 0) + ", '', 128)");
			return configID;
		}

		public string MachineFile(string name)
		{
			return File.ReadAllText(Path.Combine(Machines, name + "/" + name + ".vmc"));
		}

		public string LogText()
		{
			string text = "";
			foreach (string file in Directory.GetFiles(Path.Combine(Data, "logs"), "*.log"))
				text += File.ReadAllText(file);
			return text;
		}

		public void Start()
		{
			ProcessStartInfo start = new ProcessStartInfo("bash", Path.Combine(Root, "scripts/start.sh") + " " + Port + " " + Data);
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			Server = Process.Start(start);
			// The client is built without opening a session, since the application may not answer
			// yet.
			Client client = new Client(this, false);
			// Up to 120 tries one second apart, about two minutes in all; a WebException only
			// means the application is not listening yet.
			for (int i = 0; i < 120; i++)
			{
				try
				{
					if (client.Get("Connect.aspx").Contains("Application loaded"))
						return;
				}
				catch (WebException)
				{
				}
				Thread.Sleep(1000);
			}
			throw new Exception("TallaVel did not start on " + Url);
		}

		public void Dispose()
		{
			if (Server != null)
			{
				// TERM goes to the bash process that runs the start script; the wait is capped at
				// 20 seconds before the folder is removed.
				Process.Start("kill", "-TERM " + Server.Id).WaitForExit();
				Server.WaitForExit(20000);
			}
			Directory.Delete(Data, true);
		}
	}

	// A browser session: pages, the AJAX calls of DefaultMaster and the Ping loop.
	public class Client
	{
		readonly Instance Site;
		readonly CookieContainer Cookies = new CookieContainer();
		public static readonly JavaScriptSerializer Json = new JavaScriptSerializer();
		/// <summary>
		/// Responses gathered by Ping wait here until WaitFor finds and removes them.
		/// </summary>
		public readonly List<Dictionary<string, object>> Responses = new List<Dictionary<string, object>>();

		public Client(Instance Site) : this(Site, true)
		{
		}

		public Client(Instance Site, bool open)
		{
			this.Site = Site;
			if (open)
			{
				Get("default.aspx");
				Ping();
			}
		}

		HttpWebRequest Request(string path)
		{
			HttpWebRequest request = (HttpWebRequest) WebRequest.Create(Site.Url + path);
			request.CookieContainer = Cookies;
			request.Timeout = 60000;
			return request;
		}

		static byte[] Read(HttpWebRequest request)
		{
			using (WebResponse response = request.GetResponse())
			using (MemoryStream memory = new MemoryStream())
			{
				response.GetResponseStream().CopyTo(memory);
				return memory.ToArray();
			}
		}

		public byte[] GetBytes(string path)
		{
			return Read(Request(path));
		}

		public string Get(string path)
		{
			return Encoding.UTF8.GetString(GetBytes(path));
		}

		public string Post(string path, string form)
		{
			HttpWebRequest request = Request(path);
			request.Method = "POST";
			request.ContentType = "application/x-www-form-urlencoded";
			byte[] body = Encoding.UTF8.GetBytes(form);
			request.GetRequestStream().Write(body, 0, body.Length);
			return Encoding.UTF8.GetString(Read(request));
		}

		// Calls an AJAX method with its arguments as name, value pairs; returns the answer's value.
		public object Call(string method, params object[] args)
		{
			Dictionary<string, object> body = new Dictionary<string, object>();
			// Arguments alternate name and value: Call("DeleteMachine", "ServerName", h,
			// "ConfigID", id) sends {"ServerName":h,"ConfigID":id}; an odd count fails on the
			// missing value.
			for (int i = 0; i < args.Length; i += 2)
				body[(string) args[i]] = args[i + 1];
			HttpWebRequest request = Request("ajaxpro/DefaultMaster,TallaVel.ashx");
			request.Method = "POST";
			request.ContentType = "application/json";
			request.Headers["X-AjaxPro-Method"] = method;
			byte[] data = Encoding.UTF8.GetBytes(Json.Serialize(body));
			request.GetRequestStream().Write(data, 0, data.Length);
			Dictionary<string, object> answer = (Dictionary<string, object>) Json.DeserializeObject(Encoding.UTF8.GetString(Read(request)));
			if (answer.ContainsKey("error") && answer["error"] != null)
				throw new Exception(method + ": " + ((Dictionary<string, object>) answer["error"])["Message"]);
			return answer["value"];
		}

		public Dictionary<string, object> Result(string method, params object[] args)
		{
			return (Dictionary<string, object>) Call(method, args);
		}

		// Pings once; keeps the responses; returns the running tasks.
		public object[] Ping()
		{
			Dictionary<string, object> list = Result("Ping");
			foreach (object response in (object[]) list["Responses"])
				Responses.Add((Dictionary<string, object>) response);
			return (object[]) list["Tasks"];
		}

		// Pings until a response with the code and a message holding the text (equal to it when exact) arrives; returns it.
		public Dictionary<string, object> WaitFor(string code, string text, bool exact)
		{
			// Collected responses are checked before each ping, so a match that has already
			// arrived returns at once. After 60 rounds of 500 ms, about 30 seconds plus ping time,
			// it gives up and lists what was received.
			for (int i = 0; i < 60; i++)
			{
				foreach (Dictionary<string, object> response in Responses)
				{
					string message = (string) response["Message"];
					if ((string) response["Code"] == code && (text == "" || (exact ? message == text : message.Contains(text))))
					{
						// The match is consumed so that a later wait cannot return it twice; the
						// return right after leaves the loop before enumeration continues.
						Responses.Remove(response);
						return response;
					}
				}
				Thread.Sleep(500);
				Ping();
			}
			throw new Exception("No " + code + " response " + text + "; got: " + Json.Serialize(Responses));
		}

		public Dictionary<string, object> WaitFor(string code, string text)
		{
			return WaitFor(code, text, false);
		}

		// Runs a command method and waits until the worker completes it.
		public Dictionary<string, object> Command(string method, params object[] args)
		{
			// The call's own Message is the exact text of the CommandComplete response that ends
			// the command.
			return WaitFor("CommandComplete", (string) Result(method, args)["Message"], true);
		}

		// Pings until the server's running tasks are complete.
		public void WaitForTasks()
		{
			// After 60 rounds it returns without error, even if tasks are still running.
			for (int i = 0; i < 60; i++)
			{
				bool running = false;
				foreach (Dictionary<string, object> task in Ping())
					running |= !(bool) task["Complete"];
				if (!running)
					return;
				Thread.Sleep(500);
			}
		}

		public string MachineState(string configID)
		{
			// The machine is always looked up on this host, by the ConfigID passed as MachineName.
			return (string) Result("GetMachineState", "ServerName", Instance.Host, "MachineName", configID)["Message"];
		}

		public string WaitForState(string configID, string state)
		{
			// At most 40 checks 500 ms apart; the final state is returned so the caller's
			// assertion shows what was reached.
			for (int i = 0; i < 40 && MachineState(configID) != state; i++)
				Thread.Sleep(500);
			return MachineState(configID);
		}

		public string Content(string url)
		{
			Dictionary<string, object> result = Result("LoadContent", "URL", url, "Script", "");
			// A failed load throws with the server's message; on success the page text comes back
			// in Log.
			if (!(bool) result["Success"])
				throw new Exception(url + ": " + result["Message"]);
			return (string) result["Log"];
		}
	}
}
