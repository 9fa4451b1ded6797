/*
 * Lists the chapter ids to generate test cases from, plus a flag for keeping their tree structure.
 */
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary
{
    public sealed class TestLibraryCreateCasesFromRequirementsRequest
    {
        public List<int> ChapterIds { get; set; } = new List<int>();
        public bool KeepTreeStructure { get; set; }
    }
}
