/*
 * Carries the outcome of an attachment change on a test result: a status code, the test run,
 * variant, result item and attachment it concerns, a message, and two flags. IsSuccess depends on
 * Code alone. Deconstruct returns all eight values in constructor order, so callers can unpack the
 * record positionally.
 */
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

public sealed record TestResultAttachmentMutationResult

{
   // --------------------------------------------------------------------------------------------------------------------

   public TestResultAttachmentMutationResult(
     TestResultAttachmentCode Code,
     TestRun TestRun,
     PlannedTestCaseVariant Variant,
     PlannedTestCaseResultItem ResultItem,
     Attachment Attachment,
     string Message,
     bool CreatedResultItem,
     bool Changed)
   {
      // Each argument is stored unchanged, and nothing here ties the objects or flags to the code.
      // Whether they are set for a given outcome is up to whoever builds the result.
      this.Code = Code;
      this.TestRun = TestRun;
      this.Variant = Variant;
      this.ResultItem = ResultItem;
      this.Attachment = Attachment;
      this.Message = Message;
      this.CreatedResultItem = CreatedResultItem;
      this.Changed = Changed;
   }

   public TestResultAttachmentCode Code { get; init; }
   public TestRun TestRun { get; init; }
   public PlannedTestCaseVariant Variant { get; init; }
   public PlannedTestCaseResultItem ResultItem { get; init; }
   public Attachment Attachment { get; init; }
   public string Message { get; init; }
   public bool CreatedResultItem { get; init; }
   public bool Changed { get; init; }

   /// <summary>
   /// Only the exact Succeeded code counts; any other code yields false, even with a non-null
   /// Attachment and Changed set to true.
   /// </summary>
   public bool IsSuccess => Code == TestResultAttachmentCode.Succeeded;

   /// <summary>
   /// The out parameters follow the constructor order, so reordering either one would still
   /// compile. It would silently swap same-typed positions such as CreatedResultItem and Changed.
   /// </summary>
   public void Deconstruct(
     out TestResultAttachmentCode Code,
     out TestRun TestRun,
     out PlannedTestCaseVariant Variant,
     out PlannedTestCaseResultItem ResultItem,
     out Attachment Attachment,
     out string Message,
     out bool CreatedResultItem,
     out bool Changed)
   {
      Code = this.Code;
      TestRun = this.TestRun;
      Variant = this.Variant;
      ResultItem = this.ResultItem;
      Attachment = this.Attachment;
      Message = this.Message;
      CreatedResultItem = this.CreatedResultItem;
      Changed = this.Changed;
   }

   // --------------------------------------------------------------------------------------------------------------------

}
