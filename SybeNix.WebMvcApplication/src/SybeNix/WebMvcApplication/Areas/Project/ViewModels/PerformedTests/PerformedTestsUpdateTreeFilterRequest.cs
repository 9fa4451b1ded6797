namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests
{
    /// <summary>Aktualisiert den gespeicherten Planungsfilter aus dem Baumfilter der Oberfläche.</summary>
    public sealed class PerformedTestsUpdateTreeFilterRequest
    {
        /// <summary>
        /// Identifier of the filter object the stored planning filter is updated from.
        /// </summary>
        public string FilterObjectId { get; set; } = string.Empty;
    }
}
