/*
 * Reads every screen Windows reports and writes the result as indented JSON to the single path
 * given on the command line. Write checks the path, creates its directory, then builds the
 * snapshot through ReadSnapshot. ReadSnapshot calls ReadScreen for each screen with a 1-based
 * index and compares each screen's DPI and scale against the first screen's.
 */
using System.Text.Json;
using System.Windows.Forms;
using ExtendedControlsLibrary.General.HighDpiHelper;
using SybeNix.ScreenConfiguration;

namespace SybeNix.ScreenConfigurationReader;

internal static class ScreenConfigurationWriter
{
    public static int Write(string[] args)
    {
        if (args.Length != 1 || string.IsNullOrWhiteSpace(args[0]))
            throw new ArgumentException("Exactly one JSON output path is required.", nameof(args));

        // Quotes and blanks left around the argument are trimmed before the path is made absolute,
        // so a relative path resolves against the current directory.
        var outputPath = Path.GetFullPath(args[0].Trim('"', '\'', ' ', '\t'));
        var directoryPath = Path.GetDirectoryName(outputPath);

        // A root path such as C:\ has no parent directory, so GetDirectoryName returns null and
        // the argument is rejected.
        if (string.IsNullOrWhiteSpace(directoryPath))
            throw new ArgumentException("The JSON output path has no directory.", nameof(args));

        Directory.CreateDirectory(directoryPath);

        var snapshot = ReadSnapshot();
        var json = JsonSerializer.Serialize(snapshot, new JsonSerializerOptions
        {
            WriteIndented = true,
        });

        File.WriteAllText(outputPath, json);
        return ReaderExitCodes.Success;
    }

    private static ScreenConfigurationSnapshot ReadSnapshot()
    {
        var screens = Screen.AllScreens.Select((screen, index) => ReadScreen(screen, index + 1)).ToArray();

        if (screens.Length == 0)
            throw new InvalidOperationException("Windows did not report any connected screen.");

        var firstScreen = screens[0];

        return new()
        {
            CapturedAtUtc = DateTime.UtcNow,
            Screens = screens,
            HasMixedEffectiveDpiOrScaling = screens.Skip(1).Any(screen =>
                screen.EffectiveDpiX != firstScreen.EffectiveDpiX ||
                screen.EffectiveDpiY != firstScreen.EffectiveDpiY ||
                screen.ScaleFactorPercentageX != firstScreen.ScaleFactorPercentageX ||
                screen.ScaleFactorPercentageY != firstScreen.ScaleFactorPercentageY),
        };
    }

    private static ScreenSnapshot ReadScreen(Screen screen, int index)
    {
        // Three DPI kinds are queried; an ArgumentException from any of them reaches Program and
        // ends the run with the invalid-arguments exit code.
        screen.GetDpi(HighDpiType.Effective, out var effectiveDpiX, out var effectiveDpiY);
        screen.GetDpi(HighDpiType.Raw, out var rawDpiX, out var rawDpiY);
        screen.GetDpi(HighDpiType.Angular, out var angularDpiX, out var angularDpiY);

        if (effectiveDpiX == 0 || effectiveDpiY == 0)
            throw new InvalidOperationException($"Windows returned an invalid effective DPI for screen '{screen.DeviceName}'.");

        return new()
        {
            Index = index,
            DeviceName = screen.DeviceName,
            BoundsX = screen.Bounds.X,
            BoundsY = screen.Bounds.Y,
            BoundsWidth = screen.Bounds.Width,
            BoundsHeight = screen.Bounds.Height,
            WorkingAreaX = screen.WorkingArea.X,
            WorkingAreaY = screen.WorkingArea.Y,
            WorkingAreaWidth = screen.WorkingArea.Width,
            WorkingAreaHeight = screen.WorkingArea.Height,
            BitsPerPixel = screen.BitsPerPixel,
            Primary = screen.Primary,
            EffectiveDpiX = effectiveDpiX,
            EffectiveDpiY = effectiveDpiY,
            RawDpiX = rawDpiX,
            RawDpiY = rawDpiY,
            AngularDpiX = angularDpiX,
            AngularDpiY = angularDpiY,
            ScaleFactorPercentageX = (int)Math.Round(effectiveDpiX / 96.0 * 100.0),
            ScaleFactorPercentageY = (int)Math.Round(effectiveDpiY / 96.0 * 100.0),
        };
    }
}
