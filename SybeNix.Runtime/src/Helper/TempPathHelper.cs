/*
 * Returns the folder named by the tempFolderPath app setting when it is non-empty and exists, and
 * the system temp path otherwise, logging which one was chosen.
 */
using System.IO;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.RuntimeBase.Code.Config;

namespace SybeNix.Runtime.Code.Helper;

public static class TempPathHelper
{
	public static string GetTemporaryFolderPath()
	{
		string configPath = FlexibleConfigurationManager.AppSettings["tempFolderPath"];

		if (!string.IsNullOrEmpty(configPath) && Directory.Exists(configPath))
		{
			LogCentral.Current.LogInfo($"Temporary folder path '{configPath}' found.");
			return configPath;
		}

		string path = Path.GetTempPath();
		LogCentral.Current.LogInfo($"Temporary folder path '{configPath}' NOT found. Using standard '{path}' instead.");
		return path;
	}
}
