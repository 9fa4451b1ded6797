/*
 * Supports importing a portable test case into a project inside one review transaction: it checks
 * the acting user and read rights, stores JSON state in the project's Settings rows, and writes
 * imported content onto a target test case. Settings are keyed per project, and an "Origin." entry
 * per test case points at the key of its lineage record, so a later import can find what produced
 * an item. WriteContent reuses target variants through the source-identity-to-target-UniqueID map
 * that an earlier call returned, and deletes variants the snapshot no longer has. HtmlToPlainText
 * flattens HTML bodies and lists their images.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Newtonsoft.Json;
using VelbeLio;
using ZetaHtmlEditControl.Code.Html;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Helper;

namespace SybeNix.Runtime.Code.BusinessLogic.StandardsImport
{
   public static partial class ProjectStandardImportService
   {
      /// <summary>
      /// Per-transaction attribute catalog; the weak table does not keep a transaction alive, so an
      /// entry disappears once its transaction is collected.
      /// </summary>
      private static readonly ConditionalWeakTable<ReleaseReviewTransaction, AttributeCatalog> attributeCatalogs = new();
      /// <summary>
      /// Throws "Forbidden" unless the user belongs to this project and has a positive ID and a
      /// non-empty UniqueID. It then re-reads the user row by ID, which must be the only match, be
      /// active (a NULL IsActive fails) and carry the same UniqueID. Only then is the user object
      /// refreshed from that row.
      /// </summary>
      private static void RequireActor(Project project, User user, ReleaseReviewTransaction tx)
      {
         if (user == null || user.Project != project || user.ID <= 0 || user.UniqueID == Guid.Empty)
            throw Error("Forbidden", null);
         var rows = TestCaseVersionService.Rows(project, "SELECT * FROM [Users] WHERE [ID]=@ID", ("@ID", user.ID));
         if (rows.Length != 1 || rows[0]["IsActive"] is DBNull || !Convert.ToBoolean(rows[0]["IsActive"]) || !Guid.TryParse(Convert.ToString(rows[0]["UniqueID"]), out var uid) || uid != user.UniqueID)
            throw Error("Forbidden", null);
         user.Load(rows[0]);
      }
      /// <summary>
      /// Passes with the library manager role, or with any permission on the item itself; Shallow
      /// limits the check for child objects.
      /// </summary>
      private static bool CanRead(Project project, User user, ReleaseReviewTransaction tx, Permissions.IPermittableObject item) => project.ObjectPermissionManager.HasLibraryManagerRole(tx, user) || project.ObjectPermissionManager.HasUserPermissionOnObject(user, item, Permissions.AllowedObjectPermissions.Any, Permissions.ChildCheckMode.Shallow);
      /// <summary>
      /// Returns null when no row has the ID; SingleOrDefault throws if more than one does.
      /// </summary>
      private static TestCase ReadCase(Project project, ReleaseReviewTransaction tx, int id)
      {
         var row = TestCaseVersionService.Rows(project, "SELECT * FROM [TestCases] WHERE [ID]=@ID", ("@ID", id)).SingleOrDefault();
         if (row == null) return null;
         var result = project.TestCaseManager.CreateNewTestCase();
         result.Load(row);
         return result;
      }
      private static T ReadSetting<T>(Project project, ReleaseReviewTransaction tx, string key) where T: class
      {
         // A missing row or a NULL value is not a string, so the setting reads as absent and null
         // is returned.
         if (tx.Value("SELECT [Value] FROM [Settings] WHERE [Scope]=@Scope AND [ScopeElementID]=@Project AND [Name]=@Name", ("@Scope", Scope), ("@Project", project.ID), ("@Name", key)) is not string text) return null;
         // Stored JSON "null" deserializes to null and is treated as corrupt state, like malformed
         // JSON.
         try { return JsonConvert.DeserializeObject<T>(text) ?? throw Error("StateInvalid", null); } catch (JsonException ex) { throw Error("StateInvalid", ex); }
      }
      private static void WriteSetting(Project project, ReleaseReviewTransaction tx, string key, object value)
      {
         // The limit is 2 MiB (2 × 1024 × 1024 bytes) of UTF-8 JSON, counted before anything is
         // written. The write is an upsert: update the existing row if the key exists, otherwise
         // insert one.
         var json = JsonConvert.SerializeObject(value); if (Encoding.UTF8.GetByteCount(json) > 2097152) throw Error("StateLimitExceeded", null);
         var id = tx.Value("SELECT [ID] FROM [Settings] WHERE [Scope]=@Scope AND [ScopeElementID]=@Project AND [Name]=@Name", ("@Scope", Scope), ("@Project", project.ID), ("@Name", key));
         if (id == null || id is DBNull)
            tx.Execute("INSERT INTO [Settings] ([Scope],[ScopeElementID],[Name],[Value]) VALUES (@Scope,@Project,@Name,@Value)", ("@Scope", Scope), ("@Project", project.ID), ("@Name", key), ("@Value", json));
         else tx.Execute("UPDATE [Settings] SET [Value]=@Value WHERE [ID]=@ID", ("@Value", json), ("@ID", id));
      }
      /// <summary>
      /// "N" formats the Guid as 32 hex digits without hyphens, so each test case has one fixed
      /// origin key.
      /// </summary>
      private static void WriteOrigin(Project project, ReleaseReviewTransaction tx, TestCase item, string key) => WriteSetting(project, tx, "Origin." + item.UniqueID.ToString("N"), new { Target = item.UniqueID, Key = key });
      /// <summary>
      /// The lineage is returned only if the origin still names this test case and the lineage is
      /// version 1 and targets this project, ID and UniqueID. On any mismatch the result is null
      /// and key stays null.
      /// </summary>
      private static Lineage ReadOriginLineage(Project project, ReleaseReviewTransaction tx, TestCase item, out string key)
      {
         key = null;
         var origin = ReadSetting<OriginRecord>(project, tx, "Origin." + item.UniqueID.ToString("N"));
         if (origin == null || origin.Target != item.UniqueID) return null;
         var lineage = ReadSetting<Lineage>(project, tx, origin.Key);
         if (lineage == null || lineage.Version != 1 || lineage.TargetProject != project.UniqueID || lineage.TargetId != item.ID || lineage.TargetObject != item.UniqueID) return null;
         key = origin.Key;
         return lineage;
      }
      private static Dictionary<Guid, Guid> WriteContent(Project project, User user, ReleaseReviewTransaction tx, TestCase item, PortableItem source, ProjectStandardImportRequest request, Dictionary<Guid, Guid> previousVariants)
      {
         var materialized = MaterializedSnapshot(source, request);
         var valueIds = WriteDefinitions(project, tx, source, request.OperationId);
         // Store runs before CopyAssets so the item is saved with the new title and duration when
         // assets are copied.
         item.Title = materialized.Title; item.DescriptionRaw = materialized.DescriptionRaw; item.EstimatedDuration = TimeSpan.FromSeconds(materialized.EstimatedDurationSeconds); item.Store();
         CopyAssets(project, tx, item, source, materialized, request.OperationId);
         // The description is assigned again so the stored value is materialized.DescriptionRaw as
         // it stands after CopyAssets.
         item.DescriptionRaw = materialized.DescriptionRaw; item.Store();
         var result = new Dictionary<Guid, Guid>();
         var retained = new HashSet<int>();
         foreach (var sourceVariant in materialized.Variants)
         {
            var uid = source.VariantIdentities[sourceVariant.ID];
            // A source variant reuses the target variant recorded for its identity on the last
            // import. If that variant is gone, a new one is created.
            var variant = previousVariants.TryGetValue(uid, out var targetUid) ? item.Variants.SingleOrDefault(v => v.UniqueID == targetUid) : null;
            if (variant == null) { variant = project.TestCaseManager.CreateNewTestCaseVariant(); variant.TestCase = item; }
            else
            {
               // Clears step sections, managed flags and data binding on the reused variant before
               // reloading it, so nothing from the old content survives the overwrite.
               tx.Execute("DELETE FROM [ReusableTestStepSections] WHERE [TestCaseVariantID]=@ID", ("@ID", variant.ID));
               tx.Execute("UPDATE [TestCaseVariants] SET [ManagedTestSteps]=-1,[ManagedExpectedResults]=-1,[DataBindingPayload]=NULL,[DataBindingSetID]=NULL,[DataBindingRowID]=NULL WHERE [ID]=@ID", ("@ID", variant.ID));
               variant.Reload();
            }
            variant.DataBinding = null;
            variant.DataTextMaterialized = true;
            variant.IsPrimary = sourceVariant.IsPrimary;
            ((IOrderPosition)variant).OrderPosition = sourceVariant.OrderPosition;
            variant.PrerequisitesDescriptionRaw = sourceVariant.PrerequisitesRaw;
            variant.TestStepsDescriptionRaw = sourceVariant.StepsRaw;
            variant.ExpectedResultsDescriptionRaw = sourceVariant.ExpectedRaw;
            variant.Store();
            // The managed flags are reset after Store so they hold -1 whatever Store wrote.
            tx.Execute("UPDATE [TestCaseVariants] SET [ManagedTestSteps]=-1,[ManagedExpectedResults]=-1 WHERE [ID]=@ID", ("@ID", variant.ID));
            tx.Execute("DELETE FROM [TestCaseVariantValues] WHERE [TestCaseVariantID]=@ID", ("@ID", variant.ID));
            // Value links are rebuilt from scratch; each source value ID must appear in valueIds,
            // or the indexer throws.
            foreach (var oldValue in sourceVariant.ValueIDs)
               tx.Execute("INSERT INTO [TestCaseVariantValues] ([TestCaseVariantID],[TestVariantValueID]) VALUES (@ID,@Value)", ("@ID", variant.ID), ("@Value", valueIds[oldValue]));
            variant.Reload(); variant.RecalculateVariantValueIDs(); variant.Store();
            WriteAttributes(project, tx, "TestCaseVariants", variant.ID, sourceVariant.EffectiveAttributes);
            // Add throws if two source variants share one identity.
            result.Add(uid, variant.UniqueID); retained.Add(variant.ID);
         }
         // ToArray takes a snapshot, so deleting rows does not change the sequence being looped
         // over.
         foreach (var old in item.Variants.Where(v => !retained.Contains(v.ID)).ToArray())
         {
            tx.Execute("DELETE FROM [ReusableTestStepSections] WHERE [TestCaseVariantID]=@ID", ("@ID", old.ID));
            tx.Execute("DELETE FROM [TestCaseVariantValues] WHERE [TestCaseVariantID]=@ID", ("@ID", old.ID));
            tx.Execute("DELETE FROM [Attributes] WHERE [ObjectType]='TestCaseVariants' AND [ObjectID]=@ID", ("@ID", old.ID));
            tx.Execute("DELETE FROM [TestCaseVariants] WHERE [ID]=@ID", ("@ID", old.ID));
         }
         // Tags are replaced as a whole, not merged.
         tx.Execute("DELETE FROM [Tags] WHERE [OwningType]='TestCases' AND [OwningID]=@ID", ("@ID", item.ID));
         foreach (var tag in materialized.Tags) tx.Execute("INSERT INTO [Tags] ([OwningType],[OwningID],[Tag]) VALUES ('TestCases',@ID,@Tag)", ("@ID", item.ID), ("@Tag", tag));
         WriteAttributes(project, tx, "TestCases", item.ID, materialized.EffectiveAttributes);
         ((IHierarchy)item).RecalculateParentHierarchyIDs();
         item.Reload();
         return result;
      }
      /// <summary>
      /// Cached attribute data for one project: field IDs paired with their portable definitions,
      /// plus a flag per Guid.
      /// </summary>
      private sealed class AttributeCatalog
      {
         internal required Guid ProjectId { get; init; }
         internal List<(int FieldId, PortableAttribute Field)> Fields { get; } = new();
         internal Dictionary<Guid, bool> Managers { get; } = new();
      }
      private sealed record PortableAttribute(bool Free, string Name, string Type, TestCaseVersionSetting[] Settings, string Key);
      private sealed record OwnedAttribute(int Id, Guid UniqueId, int FieldId, string Name);
      private sealed partial record AttributeOwnership(int Version, Guid ProjectId, Guid ObjectUniqueId, OwnedAttribute[] Items);
      /// <summary>
      /// Duplicate image names are removed ignoring case, with the first spelling kept. Each
      /// remaining name is appended on its own line in brackets after the stripped text, so images
      /// a.png and A.PNG add one "[a.png]" line.
      /// </summary>
      internal static string HtmlToPlainText(string value)
      {
         var images = HtmlConversionHelper.GetContainedImageFileNames(value).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
         return SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(value)) + (images.Length == 0 ? "" : "\n" + string.Join("\n", images.Select(name => "[" + name + "]")));
      }
   }
}
