/*
 * Script object reached through plannedTestCase.testCase; it declares no members beyond
 * ScriptObjectBase.
 */
using SybeNix.Runtime.Code.BusinessLogic.ExternalTools.Execution;
using SybeNix.Runtime.Code.BusinessLogic.ExternalTools.ExecutionApi;

namespace SybeNix.Runtime.Code.BusinessLogic.ExternalTools.ExecutionApi;

public sealed class ExecutionApiTestCaseScriptObject(InternalExternalToolCallScriptExecutorContext information) : ScriptObjectBase(information);
