using System.Collections.Generic;

namespace BugTrackerApi.Implementations.MantisBT.Models
{
    internal sealed class MantisNote
    {
        /// <summary>
        /// required, id of issue (for /issues/:issue_id/notes)
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// required, note contents
        /// </summary>
        public string text { get; set; } = null!;

        /// <summary>
        /// optional, view state object {id, name, label}
        /// only reporter and managers can set
        /// </summary>
        public MantisEntityRef? view_state { get; set; }

        /// <summary>
        /// optional, user object {id, name, real_name, email}
        /// reporter is automatically the logged in user not the owner of the api token.
        /// current user if user id is set to 0
        /// </summary>
        public MantisUserRef? reporter { get; set; }

        /// <summary>
        /// YYYY-MM-DDThh:mm:ss (RFC-3339 or ISO-8601), commit time of bug note
        /// </summary>
        public string date_submitted { get; set; } = null!;

        /// <summary>
        /// YYYY-MM-DDThh:mm:ss (RFC-3339 or ISO-8601), last modified time of bug note
        /// </summary>
        public string last_modified { get; set; } = null!;

        /// <summary>
        /// optional, minutes this note is tracked at, only available if time tracking is enabled
        /// only available for users with MANAGER access and greater
        /// </summary>
        public int? time_tracking { get; set; }
    }

    /// <summary>
    /// Wraps the list of notes that an issue notes request returns.
    /// </summary>
    internal sealed class MantisIssueNotesResponse
    {
        public List<MantisNote> notes { get; set; } = null!;
    }

    internal sealed class MantisRelationshipType
    {
        public int id { get; set; }
        public string name { get; set; } = null!;
    }

    /// <summary>
    /// A link from one issue to another. The target is given by its issue id and the link kind by
    /// its type.
    /// </summary>
    internal sealed class MantisRelationship
    {
        public int id { get; set; }
        public MantisRelationshipType type { get; set; } = null!;
        public int target_id { get; set; }
    }

    /// <summary>
    /// An issue as exchanged with the tracker. The nullable members are left null when they are
    /// missing from the data, and the mapping code checks for this with null-conditional access.
    /// </summary>
    internal sealed class MantisIssue
    {
        public int id { get; set; }
        public string? summary { get; set; }
        public string? description { get; set; }
        public MantisProjectRef? project { get; set; }
        public MantisCategoryRef? category { get; set; }
        public MantisEntityRef? status { get; set; }
        public MantisEntityRef? resolution { get; set; }
        public MantisEntityRef? view_state { get; set; }
        public MantisEntityRef? priority { get; set; }
        public MantisEntityRef? severity { get; set; }
        public MantisEntityRef? reproducibility { get; set; }
        public bool sticky { get; set; }
        public string? date_submitted { get; set; }
        public string? last_updated { get; set; }
        public MantisUserRef? reporter { get; set; }
        public MantisUserRef? handler { get; set; }
        public List<MantisAttachment>? attachments { get; set; }
        public List<MantisRelationship>? relationships { get; set; }
        public List<MantisNote>? notes { get; set; }
        public List<MantisCustomField>? custom_fields { get; set; }
        public List<MantisTag>? tags { get; set; }

        public string? build { get; set; }
        public MantisEntityRef? eta { get; set; }

        public string? fixed_in_version { get; set; }
        public string? os { get; set; }
        public string? os_build { get; set; }
        public string? platform { get; set; }
        /// <summary>
        /// Kept as a string and copied through unchanged, with no numeric parsing.
        /// </summary>
        public string? sponsorship_total { get; set; }
        public string? steps_to_reproduce { get; set; }
        public string? version { get; set; }
        public MantisEntityRef? projection { get; set; }

    }

}
