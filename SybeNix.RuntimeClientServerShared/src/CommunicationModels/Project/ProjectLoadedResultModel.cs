/*
 * From-server reply with user counts, license expiry state and a reload flag; non-nullable fields
 * default to 0, false and DateTime.MinValue when unset.
 */
using System;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.Project;

public sealed class ProjectLoadedResultModel : ClientServerCommunicationFromServerBaseModel
{
    public int MaxUserCount { get; set; }

    public int InUseUserCount { get; set; }

    public bool LicenseExpired { get; set; }

    public DateTime LicenseExpirationDate { get; set; }

    public bool MustReloadUsers { get; set; }
}
