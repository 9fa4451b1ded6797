/*
 * Holds two private immutable records inside the static partial import class. PortableSource
 * carries a project id, a baseline id and items, plus optional units, selections and an actor set
 * by initializers. PortableUnit pairs a baseline item with a unique id, an optional parent source
 * id and blocker strings.
 */
#pragma warning disable CA1031, CA1062, CA1508, CS8625
using System.IO.Compression;
using System.Text.Json;
using System.Text.Json.Serialization;
using DevExpress.XtraRichEdit;
using ZetaHtmlEditControl.Code.Html;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Projects.LibraryBaselines;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
namespace SybeNix.Runtime.Code.BusinessLogic.StandardsImport;

public static partial class ProjectStandardImportService
{
    /// <summary>
    /// Record equality compares the Items array by reference, so two sources with identical item
    /// contents but separate arrays are unequal.
    /// </summary>
    private sealed record PortableSource(Guid ProjectId, Guid BaselineId, PortableItem[] Items)
    {
        /// <summary>
        /// Units and Selections default to empty arrays, so callers can iterate them without null
        /// checks when an initializer omits them.
        /// </summary>
        internal PortableUnit[] Units { get; init; } = [];
        internal ProjectStandardImportSelection[] Selections { get; init; } = [];
        // The members of the second copy in ProjectStandardImportService.PreparationRecords.LeftOut.cs.
        internal Guid Actor { get; init; }
        /// <summary>
        /// Computed from ProjectId on each read, so a with-expression that changes ProjectId also
        /// changes this value.
        /// </summary>
        internal Guid SourceProjectId => ProjectId;
    }

    private sealed record PortableUnit(LibraryBaselineItem Item, Guid UniqueId, int? ParentSourceId, string[] Blockers);
}
#pragma warning restore CA1031, CA1062, CA1508, CS8625
