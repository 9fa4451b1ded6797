/*
 * Groups what an admin page shows about server log files: the web logging settings, the log
 * folders, the individual files and summary figures. All members are init-only, so values are
 * fixed when the model is built, and list properties start as empty arrays rather than null.
 */
namespace SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home
{
    public sealed class AdminServerLogFilesViewModel
    {
        public AdminWebLoggingViewModel Logging { get; init; } = new AdminWebLoggingViewModel();

        public IReadOnlyList<AdminServerLogFolderViewModel> Folders { get; init; } =
            Array.Empty<AdminServerLogFolderViewModel>();

        public IReadOnlyList<AdminServerLogFileViewModel> Files { get; init; } =
            Array.Empty<AdminServerLogFileViewModel>();

        public string TotalSizeFormatted { get; init; } = string.Empty;

        public string? LastModifiedFormatted { get; init; }

        /// <summary>
        /// Reads Files.Count directly, so it depends on Files staying non-null, which the
        /// empty-array default gives when it is not set.
        /// </summary>
        public bool HasFiles => Files.Count > 0;
    }

    public sealed class AdminWebLoggingViewModel
    {
        public bool IsEnabled { get; init; }

        public string ConfigurationSource { get; init; } = string.Empty;

        public string PreferenceFilePath { get; init; } = string.Empty;

        public bool PreferenceIsValid { get; init; }

        public string LogFilePath { get; init; } = string.Empty;

        public string? ChangeFailureMessage { get; init; }

        public IReadOnlyList<string> ManualInstructions { get; init; } =
            Array.Empty<string>();

        /// <summary>
        /// A message that is null, empty or only whitespace counts as no failure.
        /// </summary>
        public bool HasChangeFailure =>
            !string.IsNullOrWhiteSpace(ChangeFailureMessage);
    }

    public sealed class AdminServerLogFolderViewModel
    {
        public string Path { get; init; } = string.Empty;

        public bool Exists { get; init; }

        public int FileCount { get; init; }
    }

    public sealed class AdminServerLogFileViewModel
    {
        public string Name { get; init; } = string.Empty;

        public string FolderPath { get; init; } = string.Empty;

        public string SizeFormatted { get; init; } = string.Empty;

        public string LastModifiedFormatted { get; init; } = string.Empty;

        /// <summary>
        /// The raw date and byte count are kept next to their formatted text, which this model does
        /// not compute from them.
        /// </summary>
        public DateTime LastModified { get; init; }

        public long SizeBytes { get; init; }
    }
}
