namespace RuntimeWebMain.AI.RequirementMaintenance;

/// <summary>
/// Gemeinsames Vertragsbild einer bestehenden Anforderung plus referenzierten Testfällen.
/// </summary>
public sealed record RequirementMaintenanceSnapshot(
    string ContractVersion,
    int RequirementId,
    string RequirementReference,
    string ObjectVersion,
    IReadOnlyList<RequirementMaintenanceField> Fields,
    IReadOnlyList<RequirementMaintenanceLinkedTestCase> LinkedTestCases,
    bool IsTruncated,
    DateTime CapturedUtc);

/// <summary>Ein bestehendes gültiges Wertfeld der Anforderung mit stabilem Prüfblick.</summary>
public sealed record RequirementMaintenanceField(
    string Key,
    string DisplayName,
    string Value);

/// <summary>Eine eng begrenzte Referenz auf einen bestehenden lokalen Testfall.</summary>
public sealed record RequirementMaintenanceLinkedTestCase(
    int TestCaseId,
    string Title);
