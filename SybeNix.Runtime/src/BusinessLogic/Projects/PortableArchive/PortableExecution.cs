/*
 * One execution as text fields, an order, a variant reference and optional start and finish times.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.PortableArchive;

public sealed record PortableExecution(
    string Id,
    string VariantId,
    string Title,
    string VariantTitle,
    int Order,
    string Description,
    string Prerequisites,
    string Steps,
    string Expected,
    string Outcome,
    string Notes,
    DateTime? Started,
    DateTime? Finished);
