namespace Hyper.TallaVel
{
	/// <summary class="type">
	/// Codes of the responses sent to the client.
	/// </summary>
	public enum ClientResponseCode
	{
		/// <summary>
		/// Explicit numbers, so adding a code never shifts the existing ones.
		/// </summary>
		CommandComplete = 0,
		UpdateTasks = 1,
		UpdateMachine = 2,
		Message = 3,
		Error = 4,
		UpdateMenu = 5,
		AddServers = 6,
		ConfirmAddServer = 7,
		UpdateWindow = 8,
	}
}
