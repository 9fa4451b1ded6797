/*
 * Adds nested types to McpToolService: a tuple-style deconstructor for PendingQuickCapture, an
 * empty MVC controller subclass, and three immutable records holding draft, receipt and workload
 * data.
 */
#nullable enable

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services
{
	public sealed partial class McpToolService
	{
        private sealed partial record PendingQuickCapture
        {
            /// <summary>
            /// Allows var (input, fingerprint) = pending; the two outputs are simply this record's
            /// Input and Fingerprint.
            /// </summary>
            public void Deconstruct(
                out SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary.LibraryQuickCaptureInput Input,
                out string Fingerprint)
            {
                Input = this.Input;
                Fingerprint = this.Fingerprint;
            }
        }

        /// <summary>
        /// Declares no members, so it behaves exactly like a bare Controller.
        /// </summary>
        private sealed class OverviewRenderController : Microsoft.AspNetCore.Mvc.Controller
        {
        }

        /// <summary>
        /// Record equality compares Fields and Attachments by list reference, not by their
        /// contents.
        /// </summary>
        internal sealed record ResultIssueApiDraft(
            System.Guid RequestId,
            System.Collections.Generic.IReadOnlyList<SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker.DefectFieldDefinition> Fields,
            System.Collections.Generic.IReadOnlyList<SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker.DefectAttachmentOption> Attachments,
            bool CanAttach,
            bool AttachmentsRequired);

        internal sealed record ResultIssueApiReceipt(string Outcome, string IssueDisplayId, string IssueUrl, int? ResultId, bool AttachmentsIncomplete);

        internal sealed record RunWorkloadReceipt(int PlanId, string PlanTitle, System.Collections.Generic.IReadOnlyList<SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.PlannedCaseWorkloadRow> Rows);
    }
}
