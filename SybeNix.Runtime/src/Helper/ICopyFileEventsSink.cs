/*
 * Receives file copy progress, reported in bytes, and states through CopyOneFileInOneBlock whether
 * each file is copied in one block.
 */
using System.IO;

namespace SybeNix.Runtime.Code.Helper
{
	public interface ICopyFileEventsSink
	{
		/// <summary>
		/// Progress is reported in bytes.
		/// </summary>
		void OnProgress(string sourcePath, string destinationPath,
			long totalBytes, long bytesCopied);

		bool CopyOneFileInOneBlock { get; }
	}

	/// <summary>
	/// Adds progress callbacks that are given DirectoryInfo and FileInfo pairs, each returning a
	/// bool.
	/// </summary>
	public interface ICopyFileEventsSink2 : ICopyFileEventsSink
	{
		bool OnProgressFolder(DirectoryInfo sourceFolderPath, DirectoryInfo destinationFolderPath);

		bool OnProgressFile(FileInfo sourceFilePath, FileInfo destinationFilePath);
	}
}
