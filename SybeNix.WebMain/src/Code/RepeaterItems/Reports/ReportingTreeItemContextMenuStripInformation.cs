/*
 * Describes one report entry in a context menu. The display text comes from the file name. The URL
 * carries the element ID, a hash, the lowercased folder path and the built-in report type name.
 * The hash is an MD5 digest of the menu text, the type's assembly-qualified name and the
 * lowercased folder path. It is URL-token encoded and cached in _hash after the first computation.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Web;
using Ralvenor.VoyagerLibrary.WebForms;
using SybeNix.WebMain.Code.RepeaterItems.Base;
using SybeNix.WebMain.Code.UI;

namespace SybeNix.WebMain.Code.RepeaterItems.Reports
{
    public class ReportingTreeItemContextMenuStripInformation
    {
        private string _hash;

        public string MenuText
        {
            get
            {
                if (String.IsNullOrEmpty(FullName))
                {
                    return String.Empty;
                }

                // "report-web-summary.xml" becomes "report-web-summary", then "web-summary", then
                // "summary". Replace removes every occurrence, not just a prefix.
                var menuText = Path.GetFileNameWithoutExtension(FullName)
                                    .Replace("report-", String.Empty)
                                    .Replace("web-", String.Empty);
                return menuText;
            }
        }

        public string FullName { get; set; }

        public Type BuiltInReportType { get; set; }

        public string RelativeFolderPath { get; set; }
        public int ElementID { get; set; }

        public string Hash
        {
            get
            {
                // Once set, the hash no longer changes when FullName, the type or the folder path
                // change. With empty MenuText it stays null, and the computation is tried again on
                // each read.
                if (String.IsNullOrEmpty(_hash))
                {
                    if (!String.IsNullOrEmpty(MenuText))
                    {
                        var builder = new StringBuilder();

                        builder.Append(MenuText);
                        builder.Append(BuiltInReportType == null ? null : BuiltInReportType.AssemblyQualifiedName);
                        builder.Append(RelativeFolderPath == null ? String.Empty : RelativeFolderPath.ToLowerInvariant());

                        // ASCII encoding turns any non-ASCII character into '?' before hashing.
                        var data = Encoding.ASCII.GetBytes(builder.ToString());
                        using (var md5 = new MD5CryptoServiceProvider())
                        {
                            var hash = md5.ComputeHash(data);
                            // UrlTokenEncode yields URL-safe Base64 text, so the hash can go
                            // straight into the "h" parameter.
                            _hash = HttpServerUtility.UrlTokenEncode(hash);
                        }
                    }
                }

                return _hash;
            }
        }

        public string Url
        {
            get
            {
                var queryString = new QueryString
                {
                    BeforeUrl = @"~/report/{id}",
                }
                .RemoveAllParameters();

                // Uses the same lowercasing and type name as the hash, so the URL's t and y values
                // match what was hashed.
                var queryString2 = queryString
                    .SetFriendlyParameter("id", ElementID.ToString(System.Globalization.CultureInfo.InvariantCulture))
                    .SetParameter("h", Hash)
                    .SetParameter("t", RelativeFolderPath == null ? null : RelativeFolderPath.ToLowerInvariant())
                    .SetParameter("y", BuiltInReportType == null ? null : BuiltInReportType.AssemblyQualifiedName)
                ;

                return queryString2.AllUrl;
            }
        }
    }
}
