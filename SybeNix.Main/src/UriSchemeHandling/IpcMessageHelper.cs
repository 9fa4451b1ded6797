using System.IO;

using ZetaShortPaths;

using SybeNix.AppVersion;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.App;
using SybeNix.Main.AppHost;
using Ralvenor.VoyagerLibrary.Core.Logging;


namespace SybeNix.Main.UriSchemeHandling;

// The program's own SybeNix.Main.Project namespace would hide the project class here.
using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

internal static class IpcMessageHelper
{
    /// <summary>
    /// Handles one IPC request. receivedValues must contain "Message", and "Url" for UriScheme
    /// messages, or the indexer throws KeyNotFoundException. sendValues stays empty unless the link
    /// is accepted.
    /// </summary>
    public static void CheckHandleMessage(RuntimeAppBaseHost host, Dictionary<string, string> receivedValues, Dictionary<string, string> sendValues)
    {
        var logger = LogCentral.Current;

        // write some details to a log that might help us later if there are problems
        logger.Info("Handling IPC URI scheme message.");
        logger.Info("Received values:");
        foreach (KeyValuePair<string, string> kvp in receivedValues) {
            logger.Info($".    '{kvp.Key}' = '{kvp.Value}'.");
        }

        // Ordinal, case-sensitive comparison. Any other message kind is ignored.
        if (!receivedValues["Message"].Equals("UriScheme")) {
            return;
        }

        Project current = MainHost.Current.CurrentProject;

        if (!current.IsLoaded) {
            return;
        }

        string url = receivedValues["Url"];

        DirectoryInfo? folder = UrlSchemeParser.GetProjectFolderPath(host, url);

        // Trailing backslashes are trimmed on both sides and case is ignored, so "C:\Proj\"
        // matches "c:\proj". Links into other projects are left for other instances.
        if (folder is null || !folder.FullName.TrimEnd('\\').EqualsNoCase(current.BaseFolderPathFlat.TrimEnd('\\'))) {
            return;
        }

        var objectInfo = UrlSchemeParserRaw.Parse(url, "tree");

        if (objectInfo is null) {
            return;
        }

        logger.Info("Enqueueing URI scheme handling for next idle cycle.");
        // The tree's idle handler takes it up on the UI thread (this runs on the IPC server's).
        current.InMemoryQueueManager.Enqueue(SybeNix.Runtime.Code.BusinessLogic.InMemoryQueueing.InMemoryQueueType.IpcCommands, new() { Tag = objectInfo }, true);

        //// construct response  
        sendValues["Message"] = "Result";
        sendValues["Result"] = "OK";

        logger.Info("Finished handling IPC URI scheme message.");
        logger.Info("Send values:");
        foreach (KeyValuePair<string, string> kvp in sendValues) {
            logger.Info($".    '{kvp.Key}' = '{kvp.Value}'.");
        }
    }
}
