/*
 * Serializes any object to compact JSON with Json.NET, skipping properties that would loop back to
 * an object already being written instead of throwing.
 */
using Newtonsoft.Json;

namespace SybeNix.WebMvcApplication.Code.Helper
{
    public static class ToJsonExt
    {
        public static string ToJson(this object input)
        {
            return JsonConvert.SerializeObject(input,
                                               Formatting.None,
                                               new JsonSerializerSettings
                                                   {
                                                       ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                                                   });
        }
    }
}
