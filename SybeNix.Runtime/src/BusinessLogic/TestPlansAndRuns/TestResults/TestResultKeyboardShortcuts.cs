/*
 * Maps shortcut letters to test result IDs. A result whose trimmed, upper-cased name is in a fixed
 * list maps to "B", Success maps to "P", Failure maps to "F", and other results get no letter. A
 * letter survives only if exactly one result claims it, so two Failure results leave "F"
 * unassigned.
 */
using System.Collections.Generic;
using System.Linq;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults
{
    public static class TestResultKeyboardShortcuts
    {
        public static Dictionary<string, int> Create(IEnumerable<TestResult> results)
        {
            return results
                .GroupBy(result =>
                {
                    var rname = result.Name?.Trim().ToUpperInvariant();

                    // The name check comes before the mode, so a listed name with Failure mode
                    // still gets "B".
                    if (new[] { "BLOCKED", "BLOCKIERT", "BLOQUEADO", "ブロック", "ブロック済み" }.Contains(rname))
                    {
                        return "B";
                    }

                    return result.Mode switch
                    {
                        TestResultMode.Success => "P",
                        TestResultMode.Failure => "F",
                        _ => ""
                    };
                })
                .Where(group => group.Key.Length > 0 && group.Count() == 1)
                .ToDictionary(group => group.Key, group => group.Single().ID);
        }
    }
}
