/*
 * Copies folder trees and single files, and finds unused folder names. CopyFolderTree creates the
 * target, copies each file through CopyFile, then recurses into each subfolder. An optional sink
 * is asked before every file and folder. CopyFile replaces the target, copies in one block or in
 * chunks with progress reports, and carries over the file times. It wraps I/O failures with the
 * paths and locking details.
 */
using System;
using System.IO;
using ZetaShortPaths;
using SybeNix.Runtime.Properties;
using SybeNix.RuntimeBase.Code.Sys;

namespace SybeNix.Runtime.Code.Helper;

public static class SybeNixFileHelper
{
	public static string GetUniqueFolderNameInFolder(string containingFolder, string wantedName) => getUniqueFolderNameInFolder(containingFolder, wantedName, out string _);

	private static string getUniqueFolderNameInFolder(string containingFolder, string wantedName, out string nameOnly)
	{
		string name = wantedName;
		// Tries the wanted name first, then appends 2, 3 and so on: with 'Data' and 'Data2'
		// present the result is 'Data3'. Suffixes up to 1001 are tried before it throws.
		if (Directory.Exists(ZspPathHelper.Combine(containingFolder, name)))
		{
			int i = 2;
			while (true)
			{
				name = $"{wantedName}{i}";
				if (!Directory.Exists(ZspPathHelper.Combine(containingFolder, name)))
				{
					break;
				}
				if (i > 1000)
				{
					throw new Exception(Resources.TriedTooOftenFolder);
				}
				i++;
			}
		}
		nameOnly = name;
		return ZspPathHelper.Combine(containingFolder, name);
	}

	/// <summary>
	/// Copies all the files and subdirectories from a folder to a foldar.
	/// </summary>
	/// <param name="sourceFolderPath">The directory tree to be copied.</param>
	/// <param name="destinationFolderPath">The folder that should receive the folder tree</param>
	public static void CopyFolderTree(string sourceFolderPath, string destinationFolderPath, ICopyFileEventsSink2 sink = null)
	{
		DirectoryInfo di = new DirectoryInfo(destinationFolderPath).CheckCreateFolder();

		foreach (string fileName in Directory.GetFiles(sourceFolderPath))
		{
			string fileNameOnly = Path.GetFileName(fileName);
			string sourceFile = fileName;
			string destFile = ZspPathHelper.Combine(di.FullName, fileNameOnly);

			// A sink returning false skips only this file; with no sink every file is copied.
			bool copyFile = sink?.OnProgressFile(new FileInfo(sourceFile), new FileInfo(destFile)) ?? true;
			if (!copyFile)
			{
				continue;
			}

			CopyFile(sourceFile, destFile, sink);
		}

		foreach (string tempPath in Directory.GetDirectories(sourceFolderPath))
		{
			DirectoryInfo sourceFolderInfo = new(tempPath);
			string tempFolderNameOnly = tempPath[sourceFolderPath.Length..];
			DirectoryInfo destFolderInfo = new(ZspPathHelper.Combine(di.FullName, tempFolderNameOnly));

			// Declining a folder skips its whole subtree, because the recursion below is never
			// entered for it.
			bool copyFolder = sink?.OnProgressFolder(sourceFolderInfo, destFolderInfo) ?? true;
			if (!copyFolder)
			{
				continue;
			}

			CopyFolderTree(sourceFolderInfo.FullName, destFolderInfo.FullName, sink);
		}
	}

	public static void CopyFile(FileInfo sourceFilePath, FileInfo destinationFilePath) => CopyFile(sourceFilePath.FullName, destinationFilePath.FullName, sink: null);

	/// <summary>
	/// Returns the same instance for chaining; null passes through without error.
	/// </summary>
	public static DirectoryInfo CheckCreateFolder(this DirectoryInfo folderPath)
	{
		if (folderPath is not null)
		{
			if (!folderPath.Exists)
			{
				folderPath.Create();
			}
		}
		return folderPath;
	}

	public static void CopyFile(string sourceFilePath, string destinationFilePath, ICopyFileEventsSink sink = null)
	{
		ZspSafeFileOperations.SafeDeleteFile(destinationFilePath);
		// Creates the target's parent folder, so a copy into a new subfolder succeeds.
		new FileInfo(destinationFilePath).Directory.CheckCreateFolder();
		try
		{
			// Without a sink, or with one asking for one-block copies, FileInfo.CopyTo does the
			// work and no progress is reported.
			if (sink is null || sink.CopyOneFileInOneBlock)
			{
				FileInfo fi = new(sourceFilePath);
				fi.CopyTo(destinationFilePath, overwrite: true);
			}
			else
			{
				using (FileStream fsRead = new(sourceFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					using (FileStream fsWrite = new(destinationFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
					{
						long fileLength = fsRead.Length;

						const int bufferLength = 0x4000;   // 16 k
						byte[] buffer = new byte[bufferLength];

						long copiedLength = 0;

						int bytesRead;
						while ((bytesRead = fsRead.Read(buffer, 0, bufferLength)) > 0)
						{
							fsWrite.Write(buffer, 0, bytesRead);
							copiedLength += bytesRead;

							// Reports the running total after each 16 KB chunk: a 40,000-byte file
							// gives 16,384, 32,768 and 40,000, while an empty file gives no
							// report.
							sink.OnProgress(sourceFilePath, destinationFilePath, fileLength, copiedLength);
						}
					}
				}
			}

			// File times are copied only after the data is written, because writing would
			// otherwise change them.
			File.SetCreationTime(destinationFilePath, File.GetCreationTime(sourceFilePath));
			File.SetLastAccessTime(destinationFilePath, File.GetLastAccessTime(sourceFilePath));
			File.SetLastWriteTime(destinationFilePath, File.GetLastWriteTime(sourceFilePath));
		}
		catch (IOException ex)
		{
			// Only IOException is wrapped. The locker of each file is looked up and stored in Data
			// beside both paths.
			string reason1 = FileLockingHelper.WhoIsLocking(sourceFilePath, limitToKnownDestructiveLockers: true).Message;
			string reason2 = FileLockingHelper.WhoIsLocking(destinationFilePath, limitToKnownDestructiveLockers: true).Message;

			throw new Exception(ex.Message, ex)
			{
				Data =
				{
					["Source file"] = sourceFilePath,
					["Destination file"] = destinationFilePath,
					["Source file locked by"] = reason1,
					["Destination file locked by"] = reason2
				}
			};
		}
	}
}
