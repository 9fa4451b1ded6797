using System;
using System.IO;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.AppVersion;

namespace SybeNix.Main.AppHost;

public sealed partial class MainHost
{
    /// <summary>
    /// The folder of the files the main window renders its HTML templates into (e.g. "preview-&lt;window handle&gt;.html").
    /// </summary>
    public static string TemplateTempFolderPath => Path.Combine(Path.GetTempPath(), AppVersionInfo.AppName, "templates");

    /// <summary>Deletes one rendered template file, if it is there.</summary>
    public void DeleteTemplateTempFile(string fileName)
    {
        var filePath = Path.Combine(TemplateTempFolderPath, fileName);
        try
        {
            if (File.Exists(filePath)) File.Delete(filePath);
        }
        catch (IOException x)
        {
            LogCentral.Current.Warn(x, $"Could not delete template file '{filePath}'.");
        }
    }

    /// <summary>Deletes the rendered template files older than a day, which earlier runs left behind.</summary>
    public void CleanupOldTemplateTempFiles()
    {
        var folder = new DirectoryInfo(TemplateTempFolderPath);
        if (!folder.Exists) return;
        foreach (var file in folder.GetFiles())
        {
            if (file.LastWriteTimeUtc < DateTime.UtcNow.AddDays(-1))
            {
                try
                {
                    file.Delete();
                }
                catch (IOException x)
                {
                    LogCentral.Current.Warn(x, $"Could not delete old template file '{file.FullName}'.");
                }
            }
        }
    }

    /// <summary>Opens the user manual (the maker's online command "Manual") in the browser.</summary>
    public void ShowPdfManual() => ExecuteOnlineCommand("Manual");
}
