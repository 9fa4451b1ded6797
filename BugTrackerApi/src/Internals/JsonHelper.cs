/*
 * Reports whether text is a JSON object or array and, when it is not, returns the reason as an
 * exception.
 */
using BugTrackerApi.Properties;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BugTrackerApi.Internals;

internal static class JsonHelper
{
    public static bool IsValidJson(string json)
    {
        return IsValidJson(json, out _);
    }

    public static bool IsValidJson(string json, out Exception? parseError)
    {
        // Null, empty and whitespace-only input fail here without parsing.
        if (string.IsNullOrWhiteSpace(json))
        {
            parseError = new Exception(Resources.JsonEmpty);
            return false;
        }

        json = json.Trim();

        bool valid;
        // Scalars such as "42" fail here even though JToken.Parse would accept them.
        if ((json.StartsWith('{') && json.EndsWith('}')) ||
            (json.StartsWith('[') && json.EndsWith(']')))
        {
            try
            {
                // The parsed token is discarded, because only whether parsing succeeds matters.
                JToken.Parse(json);
                parseError = null;
                valid = true;
            }
            catch (JsonReaderException parseException)
            {
                parseError = parseException;
                valid = false;
            }
            catch (Exception otherException)
            {
                parseError = otherException;
                valid = false;
            }
        }
        else
        {
            parseError = new Exception(Resources.JsonNoStartEnd);
            return false; 
        }

        return valid;
    }
}
