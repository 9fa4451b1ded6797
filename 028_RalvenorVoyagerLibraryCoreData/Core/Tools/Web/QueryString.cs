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

        public QueryString RemoveParameter(string name)
        {
            _parameters.RemoveAll(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase));
            return this;
        }

        public QueryString RemoveAllParameters()
        {
            _parameters.Clear();
            return this;
        }

        /// <summary>
        /// The value set for a parameter, or null.
        /// </summary>
        public string GetParameter(string name)
            => _parameters.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)).Value;

        /// <summary>
        /// The base part, then "?" and the escaped name=value pairs joined by "&amp;".
        /// </summary>
        public string AllUrl => _parameters.Count == 0
            ? BeforeUrl
            : BeforeUrl + "?" + string.Join("&", _parameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? string.Empty)));
    }
}
