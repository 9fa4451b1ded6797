/*
 * Validates JSON text and reports why it failed through an out exception. Blank input, or text not
 * wrapped in braces or brackets, fails before any parsing; otherwise Json.NET's JToken.Parse
 * decides.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QuickUploader.RuntimeBase.Properties;

namespace QuickUploader.RuntimeBase.Sys;

internal static class JsonHelper
{
    public static bool IsValidJson(string json)
    {
        return IsValidJson(json, out _);
    }

    public static bool IsValidJson(string json, out Exception parseError)
    {
        if (string.IsNullOrWhiteSpace(json))
        {
            parseError = new Exception(Resources.JsonEmpty);
            return false;
        }

        json = json.Trim();
        // Only objects and arrays pass this test; bare scalars such as 42 or "text" get the
        // JsonNoStartEnd error without being parsed.
        if ((json.StartsWith('{') && json.EndsWith('}')) || // For object
            (json.StartsWith('[') && json.EndsWith(']'))) // For array
        {
            try
            {
                // The parsed token is discarded; only whether parsing succeeds matters.
                _ = JToken.Parse(json);
                parseError = null;
                return true;
            }
            catch (JsonReaderException jex)
            {
                // Exception in parsing json
                parseError = jex;
                return false;
            }
            catch (Exception ex) // some other exception
            {
                parseError = ex;
                return false;
            }
        }

        parseError = new Exception(Resources.JsonNoStartEnd);
        return false;
    }
}
