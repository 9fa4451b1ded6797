/*
 * Keeps a file-based queue of run completions waiting for delivery, one empty marker file per run,
 * in a folder per server, project and user. Remember adds markers, and Deliver passes them to a
 * send callback and deletes each one that is sent.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace SybeNix.Main.ServerBackend;

internal sealed class WindowsRunCompletionOutbox
{
    private readonly string folder;

    public WindowsRunCompletionOutbox(string root, string serverUrl, Guid projectId, int userId)
    {
        folder = Path.Combine(root,
            Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(serverUrl.TrimEnd('/')))),
            projectId.ToString("N"), userId.ToString(CultureInfo.InvariantCulture));
    }

    internal void Remember(int runId, long finishedTicks)
    {
        Directory.CreateDirectory(folder);
        // The name holds the data, so run 42 finished at tick 1000 becomes "42-1000.pending";
        // OpenOrCreate lets a repeat call reuse the same marker.
        string name = FormattableString.Invariant($"{runId}-{finishedTicks}.pending");
        using FileStream pendingNotificationMarker = new(
            Path.Combine(folder, name), FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete);
    }

    internal bool HasPending => Directory.Exists(folder) && Directory.EnumerateFiles(folder, "*.pending").Any();

    internal void Deliver(Func<int, long, bool> send, DateTime nowUtc)
    {
        if (!Directory.Exists(folder)) return;
        // Takes at most 16 markers per call, least recently touched first.
        foreach (var file in new DirectoryInfo(folder).EnumerateFiles("*.pending").OrderBy(file => file.LastWriteTimeUtc).Take(16))
        {
            var parts = Path.GetFileNameWithoutExtension(file.Name).Split('-');
            // Markers created seven or more days before nowUtc, or whose names don't parse into
            // two positive numbers, are deleted without sending; NumberStyles.None rejects signs.
            if (file.CreationTimeUtc <= nowUtc.AddDays(-7) ||
                parts.Length != 2 || !int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out var runId) || runId <= 0 ||
                !long.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out var ticks) || ticks <= 0)
            {
                File.Delete(file.FullName);
                continue;
            }
            // Touching the write time before sending moves a marker that fails to the back of the
            // order on the next call.
            try { File.SetLastWriteTimeUtc(file.FullName, nowUtc); }
            catch (FileNotFoundException) { continue; } // claimed between listing and deliver
            if (!send(runId, ticks)) break;
            File.Delete(file.FullName);
        }
    }
}
