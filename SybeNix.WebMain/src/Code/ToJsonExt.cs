namespace SybeNix.WebMain.Code
{
    using System.Web.Script.Serialization;

    /// <summary>
    /// ToJson Extensions.
    /// </summary>
    public static class ToJsonExt
    {
        /// <summary>
        /// To the json.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns>Die string-Representation.</returns>
        public static string ToJson(this string input)
        {
            return new JavaScriptSerializer().Serialize(input);
        }

        /// <summary>
        /// To the json.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns>Die string-Representation.</returns>
        public static string ToJson(this object input)
        {
            return new JavaScriptSerializer().Serialize(input);
        }
    }
}
