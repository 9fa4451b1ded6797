/*
 * Supplies two pieces for the test data matrix actions: a translation from matrix result codes to
 * action errors, and the JSON schema for the apply arguments. EnsureSuccess returns quietly on
 * success. Otherwise it throws an AiActionException that carries a mapped error code and a
 * localized message.
 */
using Newtonsoft.Json.Linq;
using SybeNix.WebMvcApplication.Code.AI.Actions;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Code.Api;

internal static class TestDataMatrixApiContract
{
    public static void EnsureSuccess(TestDataMatrixCode code)
    {
        if (code == TestDataMatrixCode.Succeeded) return;
        // Any code not listed, including ones added later, maps to Unavailable.
        var error = code switch
        {
            TestDataMatrixCode.TargetNotFoundOrDenied =>
                RuntimeWebMain.AI.Actions.AiActionErrorCode.TargetNotFound,
            TestDataMatrixCode.Denied => RuntimeWebMain.AI.Actions.AiActionErrorCode.Forbidden,
            TestDataMatrixCode.Conflict => RuntimeWebMain.AI.Actions.AiActionErrorCode.Conflict,
            _ => RuntimeWebMain.AI.Actions.AiActionErrorCode.Unavailable
        };
        // The message key is "Error_" followed by the enum name. For example, Conflict looks up
        // "Error_Conflict".
        throw new AiActionException(error, TestDataMatrixLocalization.Get("Error_" + code));
    }

    /// <summary>
    /// Each call builds a new schema object, so a caller can modify it freely. The schema rejects
    /// unknown properties. It allows 1 to 200 combinations, each an array of 1 to 1000 positive
    /// integers.
    /// </summary>
    public static JObject ApplyArguments() => new()
    {
        ["type"] = "object",
        ["additionalProperties"] = false,
        ["required"] = new JArray("testCaseId", "selectedCombinations",
            "expectedFingerprint"),
        ["properties"] = new JObject
        {
            ["testCaseId"] = new JObject { ["type"] = "integer", ["minimum"] = 1, ["maximum"] = int.MaxValue },
            ["expectedFingerprint"] = new JObject { ["type"] = "string", ["minLength"] = 1, ["maxLength"] = 128 },
            ["selectedCombinations"] = new JObject
            {
                ["type"] = "array", ["minItems"] = 1, ["maxItems"] = 200,
                ["items"] = new JObject { ["type"] = "array", ["minItems"] = 1, ["maxItems"] = 1000,
                    ["items"] = new JObject { ["type"] = "integer", ["minimum"] = 1, ["maximum"] = int.MaxValue } }
            }
        }
    };
}
