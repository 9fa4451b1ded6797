/*
 * Builds each test data set write capability identifier by appending an operation name to the
 * shared prefix.
 */
namespace RuntimeWebMain.AI.Capabilities;

public static class TestDataSetCapabilities
{
    public const string Prefix = "project.test-data-set.";
    public static readonly string[] Writes =
    [
        $"{Prefix}save",
        $"{Prefix}delete",
        $"{Prefix}apply",
        $"{Prefix}unbind",
    ];
}
