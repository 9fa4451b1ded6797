/*
 * Plain data classes describing pieces of the MantisBT REST payloads. They cover error and config
 * responses, attachment metadata, and small reference objects that point at an entity by id and,
 * where present, name. They carry no logic; the controllers fill or read their properties.
 */
using System.Collections.Generic;

namespace BugTrackerApi.Implementations.MantisBT.Models
{
    /// <summary>
    /// Mantis error response
    /// </summary>
    internal sealed class MantisErrorResponse
    {
        /// <summary>
        /// ResponseError: string: The error message in English
        /// </summary>
        public string message { get; set; } = null!;
        /// <summary>
        /// ResponseError: string (only few codes available in 2.26.0)
        /// </summary>
        public string? code { get; set; }
    }

    public sealed class MantisConfigResponse
    {
        public string config { get; set; } = null!;
        public string? value { get; set; }
    }

    /// <summary>
    /// The id forms part of the download path issues/{issue}/files/{id}, and filename is copied
    /// onto the neutral attachment.
    /// </summary>
    internal sealed class MantisAttachment
    {
        public int id { get; set; }
        public string filename { get; set; } = null!;
        public long size { get; set; }
        public string content_type { get; set; } = null!;
        public string date_submitted { get; set; } = null!;
        public int? user_id { get; set; }
    }

    /// <summary>
    /// Shared shape for enumerated values such as status, priority and view state. The issue
    /// controller sets only id when writing and reads name and id back.
    /// </summary>
    internal class MantisEntityRef
    {
        public int id { get; set; }
        public string? name { get; set; }
        public string? label { get; set; }
    }

    internal class MantisFieldRef
    {
        public int id { get; set; }
        public string name { get; set; } = null!;
    }

    /// <summary>
    /// The issue controller fills either id or name, depending on whether the category setting is
    /// numeric.
    /// </summary>
    internal sealed class MantisCategoryRef
    {
        public int id { get; set; }
        public string? name { get; set; }
    }

    internal sealed class MantisTag
    {
        public int id { get; set; }
        public string name { get; set; } = null!;
        public string? description { get; set; }
    }

    internal sealed class MantisProjectCategoriesResponse
    {
        public List<MantisCategoryRef> categories { get; set; } = null!;
    }

    /// <summary>
    /// getCustomFieldByKey fills only id.
    /// </summary>
    internal sealed class MantisCustomFieldRef
    {
        public int id { get; set; }
        public string? name { get; set; }
    }

    internal sealed class MantisCustomField
    {
        /// <summary>
        /// Null when the settings key matched no project custom field.
        /// </summary>
        public MantisCustomFieldRef? field { get; set; }
        public string value { get; set; } = null!;
    }
}   //  namespace BugTrackerApi.Implementations.MantisBT.Models
