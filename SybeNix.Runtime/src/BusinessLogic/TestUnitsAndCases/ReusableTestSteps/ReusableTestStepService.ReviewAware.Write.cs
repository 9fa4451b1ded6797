/*
 * Manages the section composition of test case variants: an ordered list of sections, each bound
 * to a reusable block revision or holding free text. Reads return sections plus a fingerprint over
 * the variant row, the case's primary variant row and the stored sections. SaveComposition and
 * Detach check that fingerprint before and again inside the locked transaction, rewrite sections
 * and the variant's joined text, then audit the change. Copy helpers flatten a variant's content
 * and sections for copying, expanding attributes and images. ValidateWrite and Guard refuse direct
 * text edits to managed variants, and CheckCanDeleteOwner stops deletion of units that own blocks.
 */
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Data;
using System;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.ReusableTestSteps;

public static partial class ReusableTestStepService
{
    private static void AuditComposition(ReleaseReviewTransaction tx, Project project, User user,
        DataRow before, int variantID)
    {
        // Writes the row's table copy, renamed to TestCaseVariants, as XML using invariant culture
        // so the change log text does not depend on locale.
        static string Xml(DataRow row)
        {
            DataTable copy = row.Table.Copy();
            copy.TableName = "TestCaseVariants"; using StringWriter w = new(CultureInfo.InvariantCulture);
            copy.WriteXml(w); return w.ToString();
        }

        // The test case's modification stamp is updated even when the change log is off.
        int caseID = Int(before, "TestCaseID");
        tx.Execute(
            @"UPDATE [TestCases] SET [DateModified]=@Now,[UserSamNameModified]=@User WHERE [ID]=@ID",
            ("@Now", DateTime.Now), ("@User", user.SamName), ("@ID", caseID));
        if (!project.Settings.EnableChangeLog) { return; }
        // Read in the same transaction, so the after-image includes the update that has not been
        // committed yet.
        DataRow after = tx.Querier.ExecuteRow($"SELECT * FROM [TestCaseVariants] WHERE [ID]={variantID}")!;
        tx.Execute(@"INSERT INTO [ChangeLog] ([UniqueID],[DateOfOperation],[UserSamName],[OperationType],
[TableID],[TableName],[Remarks],[OldXmlText],[NewXmlText])
VALUES (@Unique,@Now,@User,'CreateOrUpdate',@ID,'TestCaseVariants',@Remarks,@Old,@New)",
            ("@Unique", Guid.NewGuid()), ("@Now", DateTime.Now), ("@User", user.SamName),
            ("@ID", variantID), ("@Remarks", "Reusable test step composition changed."),
            ("@Old", Xml(before)), ("@New", Xml(after)));
    }

    public static ReusableTestStepComposition GetComposition(TestCaseVariant variant, User user)
    {
        CheckVariant(variant, user, false);
        // Reloading before building the composition keeps the returned fields current with the
        // database.
        variant.Reload();
        return Composition(variant);
    }

    private static ReusableTestStepComposition Composition(TestCaseVariant variant)
    {
        ReusableTestStepSection[] sections = ReadSections(variant.Project, "TestCaseVariantID", variant.ID);
        // IsManaged reflects only the variant's own sections; the Inherited flags are set when
        // steps or expected results are managed but not owned by this variant.
        ReusableTestStepComposition result = new()
        {
            IsManaged = variant.HasOwnManagedTestSteps,
            InheritedSteps = !variant.HasOwnManagedTestSteps && variant.HasManagedTestSteps,
            InheritedExpected = !variant.HasOwnManagedExpectedResults && variant.HasManagedExpectedResults,
            Sections = sections.Length > 0 ? sections : [new ReusableTestStepSection {
                // With no stored sections, a single synthetic section carries the effective text,
                // so callers always receive at least one section.
                StepsRaw = variant.GetEffectiveTestStepsDescriptionRaw() ?? "",
                ExpectedRaw = variant.GetEffectiveExpectedResultsDescriptionRaw() ?? "",
                StepsHtml = variant.GetEffectiveTestStepsDescription() ?? "",
                ExpectedHtml = variant.GetEffectiveExpectedResultsDescription() ?? ""
            }]
        };
        // The fingerprint is computed from database rows, not from the in-memory variant.
        result.Fingerprint = CompositionFingerprint(variant);
        return result;
    }

    internal static string CompositionFingerprint(TestCaseVariant variant, ReleaseReviewTransaction? tx = null)
    {
        // Passing the transaction makes the hash read the locked, possibly uncommitted state.
        IAdoNetQuerier querier = tx?.Querier ?? variant.Project.DataQuerier;
        DataRow tested = querier.ExecuteRow($"SELECT * FROM [TestCaseVariants] WHERE [ID]={variant.ID}")
            ?? throw Error("NotFound");
        // The primary variant is the lowest-ID row with a non-zero IsPrimary in the same case.
        // Including it means an edit to the primary variant also changes this variant's
        // fingerprint.
        DataRow? primary = querier.ExecuteRow($@"SELECT TOP 1 * FROM [TestCaseVariants]
WHERE [TestCaseID]={Int(tested, "TestCaseID")} AND [IsPrimary]<>0 ORDER BY [ID]");
        return Hash(new
        {
            Tested = Values(tested),
            Primary = Values(primary),
            Sections = ReadSections(variant.Project, "TestCaseVariantID", variant.ID, tx)
        });
    }

    /// <summary>
    /// A null row yields an empty array, so a case without a primary variant still hashes.
    /// </summary>
    internal static string[] Values(DataRow? value) => value == null ? [] :
    [
        Str(value, "ID"), Str(value, "TestCaseID"), Str(value, "IsPrimary"), Str(value, "ManagedTestSteps"),
        Str(value, "ManagedExpectedResults"), Str(value, "TestStepsDescription"),
        Str(value, "TestStepsDescriptionRaw"), Str(value, "ExpectedResultsDescription"),
        Str(value, "ExpectedResultsDescriptionRaw")
    ];

    public static ReusableTestStepComposition SaveComposition(TestCaseVariant variant, User user,
        ReusableTestStepSection[] sections, string expectedFingerprint)
    {
        // If anything below throws, the scope is disposed without Complete.
        CheckVariant(variant, user, true); using TestCaseVersionChangeScope scope = TestCaseVersionService.BeginChange(variant.TestCase, user);
        // Between 1 and 100 sections are accepted, and none may be null.
        if (sections == null || sections.Length is < 1 or > 100 || sections.Any(s => s == null))
        { throw Error("Invalid"); }
        variant.Reload();
        // This first check fails early, before any image copying; it is repeated under the locks.
        if (CompositionFingerprint(variant) != expectedFingerprint) { throw Error("Conflict"); }
        // The stored sections let archived block revisions that are already in use stay in the
        // composition.
        ReusableTestStepSection[] retained = ReadSections(variant.Project, "TestCaseVariantID", variant.ID);
        using ReusableTestStepImages images = new(variant.Project);
        ReusableTestStepSection[] resolved = sections.Select(s => images.Copy(Resolve(variant.Project, user, s, retained))).ToArray();
        // The sum is taken as long so it cannot overflow; all four texts of all sections together
        // may total at most 8,000,000 characters.
        if (resolved.Sum(s => (long)s.StepsRaw.Length + s.ExpectedRaw.Length + s.StepsHtml.Length
            + s.ExpectedHtml.Length) > 8_000_000) { throw Error("Invalid"); }
        using (ReleaseReviewTransaction tx = BeginWrite(variant.Project, user))
        {
            DataRow actual = tx.Querier.ExecuteRow($"SELECT * FROM [TestCaseVariants] WHERE [ID]={variant.ID}")
                ?? throw Error("NotFound");
            // A fresh variant loaded from the locked row is used, so permission and fingerprint
            // checks see stored values, not the caller's object.
            TestCaseVariant current = variant.Project.TestCaseManager.CreateNewTestCaseVariant();
            current.Load(actual);
            if (current.TestCase == null || !variant.Project.ObjectPermissionManager.HasReusableStepPermission(tx, user, current.TestCase, write: true)) { throw Error("Forbidden"); }
            if (CompositionFingerprint(current, tx) != expectedFingerprint) { throw Error("Conflict"); }
            // Block sections need read permission on the block's owning unit. An archived block
            // may appear only as often as before with the same revision: if revision 3 was stored
            // once, keeping it once passes, but listing it twice gives 2 > 1 and throws Archived.
            foreach (ReusableTestStepSection s in resolved.Where(static s => !string.IsNullOrEmpty(s.BlockID)))
            {
                int unitID = Convert.ToInt32(tx.Value("SELECT [TestUnitID] FROM [ReusableTestStepBlocks] WHERE [ID]=@ID",
                    ("@ID", s.BlockID))); TestUnit unit = variant.Project.TestUnitManager.GetTestUnitByID(unitID) ?? throw Error("NotFound");
                if (!variant.Project.ObjectPermissionManager.HasReusableStepPermission(tx, user, unit, false))
                { throw Error("Forbidden"); }
                if (Convert.ToInt32(tx.Value("SELECT [Archived] FROM [ReusableTestStepBlocks] WHERE [ID]=@ID",
                    ("@ID", s.BlockID))) != 0 && resolved.Count(x => x.BlockID == s.BlockID && x.Revision == s.Revision)
                    > retained.Count(x => x.BlockID == s.BlockID && x.Revision == s.Revision))
                { throw Error("Archived"); }
            }
            // Replaces every section row of the variant with the resolved list, in array order.
            WriteSections(tx, "TestCaseVariantID", variant.ID, resolved);
            // The joined text becomes the variant's own description; setting both Managed flags to
            // 1 marks it as composition-driven.
            string steps = Join(resolved.Select(s => s.StepsRaw), variant.Project);
            string expected = Join(resolved.Select(s => s.ExpectedRaw), variant.Project);
            tx.Execute(@"UPDATE [TestCaseVariants] SET [ManagedTestSteps]=1,[ManagedExpectedResults]=1,
[TestStepsDescriptionRaw]=@Steps,[TestStepsDescription]=@StepsHtml,[ExpectedResultsDescriptionRaw]=@Expected,[ExpectedResultsDescription]=@ExpectedHtml WHERE [ID]=@ID",
                ("@ID", variant.ID), ("@Steps", steps), ("@Expected", expected),
                ("@StepsHtml", JoinHtml(resolved.Select(static s => s.StepsHtml))),
                ("@ExpectedHtml", JoinHtml(resolved.Select(static s => s.ExpectedHtml))));
            // The row read before the update serves as the change log's before-image, and is
            // logged inside the same transaction.
            AuditComposition(tx, variant.Project, user, actual, variant.ID);
            tx.Commit(); images.Commit();
        }
        // The version scope completes only after the commit and reload; the returned composition
        // is re-read from the database.
        Changed(variant.Project); variant.Reload(); scope.Complete();
        return GetComposition(variant, user);
    }

    public static ReusableTestStepComposition Detach(TestCaseVariant variant, User user,
        string expectedFingerprint)
    {
        CheckVariant(variant, user, true); using TestCaseVersionChangeScope scope = TestCaseVersionService.BeginChange(variant.TestCase, user);
        variant.Reload();
        if (CompositionFingerprint(variant) != expectedFingerprint) { throw Error("Conflict"); }
        using ReusableTestStepImages images = new(variant.Project);
        // Detaching flattens the current effective text into plain content and copies its images,
        // so the variant no longer depends on block rows.
        ReusableTestStepSection flattened = images.Copy(new()
        {
            StepsRaw = variant.GetEffectiveTestStepsDescriptionRaw() ?? "",
            ExpectedRaw = variant.GetEffectiveExpectedResultsDescriptionRaw() ?? "",
            StepsHtml = variant.GetEffectiveTestStepsDescription() ?? "",
            ExpectedHtml = variant.GetEffectiveExpectedResultsDescription() ?? ""
        });
        string steps = flattened.StepsRaw, expected = flattened.ExpectedRaw;
        string stepsHtml = flattened.StepsHtml, expectedHtml = flattened.ExpectedHtml;
        using (ReleaseReviewTransaction tx = BeginWrite(variant.Project, user))
        {
            DataRow actual = tx.Querier.ExecuteRow($"SELECT * FROM [TestCaseVariants] WHERE [ID]={variant.ID}")
                ?? throw Error("NotFound");
            TestCaseVariant current = variant.Project.TestCaseManager.CreateNewTestCaseVariant();
            current.Load(actual);
            if (current.TestCase == null || !variant.Project.ObjectPermissionManager.HasReusableStepPermission(tx, user, current.TestCase, write: true)) { throw Error("Forbidden"); }
            if (CompositionFingerprint(current, tx) != expectedFingerprint) { throw Error("Conflict"); }
            // Removing all section rows and setting both Managed flags to -1 turns the variant
            // back into free text.
            tx.Execute(@"DELETE FROM [ReusableTestStepSections] WHERE [TestCaseVariantID]=@ID", ("@ID", variant.ID));
            tx.Execute(@"UPDATE [TestCaseVariants] SET [ManagedTestSteps]=-1,[ManagedExpectedResults]=-1,
[TestStepsDescriptionRaw]=@Steps,[ExpectedResultsDescriptionRaw]=@Expected,[TestStepsDescription]=@StepsHtml,[ExpectedResultsDescription]=@ExpectedHtml WHERE [ID]=@ID",
                ("@ID", variant.ID), ("@Steps", steps), ("@Expected", expected),
                ("@StepsHtml", stepsHtml), ("@ExpectedHtml", expectedHtml));
            AuditComposition(tx, variant.Project, user, actual, variant.ID);
            tx.Commit(); images.Commit();
        }
        Changed(variant.Project); variant.Reload(); scope.Complete();
        return GetComposition(variant, user);
    }

    public static ReusableTestStepSection PreviewSection(Project project, User user, ReusableTestStepSection section)
    {
        // No stored sections are passed, so a preview of any archived block is refused.
        CheckUser(project, user); return Resolve(project, user, section);
    }

    private static ReusableTestStepSection Resolve(Project project, User user, ReusableTestStepSection section,
        ReusableTestStepSection[]? retained = null)
    {
        if (!string.IsNullOrEmpty(section.BlockID))
        {
            ReusableTestStepBlock block = Get(project, user, section.BlockID);
            // An archived block is accepted only if the same block and revision are already among
            // the stored sections.
            if (block.Archived && (retained == null || !retained.Any(s => s.BlockID == block.ID
                && s.Revision == section.Revision)))
            { throw Error("Archived"); }
            // The requested revision must exist in the block's revision list. Its text is used,
            // while the title comes from the block's current row.
            ReusableTestStepBlock historical = Revisions(project, user, block.ID)
                .FirstOrDefault(r => r.CurrentRevision == section.Revision) ?? throw Error("NotFound");
            return new ReusableTestStepSection
            {
                BlockID = block.ID,
                Revision = historical.CurrentRevision,
                Title = block.Title,
                StepsRaw = historical.StepsRaw,
                ExpectedRaw = historical.ExpectedRaw,
                StepsHtml = historical.StepsHtml,
                ExpectedHtml = historical.ExpectedHtml
            };
        }
        // Free-text sections are validated, normalized and rendered, and keep no block ID and
        // revision 0.
        ValidateText(section.StepsRaw);
        ValidateText(section.ExpectedRaw);
        return new ReusableTestStepSection
        {
            StepsRaw = NormalizeRaw(project, section.StepsRaw),
            ExpectedRaw = NormalizeRaw(project, section.ExpectedRaw),
            StepsHtml = Render(project, section.StepsRaw),
            ExpectedHtml = Render(project, section.ExpectedRaw)
        };
    }

    /// <summary>
    /// Empty texts are skipped; for example "a", "" and "b" join to "a\n\nb" in Markdown mode and
    /// to "a\nb" otherwise.
    /// </summary>
    private static string Join(IEnumerable<string> texts, Project project)
        => string.Join(project.Settings.TextEditorMode == TextEditorMode.Markdown ? "\n\n" : "\n",
            texts.Where(t => !string.IsNullOrEmpty(t)));

    private static string JoinHtml(IEnumerable<string> texts) => string.Join("\n", texts.Where(t => !string.IsNullOrEmpty(t)));

    /// <summary>
    /// The column name is concatenated into the SQL; calls in this code pass only TestCaseVariantID
    /// or RunnableTestCaseVariantID.
    /// </summary>
    internal static ReusableTestStepSection[] ReadSections(Project project, string column, int id,
        ReleaseReviewTransaction? tx = null)
    {
        IAdoNetQuerier querier = tx?.Querier ?? project.DataQuerier;
        DataTable? table = querier.ExecuteTable(
            "SELECT * FROM [ReusableTestStepSections] WHERE [" + column + "]=@ID ORDER BY [Position]",
            querier.CreateParameterCollection(querier.CreateParameter("@ID", id)));
        // A null table is read as an empty section list.
        return table?.AsEnumerable().Select(static r => new ReusableTestStepSection
        {
            BlockID = Str(r, "BlockID"),
            Revision = Int(r, "Revision"),
            Title = Str(r, "Title"),
            StepsRaw = Str(r, "StepsRaw"),
            ExpectedRaw = Str(r, "ExpectedRaw"),
            StepsHtml = Str(r, "StepsHtml"),
            ExpectedHtml = Str(r, "ExpectedHtml")
        }).ToArray() ?? [];
    }

    internal static void WriteSections(ReleaseReviewTransaction tx, string column, int id,
        ReusableTestStepSection[] sections)
    {
        // Delete-then-insert makes Position equal the array index. OwnerKey joins column and ID,
        // as in "TestCaseVariantID:42".
        tx.Execute("DELETE FROM [ReusableTestStepSections] WHERE [" + column + "]=@ID", ("@ID", id));
        for (int i = 0; i < sections.Length; i++)
        {
            ReusableTestStepSection s = sections[i];
            tx.Execute(@"INSERT INTO [ReusableTestStepSections] ([ID],[" + column + @"],[OwnerKey],[Position],[BlockID],
[Revision],[Title],[StepsRaw],[ExpectedRaw],[StepsHtml],[ExpectedHtml]) VALUES
(@Key,@Owner,@OwnerKey,@Position,@Block,@Revision,@Title,@Steps,@Expected,@StepsHtml,@ExpectedHtml)",
                ("@Key", Guid.NewGuid().ToString("D")), ("@Owner", id), ("@OwnerKey", column + ":" + id),
                ("@Position", i), ("@Block", string.IsNullOrEmpty(s.BlockID) ? null : s.BlockID),
                ("@Revision", s.Revision), ("@Title", s.Title), ("@Steps", s.StepsRaw), ("@Expected", s.ExpectedRaw),
                ("@StepsHtml", s.StepsHtml), ("@ExpectedHtml", s.ExpectedHtml));
        }
    }

    internal static (ReusableTestStepSection content, ReusableTestStepSection[] sections, ReusableTestStepImages images) CreateCopy(
        TestCaseVariant source, DBObjectBase destination, AttributeMaterialization materialization)
    {
        // The flattened effective text is returned alongside the section list so the destination
        // gets both.
        ReusableTestStepSection content = new()
        {
            StepsRaw = source.GetEffectiveTestStepsDescriptionRaw() ?? "",
            StepsHtml = source.GetEffectiveTestStepsDescription() ?? "",
            ExpectedRaw = source.GetEffectiveExpectedResultsDescriptionRaw() ?? "",
            ExpectedHtml = source.GetEffectiveExpectedResultsDescription() ?? ""
        };
        return CopyImages(source, destination, content, CopySections(source), source.TestCase, materialization);
    }

    internal static (ReusableTestStepSection content, ReusableTestStepSection[] sections, ReusableTestStepImages images) CreateCopy(
        PlannedTestCaseVariant source, DBObjectBase destination, AttributeMaterialization materialization)
    {
        ReusableTestStepSection content = new()
        {
            StepsRaw = source.GetEffectiveTestCaseTestStepsDescriptionRaw() ?? "",
            StepsHtml = source.GetEffectiveTestCaseTestStepsDescription() ?? "",
            ExpectedRaw = source.GetEffectiveTestCaseExpectedResultsDescriptionRaw() ?? "",
            ExpectedHtml = source.GetEffectiveTestCaseExpectedResultsDescription() ?? ""
        };
        return CopyImages(source, destination, content, CopySections(source), source.PlannedTestCase, materialization);
    }

    private static (ReusableTestStepSection content, ReusableTestStepSection[] sections, ReusableTestStepImages images) CopyImages(
        DBObjectBase source, DBObjectBase destination, ReusableTestStepSection content,
        ReusableTestStepSection[] sections, IAttributeAware? attributes, AttributeMaterialization materialization)
    {
        ReusableTestStepImages images = new(source, destination);
        // Expands attributes in all four texts of one section, then copies the images it
        // references from source to destination.
        void Resolve(ReusableTestStepSection section)
        {
            section.StepsRaw = AttributeRenderer.ExpandAttributes(section.StepsRaw, attributes, materialization) ?? "";
            section.StepsHtml = AttributeRenderer.ExpandAttributes(section.StepsHtml, attributes, materialization) ?? "";
            section.ExpectedRaw = AttributeRenderer.ExpandAttributes(section.ExpectedRaw, attributes, materialization) ?? "";
            section.ExpectedHtml = AttributeRenderer.ExpandAttributes(section.ExpectedHtml, attributes, materialization) ?? "";
            images.Copy(section);
        }
        try
        {
            Resolve(content);
            foreach (ReusableTestStepSection section in sections)
            {
                Resolve(section);
                // When source and destination projects differ, sections lose their block binding
                // and become free text with the expanded content.
                if (!ReferenceEquals(source.Project, destination.Project)) { section.BlockID = null; section.Revision = 0; }
            }
            return (content, sections, images);
        }
        catch (Exception failure)
        {
            // On success the caller owns the returned image copy; on failure it is disposed here,
            // and a second failure is wrapped with the first.
            try { images.Dispose(); }
            catch (Exception cleanup) { throw new AggregateException("Reusable step image copy and cleanup failed.", failure, cleanup); }
            throw;
        }
    }

    internal static void ValidateWrite(TestCaseVariant variant, string? steps, string? stepsRaw,
        string? expected, string? expectedRaw, int stepsMode, int expectedMode, bool copying = false)
    {
        // Unsaved variants and copies skip the guard.
        if (variant.ID <= 0 || copying)
        { return; }
        DataRow? old = variant.Project.DataQuerier.ExecuteRow($"SELECT * FROM [TestCaseVariants] WHERE [ID]={variant.ID}");
        // With no stored row there is no managed state to protect.
        if (old == null) { return; }
        TestCaseVariant current = variant.Project.TestCaseManager.CreateNewTestCaseVariant();
        current.Load(old); Guard(old, "", current.HasManagedTestSteps, current.HasManagedExpectedResults, steps, stepsRaw,
            expected, expectedRaw, stepsMode, expectedMode);
    }

    internal static void ValidateWrite(PlannedTestCaseVariant variant, string? steps, string? stepsRaw,
        string? expected, string? expectedRaw, int stepsMode, int expectedMode, bool copying = false)
    {
        // Planned variants skip the guard on copy only in a template context.
        if (variant.ID <= 0 || (copying && variant.PlannedTestCase?.IsTemplateContext == true))
        { return; }
        DataRow? old = variant.Project.DataQuerier.ExecuteRow($"SELECT * FROM [RunnableTestCaseVariants] WHERE [ID]={variant.ID}");
        if (old == null) { return; }
        PlannedTestCaseVariant current = variant.Project.TestRunManager.CreateNewPlannedTestCaseVariant();
        current.Load(old); Guard(old, "TestCase", current.HasManagedTestSteps, current.HasManagedExpectedResults,
            steps, stepsRaw, expected, expectedRaw, stepsMode, expectedMode);
    }

    private static void Guard(DataRow row, string prefix, bool managedSteps, bool managedExpected,
        string? steps, string? stepsRaw, string? expected, string? expectedRaw, int stepsMode, int expectedMode)
    {
        // Compares a stored column with the given text, treating null as empty. The prefix selects
        // planned columns such as TestCaseTestStepsDescription; the mode columns use no prefix.
        bool Diff(string column, string? text) => Str(row, prefix + column) != (text ?? "");
        // Only the managed side is checked. For example, on a variant with managed steps, changing
        // the steps mode with unchanged text still throws ManagedText.
        if ((managedSteps && (Diff("TestStepsDescription", steps) || Diff("TestStepsDescriptionRaw", stepsRaw)
            || Int(row, "ManagedTestSteps") != stepsMode))
            || (managedExpected && (Diff("ExpectedResultsDescription", expected) || Diff("ExpectedResultsDescriptionRaw", expectedRaw)
            || Int(row, "ManagedExpectedResults") != expectedMode)))
        { throw Error("ManagedText"); }
    }

    internal static ReusableTestStepSection[] CopySections(TestCaseVariant source)
    {
        // With neither side managed there are no sections to copy.
        if (!source.HasManagedTestSteps && !source.HasManagedExpectedResults) { return []; }
        bool ownerTable = source.HasOwnManagedTestSteps || source.HasOwnManagedExpectedResults;
        // Sections come from the variant's own rows if it owns any, otherwise from the primary
        // variant's rows.
        ReusableTestStepSection[] result = ReadSections(source.Project, "TestCaseVariantID",
            ownerTable ? source.ID : source.TestCase.PrimaryVariant.ID);
        // If expected results are unmanaged, block sections lose their expected text and one extra
        // section carries the effective expected text. For example, 2 sections become 3.
        if (!source.HasManagedExpectedResults)
        {
            foreach (ReusableTestStepSection s in result) { s.ExpectedRaw = ""; s.ExpectedHtml = ""; }
            result = result.Append(new ReusableTestStepSection
            {
                ExpectedRaw = source.GetEffectiveExpectedResultsDescriptionRaw() ?? "",
                ExpectedHtml = source.GetEffectiveExpectedResultsDescription() ?? ""
            }).ToArray();
        }
        // The same applies to unmanaged steps: section steps are cleared and a final section holds
        // the effective steps.
        if (!source.HasManagedTestSteps)
        {
            foreach (ReusableTestStepSection s in result) { s.StepsRaw = ""; s.StepsHtml = ""; }
            result = result.Append(new ReusableTestStepSection
            {
                StepsRaw = source.GetEffectiveTestStepsDescriptionRaw() ?? "",
                StepsHtml = source.GetEffectiveTestStepsDescription() ?? ""
            }).ToArray();
        }
        return result;
    }

    internal static ReusableTestStepSection[] CopySections(PlannedTestCaseVariant source)
    {
        // Mirrors the test case variant version, using planned columns and the planned case's
        // primary variant.
        if (!source.HasManagedTestSteps && !source.HasManagedExpectedResults) { return []; }
        bool ownerTable = source.HasOwnManagedTestSteps || source.HasOwnManagedExpectedResults;
        ReusableTestStepSection[] result = ReadSections(source.Project, "RunnableTestCaseVariantID",
            ownerTable ? source.ID : source.PlannedTestCase.PrimaryVariant.ID);
        if (!source.HasManagedExpectedResults)
        {
            foreach (ReusableTestStepSection s in result) { s.ExpectedRaw = ""; s.ExpectedHtml = ""; }
            result = result.Append(new ReusableTestStepSection
            {
                ExpectedRaw = source.GetEffectiveTestCaseExpectedResultsDescriptionRaw() ?? "",
                ExpectedHtml = source.GetEffectiveTestCaseExpectedResultsDescription() ?? ""
            }).ToArray();
        }
        if (!source.HasManagedTestSteps)
        {
            foreach (ReusableTestStepSection s in result) { s.StepsRaw = ""; s.StepsHtml = ""; }
            result = result.Append(new ReusableTestStepSection
            {
                StepsRaw = source.GetEffectiveTestCaseTestStepsDescriptionRaw() ?? "",
                StepsHtml = source.GetEffectiveTestCaseTestStepsDescription() ?? ""
            }).ToArray();
        }
        return result;
    }

    internal static void DeleteSections(Project project, string column, int id)
    {
        // Non-positive IDs delete nothing.
        if (id > 0) { project.DataQuerier.ExecuteNonQuery($"DELETE FROM [ReusableTestStepSections] WHERE [{column}]={id}"); }
    }

    /// <summary>Purpose: blocks live under their owning TestUnit. Input: a container unit.
    /// Output: deletion is denied while that unit or a descendant still owns a block.</summary>
    public static void CheckCanDeleteOwner(Code.BusinessLogic.TestUnitsAndCases.TestUnits.TestUnit unit)
    {
        // The unit and all its descendants, without duplicates.
        IEnumerable<int> ids = unit.Project.TestUnitManager.GetChildTestUnitsDeepFlat(unit)
            .Select(static u => u.ID).Append(unit.ID).Distinct();
        // Deletion is refused if any block belongs to any of these units.
        if (Convert.ToInt32(unit.Project.DataQuerier.ExecuteValue(
            "SELECT COUNT(*) FROM [ReusableTestStepBlocks] WHERE [TestUnitID] IN (" + string.Join(",", ids) + ")")) > 0)
        { throw Error("OwnerInUse"); }
    }
}
