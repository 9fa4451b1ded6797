/*
 * Checks a return URL sent by the client before it is used to navigate back from a test run, and
 * builds a URL template for the run page. Normalize accepts only a local path under the project
 * area, and every query key must be on the passive list. The target must be the my-tests page, a
 * run list, one of this run's pages, or a test case that the caller's predicate ties to the run.
 * Anything else yields null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExtreme.AspNet.Data;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Primitives;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.Authorization;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PlannedTestCase;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;

public static class TestRunReturnNavigation
{
    /// <summary>
    /// Generates the Run URL with int.MaxValue as the run id. Every occurrence of its
    /// invariant-culture text, 2147483647, is then replaced with "__id__".
    /// </summary>
    public static string? RunUrlTemplate(IUrlHelper url)
    {
        string template = url.Action("Run", "TestRun", new { projectKey = "Project", runId = int.MaxValue })!
            .Replace(
                int.MaxValue.ToString(System.Globalization.CultureInfo.InvariantCulture),
                "__id__",
                StringComparison.Ordinal);
        return template;
    }

    /// <summary>
    /// This is an exact, case-insensitive match. With pathBase "/app/" the target is
    /// "/app/project/my-tests", so a query string or a trailing slash makes the match fail. For
    /// that reason Normalize passes the path without its query.
    /// </summary>
    public static bool IsMyTests(string value, string pathBase) => string.Equals(
        value,
        pathBase.TrimEnd('/') + "/project/my-tests",
        StringComparison.OrdinalIgnoreCase);

    public static string? Normalize(string? value, string pathBase, int runId, Func<int, bool> caseBelongsToRun)
    {
        // Before any parsing, this rejects empty or over-long input, anything not rooted at '/',
        // protocol-relative "//" URLs, and any control character or backslash.
        if (string.IsNullOrWhiteSpace(value) || value.Length > 8192 || !value.StartsWith('/')
            || value.StartsWith("//", StringComparison.Ordinal)
            || value.Any(c => char.IsControl(c) || c == '\\'))
        {
            return null;
        }

        // Query keys are checked only in the part before '#'. A single key that is not on the list
        // rejects the whole URL, even when its value is empty.
        string fragment = value.Split('#', StringSplitOptions.None)[0];
        int queryIndex = fragment.IndexOf('?');
        if (queryIndex >= 0)
        {
            IEnumerable<string> keys = Microsoft.AspNetCore.WebUtilities.QueryHelpers
                .ParseQuery(fragment[queryIndex..]).Keys;
            if (keys.Any(key => !PassiveQueryParameters.Contains(key)))
            {
                return null;
            }
        }

        string path = value.Split('?', '#')[0];
        string projectBase = pathBase.TrimEnd('/') + $"/project/";
        if (!path.StartsWith(projectBase, StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }

        if (IsMyTests(path, pathBase))
        {
            return value;
        }

        // Trailing slashes are dropped so that "TestRuns/" still matches. With runId 42,
        // "TestRun/details/42" passes but "TestRun/details/43" does not.
        string relativePath = path.Substring(projectBase.Length).TrimEnd('/');
        if (relativePath.Equals("TestRuns", StringComparison.OrdinalIgnoreCase)
            || relativePath.Equals("performed-tests", StringComparison.OrdinalIgnoreCase)
            || relativePath.Equals($"TestRun/details/{runId}", StringComparison.OrdinalIgnoreCase)
            || relativePath.Equals($"TestRun/testcases/{runId}", StringComparison.OrdinalIgnoreCase))
        {
            return value;
        }

        const string detailsPrefix = "TestCase/details/";
        // The id must parse as a positive integer with nothing after it, and caseBelongsToRun is
        // called only after both checks pass. An accepted URL is returned exactly as given, query
        // and fragment included.
        if (relativePath.StartsWith(detailsPrefix, StringComparison.OrdinalIgnoreCase)
            && int.TryParse(relativePath[detailsPrefix.Length..], out int testCaseId) && testCaseId > 0
            && caseBelongsToRun(testCaseId))
        {
            return value;
        }

        return null;
    }

    /// <summary>
    /// A case-insensitive allow-list of the query keys that Normalize tolerates in a return URL.
    /// </summary>
    private static readonly HashSet<string> PassiveQueryParameters = new(StringComparer.OrdinalIgnoreCase)
    {
        "q", "filter", "page", "pageIndex", "pageSize", "sort", "search", "h", "view", "tab",
        "focusKind", "focusId", "focusVariantId", "embedded", "eid", "cid", "resultFilter",
        "contentFilter", "resultStatusFilter", "culture", "ui-culture"
    };
}
