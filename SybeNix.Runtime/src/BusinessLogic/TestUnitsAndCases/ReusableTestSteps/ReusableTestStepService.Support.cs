/*
 * Reads reusable test step blocks, their revision history and the test-case variants that quote
 * them, and supplies the permission checks, hashing, text normalization and row-writing helpers
 * that the write paths use. Reads pass CheckUser and a permission check on the owning test unit.
 * ReadBlock then turns a block row into a block, uses RevisionBlock to fill in the current
 * revision's text, and computes a fingerprint from the block row alone. SaveBlock compares that
 * fingerprint to detect concurrent edits. ValidateCopiedSections and StoreVariant take an open
 * ReleaseReviewTransaction, so they run inside a transaction that the caller began and commits.
 */
using Ralvenor.VoyagerLibrary.Core.Data;
using System.Collections.Generic;
using System.Data;
using System;
using System.Linq;
using Newtonsoft.Json;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Helper.Sanitization;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.ReusableTestSteps;

public static partial class ReusableTestStepService
{
    /// <summary>
    /// Blocks are returned in title order. Archived rows are dropped unless includeArchived is set,
    /// then rows the user cannot read are dropped. ReadBlock runs one revision query for each
    /// remaining block. A null table gives an empty array.
    /// </summary>
    public static ReusableTestStepBlock[] List(Project project, User user, bool includeArchived = false)
    {
        CheckUser(project, user);
        DataTable? table = project.DataQuerier.ExecuteTable("SELECT * FROM [ReusableTestStepBlocks] ORDER BY [Title]");
        // Blocks that the user cannot read, or whose owner unit is missing, are left out without
        // an error.
        return table?.AsEnumerable().Where(r => includeArchived || Int(r, "Archived") == 0)
            .Where(r => Allowed(project, user, Int(r, "TestUnitID"), write: false))
            .Select(r => ReadBlock(project, user, r)).ToArray() ?? [];
    }

    /// <summary>
    /// Unlike List, a block the user cannot read throws Forbidden instead of being left out.
    /// BlockRow throws NotFound for a non-GUID or unknown id.
    /// </summary>
    public static ReusableTestStepBlock Get(Project project, User user, string blockID)
    {
        CheckUser(project, user);
        DataRow row = BlockRow(project, blockID);
        CheckOwner(project, user, Int(row, "TestUnitID"), write: false);
        return ReadBlock(project, user, row);
    }

    /// <summary>
    /// Get runs first for the permission check, so the query uses the ID stored in the block row
    /// and not the caller's string. Revisions come newest first, and each carries the block's
    /// title, CanEdit and fingerprint through RevisionBlock.
    /// </summary>
    public static ReusableTestStepBlock[] Revisions(Project project, User user, string blockID)
    {
        ReusableTestStepBlock block = Get(project, user, blockID);
        DataTable? table = project.DataQuerier.ExecuteTable(
            "SELECT * FROM [ReusableTestStepRevisions] WHERE [BlockID]=@ID ORDER BY [Revision] DESC",
            project.DataQuerier.CreateParameterCollection(project.DataQuerier.CreateParameter("@ID", block.ID)));
        return table?.AsEnumerable().Select(r => RevisionBlock(block, r)).ToArray() ?? [];
    }

    /// <summary>
    /// Only usages in test-case variants are listed. Usages whose test case the user cannot see are
    /// skipped.
    /// </summary>
    public static ReusableTestStepUsage[] Usages(Project project, User user, string blockID)
    {
        // Get runs first, so a block the user cannot read throws before any usage rows are loaded.
        ReusableTestStepBlock block = Get(project, user, blockID);
        DataTable? table = project.DataQuerier.ExecuteTable(@"SELECT s.[TestCaseVariantID],s.[Revision]
FROM [ReusableTestStepSections] s WHERE s.[BlockID]=@ID AND s.[TestCaseVariantID] IS NOT NULL",
            project.DataQuerier.CreateParameterCollection(project.DataQuerier.CreateParameter("@ID", block.ID)));
        if (table == null) { return []; }
        // Each row needs its own variant lookup. The Where drops rows whose variant or test case
        // cannot be resolved. The returned Revision is the one the section quotes, which can be
        // older than the block's CurrentRevision.
        return table.AsEnumerable().Select(r => (
                variant: project.TestCaseManager.GetTestCaseVariantByID(Int(r, "TestCaseVariantID")),
                revision: Int(r, "Revision")))
            .Where(x => x.variant?.TestCase != null && project.ObjectPermissionManager
                .HasUserPermissionOnObject(user, x.variant.TestCase, AllowedObjectPermissions.Any,
                    ChildCheckMode.Shallow))
            .Select(x => new ReusableTestStepUsage
            {
                TestCaseID = x.variant!.TestCase.ID,
                TestCaseVariantID = x.variant.ID,
                Title = x.variant.TestCase.Title,
                Revision = x.revision
            }).ToArray();
    }

