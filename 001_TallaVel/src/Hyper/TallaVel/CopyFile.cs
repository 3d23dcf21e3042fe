using System;
using System.IO;

namespace Hyper.TallaVel
{
	/// <summary class="type">
	/// Called while a file is copied to report progress.
	/// </summary>
	public delegate CopyFileCallbackAction CopyFileCallback(FileInfo source, FileInfo destination, object state, long totalFileSize, long totalBytesTransferred);

	/// <summary class="type">
	/// What to do after a copy progress report.
	/// </summary>
	public enum CopyFileCallbackAction
	{
		/// <summary>
		/// Numbers match the Win32 copy-progress return codes, so keep them as listed.
		/// </summary>
		Continue = 0,
		Cancel = 1,
		Stop = 2,
		Quiet = 3,
	}

	/// <summary class="type">
	/// File copy options.
	/// </summary>
	[Flags]
	public enum CopyFileOptions
	{
		None = 0,
		FailIfDestinationExists = 1,
		Restartable = 2,
		AllowDecryptedDestination = 8,
		/// <summary>
		/// All is 1 | 2 | 8 = 11; raise it whenever a new flag is added.
		/// </summary>
		All = 11,
	}
}
