using System;

namespace SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AppHostNew
{
    /// <summary>
    /// A project this server should know by its unique ID could not be found or loaded.
    /// </summary>
    public sealed class ServerProjectNotFoundException(string projectUniqueId, string message) : Exception(message)
    {
        public string ProjectUniqueId { get; } = projectUniqueId;
    }
}
