/*
 * Renders a JObject as indented JSON text with four-space indentation, or returns null for a null
 * object.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Text;

namespace SybeNix.Runtime.Code.Sys {
    public static class GarravioJsonExtensions {

        public static string AsString(this JObject j) {
            if (j == null) {
                return null;
            }
            StringBuilder sb = new StringBuilder();

            // The StringWriter writes into sb, and the result is read from sb.
            using (StringWriter sw = new StringWriter(sb))
            using (JsonTextWriter writer = new JsonTextWriter(sw) { Formatting = Newtonsoft.Json.Formatting.Indented, Indentation = 4 }) {
                j.WriteTo(writer);
                return sb.ToString();
            }
        }

    }
}
