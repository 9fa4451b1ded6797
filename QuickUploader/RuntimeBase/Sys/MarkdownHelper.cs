/*
 * Converts Markdown to HTML with Markdig, using the advanced extensions and SmartyPants typography
 * whose quote characters come from resource strings. A fresh pipeline is built on each call.
 */
using Markdig;
using Markdig.Extensions.SmartyPants;
using QuickUploader.RuntimeBase.Properties;

namespace QuickUploader.RuntimeBase.Sys;

public static class MarkdownHelper
{
    public static string FormatMarkdown(this string content)
    {
        return doFormat(content);
    }

    private static string doFormat(string content)
    {
        if (string.IsNullOrWhiteSpace(content))
        {
            // Null or whitespace-only input comes back unchanged, so null stays null.
            return content;
        }

        content = content.Trim();

        // Each SmartyPants quote kind is mapped to a resource string, overriding Markdig's default
        // replacement for that kind.
        var options = new SmartyPantOptions
        {
            Mapping =
            {
                [SmartyPantType.Quote] = Resources.SmartyPantType_Quote,
                [SmartyPantType.LeftQuote] = Resources.SmartyPantType_LeftQuote,
                [SmartyPantType.RightQuote] = Resources.SmartyPantType_RightQuote,
                [SmartyPantType.DoubleQuote] = Resources.SmartyPantType_DoubleQuote,
                [SmartyPantType.LeftDoubleQuote] = Resources.SmartyPantType_LeftDoubleQuote,
                [SmartyPantType.RightDoubleQuote] = Resources.SmartyPantType_RightDoubleQuote
            }
        };

        MarkdownPipeline pipeline = new MarkdownPipelineBuilder()
            .UseSmartyPants(options)
            .UseAdvancedExtensions()
            .Build();

        return Markdig.Markdown.ToHtml(content, pipeline);
    }
}
