namespace Ralvenor.VoyagerLibrary.Core.Tools.Web
{
    /// <summary>
    /// Builds a URL from a base part and query parameters; setting a parameter again replaces it.
    /// </summary>
    public class QueryString
    {
        private readonly List<KeyValuePair<string, string>> _parameters = new List<KeyValuePair<string, string>>();

        public string BeforeUrl { get; set; }

        public QueryString SetParameter(string name, string value)
        {
            _parameters.RemoveAll(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase));
            _parameters.Add(new KeyValuePair<string, string>(name, value));
            return this;
        }

        /// <summary>
        /// The base part, then "?" and the escaped name=value pairs joined by "&amp;".
        /// </summary>
        public string AllUrl => _parameters.Count == 0
            ? BeforeUrl
            : BeforeUrl + "?" + string.Join("&", _parameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? string.Empty)));
    }
}
