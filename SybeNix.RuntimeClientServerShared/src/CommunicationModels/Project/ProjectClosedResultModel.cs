/*
 * Empty from-server reply; it adds nothing to its base model.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.Project;

public sealed class ProjectClosedResultModel : ClientServerCommunicationFromServerBaseModel
{
}
