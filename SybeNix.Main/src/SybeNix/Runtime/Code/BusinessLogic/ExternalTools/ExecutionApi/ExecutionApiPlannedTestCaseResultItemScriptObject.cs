using Ralvenor.VoyagerLibrary.Core.Logging;
using ZetaShortPaths;
using SybeNix.Runtime.Code.BusinessLogic.ExternalTools.Execution;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.ExternalTools.ExecutionApi;

/// <summary>
/// API.
/// </summary>
public sealed class ExecutionApiPlannedTestCaseResultItemScriptObject : ScriptObjectBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ExecutionApiPlannedTestCaseResultItemScriptObject"/> class.
    /// CTOR.
    /// </summary>
    /// <param name="information">Caller information.</param>
    public ExecutionApiPlannedTestCaseResultItemScriptObject(
        InternalExternalToolCallScriptExecutorContext information)
        : base(information)
    {
    }

    /// <summary>
    /// Creates new attribute at current test case result item.
    /// </summary>
    /// <param name="name">Name.</param>
    /// <param name="value">Value.</param>
    public void setAttribute(string name, string value)
    {
        // Each call creates and stores a new attribute on the current result item, so repeating a
        // name adds another attribute.
        var item = this.Project.AttributeManager.CreateNewAttribute();
        item.Parent = this.Information.Information.CurrentPlannedTestCaseResultItem;
        item.Name = name;
        item.Value = value;
        item.Store();
    }

    /// <summary>
    /// ADd attachment to current test case result tem.
    /// </summary>
    /// <param name="filePath">Path to existing file.</param>
    /// <param name="linkDynamically">Value indiciating whether to create a dynamic attachment link.</param>
    public void addAttachment(string filePath, bool linkDynamically = false)
    {
        // Macros are expanded before the existence check. A null path becomes empty, fails the
        // check and throws.
        filePath = LogCentral.ExpandFilePathMacros(filePath ?? string.Empty);
        if (!File.Exists(filePath))
        {
            throw new Exception(string.Format(Resources.FileNotFound, filePath));
        }

        var att = this.Project.AttachmentManager.ImportFile(
            new FileInfo(filePath),
            linkDynamically,
            this.Information.Information.CurrentPlannedTestCaseResultItem,
            this.Information.Information.CurrentUser);
        att.Store();
    }

    /// <summary>
    /// Adds Remarks.
    /// </summary>
    /// <param name="remarks">Remarks text/html/...</param>
    public void addRemarks(object remarks)
    {
        string tmp = remarks?.ToString() ?? string.Empty;
        // Appends to the existing description with no separator. Null remarks add nothing, but the
        // item is still stored.
        this.Information.Information.CurrentPlannedTestCaseResultItem.DescriptionRaw += tmp;
        this.Information.Information.CurrentPlannedTestCaseResultItem.Store();
    }

    /// <summary>
    /// Sets TestResult for current test case in current test run.
    /// </summary>
    /// <param name="result">Result short name/name.</param>
    public void setResult(string result)
    {
        // Matches name or short name, ignoring case. The first match wins, and no match throws.
        // Each method stores at once, so a later script error does not undo it.
        TestResult item = this.Project.TestResultManager.GetAllTestResults()
                              .FirstOrDefault(t => t.Name.EqualsNoCase(result) || t.ShortName.EqualsNoCase(result));
        if (item == null)
        {
            throw new Exception(string.Format(Resources.NoTestResultWithNameFound, result));
        }

        this.Information.Information.CurrentPlannedTestCaseResultItem.TestResultID = item.ID;
        this.Information.Information.CurrentPlannedTestCaseResultItem.Store();
    }
}
