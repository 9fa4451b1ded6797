using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Tools;

namespace SybeNix.Runtime.Code.BusinessObjects.Projects
	{
	/// <summary>
	/// A class which provides useful methods regarding Project paths etc.
	/// </summary>
	[SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands", Justification = "We don't need more protection here")]
	public sealed class ProjectHelper
		{
		/// <summary>
		/// Checks if the given path is valid for open/save Project dialogs, project wizard etc.
		/// </summary>
		/// <param name="path">Path to check, can be null</param>
		/// <returns>
		/// True if path is not empty and has the extension <see cref="ProjectHelper.FixConfigurationFileExtension"/>
		/// </returns>
		public bool IsValidFilePath(ZetaLongPaths.ZlpFileInfo path)
			{
			return path != null && IsValidFilePath(path.FullName);
			}

		/// <summary>
		/// Checks if the given path is valid for open/save Project dialogs, project wizard etc.
		/// </summary>
		/// <param name="path">Path to check, can be null</param>
		/// <returns>
		/// True if path is not empty and has the extension <see cref="ProjectHelper.FixConfigurationFileExtension"/>
		/// </returns>
		public bool IsValidFilePath(System.IO.FileInfo path)
			{
			return path != null && IsValidFilePath(path.FullName);
			}

		/// <summary>
		/// Checks if the given <paramref name="path"/> is a valid file path or a valid folder path
		/// </summary>
		/// <param name="path">Path to examine</param>
		/// <returns>True: Either a file path to a valid configuration file or a path to the folder containing a valid configuration file</returns>
		public bool IsValidFileOrFolderPath(string path)
			{
			return IsValidFileOrFolderPath(new FileOrDirectoryInfo(path));
			}

		/// <summary>
		/// Checks if the given <paramref name="fileOrFolderPath"/> is a valid file path or a valid folder path
		/// </summary>
		/// <param name="fileOrFolderPath">Path to examine</param>
		/// <returns>True: Either a file path to a valid configuration file or a path to the folder containing a valid configuration file</returns>
		public bool IsValidFileOrFolderPath(FileOrDirectoryInfo fileOrFolderPath)
			{
			if (fileOrFolderPath != null)
				{
				if (fileOrFolderPath.IsFile && IsValidFilePath(fileOrFolderPath.File))
					{
					return true;
					}
				if (fileOrFolderPath.IsDirectory && IsValidFolderPath(fileOrFolderPath.Directory))
					{
					return true;
					}
				}
			return false;
			}

		/// <summary>
		/// Checks if the given path is valid for open/save Project dialogs, project wizard etc.
		/// </summary>
		/// <param name="path">Path to check, can be null</param>
		/// <returns>
		/// True if path is not empty and has the extension <see cref="ProjectHelper.FixConfigurationFileExtension"/>
		/// </returns>
		public bool IsValidFilePath(string path)
			{
			if (string.IsNullOrEmpty(path))
				{
				return false;
				}

			// Only the extension is checked; the file does not have to exist.
			return (string.Compare(System.IO.Path.GetExtension(path), FixConfigurationFileExtension, StringComparison.OrdinalIgnoreCase) == 0);
			}

		/// <summary>
		/// Determines whether the given project folder path contains a valid project
		/// </summary>
		/// <returns>True: The given path contains a valid project</returns>
		public bool IsValidFolderPath(ZetaLongPaths.ZlpDirectoryInfo path)
			{
			return path != null && IsValidFolderPath(path.FullName);
			}

		/// <summary>
		/// Determines whether the given project folder path contains a valid project
		/// </summary>
		/// <returns>True: The given path contains a valid project</returns>
		public bool IsValidFolderPath(System.IO.DirectoryInfo path)
			{
			return path != null && IsValidFolderPath(path.FullName);
			}

		/// <summary>
		/// Determines whether the given project folder path contains a valid project
		/// </summary>
		/// <returns>True: The given path contains a valid project</returns>
		public bool IsValidFolderPath(string path)
			{
			if (string.IsNullOrEmpty(path))
				{
				return false;
				}
			// Goes through the disk; a folder counts only if it exists and holds at least one
			// .ztproj file.
			return GetConfigurationFile(new System.IO.DirectoryInfo(path)) != null;
			}

		/// <summary>
		/// Gets the configuration file (*.ztproj) from the given directory.
		/// If there are several, the one with the newest file write time wins.
		/// </summary>
		/// <param name="baseFolderPath">Project base folder path</param>
		/// <returns>The configuration file or null</returns>
		public System.IO.FileInfo GetConfigurationFile(System.IO.DirectoryInfo baseFolderPath)
			{
			if (baseFolderPath !=null && baseFolderPath.Exists)
				{
				// GetFiles with a three-letter extension pattern also matches longer extensions
				// beginning with .ztproj.
				var configurationFiles = baseFolderPath.GetFiles("*.ztproj");

				if (configurationFiles.Length <= 0)
					{
					return null;
					}

				if (configurationFiles.Length == 1)
					{
					return configurationFiles[0];
					}

				var foundFiles = configurationFiles.ToList();
				// Negated so the newest write time comes first; with equal times, List.Sort leaves
				// the order of ties undefined.
				foundFiles.Sort((x, y) => -x.LastWriteTime.CompareTo(y.LastWriteTime));
				return foundFiles[0];
				}
			return null;
			}

		/// <summary>
		/// Make a folder path which can be opened as a Project out of the given path.
		/// For example, when a project file path is given, we create the path to the project folder
		/// </summary>
		public static System.IO.DirectoryInfo MakeLoadableFolderPath(FileOrDirectoryInfo fileOrFolderPath)
			{
			if (new ProjectHelper().IsValidFileOrFolderPath(fileOrFolderPath))
				{
				if (fileOrFolderPath.IsFile && new ProjectHelper().IsValidFilePath(fileOrFolderPath.File))
					{
					return Project.TranslateFilePathToFolderPath(fileOrFolderPath.File);
					}
				// The Directory null check comes after IsValidFolderPath, which already returns
				// false for null.
				if (fileOrFolderPath.IsDirectory && new ProjectHelper().IsValidFolderPath(fileOrFolderPath.Directory) && fileOrFolderPath.Directory != null)
					{
					return new System.IO.DirectoryInfo(fileOrFolderPath.Directory.FullName);
					}
				}
			return null;
			}

		/// <summary>
		/// Renames the configuration file of the given project folder to the name of the folder
		/// </summary>
		public void AdjustConfigurationFileName(System.IO.DirectoryInfo projectFolderPath)
			{
			var configFile = GetConfigurationFile(projectFolderPath);
			if(configFile != null)
				{
				// Make sure the configuration file name is identical to its folder name.
				// If not, rename it!
				// On copies, the configuration file is not renamed or modified otherwise.
				// On subsequent reopening, the name of the configuration file is compared against its folder name and renamed if necessary.
				string expectedConfigFileName = projectFolderPath.Name;
			    string realConfigFileName = System.IO.Path.GetFileNameWithoutExtension(configFile.Name);
				// Compared without case, so a name differing only in letter case is left as it is.
				if (!string.Equals(expectedConfigFileName, realConfigFileName, StringComparison.InvariantCultureIgnoreCase))
					{
					string newConfigFileName = PathHelper.Combine(projectFolderPath.FullName, expectedConfigFileName + configFile.Extension);
					// Any existing file with the target name is deleted first, so the move cannot
					// fail on it; that file's contents are lost.
					SafeFileOperations.SafeDeleteFile(newConfigFileName);
					SafeFileOperations.SafeMoveFile(configFile.FullName, newConfigFileName);
					}
				}
			}

		/// <summary>
		/// Not used anywhere in this file.
		/// </summary>
		public const string LegacyFixProjectFileName = "SybeNix.ztproj";
		
		public const string FixConfigurationFileExtension = ".ztproj";
		}
	}
