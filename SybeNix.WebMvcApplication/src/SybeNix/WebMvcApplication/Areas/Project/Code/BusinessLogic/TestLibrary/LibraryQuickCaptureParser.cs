/*
 * Turns pasted text into a validated batch of quick-capture lines. Parse strips leading list
 * markers, skips blank lines, and caps line count and length. In cases mode it derives nesting
 * depth from indentation and marks a line as a unit when the next line is deeper. Any rule breach
 * yields a batch whose Error names the rule and whose Lines is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

internal sealed partial record LibraryQuickCaptureBatch(string Error, bool Checklist, string Title, LibraryQuickCaptureLine[] Lines) {
    public int UnitCount => Lines.Count(static line => line.IsUnit);
    /// <summary>
    /// In checklist mode the whole batch becomes one case; otherwise each non-unit line is a case.
    /// </summary>
    public int CaseCount => Checklist ? 1 : Lines.Length - UnitCount;
    public int RowCount => Checklist ? Lines.Length : 0;

    public static LibraryQuickCaptureBatch Parse(LibraryQuickCaptureInput input) {
        var checklist = input.Mode == "checklist";
        LibraryQuickCaptureBatch Fail(string error) => new(error, checklist, "", Array.Empty<LibraryQuickCaptureLine>());

        if (!checklist && input.Mode != "cases") return Fail("InvalidMode");
        if ((input.Text ?? "").Length > 100_000) return Fail("TooManyLines");
        var lines = new List<LibraryQuickCaptureLine>();

        foreach (var raw in (input.Text ?? "").ReplaceLineEndings("\n").Split('\n')) {
            var text = LeadingListMarker().Replace(raw.TrimStart(), "").Trim();
            if (text.Length == 0) continue;
            if (lines.Count == 200) return Fail("TooManyLines");
            if (text.Length > 250) return Fail("LineTooLong");
            var depth = 0;
            if (!checklist) {
                var indent = 0;
                // Tabs count as two spaces. For example, one tab plus two spaces gives indent 4
                // and depth 2, which is allowed only if the previous line has depth 1 or more.
                foreach (var ch in raw.AsSpan()[..(raw.Length - raw.TrimStart(' ', '\t').Length)]) indent += ch == '\t' ? 2 : 1;
                depth = indent / 2;
                if (indent % 2 != 0 || depth > (lines.Count == 0 ? 0 : lines[^1].Depth + 1)) return Fail("InvalidIndent");
                if (lines.Count > 0 && depth > lines[^1].Depth) lines[^1] = lines[^1] with {IsUnit = true};
            }
            lines.Add(new(text, depth, false));
        }
        if (lines.Count == 0) return Fail("Empty");

        var title = checklist ? input.Title?.Trim() : "";
        if (title?.Length > 250) return Fail("LineTooLong");
        return new(null, checklist, string.IsNullOrEmpty(title) ? lines[0].Text : title, lines.ToArray());
    }

    [GeneratedRegex(@"^(?:[-*+•◦▪‣●]|\(?[0-9]+[.)]|[A-Za-z][.)])\s+")]
    private static partial Regex LeadingListMarker();
}

internal sealed record LibraryQuickCaptureLine(string Text, int Depth, bool IsUnit);
