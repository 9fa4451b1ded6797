/*
 * Script object bound as the testRun global; it declares no members beyond ScriptObjectBase.
 */
using SybeNix.Runtime.Code.BusinessLogic.ExternalTools.Execution;
using SybeNix.Runtime.Code.BusinessLogic.ExternalTools.ExecutionApi;

namespace SybeNix.Runtime.Code.BusinessLogic.ExternalTools.ExecutionApi;

public sealed class ExecutionApiTestRunScriptObject(InternalExternalToolCallScriptExecutorContext information) : ScriptObjectBase(information);
