/*
 * Expands placeholders in text for a bug tracker. Host-level placeholders are expanded first; then
 * placeholders of the form {CurrentUser.Attribute.Name} are replaced by the current user's
 * cumulated attribute value from the project's attribute manager.
 */
using System.Text.RegularExpressions;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessObjects.Attributes;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using SybeNix.Runtime.Code.Helper;
using Host = SybeNix.Runtime.Code.AppHost.Host;

namespace SybeNix.Runtime.Code.BusinessLogic.Project
{
    public class ProjectController : BusinessLogicControllerBase
    {
        public ProjectController(SybeNix.Runtime.Code.BusinessObjects.Projects.Project project) : base(project)
        {
        }
        /// <summary>
        /// Null or empty input is returned unchanged. Example: "Team:
        /// {CurrentUser.Attribute.Group}" where the attribute is "QA" becomes "Team: QA". A null
        /// attribute value becomes an empty string, and other braces are left as they are.
        /// </summary>
        public string ExpandCommonBugTrackerPlaceHolders(string text)
        {
            if (string.IsNullOrEmpty(text)) { return text; }
            text = Host.Current.ExpandPlaceHolders(text);
            // Quick exit when no '{' exists or no '}' follows the first '{'.
            int start = text.IndexOf('{');
            if (start < 0) { return text; }
            int end = text.IndexOf('}', start);
            if (end <= start) { return text; }

            // The lazy .*? stops at the first closing brace, so two adjacent placeholders produce
            // two separate matches rather than one spanning both.
            MatchCollection ms = Regex.Matches(text, @"\{CurrentUser\.Attribute\.(.*?)\}");
            if (ms.Count > 0)
            {
                IAttributeAware currentUser = Project.Settings.CurrentUser;
                foreach (Match m in ms)
                {
                    string @group = SybeNixStringHelper.GetEffectiveMatchGroups(m)[1].Value;
                    string value = Project.AttributeManager.GetCumulatedAttributeValue(currentUser, group) ?? string.Empty;
                    // Replace swaps every occurrence of the placeholder text, so a repeated
                    // placeholder is resolved on its first match and later identical matches find
                    // nothing left to replace.
                    text = text.Replace(m.Value, value);
                }
            }
            return text;
        }

    }
}
