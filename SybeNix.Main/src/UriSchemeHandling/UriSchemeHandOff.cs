using MitaLor.Shared;
using Newtonsoft.Json;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.App;
using SybeNix.Runtime.Code.BusinessLogic.Linking;

namespace SybeNix.Main.UriSchemeHandling;

/// <summary>
/// The link opener's side of the IPC: a start whose command line holds a "garravio://" link hands the link to a
/// running client that has the link's project open (the instances that UsedPortStorage lists with that project's
/// short unique ID), as a UriScheme message to its IPC server.
/// </summary>
internal static class UriSchemeHandOff
{
    /// <summary>True when a running client answered the link with OK; this start then ends.</summary>
    public static bool TryHandOff(string[] commandLine)
    {
        var url = commandLine.FirstOrDefault(arg => arg.StartsWith(UrlScheme.Scheme, StringComparison.OrdinalIgnoreCase));
        var objectInfo = UrlSchemeParserRaw.Parse(url, null);
        if (objectInfo == null) return false;

        var request = JsonConvert.SerializeObject(new Dictionary<string, string>
        {
            { Messages.Message, Messages.MessageValueUriScheme },
            { Messages.ParamUrl, url },
        });
        foreach (var instance in UsedPortStorage.GetProcessPortInfos())
        {
            if (!string.Equals(instance.GetContentValueByKey(UsedPortStorage.KnownKeyProjectUniqueID), objectInfo.ProjectUnique, StringComparison.OrdinalIgnoreCase)) continue;
            try
            {
                var client = new ZetaIpc.Runtime.Client.IpcClient();
                client.Initialize(instance.Port);
                var answer = JsonConvert.DeserializeObject<Dictionary<string, string>>(client.Send(request));
                if (answer != null && answer.TryGetValue(Messages.Message, out var message) && message == Messages.MessageValueResult &&
                    answer.TryGetValue(Messages.MessageValueResult, out var result) && result == Messages.ResultValueOK)
                {
                    LogCentral.Current.Info($"Link '{url}' handed to the running client (process {instance.ProcessID}, port {instance.Port}).");
                    return true;
                }
            }
            catch (Exception x)
            {
                // A client that has ended leaves its file behind: its port no longer answers.
                LogCentral.Current.Warn(x, $"The client of process {instance.ProcessID} (port {instance.Port}) did not take link '{url}'.");
            }
        }
        return false;
    }
}
