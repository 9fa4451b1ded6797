/*
 * Holds the cancel handle and the kill-on-cancel choice for one tool-call script run, and hands
 * both out through explicitly implemented interface properties, so code can read them only through
 * that interface.
 */
using System.Windows.Forms;

using Ralvenor.VoyagerLibrary.Core.Common.IO;

using SybeNix.Runtime.Code.BusinessLogic.ExternalTools.Execution;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

namespace SybeNix.Main.TestPlansAndRuns.PlannedTestCases.ForWizard;

internal class DefaultExternalToolCallScriptExecutionEnvironment : IExternalToolCallScriptExecutionEnvironment
{
    /// <summary>
    /// Stores each argument as given with no null checks, so a null cancelable reaches callers of
    /// the interface unchanged.
    /// </summary>
    public DefaultExternalToolCallScriptExecutionEnvironment(bool killExternalProgramOnCancel, Cancelable cancelable,
        Control owner,
        PlannedTestCaseResultItem plannedTestCaseResultItem)
    {
        _killExternalProgramOnCancel = killExternalProgramOnCancel;
        _cancelable = cancelable;
        _owner = owner;
        _plannedTestCaseResultItem = plannedTestCaseResultItem;
    }

    Cancelable IExternalToolCallScriptExecutionEnvironment.Cancelable => _cancelable;

    bool IExternalToolCallScriptExecutionEnvironment.KillExternalProgramOnCancel => _killExternalProgramOnCancel;

    private bool _killExternalProgramOnCancel;
    private Cancelable _cancelable;
    private readonly Control _owner;
    private readonly PlannedTestCaseResultItem _plannedTestCaseResultItem;
}
