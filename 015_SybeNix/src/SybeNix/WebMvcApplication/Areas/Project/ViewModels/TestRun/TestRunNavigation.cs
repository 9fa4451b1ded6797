namespace SybeNix.WebMvcApplication.ViewModels.TestRun;

// The two enums of the older ViewModels/TestRun/TestScriptViewElement.cs (left out: its other imports belong to
// the older framework), with the name Current that the newer callers use for None.
public enum NavigationDirection
{
    Next,
    Prev,
    None,
    Current = None,
}

public enum TestCasePosition
{
    First,
    Last,
    Middle,
    FirstAndLast,
}
