using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SybeNix.RuntimeFrontend.Helper;

internal static class LocalJsonHelper
{
    /// <summary>
    /// True for text that parses as a JSON object or array.
    /// </summary>
    public static bool IsValidJson(string text)
    {
        var trimmed = text?.Trim() ?? string.Empty;
        if (!(trimmed.StartsWith("{") && trimmed.EndsWith("}")) && !(trimmed.StartsWith("[") && trimmed.EndsWith("]"))) return false;
        try
        {
            JToken.Parse(trimmed);
            return true;
        }
        catch (JsonReaderException)
        {
            return false;
        }
    }
}
