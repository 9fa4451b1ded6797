namespace Ralvenor.VoyagerLibrary.Core.Tools.Web
{
    /// <summary>
    /// Builds a URL from a base part and query parameters; setting a parameter again replaces it.
    /// </summary>
    public class QueryString
    {
        private readonly List<KeyValuePair<string, string>> _parameters = new List<KeyValuePair<string, string>>();

        public QueryString()
        {
        }

        /// <summary>
        /// With <paramref name="parseParameters"/> the query part of the URL becomes the parameters;
        /// without, the whole URL is the base part.
        /// </summary>
        public QueryString(string url, bool parseParameters = true)
        {
            int query = parseParameters ? url.IndexOf('?') : -1;
            BeforeUrl = query < 0 ? url : url.Substring(0, query);
            if (query < 0) return;
            foreach (string pair in url.Substring(query + 1).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = pair.IndexOf('=');
                SetParameter(Uri.UnescapeDataString(equals < 0 ? pair : pair.Substring(0, equals)),
                    equals < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(equals + 1)));
            }
        }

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
