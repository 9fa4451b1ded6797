
/*
 * Describes one AI capability as an immutable record and decides whether it can be used on a given
 * surface.
 */
namespace RuntimeWebMain.AI.Capabilities;

public sealed record AiCapabilityDefinition(
    string Id,
    int Version,
    string Domain,
    string Operation,
    string EntityType,
    AiCapabilityAccessMode AccessMode,
    AiActionRiskClass RiskClass,
    AiCapabilitySurface Surfaces,
    AiCapabilitySurface AvailableSurfaces,
    AiCapabilityImplementationStatus Status,
    bool RequiresProject,
    bool RequiresAdministrator = false)
{
    /// <summary>
    /// Every flag in the requested surface must also be in AvailableSurfaces, so a combined request
    /// fails if any part is missing; the Surfaces field is not checked here.
    /// </summary>
    public bool IsAvailableOn(AiCapabilitySurface surface) =>
        Status == AiCapabilityImplementationStatus.Available &&
        (AvailableSurfaces & surface) == surface;
}
