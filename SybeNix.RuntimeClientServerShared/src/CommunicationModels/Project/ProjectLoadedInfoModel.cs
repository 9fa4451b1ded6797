/*
 * Empty to-server notice; its type alone carries the meaning.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.Project;

public sealed class ProjectLoadedInfoModel : ClientServerCommunicationToServerBaseModel
{
}
