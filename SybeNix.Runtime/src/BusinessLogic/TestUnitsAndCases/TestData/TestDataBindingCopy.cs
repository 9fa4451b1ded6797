/*
 * Carries stored test-data texts over to the current texts by remapping image file references.
 * Rebase deep-copies a snapshot through a JSON round trip, then tries TryRebase on each text
 * against the current text with the same Field. If that fails and the field starts with "Section",
 * it falls back to RenameImages, using the Steps or Expected parent texts. Images are paired by
 * position in the lists HtmlConversionHelper returns, and each rewrite touches all four text
 * properties. CopiedRaw separately decides whether a caller's raw value should follow a changed
 * snapshot.
 */
using Newtonsoft.Json;
using ZetaHtmlEditControl.Code.Html;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestData;

internal static class TestDataBindingCopy
{
    internal static TestDataBindingSnapshot Rebase(TestDataBindingSnapshot binding, params TestDataText[] current)
    {
        if (binding == null)
        {
            return null;
        }

        // The round trip gives a copy whose texts can change without touching binding, which is
        // still read below for the parent lookups.
        var result = JsonConvert.DeserializeObject<TestDataBindingSnapshot>(JsonConvert.SerializeObject(binding));
        foreach (var text in result.Texts)
        {
            var currentText = current.FirstOrDefault(t => t.Field == text.Field);
            // On failure the copied text keeps its stored values, because TryRebase writes only to
            // its own copy.
            if (currentText != null && TryRebase(text, currentText, out var rebased))
            {
                text.Raw = rebased.Raw;
                text.Html = rebased.Html;
                text.TemplateRaw = rebased.TemplateRaw;
                text.TemplateHtml = rebased.TemplateHtml;
                continue;
            }

            if (!text.Field.StartsWith("Section", StringComparison.Ordinal))
            {
                continue;
            }

            // Any Section field not starting with SectionSteps, such as "SectionExpected1", maps
            // to the Expected parent.
            var field = text.Field.StartsWith("SectionSteps", StringComparison.Ordinal) ? "Steps" : "Expected";
            // The parent's old HTML comes from the original binding and its new HTML from current.
            var previous = binding.Texts.FirstOrDefault(t => t.Field == field);
            var currentParent = current.FirstOrDefault(t => t.Field == field);
            if (previous != null && currentParent != null)
            {
                RenameImages(text, previous.Html, currentParent.Html);
            }
        }

        return result;
    }

    internal static string CopiedRaw(
        TestDataBindingSnapshot previous,
        TestDataBindingSnapshot current,
        string field,
        string raw)
    {
        var before = previous?.Texts.FirstOrDefault(t => t.Field == field);
        var after = current.Texts.FirstOrDefault(t => t.Field == field);
        // Example: raw "a" equal to before.Raw, with before.Html "x" and after.Html "y", returns
        // after.Raw. A null previous, a field missing from either snapshot, or a raw that differs
        // from before.Raw returns raw unchanged.
        return before != null && after != null && raw == before.Raw && before.Html != after.Html
            ? after.Raw
            : raw;
    }

    internal static void RenameImages(TestDataText target, string sourceHtml, string destinationHtml)
    {
        var previous = HtmlConversionHelper.GetContainedImageFileNames(sourceHtml).ToArray();
        var copied = HtmlConversionHelper.GetContainedImageFileNames(destinationHtml).ToArray();
        // When the counts differ, positional pairing cannot line up, so target is left untouched.
        if (previous.Length != copied.Length)
        {
            return;
        }

        for (var i = 0; i < previous.Length; i++)
        {
            var from = HtmlImageHelper.ImagesFolderPathPlaceHolder + "/" + previous[i];
            var to = HtmlImageHelper.ImagesFolderPathPlaceHolder + "/" + copied[i];
            target.Raw = target.Raw.Replace(from, to, StringComparison.Ordinal);
            target.Html = target.Html.Replace(from, to, StringComparison.Ordinal);
            target.TemplateRaw = target.TemplateRaw.Replace(from, to, StringComparison.Ordinal);
            target.TemplateHtml = target.TemplateHtml.Replace(from, to, StringComparison.Ordinal);
        }
    }

    internal static bool TryRebase(
        TestDataText stored,
        TestDataText current,
        out TestDataText rebased)
    {
        rebased = JsonConvert.DeserializeObject<TestDataText>(JsonConvert.SerializeObject(stored));
        // Identical content succeeds with the unchanged copy.
        if (stored.Raw == current.Raw && stored.Html == current.Html)
        {
            return true;
        }

        var oldImages = HtmlConversionHelper.GetContainedImageFileNames(stored.Html).ToArray();
        var newImages = HtmlConversionHelper.GetContainedImageFileNames(current.Html).ToArray();
        // With no images there is nothing to remap, so differing content cannot be reconciled
        // here.
        if (oldImages.Length != newImages.Length || oldImages.Length == 0)
        {
            return false;
        }

        for (var i = 0; i < oldImages.Length; i++)
        {
            var from = HtmlImageHelper.ImagesFolderPathPlaceHolder + "/" + oldImages[i];
            var to = HtmlImageHelper.ImagesFolderPathPlaceHolder + "/" + newImages[i];
            rebased.Raw = rebased.Raw.Replace(from, to, StringComparison.Ordinal);
            rebased.Html = rebased.Html.Replace(from, to, StringComparison.Ordinal);
            rebased.TemplateRaw = rebased.TemplateRaw.Replace(from, to, StringComparison.Ordinal);
            rebased.TemplateHtml = rebased.TemplateHtml.Replace(from, to, StringComparison.Ordinal);
        }

        // Succeeds only if the remapped HTML matches exactly. Example: stored Html with
        // placeholder/a.png and current Html with placeholder/b.png, otherwise equal, passes. Raw
        // passes either after remapping or because it was already equal.
        return (rebased.Raw == current.Raw || stored.Raw == current.Raw)
            && rebased.Html == current.Html;
    }
}
