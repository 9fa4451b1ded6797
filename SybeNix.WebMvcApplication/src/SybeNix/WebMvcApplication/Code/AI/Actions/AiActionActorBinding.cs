using RuntimeWebMain.AI.Capabilities;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

/// <summary>Geloester Akteur einer WebLLM-Action — aus Token/Credential, nie aus LLM-Parametern (ORD-27).</summary>
/// <param name="ProjectId">Aufgeloestes Projektscope; niemals aus Action-Parametern uebernommen.</param>
/// <param name="UserId">Anwender-ID; wird fuer VCS-Autorschaft gesetzt bevor Aggregate den Default 0 bekommen.</param>
/// <param name="CredentialId">Bindendes Credential (Token-ID / WebLLM-Binding) fuer Limits und Audit.</param>
/// <param name="Surface">Resolvierte Transportoberflaeche des Akteurs.</param>
public sealed record AiActionActorBinding(
    string ProjectId,
    int UserId,
    string CredentialId,
    AiCapabilitySurface Surface);
