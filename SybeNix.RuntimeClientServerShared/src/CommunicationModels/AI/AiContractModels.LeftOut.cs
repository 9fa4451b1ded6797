// Left out of the build (README): second copies of types that build elsewhere with all these members, kept beside AiContractModels.cs.
/// <summary>
/// Has no converter attribute, so it goes through the options converter in AiContractJson but not
/// through Newtonsoft.
/// </summary>
public enum AiSensitivity
{
    Public = 1,
    Internal = 2,
    Confidential = 3,
    Secret = 4
}

/// <summary>
/// Has no converter attribute, so it goes through the options converter but not through Newtonsoft.
/// </summary>
public enum AiResponseKind
{
    PlainText = 1,
    JsonObject = 2,
    JsonSchema = 3
}

/// <summary>
/// Has no converter attribute, so it goes through the options converter but not through Newtonsoft.
/// </summary>
public enum AiSafetyStatus
{
    /// <summary>
    /// Zero is the default, so an unset status reads as not evaluated rather than allowed.
    /// </summary>
    NotEvaluated = 0,
    Allowed = 1,
    Blocked = 2
}
