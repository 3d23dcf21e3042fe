namespace Hyper.TallaVel
{
	/// <summary class="type">
	/// The connection state of a virtual server.
	/// </summary>
	public enum ServerState
	{
		/// <summary>
		/// Stored as its integer in the Server table's State column, so keep the numbers.
		/// </summary>
		Online = 0,
		AccessDenied = 1,
		Disconnected = 2,
		Processing = 3,
	}
}
