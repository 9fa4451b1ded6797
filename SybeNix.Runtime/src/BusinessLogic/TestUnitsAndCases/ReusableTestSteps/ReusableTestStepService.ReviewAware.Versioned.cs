/*
 * Loads reusable step compositions for planned test case variants, and saves reusable step blocks.
 * Reading checks the user, rejects quick or forbidden planned cases, reads the variant's ordered
 * sections and hashes them with the effective texts into a fingerprint. The image-aware overload
 * then expands placeholders in each section. SaveBlock validates input and compares the caller's
 * fingerprint before and again after taking table locks through BeginWrite. It then writes the
 * block row at the next revision and appends an immutable revision row. BeginWrite locks a fixed
 * table list and rejects inactive users, disposing the transaction if any of this fails.
 */
using System.Data.Common;
using System.Data;
using System;
using System.Linq;
using ZetaHtmlEditControl.Code.Html;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.ReusableTestSteps;

public static partial class ReusableTestStepService
{
    /// <summary>Purpose: load one version's visible sections and composition fingerprint.
    /// Output: runnable/plan execution can show and compare its managed sections.</summary>
    public static ReusableTestStepComposition GetComposition(PlannedTestCaseVariant variant,
        User user, ImageExpandMode images)
    {
        // Image placeholders are expanded in both the steps HTML and the expected HTML.
        ReusableTestStepComposition result = GetComposition(variant, user);
        foreach (ReusableTestStepSection section in result.Sections)
        {
            // The expansion result may be null; coalescing keeps every section's HTML a non-null
            // string.
            section.StepsHtml = variant.ExpandImageFolderPathPlaceHolders(section.StepsHtml, images) ?? "";
            section.ExpectedHtml = variant.ExpandImageFolderPathPlaceHolders(section.ExpectedHtml, images) ?? "";
        }
        return result;
    }

    public static ReusableTestStepComposition GetComposition(PlannedTestCaseVariant variant, User user)
    {
        CheckUser(variant.Project, user);
        // A non-positive ID or a missing planned case is reported as NotFound before the
        // permission check runs.
        if (variant.ID <= 0 || variant.PlannedTestCase == null) { throw Error("NotFound"); }
        if (variant.PlannedTestCase.IsQuick) { throw Error("QuickTestExcluded"); }
        // Reading needs only some permission on the planned case itself, checked shallowly.
        if (!variant.Project.ObjectPermissionManager.HasUserPermissionOnObject(user,
            variant.PlannedTestCase, AllowedObjectPermissions.Any, ChildCheckMode.Shallow))
        { throw Error("Forbidden"); }
        // Planned variants key their section rows by RunnableTestCaseVariantID, ordered by
        // Position.
        ReusableTestStepSection[] sections = ReadSections(variant.Project, "RunnableTestCaseVariantID", variant.ID);
        // The fingerprint covers the effective raw texts as well as the sections, so a change to
        // either yields a different hash for later conflict checks.
        return new ReusableTestStepComposition
        {
            IsManaged = variant.HasManagedTestSteps || variant.HasManagedExpectedResults,
            Sections = sections,
            Fingerprint = Hash(new { variant.ID,
                variant.EffectiveTestCaseTestStepsDescriptionRaw, variant.EffectiveTestCaseExpectedResultsDescriptionRaw,
                Sections = sections })
        };
    }

