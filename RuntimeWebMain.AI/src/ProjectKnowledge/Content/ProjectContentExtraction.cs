/*
 * Describes the result of pulling text out of project content, and Unsupported builds the result
 * for content that yields no text: IsSupported false, empty Text and a single note.
 */
namespace RuntimeWebMain.AI.ProjectKnowledge.Content;
public sealed record ProjectContentExtraction(
    bool IsSupported,
    string Text,
    string MediaKind,
    IReadOnlyList<string> Notes)
{
    public static ProjectContentExtraction Unsupported(string mediaKind, string note)
    {
        return new ProjectContentExtraction(
            false,
            string.Empty,
            mediaKind,
            [note]);
    }
}
