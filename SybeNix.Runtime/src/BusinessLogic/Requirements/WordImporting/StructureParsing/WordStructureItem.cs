/*
 * Node of a tree built from a Word document's structure, holding a name, a level and a heading
 * flag, links to its parent and children, and two optional unique strings.
 */
using System.Diagnostics;

namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.WordImporting.StructureParsing
{
    [DebuggerDisplay("{Name}, Level {Level}, Children {ChildItems.Count}, Unique {Unique}")]
    public sealed class WordStructureItem
    {
        public string Name { get; init; }
        public int Level { get; init; }

        /// <summary>True for Heading 1-9 paragraphs; False for Title paragraph (free text).</summary>
        public required bool IsHeading { get; init; }

        public WordStructureItem? ParentItem { get; set; }
        public List<WordStructureItem> ChildItems { get; } = new List<WordStructureItem>();
        public string? Unique { get; init; }

        public string? XEUnique { get; set; }
    }
}
