/*
 * Adapts three optional delegate properties to the two copy-event sink interfaces, so a caller can
 * hand lambdas to the copy routines. Each interface member forwards to its delegate when one is
 * set. Unset folder and file callbacks answer true, so nothing is skipped.
 */
using System;
using System.IO;

namespace SybeNix.Runtime.Code.Helper;

public class CopyFileEventsSync : ICopyFileEventsSink2, ICopyFileEventsSink
{
	public delegate void OnProgressDelegate(string sourcePath, string destinationPath, long totalBytes, long bytesCopied);
	public delegate bool OnProgressFolderDelegate(DirectoryInfo sourceFolderPath, DirectoryInfo destinationFolderPath);
	public delegate bool OnProgressFileDelegate(FileInfo sourceFilePath, FileInfo destinationFilePath);

	public OnProgressDelegate Progress { get; set; }
	public OnProgressFolderDelegate ProgressFolder { get; set; }
	public OnProgressFileDelegate ProgressFile { get; set; }

	/// <summary>
	/// With no progress delegate, CopyFile copies the file in one block through FileInfo.CopyTo,
	/// since there is nothing to receive chunk-by-chunk reports.
	/// </summary>
	bool ICopyFileEventsSink.CopyOneFileInOneBlock => Progress is null;
	void ICopyFileEventsSink.OnProgress(string sourcePath, string destinationPath, long totalBytes, long bytesCopied) => Progress?.Invoke(sourcePath, destinationPath, totalBytes, bytesCopied);
	bool ICopyFileEventsSink2.OnProgressFolder(DirectoryInfo sourceFolderPath, DirectoryInfo destinationFolderPath) => ProgressFolder?.Invoke(sourceFolderPath, destinationFolderPath) ?? true;
	bool ICopyFileEventsSink2.OnProgressFile(FileInfo sourceFilePath, FileInfo destinationFilePath) => ProgressFile?.Invoke(sourceFilePath, destinationFilePath) ?? true;
}