    public static ReusableTestStepBlock SaveBlock(Project project, User user, ReusableTestStepBlock block,
        string? expectedFingerprint)
    {
        CheckOwner(project, user, block.TestUnitID, write: true);
        // The title must be non-blank and at most 200 characters; a null note passes, a note over
        // 10000 characters fails.
        if (string.IsNullOrWhiteSpace(block.Title) || block.Title.Length > 200 || block.Note?.Length > 10000)
        { throw Error("Invalid"); }
        ValidateText(block.StepsRaw); ValidateText(block.ExpectedRaw);
        if (string.IsNullOrWhiteSpace(block.StepsRaw)) { throw Error("Invalid"); }
        // A null or empty ID means creation; otherwise the stored block is loaded so its
        // fingerprint can be compared.
        bool create = string.IsNullOrEmpty(block.ID); ReusableTestStepBlock? current = create ? null : Get(project, user, block.ID);
        if (current != null) { CheckOwner(project, user, current.TestUnitID, write: true); }
        // When creating, current is null, so only a null or empty expected fingerprint passes;
        // creating with any other value throws Conflict.
        if ((current?.Fingerprint ?? "") != (expectedFingerprint ?? "")) { throw Error("Conflict"); }
        string id = create ? Guid.NewGuid().ToString("D") : current!.ID;
        ReusableTestStepImages images = new(project);
        try
        {
            using (ReleaseReviewTransaction tx = BeginWrite(project, user))
            {
                TestUnit owner = project.TestUnitManager.GetTestUnitByID(block.TestUnitID) ?? throw Error("NotFound");
                if (!project.ObjectPermissionManager.HasReusableStepPermission(tx, user, owner, write: true))
                { throw Error("Forbidden"); }
                if (!create)
                {
                    DataRow row = tx.Querier.ExecuteRow("SELECT * FROM [ReusableTestStepBlocks] WHERE [ID]=@ID",
                        tx.Querier.CreateParameterCollection(tx.Querier.CreateParameter("@ID", id))) ?? throw Error("NotFound");
                    TestUnit owned = project.TestUnitManager.GetTestUnitByID(Int(row, "TestUnitID")) ?? throw Error("NotFound");
                    if (!project.ObjectPermissionManager.HasReusableStepPermission(tx, user, owned, write: true)) { throw Error("Forbidden"); }
                    // Under the locks the stored row is hashed again and compared with the
                    // caller's value, so a write that landed between the first check and the locks
                    // still raises Conflict.
                    if (Hash(new { ID = Str(row, "ID"), Title = Str(row, "Title"), TestUnitID = Int(row, "TestUnitID"),
                        Archived = Int(row, "Archived") != 0, CurrentRevision = Int(row, "CurrentRevision") }) != expectedFingerprint)
                    { throw Error("Conflict"); }
                }
                // The revision is the current revision plus one, for example 4 becomes 5 and a new
                // block gets 1. checked makes int.MaxValue throw instead of wrapping.
                int revision = checked((current?.CurrentRevision ?? 0) + 1);
                // Raw text is normalized while HTML is rendered from the caller's raw input, and
                // images referenced by the content are copied.
                ReusableTestStepSection content = images.Copy(new ReusableTestStepSection
                {
                    StepsRaw = NormalizeRaw(project, block.StepsRaw),
                    ExpectedRaw = NormalizeRaw(project, block.ExpectedRaw),
                    StepsHtml = Render(project, block.StepsRaw),
                    ExpectedHtml = Render(project, block.ExpectedRaw)
                });
                tx.Execute(create
                    ? @"INSERT INTO [ReusableTestStepBlocks] ([ID],[TestUnitID],[Title],[Archived],[CurrentRevision]) VALUES
(@ID,@Owner,@Title,@Archived,@Revision)"
                    : @"UPDATE [ReusableTestStepBlocks] SET [TestUnitID]=@Owner,[Title]=@Title,[Archived]=@Archived,
[CurrentRevision]=@Revision WHERE [ID]=@ID",
                    ("@ID", id), ("@Owner", block.TestUnitID), ("@Title", block.Title.Trim()),
                    ("@Archived", block.Archived ? 1 : 0), ("@Revision", revision));
                // Each save appends a revision row. The timestamp is cut to whole seconds, so 5.7
                // seconds past the minute is stored as 5.
                tx.Execute(@"INSERT INTO [ReusableTestStepRevisions] ([BlockID],[Revision],[StepsRaw],[ExpectedRaw],
[StepsHtml],[ExpectedHtml],[Note],[CreatedByUserID],[CreatedUtc]) VALUES
(@ID,@Revision,@Steps,@Expected,@StepsHtml,@ExpectedHtml,@Note,@User,@Utc)",
                    ("@ID", id), ("@Revision", revision), ("@Steps", content.StepsRaw), ("@Expected", content.ExpectedRaw),
                    ("@StepsHtml", content.StepsHtml), ("@ExpectedHtml", content.ExpectedHtml), ("@Note", block.Note ?? ""),
                    ("@User", user.ID), ("@Utc", new DateTime(DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond * TimeSpan.TicksPerSecond, DateTimeKind.Utc)));
                // The image copy is committed only after the database commit. An earlier throw
                // leaves only the Dispose in finally.
                tx.Commit(); images.Commit();
            }
            // Re-reading through Get returns the stored block with its new revision and
            // fingerprint.
            Changed(project); return Get(project, user, id);
        }
        finally { images.Dispose(); }
    }

    private static ReleaseReviewTransaction BeginWrite(Project project, User user)
    {
        ReleaseReviewTransaction tx = new(project);
        try
        {
            // Every writer passes these tables in the same fixed order.
            foreach (string table in new[] { "Users", "UserGroups", "UserMemberships", "ObjectPermissions", "TestSuits", "TestCases",
                "TestCaseVariants", "ReusableTestStepBlocks", "ReusableTestStepRevisions", "ReusableTestStepSections" })
            { tx.TryLockVistaTable(table); }
            object? active = tx.Value("SELECT [IsActive] FROM [Users] WHERE [ID]=@ID", ("@ID", user.ID));
            // A missing user row, a NULL value or a false flag all count as inactive.
            if (active == null || active is DBNull || !Convert.ToBoolean(active))
            { throw Error("Forbidden"); }
            return tx;
        }
        catch (Exception failure)
        {
            // If disposal also fails, both exceptions are wrapped together; otherwise the original
            // exception is rethrown with its stack intact.
            try { tx.Dispose(); }
            catch (Exception cleanup) { throw new AggregateException("Reusable steps transaction cleanup failed.", failure, cleanup); }
            throw;
        }
    }
}
