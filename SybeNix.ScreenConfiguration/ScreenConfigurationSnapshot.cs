/*
 * Records the screens read at one moment and whether their DPI or scaling differ.
 */
namespace SybeNix.ScreenConfiguration;

public sealed class ScreenConfigurationSnapshot
{
    public DateTime CapturedAtUtc { get; set; }

    public bool HasMixedEffectiveDpiOrScaling { get; set; }

    public ScreenSnapshot[] Screens { get; set; } = Array.Empty<ScreenSnapshot>();
}
