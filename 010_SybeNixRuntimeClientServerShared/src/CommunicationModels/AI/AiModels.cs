using System.Text.Json.Serialization;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

/// <summary>
/// Both serializer attributes are needed so System.Text.Json and Newtonsoft.Json write the same
/// enum form; the converters' output is what goes on the wire.
/// </summary>
[JsonConverter(typeof(AiSystemTextStringEnumConverter))]
[Newtonsoft.Json.JsonConverter(typeof(AiNewtonsoftStringEnumConverter))]
public enum AiResponseKind
{
    /// <summary>
    /// Values start at 1, so a default (zero) AiResponseKind matches no named member.
    /// </summary>
    PlainText = 1,
    JsonObject = 2,
    JsonSchema = 3,
    /// <summary>
    /// Further names callers give to plain text and to a JSON schema answer; readers treat them as
    /// those kinds.
    /// </summary>
    Text = 4,
    FreeText = 5,
    StructuredJson = 6
}

[JsonConverter(typeof(AiSystemTextStringEnumConverter))]
[Newtonsoft.Json.JsonConverter(typeof(AiNewtonsoftStringEnumConverter))]
public enum AiSafetyStatus
{
    /// <summary>
    /// Zero is NotEvaluated, so a default value means no safety check was recorded.
    /// </summary>
    NotEvaluated = 0,
    Allowed = 1,
    Blocked = 2,
    Passed = 3
}

[JsonConverter(typeof(AiSystemTextStringEnumConverter))]
[Newtonsoft.Json.JsonConverter(typeof(AiNewtonsoftStringEnumConverter))]
public enum AiSensitivity
{
    /// <summary>
    /// Policies compare levels by value, so the values rise with the level; the names callers give
    /// within a level sit just above that level.
    /// </summary>
    Public = 10,
    Internal = 20,
    Normal = 21,
    Moderate = 22,
    Operational = 23,
    InternalProject = 24,
    InternalSource = 25,
    ProjectData = 26,
    ProjectKnowledge = 27,
    WorkspaceDerived = 28,
    SourceSharedWithConfiguredProvider = 29,
    Confidential = 30,
    Sensitive = 31,
    Protected = 32,
    Restricted = 40,
    Secret = 41,
    Customer = 42
}
