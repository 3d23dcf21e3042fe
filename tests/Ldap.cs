/*
 * Runs a throwaway LDAP server for the domain tests. The constructor writes a config into a unique
 * temporary folder, loads the seed entries into an empty database, then starts the server. Dispose
 * stops the server through its PID file and deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace TallaVel.Tests
{
	// Debian's slapd on 127.0.0.1:8094 with one computer that runs Virtual Server (a vssrvc/ service name).
	public class Ldap : IDisposable
	{
		public const string Address = "localhost:8094";
		readonly string Folder = Path.Combine(Path.GetTempPath(), "tallavel-ldap-" + Guid.NewGuid().ToString("N"));

		public Ldap()
		{
			string data = Path.Combine(Instance.Root, "tests/ldap");
			Directory.CreateDirectory(Path.Combine(Folder, "db"));
			File.WriteAllText(Path.Combine(Folder, "slapd.conf"),
				"include /etc/ldap/schema/core.schema\ninclude " + Path.Combine(data, "tallavel.schema") + "\npidfile " + Path.Combine(Folder, "slapd.pid") +
				"\nmodulepath /usr/lib/ldap\nmoduleload back_mdb\ndatabase mdb\nsuffix \"\"\ndirectory " + Path.Combine(Folder, "db") + "\n");
			// Loading happens offline, before the server is started, into the database directory
			// named in the config.
			Run("slapadd", "-f " + Path.Combine(Folder, "slapd.conf") + " -l " + Path.Combine(data, "directory.ldif"));
			Run("slapd", "-f " + Path.Combine(Folder, "slapd.conf") + " -h ldap://127.0.0.1:8094/");
		}

		static void Run(string program, string arguments)
		{
			Process process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false });
			process.WaitForExit();
			if (process.ExitCode != 0)
				throw new Exception(program + " failed");
		}

		public void Dispose()
		{
			// The PID file lives in Folder, so the kill must run before the folder is deleted.
			Run("kill", File.ReadAllText(Path.Combine(Folder, "slapd.pid")).Trim());
			Directory.Delete(Folder, true);
		}
	}
}
