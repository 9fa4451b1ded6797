using System;
using System.Web;
using System.Web.UI;

namespace Ralvenor.VoyagerLibrary.WebForms
{
    /// <summary>
    /// The URL builder of the core library bound to the current request: made from the current page, from a
    /// URL or from nothing (the current URL), and able to redirect to itself.
    /// </summary>
    public class QueryString : Core.Tools.Web.QueryString
    {
        /// <summary>
        /// The current request's URL with its parameters.
        /// </summary>
        public QueryString()
            : this(HttpContext.Current.Request.RawUrl)
        {
        }

        public QueryString(Page page)
            : this(page.Request.RawUrl)
        {
        }

        /// <summary>
        /// A URL such as "~/start?filter=3". With <paramref name="parseParameters"/> false the whole text is the
        /// part before the parameters, as it is (e.g. a template with "{id}").
        /// </summary>
        public QueryString(string url, bool parseParameters = true)
        {
            var index = parseParameters && url != null ? url.IndexOf('?') : -1;
            if (index < 0)
            {
                BeforeUrl = url;
                return;
            }

            BeforeUrl = url.Substring(0, index);
            var parameters = HttpUtility.ParseQueryString(url.Substring(index + 1));
            foreach (string name in parameters.AllKeys)
            {
                if (name != null)
                    SetParameter(name, parameters[name]);
            }
        }

        /// <summary>
        /// A parameter's value; setting it replaces the parameter.
        /// </summary>
        public string this[string name]
        {
            get => GetParameter(name);
            set => SetParameter(name, value);
        }

        /// <summary>
        /// The parameters, to add to.
        /// </summary>
        public ParameterCollection Parameters => new ParameterCollection(this);

        public sealed class ParameterCollection
        {
            private readonly QueryString _owner;

            internal ParameterCollection(QueryString owner) => _owner = owner;

            public void Add(string name, object value) => _owner.SetParameter(name, Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
        }

        public new QueryString SetParameter(string name, string value)
        {
            base.SetParameter(name, value);
            return this;
        }

        public new QueryString RemoveParameter(string name)
        {
            base.RemoveParameter(name);
            return this;
        }

        public new QueryString RemoveAllParameters()
        {
            base.RemoveAllParameters();
            return this;
        }

        /// <summary>
        /// Redirects the current response to this URL and ends it.
        /// </summary>
        public QueryString Redirect()
        {
            HttpContext.Current.Response.Redirect(AllUrl, true);
            return this;
        }

        /// <summary>
        /// The URL with an application-relative base ("~/…") made absolute, as a browser follows it from a link or a
        /// script: "~/testrun/new?plan=3" gives "/testrun/new?plan=3" for a site at the root.
        /// </summary>
        public new string AllUrl => base.AllUrl is string url && url.StartsWith("~/", StringComparison.Ordinal)
            ? VirtualPathUtility.ToAbsolute("~/") + url.Substring(2)
            : base.AllUrl;

        public override string ToString() => AllUrl;
    }
}
