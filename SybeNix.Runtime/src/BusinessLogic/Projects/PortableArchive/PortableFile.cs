/*
 * A named byte payload tied to an owner by id.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.PortableArchive;

public sealed record PortableFile(
    string Id,
    string OwnerId,
    string Name,
    byte[] Content);