    private static ReusableTestStepBlock ReadBlock(Project project, User user, DataRow row)
    {
        ReusableTestStepBlock result = new()
        {
            ID = Str(row, "ID"),
            Title = Str(row, "Title"),
            TestUnitID = Int(row, "TestUnitID"),
            Archived = Int(row, "Archived") != 0,
            CurrentRevision = Int(row, "CurrentRevision")
        };
        DataRow? current = project.DataQuerier.ExecuteRow(
            "SELECT * FROM [ReusableTestStepRevisions] WHERE [BlockID]=@ID AND [Revision]=@Revision",
            project.DataQuerier.CreateParameterCollection(
                project.DataQuerier.CreateParameter("@ID", result.ID),
                project.DataQuerier.CreateParameter("@Revision", result.CurrentRevision)));
        // When the current revision row is missing, the block is returned without step text.
        if (current != null) { result = RevisionBlock(result, current); }
        // CanEdit and Fingerprint are set on the final object, after RevisionBlock has replaced
        // result, and RevisionBlock then copies them onto each revision it builds.
        result.CanEdit = Allowed(project, user, result.TestUnitID, write: true);
        // Only block-row fields are hashed. Saving a new revision therefore changes the
        // fingerprint only through CurrentRevision, for example when it goes from 3 to 4.
        // SaveBlock rehashes the locked row with this same anonymous shape.
        result.Fingerprint = Hash(new { result.ID, result.Title, result.TestUnitID,
            result.Archived, result.CurrentRevision });
        return result;
    }

    /// <summary>
    /// Keeps the block's fingerprint, so it always describes the block row and never the revision.
    /// </summary>
    private static ReusableTestStepBlock RevisionBlock(ReusableTestStepBlock block, DataRow r) => new()
    {
        ID = block.ID, Title = block.Title, TestUnitID = block.TestUnitID, Archived = block.Archived,
        CanEdit = block.CanEdit, CurrentRevision = Int(r, "Revision"), StepsRaw = Str(r, "StepsRaw"),
        ExpectedRaw = Str(r, "ExpectedRaw"), StepsHtml = Str(r, "StepsHtml"), ExpectedHtml = Str(r, "ExpectedHtml"),
        Note = Str(r, "Note"), CreatedByUserID = Int(r, "CreatedByUserID"),
        CreatedUtc = Convert.ToDateTime(r["CreatedUtc"]), Fingerprint = block.Fingerprint
    };

    private static DataRow BlockRow(Project project, string id)
    {
        // A non-GUID id gives NotFound and is never sent to the database. The id is then
        // re-formatted in the "D" format.
        if (!Guid.TryParse(id, out Guid guid)) { throw Error("NotFound"); }
        return project.DataQuerier.ExecuteRow("SELECT * FROM [ReusableTestStepBlocks] WHERE [ID]=@ID",
            project.DataQuerier.CreateParameterCollection(project.DataQuerier.CreateParameter("@ID", guid.ToString("D"))))
            ?? throw Error("NotFound");
    }

    /// <summary>
    /// ReferenceEquals means that a user loaded through a different Project instance is rejected,
    /// even when its ID matches.
    /// </summary>
    private static void CheckUser(Project project, User user)
    {
        // The user must belong to this same project instance, and must be active.
        if (user == null || user.ID <= 0 || !ReferenceEquals(user.Project, project) || !user.IsActive)
        { throw Error("Forbidden"); }
    }

    /// <summary>
    /// A missing owner unit yields false and not an error. List then skips the block, and
    /// CheckOwner reports Forbidden rather than NotFound. With write set, the check asks for Write
    /// permission; otherwise it asks for Read.
    /// </summary>
    private static bool Allowed(Project project, User user, int owner, bool write)
    {
        TestUnit? unit = project.TestUnitManager.GetTestUnitByID(owner);
        return unit != null && project.ObjectPermissionManager.HasUserPermissionOnObject(
            user, unit, write ? AllowedObjectPermissions.Write : AllowedObjectPermissions.Read, ChildCheckMode.Shallow);
    }

    private static void CheckOwner(Project project, User user, int owner, bool write)
    {
        CheckUser(project, user); if (!Allowed(project, user, owner, write)) { throw Error("Forbidden"); }
    }

    /// <summary>
    /// The checks run in the same order as GetComposition's checks for planned variants. As a
    /// result, a quick test reports QuickTestExcluded even to a user without permission on it.
    /// </summary>
    private static void CheckVariant(TestCaseVariant variant, User user, bool write)
    {
        CheckUser(variant.Project, user);
        if (variant.ID <= 0 || variant.TestCase == null) { throw Error("NotFound"); }
        if (variant.TestCase.IsQuick) { throw Error("QuickTestExcluded"); }
        if (!variant.Project.ObjectPermissionManager.HasUserPermissionOnObject(
            user, variant.TestCase, write ? AllowedObjectPermissions.Write : AllowedObjectPermissions.Read,
            ChildCheckMode.Shallow)) { throw Error("Forbidden"); }
    }

