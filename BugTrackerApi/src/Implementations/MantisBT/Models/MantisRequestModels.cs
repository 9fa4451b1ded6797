using System.Collections.Generic;

namespace BugTrackerApi.Implementations.MantisBT.Models
{
    /// <summary>
    /// A user as the tracker lists it; as a reference only the id needs to be set.
    /// </summary>
    internal sealed class MantisUserRef
    {
        public int id { get; set; }
        public string? name { get; set; }
        public string? real_name { get; set; }
        public string? email { get; set; }
    }

    internal sealed class MantisProjectRef
    {
        public int id { get; set; }
        public string? name { get; set; }
    }

    /// <summary>
    /// A project with its custom field definitions and references to its subprojects.
    /// </summary>
    internal sealed class MantisProject
    {
        public int id { get; set; }
        public string? name { get; set; }
        public List<MantisProjectCustomField>? custom_fields { get; set; }
        public List<MantisProjectRef>? subprojects { get; set; }
    }

    /// <summary>
    /// possible_values holds the choices of a list field, separated by '|'.
    /// </summary>
    internal sealed class MantisProjectCustomField
    {
        public int id { get; set; }
        public string? name { get; set; }
        public string? type { get; set; }
        public string? possible_values { get; set; }
    }

    /// <summary>
    /// A file sent along with a new issue; content is Base64.
    /// </summary>
    internal sealed class MantisFileData
    {
        public string name { get; set; } = null!;
        public string content { get; set; } = null!;
    }

    internal sealed class MantisNoteFile
    {
        public string name { get; set; } = null!;
        public string content { get; set; } = null!;
    }

    internal sealed class MantisCreateIssueRequest
    {
        public string? summary { get; set; }
        public string? description { get; set; }
        public string? additional_information { get; set; }
        public MantisProjectRef? project { get; set; }
        public MantisCategoryRef? category { get; set; }
        public MantisEntityRef? priority { get; set; }
        public MantisEntityRef? severity { get; set; }
        public MantisEntityRef? status { get; set; }
        public MantisEntityRef? reproducibility { get; set; }
        public MantisEntityRef? resolution { get; set; }
        public MantisEntityRef? projection { get; set; }
        public MantisEntityRef? eta { get; set; }
        public MantisEntityRef? view_state { get; set; }
        public MantisUserRef? reporter { get; set; }
        public MantisUserRef? handler { get; set; }
        public string? sponsorship_total { get; set; }
        public string? version { get; set; }
        public string? build { get; set; }
        public string? platform { get; set; }
        public string? os { get; set; }
        public string? os_build { get; set; }
        public string? fixed_in_version { get; set; }
        public string? steps_to_reproduce { get; set; }
        public List<MantisCustomField>? custom_fields { get; set; }
        public List<MantisFileData>? files { get; set; }
    }

    internal sealed class MantisNotePostData
    {
        public string? text { get; set; }
        public MantisEntityRef? view_state { get; set; }
        public MantisUserRef? reporter { get; set; }
        public List<MantisNoteFile>? files { get; set; }
    }

    internal sealed class MantisAddNoteRequest
    {
        public MantisNotePostData note { get; set; } = null!;
    }

    /// <summary>
    /// The reply to creating an issue, which carries the stored issue.
    /// </summary>
    internal sealed class MantisGetIssueResponse
    {
        public MantisIssue? issue { get; set; }
    }

    internal sealed class MantisIssuesResponse
    {
        public List<MantisIssue>? issues { get; set; }
    }

    internal sealed class MantisProjectsResponse
    {
        public List<MantisProject>? projects { get; set; }
    }

    internal sealed class MantisProjectVersionsResponse
    {
        public List<MantisFieldRef>? versions { get; set; }
    }

    internal sealed class MantisProjectUsersResponse
    {
        public List<MantisUserRef>? users { get; set; }
    }

    /// <summary>
    /// Default ids the controllers send when a setting is empty.
    /// </summary>
    internal enum MantisMenuStatus { New = 10 }

    internal enum MantisMenuResolution { Open = 10 }

    internal enum MantisMenuProjection { None = 10 }

    internal enum MantisMenuEta { None = 10 }

    internal enum MantisMenuView { Public = 10 }
}
