/*
 * Normalizes and validates the inputs of a test-result basics editor (color codes, names, order
 * positions, move directions and image data URLs) and builds display values such as mode texts and
 * predefined image entries. Text inputs tolerate null and are trimmed throughout, and the Try
 * methods return false with a neutral out value rather than throwing. Color codes go through
 * TryNormalizeColorCode into ApplyColor and come back out through GetDefinedColorHtmlOrEmpty, all
 * three sharing the "transparent" keyword. The move helpers sort results by order position and
 * then by id, so the index lookup and the id lookup agree. Localized texts come through
 * GetResource, which falls back to the resource key.
 */
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.Helper;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;

public static class ProjectTestResultBasicsHelper
{
    /// <summary>
    /// Keyword accepted in place of a hex code; it is stored and returned in exactly this lowercase
    /// spelling.
    /// </summary>
    public const string TransparentColorValue = "transparent";
    /// <summary>
    /// Limit on decoded image bytes (1,048,576), checked after base64 decoding, so the accepted
    /// encoded text can be roughly a third longer.
    /// </summary>
    public const int MaxImageDataBytes = 1024 * 1024;
    /// <summary>
    /// Predefined images and GetImageSrcFromBase64 always get this PNG prefix, whatever format the
    /// bytes actually hold.
    /// </summary>
    private const string PngDataUrlPrefix = "data:image/png;base64,";
    /// <summary>
    /// Compared ignoring case, so a header of "IMAGE/PNG" passes; both jpg spellings and both bmp
    /// content types are listed.
    /// </summary>
    private static readonly HashSet<string> SupportedImageContentTypes = new(StringComparer.OrdinalIgnoreCase)
    {
        "image/bmp",
        "image/gif",
        "image/jpeg",
        "image/jpg",
        "image/png",
        "image/x-ms-bmp"
    };
    /// <summary>
    /// Fixed catalog of selectable images; StartsNewGroup is true on the first entry of each group,
    /// and list order sets the 1-based number in each label.
    /// </summary>
    private static readonly IReadOnlyList<(string Key, string GroupResourceKey, string Base64, bool StartsNewGroup)> PredefinedImageData =
    [
        ("c01", "UiTestResultFlagImages_Manual", "iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAQAAAC1+jfqAAAAfElEQVR4AWMgCjSYNixsmN1gjFvBgob/QDgZt4JFYAXToDwJMBnSoI5kBVhBDJh9ueEviAaJIJkBVmAPZX1o8GmIa9jT8ABdgXDD1oZlDeYNzDDdaArgpETDoYYtQDdooJug0xDbEEmMG96AaKxuALFAbkCzH9NA+iogDAAZIF9NgK8LKgAAAABJRU5ErkJggg==", true),
        ("c02", "UiTestResultFlagImages_Manual", "iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAeUlEQVR4AWOgGmhoaDAF4oVAPBuIjckxYAEQ/4fiyeQYsAjJgGlkeQFmwJLOIl///o3x/hM2h/lP2JQNxMuB7GdA+g8QfwPic1gNgRkAVBwBxP/x4eFvwKZQIP4KxH+B+AUwQNcAcS4QhwNxLFCsFa8BJEXfqAGUAwDYqdPmbTPNLwAAAABJRU5ErkJggg==", false),
        ("c03", "UiTestResultFlagImages_Manual", "iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAfElEQVR4AWOgGmhoaDAF4oVAPBuIjckxYAEQ/4fiyeQYsAjJgGlkeQFmwJLOIt/JyxPip6xIDJu8IiEbiJcD2c+A9B8g/gbE57AaAjMAqDgCiP/jw8PdAGAghQLxVyD+C8QvgAG6BohzgTh80vKEWKBYq14DSIq+UQMoBwAADtYiiniW8gAAAABJRU5ErkJggg==", false),
        ("c04", "UiTestResultFlagImages_Manual", "iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAQAAAC1+jfqAAAAYklEQVR4AWMgCjSYNixsmN1gjFvBgob/QDgZt4JFYAXT8FgBUtDnOyN+ZtjM7JnLZz6b+Wfmt5nnkJSAFMyMmPkfFQ6AgtCZX2f+nflixpoZuTPCZ8TObEVTgOm7AVBAHgAAYsJ8XDvteN0AAAAASUVORK5CYII=", false),
        ("c05", "UiTestResultFlagImages_Manual", "iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAdklEQVR4AWOgGmhoaDAF4oVAPBuIjckxYAEQ/4fiyeQYsAjJgGlkeQFmwJLOIt/tmSHxOzJDwoA4G4iXA/EzIP4DxN+A+BxWQ2AGABVEAPF/fHgEGBAKxF+B+C8QvwAG6BogzgXicCCOBYq14jWApOgbNYByAACngc35JSSYBwAAAABJRU5ErkJggg==", false),
        ("c06", "UiTestResultFlagImages_Manual", "iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAe0lEQVR4AWOgGmhoaDAF4oVAPBuIjckxYAEQ/4fiyeQYsAjJgGlkeQFmwJLOIt9zG8PiL2wOCzu/KSwbiJcD2c+A9B8g/gbE57AaAjMAqDgCiP/jw8PdAGAghQLxVyD+C8QvgAG6BohzgTgciGOBYq14DSAp+kYNoBwAAP0e4oojVCIhAAAAAElFTkSuQmCC", false),
        ("r01", "UiTestResultRoundImages_Manual", "iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAM0lEQVR4AWMYXOD///8wjFsOgQe7AdZzLvxHxoQNQACIZkyMrmMYGEB2IFKckCg3YJgBAP5o6iutPGbkAAAAAElFTkSuQmCC", true),
        ("r02", "UiTestResultRoundImages_Manual", "iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAM0lEQVR4AWMYXOD///8wjFsOgQe7AQsPhP9HxoQNQACIZkyMrmMYGEB2IFKckCg3YJgBAGyj7Ev/bba9AAAAAElFTkSuQmCC", false),
        ("r03", "UiTestResultRoundImages_Manual", "iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAQAAAC1+jfqAAAAMklEQVR4AWNwJQCJVfAfDF1hPBikvoIj/yEQVQEMAqURECpGBwV4HYkvoEhUQABSrgAA5aGZFTFSVo4AAAAASUVORK5CYII=", false),
        ("r04", "UiTestResultRoundImages_Manual", "iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAM0lEQVR4AWMYXOD///8wjFsOgQe7ATeSnP8jY8IGIABEMyZG1zEMDCA7EClOSJQbMMwAAHZy5OteBtm9AAAAAElFTkSuQmCC", false),
        ("r05", "UiTestResultRoundImages_Manual", "iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAM0lEQVR4AWMYXOD///8wjFsOgQe7Ab8vuP1HxoQNQACIZkyMrmMYGEB2IFKckCg3YJgBABns92uAXS8aAAAAAElFTkSuQmCC", false),
        ("s01", "UiTestResultSquareImages_Manual", "iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAMklEQVR4AWMYXOD///8wjFsOgWlkgPWcC//xYRoZgACEDEDWNQwMIDsQKTaA8pQ4zAAAymUPKpUSsNQAAAAASUVORK5CYII=", true),
        ("s02", "UiTestResultSquareImages_Manual", "iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAMklEQVR4AWMYXOD///8wjFsOgWlkwMID4f/xYRoZgACEDEDWNQwMIDsQKTaA8pQ4zAAApswTatWO6eIAAAAASUVORK5CYII=", false),
        ("s03", "UiTestResultSquareImages_Manual", "iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAQAAAC1+jfqAAAAMUlEQVR4AWNwJQCJVfAfDF1hPBgkScGR/6iQVAWuGArAonRQgNeRBBUQDEmCcUE1BQAbC701XAl6oAAAAABJRU5ErkJggg==", false),
        ("s04", "UiTestResultSquareImages_Manual", "iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAMklEQVR4AWMYXOD///8wjFsOgWlkwI0k5//4MI0MQABCBiDrGgYGkB2IFBtAeUocZgAAumoEqjhHBDsAAAAASUVORK5CYII=", false),
        ("s05", "UiTestResultSquareImages_Manual", "iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAMklEQVR4AWMYXOD///8wjFsOgWlkwO8Lbv/xYRoZgACEDEDWNQwMIDsQKTaA8pQ4zAAAAV4pqg7+cqUAAAAASUVORK5CYII=", false)
    ];

