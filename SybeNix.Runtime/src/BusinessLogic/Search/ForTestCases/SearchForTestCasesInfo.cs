/*
 * Holds the optional text and review-state filters for the library test case search.
 */
using SybeNix.Runtime.Code.BusinessLogic.Reviews;

namespace SybeNix.Runtime.Code.BusinessLogic.Search.ForTestCases;

public sealed class SearchForTestCasesInfo
{
    public string SearchFor { get; set; }
    public ReviewItemState? ReviewState { get; set; }
}
