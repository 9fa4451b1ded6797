/*
 * Wraps either a planned test unit or a planned test case in a single node type, so one tree can
 * hold both kinds of item. Mode records which of the two references was set, and Title,
 * TitleIntelligent and ToString forward to that object.
 */
using System.Diagnostics;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;

/// <summary>
/// For me a simple but dirty solution was to combine both classes in a third one and
/// then different nodes in the tree are different
/// instances of this third class with a member that is either PlannedTestSuite or a PlannedTestCase.
/// </summary>
[DebuggerDisplay("{Mode}, '{TitleIntelligent}'")]
public class PlannedTestUnitOrCaseHolder : ITitle
{
    /// <summary>
    /// Picks the mode by a runtime type test; any other object, null included, fails both tests and
    /// raises ArgumentException.
    /// </summary>
    public PlannedTestUnitOrCaseHolder(object testSuitOrCase)
    {
        if (testSuitOrCase is PlannedTestUnit plannedTestUnit)
        {
            this.PlannedTestUnit = plannedTestUnit;
            this.Mode = HolderMode.PlannedTestSuitHolder;
        }
        else if (testSuitOrCase is PlannedTestCase plannedTestCase)
        {
            this.PlannedTestCase = plannedTestCase;
            this.Mode = HolderMode.PlannedTestCaseHolder;
        }
        else
        {
            throw new ArgumentException();
        }
    }

    /// <summary>
    /// The typed overloads skip the type test, so a null argument is stored as is and fails only
    /// when Title or TitleIntelligent dereferences it.
    /// </summary>
    public PlannedTestUnitOrCaseHolder(PlannedTestUnit plannedTestUnit)
    {
        this.PlannedTestUnit = plannedTestUnit;
        this.Mode = HolderMode.PlannedTestSuitHolder;
    }

    public PlannedTestUnitOrCaseHolder(PlannedTestCase plannedTestCase)
    {
        this.PlannedTestCase = plannedTestCase;
        this.Mode = HolderMode.PlannedTestCaseHolder;
    }

    public PlannedTestUnit PlannedTestUnit { get; }
    public PlannedTestCase PlannedTestCase { get; }
    public HolderMode Mode { get; }
    /// <summary>
    /// Assigning a title throws NotSupportedException; reading forwards to the wrapped object, and
    /// the default arm fires only for a Mode outside the two named members.
    /// </summary>
    public string Title { get => this.Mode switch { HolderMode.PlannedTestSuitHolder => this.PlannedTestUnit.Title, HolderMode.PlannedTestCaseHolder => this.PlannedTestCase.Title, _ => throw new System.ArgumentOutOfRangeException() }; set => throw new System.NotSupportedException(); }
    public string TitleIntelligent => this.Mode switch { HolderMode.PlannedTestSuitHolder => this.PlannedTestUnit.TitleIntelligent, HolderMode.PlannedTestCaseHolder => this.PlannedTestCase.TitleIntelligent, _ => throw new System.ArgumentOutOfRangeException() };
    public override string ToString()
    {
        return this.TitleIntelligent;
    }

    public enum HolderMode
    {
        PlannedTestSuitHolder,
        PlannedTestCaseHolder
    }
}
