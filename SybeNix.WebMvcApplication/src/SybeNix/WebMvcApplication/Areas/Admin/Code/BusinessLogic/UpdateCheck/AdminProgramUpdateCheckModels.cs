/*
 * Data-contract models for an update-check answer: whether a newer version exists, its version
 * number and download or information links, whether it is a major or minor update, and optional
 * extra key/value pairs.
 */
using System;
using System.Runtime.Serialization;

namespace SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.UpdateCheck;

[Serializable]
[DataContract]
public sealed class AdminUpdatePresentCheckResult
{
    [DataMember] public string? ApiKey { get; set; }
    [DataMember] public bool IsPresent { get; set; }
    [DataMember] public string? NewVersionNumber { get; set; }
    [DataMember] public string? DownloadWebsiteUrl { get; set; }
    [DataMember] public string? DirectDownloadUrl { get; set; }
    [DataMember] public string? UpdateInformationHtmlContent { get; set; }
    [DataMember] public string? UpdateInformationUrl { get; set; }
    [DataMember] public bool IsMajorUpdate { get; set; }
    [DataMember] public bool IsMinorUpdate { get; set; }
    /// <summary>
    /// Free-form extra values from the update check; may be null when none are sent.
    /// </summary>
    [DataMember] public AdminUpdateCheckInfoValue[]? CustomValues { get; set; }
}

[Serializable]
[DataContract]
public sealed class AdminUpdateCheckInfoValue
{
    [DataMember] public string? Key { get; set; }
    [DataMember] public string? Value { get; set; }
}
