using System.Drawing.Imaging;

using Microsoft.VirtualServer.Interop;

using Hyper;

namespace Hyper.TallaVel
{
	/// <summary>
	/// The basic commands.
	/// </summary>
	public enum WorkerCommandCode
	{
		/// <summary>
		/// Change the state.  Used by non-connected items or to the VirtualServerList.
		/// </summary>
		ChangeMachineState,

		/// <summary>
		/// Synchronize notes.  Used by non-connected items or to the VirtualServerList.
		/// </summary>
		SetMachineNotes,

		/// <summary>
		/// Remove a server.
		/// </summary>
		DeleteServer,

		/// <summary>
		/// Remove a VM.
		/// </summary>
		DeleteMachine,

		/// <summary>
		/// Execute an action.
		/// </summary>
		ExecuteAction,

		/// <summary>
		/// Discover.
		/// </summary>
		Discover,

		/// <summary>
		/// Thumbnail.
		/// </summary>
		GetThumbnail,

		/// <summary>
		/// Update Machine state.
		/// </summary>
		UpdateMachineState,

		/// <summary>
		/// Update global settings.
		/// </summary>
		SetGlobalSettings,

		/// <summary>
		/// Update server settings.
		/// </summary>
		SetServerSettings,
		
		/// <summary>
		/// Insert an image in a machine CD-ROM drive.
		/// </summary>
		InsertISOImage,

		/// <summary>
		/// Update view settings.
		/// </summary>
		SetViewSettings,

		/// <summary>
		/// Delete a saved view.
		/// </summary>
		DeleteView,

		/// <summary>
		/// Update a machine to undo state.
		/// </summary>
		SetUndoAction,

		/// <summary>
		/// Enable VMRC.
		/// </summary>
		EnableVMRC,

		/// <summary>
		/// Reinitialize the database.
		/// </summary>
		ClearDatabase,

		/// <summary>
		/// Handle a VMS event.
		/// </summary>
		HandleServerEvent,
			

		/// <summary>
		/// Discover any registered server in the specified domain: async.
		/// </summary>
		DiscoverDomain,

		/// <summary>
		/// Set the administrative account for a virtual server.
		/// </summary>
		SetServerAccount,

		/// <summary>
		/// Add virtual servers to the database.
		/// </summary>
		AddServers,

		/// <summary>
		/// Register the server with the database.
		/// </summary>
		RegisterServer,

		/// <summary>
		/// Updates server tasks.
		/// </summary>
		UpdateServerTasks,

		/// <summary>
		/// Save the server state.
		/// </summary>
		SaveServerState,

		/// <summary>
		/// Equivalent of StaticCommand.RefreshServer.
		/// </summary>
		RefreshServer,

		/// <summary>
		/// Search the network for virtual server objects.
		/// </summary>
		DiscoverServers,
		
		/// <summary>
		/// Search the network for virtual server objects.
		/// </summary>
		DiscoverServer,

		/// <summary>
		/// Create an empty virtual machine.
		/// </summary>
		CreateVirtualMachine,

		/// <summary>
		/// Delete and Release a server.
		/// </summary>
		RemoveServers,

		/// <summary>
		/// Create a library image.
		/// </summary>
		CreateLibraryImage,

		/// <summary>
		/// Delete an image.
		/// </summary>
		DeleteLibraryImage,
	}

	/// <summary>
	/// Work priority.
	/// </summary>
	public enum WorkerCommandPriority
	{
		/// <summary>
		/// Implicit values 0, 1 and 2 follow declaration order, so any comparison by number depends
		/// on keeping Idle first and High last.
		/// </summary>
		Idle,
		Normal,
		High
	}
}
