using System;
using System.IO;

namespace Hyper.TallaVel
{
	/// <summary class="type">
	/// File helpers.
	/// </summary>
	public static class FileUtilities
	{
		private const int BlockSize = 1024 * 1024;

		/// <summary class="method">
		/// Copies a file block by block, reporting the progress to the callback after each block.
		/// </summary>
		/// <param name="source">The file to copy</param> 
		/// <param name="destination">The new file</param> 
		/// <param name="options">Copy options</param> 
		/// <param name="callback">Progress callback, may be null</param> 
		public static void CopyFile(FileInfo source, FileInfo destination, CopyFileOptions options, CopyFileCallback callback)
		{
			// The check must come before the output stream is opened, because FileMode.Create
			// truncates an existing destination.
			if ((options & CopyFileOptions.FailIfDestinationExists) != 0 && File.Exists(destination.FullName))
			{
				throw new IOException("The file exists: " + destination.FullName);
			}

			long totalFileSize = source.Length;
			long totalBytesTransferred = 0;
			bool stopped = false;
			bool cancelled = false;

			using (FileStream input = new FileStream(source.FullName, FileMode.Open, FileAccess.Read))
			{
				using (FileStream output = new FileStream(destination.FullName, FileMode.Create, FileAccess.Write))
				{
					byte[] buffer = new byte[BlockSize];

					// The loop runs at least once, so an empty source still creates an empty
					// destination and calls the callback once with 0 of 0 bytes.
					do
					{
						int read = input.Read(buffer, 0, buffer.Length);
						output.Write(buffer, 0, read);
						totalBytesTransferred += read;

						if (callback != null)
						{
							CopyFileCallbackAction action = callback(source, destination, null, totalFileSize, totalBytesTransferred);

							// Quiet drops the callback for the rest of the copy. Stop keeps the
							// partial destination, and Cancel deletes it.
							if (action == CopyFileCallbackAction.Quiet)
								callback = null;
							else if (action == CopyFileCallbackAction.Stop)
								stopped = true;
							else if (action == CopyFileCallbackAction.Cancel)
								cancelled = true;
						}
					}
					while (totalBytesTransferred < totalFileSize && !stopped && !cancelled);
				}
			}

			// The deletion comes after both streams are disposed, so the destination is closed by
			// then.
			if (cancelled)
			{
				File.Delete(destination.FullName);
				throw new OperationCanceledException("File copy cancelled: " + source.FullName);
			}

			if (stopped)
			{
				throw new OperationCanceledException("File copy stopped: " + source.FullName);
			}
		}
	}
}
