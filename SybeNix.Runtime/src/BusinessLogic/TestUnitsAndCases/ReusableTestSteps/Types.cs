using System;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.ReusableTestSteps;

/// <summary>A shared steps / expected result block managed by one test unit record.</summary>
public sealed class ReusableTestStepBlock
{
  public string ID { get; set; } = "";
  public int TestUnitID { get; set; }
  public string Title { get; set; } = "";
  public string StepsRaw { get; set; } = "";
  public string ExpectedRaw { get; set; } = "";
  public string StepsHtml { get; set; } = "";
  public string ExpectedHtml { get; set; } = "";
  public string Note { get; set; } = "";
  public bool Archived { get; set; }
  public int CurrentRevision { get; set; }
  public string Fingerprint { get; set; } = "";
  public bool CanEdit { get; set; }

  /// <summary>Owner of the underlying test unit; zero when no owner is recorded.</summary>
  public int CreatedByUserID { get; set; }

  /// <summary>Creation time of the underlying test unit (UTC); minimum when unknown.</summary>
  public DateTime CreatedUtc { get; set; }
}

/// <summary>Copied reusable content; editable fields are independent from the source block.</summary>
public sealed class ReusableTestStepSection
{
  /// <summary>
  /// Identifies the source block; the copied content can change without touching that block.
  /// </summary>
  public string BlockID { get; set; }
  public int Revision { get; set; }
  public string Title { get; set; } = "";
  public string StepsRaw { get; set; } = "";
  public string ExpectedRaw { get; set; } = "";
  public string StepsHtml { get; set; } = "";
  public string ExpectedHtml { get; set; } = "";
}

/// <summary>Effective variant-specific content after inheritance resolution.</summary>
public sealed class ReusableTestStepComposition
{
  public string Fingerprint { get; set; } = "";
  public bool IsManaged { get; set; }
  /// <summary>
  /// True when the steps come from inheritance rather than the variant itself.
  /// </summary>
  public bool InheritedSteps { get; set; }
  public bool InheritedExpected { get; set; }
  /// <summary>
  /// Never null by default; an empty array means no sections.
  /// </summary>
  public ReusableTestStepSection[] Sections { get; set; } = Array.Empty<ReusableTestStepSection>();
}

/// <summary>A visible current variant that will be updated by a shared save/restore.</summary>
public sealed class ReusableTestStepUsage
{
  public int TestCaseID { get; set; }
  public int TestCaseVariantID { get; set; }
  public int Revision { get; set; }
  public string Title { get; set; } = "";
}

/// <summary>Stable application exception discriminated by <see cref="Code"/>.</summary>
public sealed class ReusableTestStepException : InvalidOperationException
{
  /// <summary>Machine-readable failure category.</summary>
  public string Code { get; }

  public ReusableTestStepException(string code)
    : base(code)
  {
    Code = code;
  }
}
