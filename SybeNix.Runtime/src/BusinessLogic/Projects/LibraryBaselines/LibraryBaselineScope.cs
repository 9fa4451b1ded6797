/*
 * Pairs a requirement type and ID with a test unit ID.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.LibraryBaselines;


public sealed record LibraryBaselineScope(string RequirementType, int RequirementID, int TestUnitID);
