namespace SybeNix.ScreenConfiguration;

/// <summary>
/// Represents a snapshot of the screen configuration.
/// </summary>
public sealed class ScreenConfigurationSnapshot
{
    /// <summary>
    /// Gets a snapshot of currently connected screens when this object was created.
    /// </summary>
    public ScreenSnapshot[] Screens
    {
        // Starts as an empty array, so it is not null unless assigned.
        get; set;
    } = [];

    /// <summary>
    /// Gets a value indicating whether at least two displays use different effective DPI or scaling values.
    /// </summary>
    public bool HasMixedEffectiveDpiOrScaling
    {
        get; set;
    }

    /// <summary>
    /// Gets the UTC timestamp when this snapshot was created.
    /// </summary>
    public DateTime CapturedAtUtc
    {
        // Not filled in automatically. It stays at the default value until the creator sets it.
        get; set;
    }
}
