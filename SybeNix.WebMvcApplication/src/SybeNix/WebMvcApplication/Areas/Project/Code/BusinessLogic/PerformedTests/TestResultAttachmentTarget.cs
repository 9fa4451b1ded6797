/*
 * Bundles an Id, Title and Path with a test run id, a result item id and an IsQuick flag into one
 * immutable value. As a record, two instances are equal when all six values match.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

public sealed record TestResultAttachmentTarget

{
   // --------------------------------------------------------------------------------------------------------------------

   public TestResultAttachmentTarget(
     int Id,
     string Title,
     string Path,
     int TestRunId,
     int ResultItemId,
     bool IsQuick)
   {
      // Values are kept exactly as passed, with no range or null checks, so zero ids or a null
      // Path are stored too.
      this.Id = Id;
      this.Title = Title;
      this.Path = Path;
      this.TestRunId = TestRunId;
      this.ResultItemId = ResultItemId;
      this.IsQuick = IsQuick;
   }

   public int Id { get; init; }
   public string Title { get; init; }
   public string Path { get; init; }
   public int TestRunId { get; init; }
   public int ResultItemId { get; init; }
   public bool IsQuick { get; init; }

   /// <summary>
   /// The output order matches the constructor. The three int positions (Id, TestRunId,
   /// ResultItemId) must stay aligned, because swapping them compiles yet mixes up the identifiers.
   /// </summary>
   public void Deconstruct(
     out int Id,
     out string Title,
     out string Path,
     out int TestRunId,
     out int ResultItemId,
     out bool IsQuick)
   {
      Id = this.Id;
      Title = this.Title;
      Path = this.Path;
      TestRunId = this.TestRunId;
      ResultItemId = this.ResultItemId;
      IsQuick = this.IsQuick;
   }

   // --------------------------------------------------------------------------------------------------------------------

}