    public static bool TryNormalizeColorCode(string? colorCode, out string normalizedColorCode)
    {
        normalizedColorCode = (colorCode ?? string.Empty).Trim();

        // Empty or whitespace-only input counts as valid and yields an empty code, which
        // ApplyColor turns into Color.Empty.
        if (normalizedColorCode.Length <= 0)
        {
            return true;
        }

        // Any casing of the keyword is accepted and rewritten to the lowercase constant.
        if (normalizedColorCode.Equals(TransparentColorValue, StringComparison.OrdinalIgnoreCase))
        {
            normalizedColorCode = TransparentColorValue;
            return true;
        }

        // Only the #RRGGBB form passes; "#FFF" or "FF0000" fail, and the out value is reset to
        // empty so callers never get the rejected text.
        if (normalizedColorCode.Length != 7 || normalizedColorCode[0] != '#')
        {
            normalizedColorCode = string.Empty;
            return false;
        }

        for (var i = 1; i < normalizedColorCode.Length; i++)
        {
            if (!isHexDigit(normalizedColorCode[i]))
            {
                normalizedColorCode = string.Empty;
                return false;
            }
        }

        // Upper-casing gives one canonical spelling, e.g. " #a1b2c3 " becomes "#A1B2C3".
        normalizedColorCode = normalizedColorCode.ToUpperInvariant();
        return true;
    }

