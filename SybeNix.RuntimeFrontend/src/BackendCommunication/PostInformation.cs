using System;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeFrontend.BackendCommunication;

/// <summary>
/// Options of one BSON post. HandleUnsuccessfulResult decides whether an unsuccessful result
/// throws; without it, it throws.
/// </summary>
public sealed class PostBsonInformation<U>
    where U : ClientServerCommunicationFromServerBaseModel
{
    public Func<U, UnsuccessfulResultContinue> HandleUnsuccessfulResult { get; set; }
}

/// <summary>
/// Options of one JSON post, as <see cref="PostBsonInformation{U}"/>.
/// </summary>
public sealed class PostJsonInformation<U>
    where U : ClientServerCommunicationFromServerBaseModel
{
    public Func<U, UnsuccessfulResultContinue> HandleUnsuccessfulResult { get; set; }
}
