/*
 * Recognizes project locations by the .ztproj configuration file. A file path is valid when its
 * extension matches case-insensitively; a folder is valid when it exists and holds a *.ztproj
 * file. MakeLoadableFolderPath turns a valid file or folder into the folder to load.
 * AdjustConfigurationFileName renames the configuration file after its folder.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZetaShortPaths;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects;
using Path = System.IO.Path;
public sealed class ProjectHelper
{
	public const string LegacyFixProjectFileName = "SybeNix.ztproj";
	public const string FixConfigurationFileExtension = ".ztproj";

	public bool IsValidFilePath(FileInfo path)
	{
		if (path != null)
		{
			return IsValidFilePath(path.FullName);
		}
		return false;
	}

	public bool IsValidFileOrFolderPath(string path)
	{
		return this.IsValidFileOrFolderPath(new ZspFileOrDirectoryInfo(path));
	}

	public bool IsValidFileOrFolderPath(ZspFileOrDirectoryInfo fileOrFolderPath)
	{
		if (fileOrFolderPath != null)
		{
			if ((fileOrFolderPath.IsFile) && (this.IsValidFilePath(fileOrFolderPath.File!)))
			{
				return true;
			}

			if ((fileOrFolderPath.IsDirectory) && (this.IsValidFolderPath(fileOrFolderPath.Directory!)))
			{
				return true;
			}

			return false;
		}
		return false;
	}

	public static bool IsValidFilePath(string path)
	{
		if (String.IsNullOrEmpty(path))
		{
			return false;
		}

		// Only the extension is checked, so "C:\x\Any.ZTPROJ" counts as valid without the file
		// existing.
		return (String.Compare(Path.GetExtension(path), FixConfigurationFileExtension, StringComparison.OrdinalIgnoreCase) == 0);
	}

	public bool IsValidFolderPath(DirectoryInfo path)
	{
		if (path != null)
		{
			return this.IsValidFolderPath(path.FullName);
		}
		return false;
	}

	public bool IsValidFolderPath(string path)
	{
		if (String.IsNullOrEmpty(path))
		{
			return false;
		}

		// A folder is valid only when GetConfigurationFile finds a file, which requires the folder
		// to exist.
		FileInfo? file = this.GetConfigurationFile(new DirectoryInfo(path));
		return file != null;
	}

	public FileInfo? GetConfigurationFile(DirectoryInfo baseFolderPath)
	{
		if (baseFolderPath != null)
		{
			if (baseFolderPath.Exists)
			{
				var files = baseFolderPath.GetFiles("*.ztproj");
				if (files.Length == 0)
				{
					return null;
				}
				if (files.Length == 1)
				{
					return files[0];
				}

				// If more than one files exist, take most recently written

				List<FileInfo> filesList = files.ToList();
				// The comparison is negated, sorting newest first, so index 0 is the most recently
				// written file.
				filesList.Sort(delegate (FileInfo x, FileInfo y)
				{
					return -(x.LastWriteTime.CompareTo(y.LastWriteTime));
				});

				return filesList[0];
			}
			return null;
		}
		return null;
	}

	public static DirectoryInfo? MakeLoadableFolderPath(string fileOrFolderPath)
	{
		return MakeLoadableFolderPath(new ZspFileOrDirectoryInfo(fileOrFolderPath));
	}

	public static DirectoryInfo? MakeLoadableFolderPath(ZspFileOrDirectoryInfo fileOrFolderPath)
	{
		// The outer check passes for either kind; the inner branches pick the result. A file is
		// translated by Project.TranslateFilePathToFolderPath, and a folder is returned as a new
		// DirectoryInfo.
		if (new ProjectHelper().IsValidFileOrFolderPath(fileOrFolderPath))
		{
			if ((fileOrFolderPath.IsFile) && (new ProjectHelper().IsValidFilePath(fileOrFolderPath.File!)))
			{
				return Project.TranslateFilePathToFolderPath(fileOrFolderPath.File);
			}

			if ((fileOrFolderPath.IsDirectory) && (new ProjectHelper().IsValidFolderPath(fileOrFolderPath.Directory!)))
			{
				if (fileOrFolderPath.Directory != null)
				{
					return new DirectoryInfo(fileOrFolderPath.Directory.FullName);
				}
			}
		}
		return null;
	}

	public void AdjustConfigurationFileName(DirectoryInfo projectFolderPath)
	{
        FileInfo? configFile = this.GetConfigurationFile(projectFolderPath);

		if (configFile != null)
		{
			string folderName  = projectFolderPath.Name;
			string configFileName = Path.GetFileNameWithoutExtension(configFile.Name);

			// Example: "alpha.ztproj" in folder "Alpha" matches ignoring case and stays.
			// "Old.ztproj" there causes any existing Alpha.ztproj to be deleted before Old.ztproj
			// is moved to that name, keeping its extension.
			if (!String.Equals(folderName, configFileName, StringComparison.InvariantCultureIgnoreCase))
			{
				string projectFile = ZspPathHelper.Combine(projectFolderPath.FullName, folderName + configFile.Extension);
				ZspSafeFileOperations.SafeDeleteFile(projectFile);
				ZspSafeFileOperations.SafeMoveFile(configFile.FullName, projectFile);
			}
		}
	}
}