    /// <summary>
    /// Expects a value produced by TryNormalizeColorCode: the keyword maps to Color.Transparent, an
    /// empty code to Color.Empty, and a hex code is parsed by ColorTranslator.FromHtml.
    /// </summary>
    public static void ApplyColor(TestResultColorInfo colorInfo, string? normalizedColorCode)
    {
        colorInfo.Color = normalizedColorCode!.Equals(TransparentColorValue, StringComparison.OrdinalIgnoreCase)
            ? Color.Transparent
            : string.IsNullOrWhiteSpace(normalizedColorCode)
                ? Color.Empty
                : ColorTranslator.FromHtml(normalizedColorCode);
    }

    private static bool isHexDigit(char value)
    {
        // Accepts only ASCII digits and the letters A to F in either case.
        return value is >= '0' and <= '9' or >= 'A' and <= 'F' or >= 'a' and <= 'f';
    }

    public static string NormalizeName(string? name)
    {
        return (name ?? string.Empty).Trim();
    }

    public static string NormalizeShortName(string? shortName)
    {
        return (shortName ?? string.Empty).Trim();
    }

    public static bool HasName(string? name)
    {
        return NormalizeName(name).Length > 0;
    }

    /// <summary>
    /// A name is available when it is non-empty after trimming and no other result has the same
    /// trimmed name ignoring case; the entry whose Id equals currentId is skipped, so a result
    /// being edited does not clash with itself.
    /// </summary>
    public static bool IsNameAvailable(string? name, IEnumerable<(int Id, string? Name)> existingResults, int currentId = 0)
    {
        var normalizedName = NormalizeName(name);

        if (normalizedName.Length <= 0)
        {
            return false;
        }

        // Example: "Passed " against an existing "passed" with a different id gives false, because
        // both trim and compare ignoring case.
        return !existingResults.Any(result =>
            result.Id != currentId && NormalizeName(result.Name).Equals(normalizedName, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Ids of zero or below mark results not yet saved, which is why currentId defaults to 0.
    /// </summary>
    public static bool IsPersistedResultId(int id)
    {
        return id > 0;
    }

    public static IReadOnlyList<TestResultMode> GetEditableModes()
    {
        // Distinct removes repeats that GetValues yields when two enum names share one underlying
        // value.
        return Enum.GetValues<TestResultMode>().Distinct()
            .Where(TestResultController.IsTestResultModeBrowsable)
            .ToList();
    }

    public static bool IsEditableMode(TestResultMode mode)
    {
        return TestResultController.IsTestResultModeBrowsable(mode);
    }

    public static TestResultMode GetDefaultCreateMode()
    {
        return TestResultMode.Success;
    }

    /// <summary>
    /// Appends after the current maximum: positions {0, 3, 5} give 6 and an empty input gives 0;
    /// gaps are never filled.
    /// </summary>
    public static int GetNextOrderPosition(IEnumerable<int> existingOrderPositions)
    {
        var orderedPositions = existingOrderPositions.ToList();
        return orderedPositions.Count > 0 ? orderedPositions.Max() + 1 : 0;
    }

    public static int NormalizeOrderPosition(int? orderPosition, int fallbackOrderPosition)
    {
        // A missing position takes the fallback, and negatives clamp to zero: null with fallback 4
        // gives 4, and -2 gives 0.
        return Math.Max(0, orderPosition ?? fallbackOrderPosition);
    }

    /// <summary>
    /// Turns a move direction into the id of the result that currently sits at the target slot, so
    /// the caller can swap with it.
    /// </summary>
    public static bool TryGetMoveTargetId(int id, string? direction, IEnumerable<(int Id, int OrderPosition)> existingResults, out int targetId)
    {
        targetId = 0;

        if (!TryGetMoveTargetIndex(id, direction, existingResults, out var targetIndex))
        {
            return false;
        }

        // Must repeat the exact sort used in TryGetMoveTargetIndex, or the index would point at a
        // different result; existingResults is enumerated again here and has to yield the same
        // items both times.
        var orderedResults = existingResults
            .OrderBy(result => result.OrderPosition)
            .ThenBy(result => result.Id)
            .ToList();

        targetId = orderedResults[targetIndex].Id;
        return true;
    }

    public static bool TryGetMoveTargetId(int id, bool moveUp, IEnumerable<(int Id, int OrderPosition)> existingResults, out int targetId)
    {
        // Maps the flag onto the "up" or "down" direction string.
        return TryGetMoveTargetId(id, moveUp ? "up" : "down", existingResults, out targetId);
    }

    public static bool TryGetMoveTargetIndex(int id, string? direction, IEnumerable<(int Id, int OrderPosition)> existingResults, out int targetIndex)
    {
        targetIndex = 0;

        // Ties on OrderPosition are broken by Id, so duplicate positions still give a fixed order.
        var orderedResults = existingResults
            .OrderBy(result => result.OrderPosition)
            .ThenBy(result => result.Id)
            .ToList();

        var sourceIndex = orderedResults.FindIndex(result => result.Id == id);

        if (sourceIndex < 0)
        {
            return false;
        }

        // Trimmed and lower-cased so that " Up " and "UP" both match.
        var normalizedDirection = (direction ?? string.Empty).Trim().ToLowerInvariant();

        // An unknown direction maps back to the source index, which the range check below rejects.
        targetIndex = normalizedDirection switch
        {
            "first" => 0,
            "last" => orderedResults.Count - 1,
            "up" => sourceIndex - 1,
            "down" => sourceIndex + 1,
            _ => sourceIndex
        };

        // Rejects moves off either end and moves that change nothing: for index 0, "up" gives -1
        // and "first" gives 0, which equals the source, so both return false.
        if (targetIndex < 0 || targetIndex >= orderedResults.Count || targetIndex == sourceIndex)
        {
            return false;
        }

        return true;
    }

    public static string GetModeImageKey(TestResultMode mode)
    {
        // Prefers the image key attribute on the enum member and otherwise falls back to the
        // lower-cased declared name.
        return ImageKeyAttribute.GetImageKey(mode) ?? mode.DeclaredName().ToLowerInvariant();
    }

    public static string GetModeText(TestResultMode mode, CultureInfo? culture = null)
    {
        var resolvedCulture = culture ?? CultureInfo.CurrentUICulture;

        // Any mode other than the three listed shows the None text.
        return mode switch
        {
            TestResultMode.Success => GetResource("UiTestResultModeSuccess_Manual", resolvedCulture),
            TestResultMode.Partially => GetResource("UiTestResultModePartially_Manual", resolvedCulture),
            TestResultMode.Failure => GetResource("UiTestResultModeFailure_Manual", resolvedCulture),
            _ => GetResource("UiTestResultModeNone_Manual", resolvedCulture)
        };
    }

    /// <summary>
    /// Each entry gets its localized group name, a label built from a localized pattern with its
    /// 1-based catalog position, and a PNG data URL.
    /// </summary>
    public static IReadOnlyList<ProjectTestResultPredefinedImage> GetPredefinedImages(CultureInfo? culture = null)
    {
        var resolvedCulture = culture ?? CultureInfo.CurrentUICulture;
        var imageLabelFormat = GetResource("UiImageNumberFormat_Manual", resolvedCulture);

        return PredefinedImageData
            .Select((image, index) => new ProjectTestResultPredefinedImage(
                image.Key,
                GetResource(image.GroupResourceKey, resolvedCulture),
                string.Format(resolvedCulture, imageLabelFormat, index + 1),
                PngDataUrlPrefix + image.Base64,
                image.StartsNewGroup))
            .ToList();
    }

    public static string GetImageSrcFromBase64(string? imageBase64)
    {
        // Line breaks are removed so base64 wrapped across lines becomes one data URL; spaces
        // inside the text stay. Empty input gives an empty string rather than a bare prefix.
        var normalizedBase64 = (imageBase64 ?? string.Empty)
            .Trim()
            .Replace("\r", string.Empty)
            .Replace("\n", string.Empty);

        return normalizedBase64.Length > 0
            ? PngDataUrlPrefix + normalizedBase64
            : string.Empty;
    }

    /// <summary>
    /// Accepts "data:&lt;type&gt;;base64,&lt;payload&gt;"; every failure returns false with a null
    /// image instead of throwing.
    /// </summary>
    public static bool TryCreateImageFromDataUrl(string? imageDataUrl, out Image? image)
    {
        image = null;

        var normalizedValue = (imageDataUrl ?? string.Empty).Trim();

        if (normalizedValue.Length <= 0 ||
            !normalizedValue.StartsWith("data:", StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        var separatorIndex = normalizedValue.IndexOf(',');

        // The comma must come after at least one header character following "data:" (index above
        // 5) and must be followed by a payload.
        if (separatorIndex <= 5 || separatorIndex >= normalizedValue.Length - 1)
        {
            return false;
        }

        // For "image/png;base64" the parts are ["image/png", "base64"]; the first must be a
        // supported type and a later part must be base64, so "data:image/png,..." is rejected.
        var dataUrlHeader = normalizedValue[5..separatorIndex];
        var headerParts = dataUrlHeader.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

        if (headerParts.Length < 2 ||
            !SupportedImageContentTypes.Contains(headerParts[0]) ||
            !headerParts.Skip(1).Any(part => part.Equals("base64", StringComparison.OrdinalIgnoreCase)))
        {
            return false;
        }

        byte[] imageBytes;

        try
        {
            // Malformed base64 throws FormatException, which is turned into false.
            imageBytes = Convert.FromBase64String(normalizedValue[(separatorIndex + 1)..]);
        }
        catch (FormatException)
        {
            return false;
        }

        if (imageBytes.Length == 0 || imageBytes.Length > MaxImageDataBytes)
        {
            return false;
        }

        try
        {
            using var stream = new MemoryStream(imageBytes);
            // Decoding with validation can throw ArgumentException, ExternalException or
            // OutOfMemoryException; each is caught below and reported as false.
            using var sourceImage = Image.FromStream(stream, useEmbeddedColorManagement: false, validateImageData: true);
            // Copying into a new Bitmap gives an image that does not depend on the stream, which
            // is disposed when the block ends; the caller owns the returned image and must dispose
            // it.
            image = new Bitmap(sourceImage);
            return true;
        }
        catch (ArgumentException)
        {
            image?.Dispose();
            image = null;
            return false;
        }
        catch (ExternalException)
        {
            image?.Dispose();
            image = null;
            return false;
        }
        catch (OutOfMemoryException)
        {
            image?.Dispose();
            image = null;
            return false;
        }
    }

    /// <summary>
    /// Reverses ApplyColor for display: Transparent gives the keyword, a defined color gives its
    /// ColorHtml, and null or an undefined color gives an empty string. Transparent is checked
    /// before IsColorDefined.
    /// </summary>
    public static string GetDefinedColorHtmlOrEmpty(TestResultColorInfo? colorInfo)
    {
        if (colorInfo?.Color == Color.Transparent)
        {
            return TransparentColorValue;
        }

        return colorInfo is { IsColorDefined: true }
            ? colorInfo.ColorHtml
            : string.Empty;
    }

    private static string GetResource(string key, CultureInfo culture)
    {
        // A missing resource returns the key itself, so the UI shows the key instead of a blank.
        return WebUiRes.ResourceManager.GetString(key, culture) ?? key;
    }
}

/// <summary>
/// Represents a predefined test-result image that can be selected in the basics dialog.
/// </summary>
public sealed record ProjectTestResultPredefinedImage(string Key, string GroupName, string Label, string DataUrl, bool StartsNewGroup);
