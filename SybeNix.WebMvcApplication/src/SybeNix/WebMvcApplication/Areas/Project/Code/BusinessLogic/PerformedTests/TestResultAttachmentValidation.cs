/*
 * Mirrors the first six values of TestResultAttachmentMutationResult but leaves out the
 * CreatedResultItem and Changed flags. IsSuccess is computed from Code the same way, and
 * Deconstruct unpacks the six values in constructor order for positional use.
 */
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

public sealed record TestResultAttachmentValidation

{
   // --------------------------------------------------------------------------------------------------------------------

   public TestResultAttachmentValidation(
     TestResultAttachmentCode Code,
     TestRun TestRun,
     PlannedTestCaseVariant Variant,
     PlannedTestCaseResultItem ResultItem,
     Attachment Attachment,
     string Message)
   {
      // Arguments are stored as passed, and nothing ties the objects to the code. Whether TestRun,
      // Variant, ResultItem or Attachment are set for a non-success code depends on the builder.
      this.Code = Code;
      this.TestRun = TestRun;
      this.Variant = Variant;
      this.ResultItem = ResultItem;
      this.Attachment = Attachment;
      this.Message = Message;
   }

   public TestResultAttachmentCode Code { get; init; }
   public TestRun TestRun { get; init; }
   public PlannedTestCaseVariant Variant { get; init; }
   public PlannedTestCaseResultItem ResultItem { get; init; }
   public Attachment Attachment { get; init; }
   public string Message { get; init; }

   /// <summary>
   /// A record built with any code other than Succeeded reports false here, even if every object
   /// field is filled.
   /// </summary>
   public bool IsSuccess => Code == TestResultAttachmentCode.Succeeded;

   /// <summary>
   /// The order must match the constructor, since callers unpacking positionally rely on it.
   /// </summary>
   public void Deconstruct(
     out TestResultAttachmentCode Code,
     out TestRun TestRun,
     out PlannedTestCaseVariant Variant,
     out PlannedTestCaseResultItem ResultItem,
     out Attachment Attachment,
     out string Message)
   {
      Code = this.Code;
      TestRun = this.TestRun;
      Variant = this.Variant;
      ResultItem = this.ResultItem;
      Attachment = this.Attachment;
      Message = this.Message;
   }

   // --------------------------------------------------------------------------------------------------------------------

}
