/*
 * Holds the dynamic attribute values to save for one item, identified by Id and ItemKind. Each
 * entry pairs an attribute Id with its string value, which defaults to empty.
 */
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary
{
    public sealed class TestLibraryDynamicAttributesSaveRequest
    {
        public int Id { get; set; }
        public string ItemKind { get; set; } = string.Empty;
        public List<TestLibraryDynamicAttributeSaveValue> Attributes { get; set; } = new();
    }

    public sealed class TestLibraryDynamicAttributeSaveValue
    {
        public int Id { get; set; }
        public string Value { get; set; } = string.Empty;
    }
}
