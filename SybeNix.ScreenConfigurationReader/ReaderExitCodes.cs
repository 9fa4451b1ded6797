/*
 * Exit codes the reader process returns; only zero means the JSON was written.
 */
namespace SybeNix.ScreenConfigurationReader;

internal static class ReaderExitCodes
{
    public const int Success = 0;
    public const int UnknownError = 1;
    public const int InvalidArguments = 2;
    public const int CouldNotSetDpiMode = 3;
}
