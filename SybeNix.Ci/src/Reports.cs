namespace SybeNix.Ci;

/// <summary>
/// The test-result reports a CI pipeline hands in.
/// </summary>
internal static class Reports
{
    /// <summary>
    /// "results upload": imports the reports into the run and hands the receipts to <paramref name="writeReport"/>.
    /// </summary>
    internal static Task Import(OperationsClient client, CliOptions options, Action<object> writeReport) =>
        new ImportCommand(options, client).Run(writeReport);
}
