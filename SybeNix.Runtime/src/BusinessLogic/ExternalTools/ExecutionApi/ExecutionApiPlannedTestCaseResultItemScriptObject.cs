/*
 * Exposes the current planned test case result item to scripts, letting them add attributes,
 * attachments and remarks and set the test result. Every method stores its change immediately, so
 * a script that fails later leaves the earlier changes saved.
 */
using SybeNix.Runtime.Code.BusinessLogic.ExternalTools.Execution;
using SybeNix.Runtime.Code.BusinessLogic.ExternalTools.ExecutionApi;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Properties;
using ZetaShortPaths;
using Ralvenor.VoyagerLibrary.Core.Logging;

namespace SybeNix.Runtime.Code.BusinessLogic.ExternalTools.ExecutionApi;

public sealed class ExecutionApiPlannedTestCaseResultItemScriptObject(InternalExternalToolCallScriptExecutorContext information) : ScriptObjectBase(information)
{
    public void setAttribute(string name, string value)
    {
        // Each call creates and stores a new attribute whose parent is the current result item.
        var a = Project.AttributeManager.CreateNewAttribute();
        a.Parent = Information.Information.CurrentPlannedTestCaseResultItem;
        a.Name = name;
        a.Value = value;
        a.Store();
    }

    public void addAttachment(string filePath, bool linkDynamically = false)
    {
        // Path macros are expanded first; a null path becomes empty, fails the existence check and
        // throws the file-not-found message.
        filePath = LogCentral.ExpandFilePathMacros(filePath ?? string.Empty);
        if (!File.Exists(filePath))
            throw new Exception(string.Format(Resources.FileNotFound, filePath));
        // The result item is cast to IAttachmentAware and the current user is passed as the
        // importing user.
        var f = Project.AttachmentManager.ImportFile(new FileInfo(filePath), linkDynamically, (IAttachmentAware)Information.Information.CurrentPlannedTestCaseResultItem, Information.Information.CurrentUser);
        f.Store();
    }

    public void addRemarks(object remarks)
    {
        var text = remarks?.ToString() ?? string.Empty;
        var remarksText = text;
        // Text is appended with no separator, so adding "a" and then "b" gives "ab".
        Information.Information.CurrentPlannedTestCaseResultItem.DescriptionRaw += remarksText;
        Information.Information.CurrentPlannedTestCaseResultItem.Store();
    }

    public void setResult(string result)
    {
        // Matches either the full name or the short name through EqualsNoCase, and the first match
        // in the list wins.
        var testResult = Project.TestResultManager.GetAllTestResults().FirstOrDefault((TestResult t) => t.Name.EqualsNoCase(result) || t.ShortName.EqualsNoCase(result));
        if (testResult == null)
            throw new Exception(string.Format(Resources.NoTestResultWithNameFound, result));
        Information.Information.CurrentPlannedTestCaseResultItem.TestResultID = testResult.ID;
        Information.Information.CurrentPlannedTestCaseResultItem.Store();
    }
}
