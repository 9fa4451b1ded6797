namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;

/// <summary>The project password rules applied to a local sign-in.</summary>
public sealed record ProjectLocalPasswordRules(int MinimumPasswordLength, int? MaximumFailedAttempts)
{
    /// <summary>The default and smallest allowed minimum password length.</summary>
    public const int DefaultMinimumLength = 10;

    /// <summary>The largest supported minimum password length.</summary>
    public const int MaximumSupportedLength = 128;

    /// <summary>The largest database-backed failed-access threshold.</summary>
    public const int MaximumSupportedAttempts = 20;

    /// <summary>Whether these rules are mutually consistent.</summary>
    public bool IsValid =>
        MinimumPasswordLength >= DefaultMinimumLength && MinimumPasswordLength <= MaximumSupportedLength
        && MaximumFailedAttempts is null or >= 1 and <= MaximumSupportedAttempts;
}
