/*
 * Translates requirement attachment owner kinds between the prefixed constants and short web
 * names. Normalize trims and lowercases first, so " Folder " and "requirement-folder" both give
 * Folder, and null or unknown input gives null. ToWebKind matches the constants exactly and
 * returns an empty string for anything else.
 */
using System.Text.Json;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements
{
    public static class RequirementAttachmentOwnerKinds
    {
        public const string Folder = "requirement-folder";
        public const string Document = "requirement-document";
        public const string Chapter = "requirement-chapter";

        public static readonly string[] All = { Folder, Document, Chapter };

        public static string? Normalize(string? value) => value?.Trim().ToLowerInvariant() switch
        {
            Folder or "folder" => Folder,
            Document or "document" => Document,
            Chapter or "chapter" => Chapter,
            _ => null
        };

        public static string ToWebKind(string ownerKind) => ownerKind switch
        {
            Folder => "folder",
            Document => "document",
            Chapter => "chapter",
            _ => string.Empty
        };
    }
}
