/*
 * Holds the fields the HTML form posts to create an item under a parent, which is identified by
 * ParentId and ParentItemKind. IsActive and IsPackage may arrive as null, distinct from false.
 */
using System;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Attribute;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;
using SybeNix.WebMvcApplication.Code;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests
{
    /// <summary>Dieses Viewmodel wird mit der HTML-Oberfläche übergeben</summary>
    public sealed class PerformedTestsCreateRequest
    {
        /// <summary>
        /// As a const, this value is copied into referencing code at compile time, so changing it
        /// means rebuilding those callers.
        /// </summary>
        public const String RootKind = "root";

        public string ItemKind { get; set; } = string.Empty;

        public int ParentId { get; set; }

        public string ParentItemKind { get; set; } = string.Empty;

        public string Title { get; set; } = string.Empty;

        public Boolean? IsActive { get; set; }

        public Boolean? IsPackage { get; set; }
    }
}