    internal static ReusableTestStepException Error(string code) => new(code);
    internal static int Int(DataRow r, string n) => DBHelper.ReadFieldInteger(r[n]);
    /// <summary>
    /// A DBNull value converts to an empty string, so text fields are never null.
    /// </summary>
    internal static string Str(DataRow r, string n) => Convert.ToString(r[n]) ?? "";
    /// <summary>
    /// The hash depends on JSON property order and values. Changing the shape of a hashed object
    /// invalidates every fingerprint held by clients.
    /// </summary>
    internal static string Hash(object value)
        => Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(
            System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value))));

    /// <summary>
    /// Only Markdown is converted to HTML. Other modes store the sanitized raw text as the HTML.
    /// </summary>
    internal static string Render(Project project, string raw)
        => project.Settings.TextEditorMode == TextEditorMode.Markdown
            ? MarkdownToHtmlConverter.Convert(raw) : NormalizeRaw(project, raw);
    /// <summary>
    /// Markdown text is kept as typed. Other modes are sanitized, and a null sanitizer result
    /// becomes an empty string. In those modes Render returns the same value, so the stored raw
    /// text and HTML are equal.
    /// </summary>
    private static string NormalizeRaw(Project project, string raw)
        => project.Settings.TextEditorMode == TextEditorMode.Markdown
            ? raw : SimpleSanitizer.SanitizeSimple(raw) ?? "";
    /// <summary>
    /// Null is rejected, and so is any text longer than 2,000,000 characters; exactly 2,000,000
    /// passes. Empty text passes here, and SaveBlock checks separately that the steps are not
    /// blank.
    /// </summary>
    private static void ValidateText(string? value)
    { if (value == null || value.Length > 2_000_000) { throw Error("Invalid"); } }
    /// <summary>
    /// Clears the querier's cached data, so reads after a write see the new rows.
    /// </summary>
    private static void Changed(Project project) => project.DataQuerier.CacheManager.InvalidateData();
    /// <summary>
    /// Up to 100 sections are accepted, and 101 throws Invalid. A section with a BlockID must match
    /// exactly one revision row, counted through tx so that the count sees the state under the
    /// caller's locks. Sections without a BlockID skip that lookup.
    /// </summary>
    internal static void ValidateCopiedSections(ReleaseReviewTransaction tx, ReusableTestStepSection[] sections)
    {
        if (sections.Length > 100) { throw Error("Invalid"); }
        foreach (ReusableTestStepSection s in sections)
        {
            if (s.Title.Length > 200) { throw Error("Invalid"); }
            ValidateText(s.StepsRaw); ValidateText(s.ExpectedRaw);
            if (!string.IsNullOrEmpty(s.BlockID) && Convert.ToInt32(
                tx.Value("SELECT COUNT(*) FROM [ReusableTestStepRevisions] WHERE [BlockID]=@ID AND [Revision]=@Revision",
                    ("@ID", s.BlockID), ("@Revision", s.Revision))) != 1) { throw Error("NotFound"); }
        }
    }

    internal static int StoreVariant(ReleaseReviewTransaction tx, string table, int id, Action<DataRow> fill)
    {
        DataTable current = tx.Querier.ExecuteTable($"SELECT * FROM [{table}] WHERE [ID]={id}");
        // NewRow is never added to the table. It only supplies the column layout and default
        // values for fill.
        DataRow row = current.Rows.Count > 0 ? current.Rows[0] : current.NewRow();
        fill(row);
        DataColumn[] columns = current.Columns.Cast<DataColumn>().Where(c => c.ColumnName != "ID").ToArray();
        string sql = id > 0 && current.Rows.Count > 0
            ? $"UPDATE [{table}] SET {string.Join(",", columns.Select((c, i) => $"[{c.ColumnName}]=@p{i}"))} WHERE [ID]={id}"
            : $"INSERT INTO [{table}] ({string.Join(",", columns.Select(c => "[" + c.ColumnName + "]"))}) VALUES ({string.Join(",", columns.Select((_, i) => $"@p{i}"))})";
        using var cmd = tx.Command(sql);
        // Parameter names follow the order of the columns array, which is the same order used to
        // build the SQL text, so @p{i} always binds to the column it names.
        for (int i = 0; i < columns.Length; i++)
        { System.Data.Common.DbParameter p = cmd.CreateParameter(); p.ParameterName = "@p" + i; p.Value = row[columns[i]]; cmd.Parameters.Add(p); }
        cmd.ExecuteNonQuery();
        // If id is positive but no row was found, an insert happens and its new identity is
        // returned.
        return id > 0 && current.Rows.Count > 0 ? id : Convert.ToInt32(tx.Value("SELECT @@IDENTITY"));
    }
}
