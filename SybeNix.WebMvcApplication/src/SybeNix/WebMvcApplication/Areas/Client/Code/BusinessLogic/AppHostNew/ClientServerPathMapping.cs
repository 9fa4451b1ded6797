using RuntimeWebMain.Services;

namespace SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AppHostNew
{
    /// <summary>
    /// Turns a project folder path as a client names it into the path on this server; clients
    /// and server share one file system here, so the path stays as it is, made absolute.
    /// </summary>
    public static class ClientServerPathMapping
    {
        public static string TryMapPath(string folderPath, IAppManager am)
        {
            return string.IsNullOrWhiteSpace(folderPath) ? folderPath : System.IO.Path.GetFullPath(folderPath.Trim());
        }
    }
}
