using System;
using System.IO;
using ZetaShortPaths;

namespace SybeNix.Runtime.Code.Helper;

/// <summary>
/// A path for a temporary file, in a new folder of its own below the temporary folder, so a
/// readable base name cannot clash. The file is not created; Dispose deletes it with its folder.
/// </summary>
public sealed class ZetaTemporaryFileCreator : IDisposable
{
	public ZetaTemporaryFileCreator() : this(".tmp")
	{
	}

	public ZetaTemporaryFileCreator(string extension) : this(extension, Guid.NewGuid().ToString("N"))
	{
	}

	public ZetaTemporaryFileCreator(string extension, string baseName)
	{
		var folderPath = Directory.CreateDirectory(ZspPathHelper.Combine(TempPathHelper.GetTemporaryFolderPath(), Guid.NewGuid().ToString("N"))).FullName;
		FilePath = ZspPathHelper.Combine(folderPath, baseName + "." + extension.TrimStart('.'));
	}

	public string FilePath { get; }

	public void Dispose() => ZspSafeFileOperations.SafeDeleteDirectory(Path.GetDirectoryName(FilePath));
}
