/*
 * Runs long jobs on their own threads and reports their progress and outcome. A Task builds its
 * thread around the virtual DoWork, so running the thread executes the subclass override, which
 * first calls the base to register a thread name used as the log prefix. CreateLibraryImageTask
 * copies a machine's config and hard disk files into a new folder under the library path and
 * updates Percentage from the copy callback. On every exit it ends impersonation, marks itself
 * Complete and removes itself from Data.Tasks; the client then gets a success or error response.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.VirtualServer.Interop;
using Hyper;
using System.Xml.Serialization;
using System.IO;
using System.Security.Principal;

namespace Hyper.TallaVel
{
	public class Task
	{
		public Thread Thread;
		public int Percentage;
		public string ServerName;
		public string ConfigID;
		public string MachineName;
		public string Description;
		public bool Complete;

		public Task()
		{
			// The thread is only created here, not started.
			Thread = new Thread( this.DoWork );
			Percentage = 0;
			Complete = false;
		}

		public virtual void DoWork()
		{
			// Entries are keyed by the thread object, which Log.Add looks up to prefix each line,
			// for example "[Task_12] progress: 40".
			Log.ThreadNames.Add( Thread.CurrentThread, "Task_" + Thread.CurrentThread.ManagedThreadId );
		}
	}

	public class SetServerAccountParam
	{
		public string Server;
		public string Login;
		public string Domain;
		public string Password;

		public SetServerAccountParam( string Server, string Login, string Domain, string Password )
		{
			this.Server = Server;
			this.Login = Login;
			this.Domain = Domain;
			this.Password = Password;
		}
	}

	public class CreateLibraryImageTask: Task
	{
		public WorkerCommand Command;

		public CreateLibraryImageTask( WorkerCommand Command )
		{
			this.Command = Command;

			ServerName = Command.ServerName;
			ConfigID = Command.ConfigID;

			// Looking the machine up front gives the name for Description before the task runs.
			VirtualMachine Machine = Data.GetMachineInfo( ServerName, ConfigID );
			MachineName = Machine.Name;

			Description = "Creating library image from machine '" + MachineName + "'";
		}

		CopyFileCallbackAction CopyFileCallback( System.IO.FileInfo source, System.IO.FileInfo destination, object state, long totalFileSize, long totalBytesTransferred )
		{
			int Percentage;

			// An empty file would divide by zero, so it counts as finished.
			if( totalFileSize == 0 )
				Percentage = 100;
			else
				Percentage = Convert.ToInt32( Convert.ToDouble( totalBytesTransferred ) / Convert.ToDouble( totalFileSize ) * 100 );

			// Logging only when the whole percent changes gives one line per step per disk instead
			// of one per callback.
			if( Percentage != this.Percentage )
			{
				this.Percentage = Percentage;
				Log.Add( "progress: " + this.Percentage );
			}

			return CopyFileCallbackAction.Continue;
		}

		public override void DoWork()
		{
			base.DoWork();

			Log.Add( "copying machine image to library" );

			WindowsImpersonationContext context = null;
			IntPtr token = IntPtr.Zero;
			// Impersonation starts before the try, so the finally block undoes it whatever fails
			// after that point.
			Data.Impersonate( Command.ServerName, ref context, ref token );

			try
			{
				Log.Add( "connecting to server" );
				IVMVirtualServer Server = Data.GetServerConnection( Command.ServerName );

				Log.Add( "connecting to machine" );
				IVMVirtualMachine VM = Data.GetServerMachine( Server, Command.ConfigID );

				// The folder is named after the machine, and if it already exists the task aborts,
				// so an earlier image is never overwritten.
				string LibImageFolder = Path.Combine( Data.GlobalSettings.LibPath, VM.Name );
				Log.Add( "image path: " + LibImageFolder );

				// Creating library folder
				if( Directory.Exists( LibImageFolder ) )
					throw new Exception( "Folder already exists: " + LibImageFolder );

				Log.Add( "creating folder" );
				Directory.CreateDirectory( LibImageFolder );

				// Copying .vmc file
				Log.Add( "copying config" );
				File.Copy( VM.File, Path.Combine( LibImageFolder, VM.Name + ".vmc" ) );


				// Copying VHD files
				Log.Add( "processing hard disks" );
				foreach( IVMHardDiskConnection Con in VM.HardDiskConnections )
				{
					Log.Add( "copying hard disk: " + Con.HardDisk.File );
					FileUtilities.CopyFile(
						new System.IO.FileInfo( Con.HardDisk.File ),
						new System.IO.FileInfo( Path.Combine( LibImageFolder, Path.GetFileName( Con.HardDisk.File ) ) ),
						CopyFileOptions.All,
						new CopyFileCallback( CopyFileCallback ) );
				}

				Log.Add( "saving info" );
				// Written last, after all disks are copied; the settings page shows a library
				// folder as Ready only when this file exists.
				File.WriteAllText( Path.Combine( LibImageFolder, "info.xml" ), "test" );
			}
			catch( Exception e )
			{
				Log.Add( "error: " + e.Message );
				// The error response is pushed here, and finally still runs before the return, so
				// a failed task is also marked Complete and removed from Data.Tasks.
				Data.PushClientResponse( new ClientResponse( Command.ClientID, false, ClientResponseCode.Error, e.Message, "", "" ) );
				return;
			}
			finally
			{
				Data.StopImpersonating( ref context, ref token );
				Log.Add( "finished" );
				Complete = true;
				Data.Tasks.Remove( this );
			}

			// Reached only when the try finished without an exception; the response carries the
			// command ID.
			Data.PushClientResponse( new ClientResponse( Command.ClientID, true, ClientResponseCode.CommandComplete, Command.ID.ToString(), "", "" ) );
		}
	}
}
