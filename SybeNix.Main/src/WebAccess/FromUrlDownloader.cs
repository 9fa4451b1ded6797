/*
 * Downloads an HTTP resource into a local file by streaming the response body in 4096-byte chunks.
 * All of the work runs as an action passed to FileLockCopyProtector.Protect for the target file.
 * Inside it, any existing file is deleted, cancellation is checked, a client is built for the
 * given proxy, and the body is copied into a newly created file. A non-success status throws
 * before the file is opened.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using SybeNix.Runtime.Code.ThreadPooling;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.RuntimeBase.Code.Files;
using ZetaShortPaths;

namespace SybeNix.Main.WebAccess
{
  internal static class FromUrlDownloader
  {
    public static void DownloadToFile(
      string url,
      string filePath,
      Cancelable cancelable,
      IWebProxy proxy)
    {
      FileLockCopyProtector.Protect(new FileInfo(filePath), (Action) (() =>
      {
        LogCentral.Current.Info($"Downloading from URL '{url}' to file '{filePath}'.");
        ZspSafeFileOperations.SafeDeleteFile(filePath);
        CancelHelper.CheckThrowCancel(cancelable, (object) null);
        using (HttpClient httpClient = ProxyAwareHttpClientFactory.Create(proxy, new TimeSpan?()))
        {
          // ResponseHeadersRead lets the call return once the headers arrive, so the body is read
          // as a stream rather than buffered in memory. The async request is waited on
          // synchronously.
          using (HttpResponseMessage response = httpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead).GetAwaiter().GetResult())
          {
            response.EnsureSuccessStatusCode();
            using (Stream stream = response.Content.ReadAsStream())
            {
              using (FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.Write))
              {
                byte[] buffer = new byte[4096];
                int read;
                // Read returning 0 marks the end of the stream. A null stream is also treated as
                // 0, which leaves the freshly created file empty.
                while ((read = stream?.Read(buffer, 0, 4096) ?? 0) > 0)
                {
                  // A cancellation here throws between chunks, so whatever was written so far
                  // stays in the file.
                  CancelHelper.CheckThrowCancel(cancelable, (object) null);
                  fileStream.Write(buffer, 0, read);
                }
              }
            }
          }
        }
      }), true);
    }
  }
}
