namespace SybeNix.Runtime.Code.BusinessLogic.Search.ForAll
{
    /// <summary>
    /// Globally and CurrentTreeNodeAndChildNodes take the same numbers, 0 and 1, as in SearchIn.
    /// </summary>
    public enum SearchForAllInWhat
    {
        Globally,
        CurrentTreeNodeAndChildNodes,
        TestCaseLibrary,
        Requirements,
        // The web search's names for the scopes above; it also offers the test runs on their own.
        TestRuns,
        All = Globally,
        TestCases = TestCaseLibrary,
        // The desktop search form's names: the test library, the requirements, the selected tree node.
        InTestCasesFolders = TestCaseLibrary,
        InRequirements = Requirements,
        InFolder = CurrentTreeNodeAndChildNodes
    }
}
