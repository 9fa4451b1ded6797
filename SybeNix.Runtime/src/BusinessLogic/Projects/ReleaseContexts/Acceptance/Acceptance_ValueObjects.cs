using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Http;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;

// ============================================================
// Value types for the Release Acceptance guest testing surface.
// ============================================================

/// <summary>A single test case in the guest testing surface with all its rendered data.</summary>
public sealed record GuestTesterCase(
  int CaseId,
  int VariantId,
  string Title,
  string Prerequisites,
  string Steps,
  string Expected,
  bool Completed,
  GuestTesterResultEdit Edit,
  GuestTesterQuickEdit QuickEdit);

/// <summary>
/// The complete guest testing surface: welcome text, result options, and all test cases
/// labelled with the invitation's UI shortcuts.
/// </summary>
public sealed record GuestTesterRun(
  string Title,
  string Greeting,
  IReadOnlyList<GuestTesterCase> Cases,
  IReadOnlyList<GuestTesterResultOption> Results,
  IReadOnlyDictionary<string, int> Shortcuts)
{
  /// <summary>
  /// Cases holds one entry per variant, so cases are counted by distinct CaseId rather than by
  /// rows.
  /// </summary>
  public int TotalCases => Cases.Select(item => item.CaseId).Distinct().Count();

  /// <summary>
  /// A case counts as completed only when every variant row is completed. For example, a case with
  /// two variants and one done is not counted.
  /// </summary>
  public int CompletedCases =>
    Cases.GroupBy(item => item.CaseId)
      .Count(group => group.All(item => item.Completed));
}

/// <summary>A test case reference returned by the release manager management surface.</summary>
public sealed record GuestTesterSelectionCase(int Id, string Title);

/// <summary>A guest invitation annotated with real-time progress from result rows.</summary>
public sealed record GuestTesterInvitationProgress(
  GuestTesterInvitation Invitation,
  int CompletedCases,
  int TotalCases)
{
  /// <summary>Human-readable status label.</summary>
  public string Status { get; init; } = "Active";
}

/// <summary>The release-manager surface for managing an acceptance test run and its invitations.</summary>
public sealed record GuestTesterManagementRun(
  int RunId,
  string Title,
  bool Open,
  IReadOnlyList<GuestTesterSelectionCase> Cases,
  IReadOnlyList<GuestTesterInvitationProgress> Invitations)
{
  /// <summary>Case-to-guest assignment log; empty by default.</summary>
  public IReadOnlyList<GuestTesterCaseAssignment> Assignments { get; init; } = [];
}

// ============================================================
// Invitation token helpers.
// ============================================================

internal static class InvitationSecret
{
  /// <summary>
  /// 32 random bytes become 64 lowercase hex characters, the exact form Validate accepts.
  /// </summary>
  internal static string Create() =>
    Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant();

  internal static void Validate(string secret)
  {
    // Rejects null, any length other than 64, and any non-hex character. Uri.IsHexDigit accepts
    // both upper and lower case.
    if (secret is null || secret.Length != 64 || !secret.All(Uri.IsHexDigit))
    {
      // Every malformed form gets the same message.
      throw new UnauthorizedAccessException("InvitationUnavailable");
    }
  }

  /// <summary>
  /// Compares the stored hash with the hash of the presented secret in fixed time, so the time
  /// taken does not depend on where they differ. Inputs of different lengths return false.
  /// </summary>
  internal static bool Matches(string hash, string secret) =>
    CryptographicOperations.FixedTimeEquals(
      Encoding.ASCII.GetBytes(hash),
      Encoding.ASCII.GetBytes(ReleaseAcceptanceStore.Hash(secret)));
}
