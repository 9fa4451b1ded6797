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
    Public = 1,
    Internal = 2,
    Confidential = 3,
    Restricted = 4,
    /// <summary>
    /// Further names callers give to these levels; policies compare levels by value.
    /// </summary>
    Normal = Internal,
    Moderate = Internal,
    Operational = Internal,
    InternalProject = Internal,
    InternalSource = Internal,
    ProjectData = Internal,
    ProjectKnowledge = Internal,
    WorkspaceDerived = Internal,
    SourceSharedWithConfiguredProvider = Internal,
    Sensitive = Confidential,
    Protected = Confidential,
    Secret = Restricted,
    Customer = Restricted
}
