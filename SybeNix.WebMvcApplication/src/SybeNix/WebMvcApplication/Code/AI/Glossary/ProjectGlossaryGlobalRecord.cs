/*
 * Pairs a glossary entry with its revision and an optional ModifiedBy string.
 */
namespace SybeNix.WebMvcApplication.Code.AI.Glossary;

using SybeNix.Runtime.Code.BusinessLogic.Projects.Glossary;

public sealed record ProjectGlossaryGlobalRecord(ProjectGlossaryEntry Entry, long Revision, string? ModifiedBy);
