/*
 * Input for one run: target unit, source document or single chapter (null means whole document),
 * and whether nesting becomes units.
 */
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;

namespace SybeNix.Main.Requirements.TestCaseCreation.StartAtRequirements;

public sealed class TestCaseFromRequirementsCreatorInformation
{
    public TestUnit Destination { get; set; }

    public ReqDocument ReqDocument { get; set; }

    public ReqChapter ReqChapter { get; set; }

    public bool KeepTreeStructure { get; set; }
}
