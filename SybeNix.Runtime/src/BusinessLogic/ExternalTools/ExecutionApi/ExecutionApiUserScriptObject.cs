/*
 * Script object bound as the user global; it declares no members beyond ScriptObjectBase.
 */
using SybeNix.Runtime.Code.BusinessLogic.ExternalTools.Execution;

namespace SybeNix.Runtime.Code.BusinessLogic.ExternalTools.ExecutionApi;

public sealed class ExecutionApiUserScriptObject(InternalExternalToolCallScriptExecutorContext information) : ScriptObjectBase(information);
