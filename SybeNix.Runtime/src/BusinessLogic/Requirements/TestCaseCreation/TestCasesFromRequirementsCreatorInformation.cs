/*
 * Settable container for inputs: a read-only collection of requirement chapters, a destination
 * test unit, a true/false function over a chapter, and a flag.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.TestCaseCreation;
public sealed class TestCasesFromRequirementsCreatorInformation
{
    /// <summary>
    /// Starts as an empty collection, so an object whose chapters are never set still yields zero
    /// items rather than null.
    /// </summary>
    public System.Collections.Generic.IReadOnlyCollection<SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqChapter> ReqChapters { get; set; } = [];

    public global::SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits.TestUnit Destination { get; set; }

    public System.Func<global::SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqChapter, bool> CanCreateFromChapter { get; set; }

    public bool KeepTreeStructure { get; set; }
}
