using System.Globalization;

using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

/// <summary>
/// Display name for an external tester who ran a planned test case through a guest invitation link.
/// </summary>
public sealed record GuestTestExecution(Guid InvitationId, string Name)
{
    /// <summary>Formatted guest name for display.</summary>
    public string DisplayName => FormatName(Name);

    /// <summary>Formats a guest name as shown in lists and execution headers.</summary>
    public static string FormatName(string name)
    {
        // The resource string is a composite format whose placeholder receives the raw name;
        // CurrentCulture makes output follow the caller's UI culture, so the same guest can read
        // differently per user.
        return string.Format(
            CultureInfo.CurrentCulture,
            Resources.GuestTester_DisplayName,
            name);
    }
}
