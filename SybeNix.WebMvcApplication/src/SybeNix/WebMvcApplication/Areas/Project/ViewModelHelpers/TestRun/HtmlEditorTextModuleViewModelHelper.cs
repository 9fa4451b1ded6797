/*
 * Builds a sorted list of text module view models, dropping null modules and those with blank
 * names or HTML, trimming names and running each HTML body through an optional expander.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Projects.HtmlEditorTextModules;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestRun
{
    /// <summary>
    /// Converts text module records into view models.
    /// </summary>
    public static class HtmlEditorTextModuleViewModelHelper
    {
        /// <summary>
        /// The list is built before returning, so the expander runs for each kept module during
        /// this call.
        /// </summary>
        public static IReadOnlyList<HtmlEditorTextModuleViewModel> ToTextModuleViewModels(
            IEnumerable<HtmlEditorTextModule> modules,
            Func<string, string> expandHtml = null)
        {
            ArgumentNullException.ThrowIfNull(modules);

            // Without an expander the HTML is kept unchanged.
            Func<string, string> htmlExpander = expandHtml ?? (html => html);

            // Blank checks run before Trim, so whitespace-only names are dropped. Names sort
            // case-insensitively under the current culture, and equal names sort by ID.
            return modules
                .Where(module =>
                    module != null &&
                    !string.IsNullOrWhiteSpace(module.Name) &&
                    !string.IsNullOrWhiteSpace(module.Html))
                .OrderBy(module => module.Name, StringComparer.CurrentCultureIgnoreCase)
                .ThenBy(module => module.ID)
                .Select(module => new HtmlEditorTextModuleViewModel
                {
                    ID = module.ID,
                    Name = module.Name.Trim(),
                    Html = htmlExpander(module.Html)
                })
                .ToList();
        }
    }
}
