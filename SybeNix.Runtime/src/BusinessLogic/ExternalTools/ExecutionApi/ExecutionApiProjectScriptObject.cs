/*
 * Script object bound as the project global; it declares no members beyond ScriptObjectBase.
 */
using SybeNix.Runtime.Code.BusinessLogic.ExternalTools.Execution;

namespace SybeNix.Runtime.Code.BusinessLogic.ExternalTools.ExecutionApi;

public sealed class ExecutionApiProjectScriptObject(InternalExternalToolCallScriptExecutorContext information) : ScriptObjectBase(information);
