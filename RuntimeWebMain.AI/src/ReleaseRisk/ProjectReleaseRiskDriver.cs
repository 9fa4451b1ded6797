/*
 * Immutable record holding an entity name, id, title and detail code.
 */
namespace RuntimeWebMain.AI.ReleaseRisk;

public sealed record ProjectReleaseRiskDriver(string Entity, long Id, string Title, string DetailCode);
