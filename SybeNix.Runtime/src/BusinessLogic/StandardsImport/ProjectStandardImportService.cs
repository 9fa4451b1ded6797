/*
 * Checks and writes the test-case attributes in a portable standards package against the target
 * project's attribute field definitions. ValidateAttributes writes nothing and collects blocker
 * codes for attributes that cannot be parsed, are blank or repeated, clash with a same-named
 * target field, or need a field the user may not create. WriteAttributes parses the same
 * definitions, then resolves or creates each field through ResolvePortableAttributeField. It
 * upserts one attribute row per entry and deletes rows it wrote before but no longer writes. Both
 * use one catalog of target fields per transaction, built by AttributeDefinitions and extended
 * when a field is created, so later lookups in that transaction see the new field.
 */
using System.Data;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.LibraryBaselines;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.StandardsImport;

using BisAttribute = Attributes.Attribute;
using BisField = Attributes.AttributeStyleField;
using BisFieldType = Attributes.AttributeStyleFieldType;
using BisStyle = Attributes.AttributeStyle;

public static partial class ProjectStandardImportService
{
    private const string Scope = "ProjectStandardsV1";

    private static void ValidateAttributes(Project target, User user, ReleaseReviewTransaction tx,
        PortableItem source, List<string> blockers)
    {
        // Only test-case content carries attributes; any other item adds no blockers.
        if (source.Content.TestCase is not { } version) return;
        AttributeCatalog catalog = AttributeDefinitions(target, tx);
        // The library-manager check runs once per user and is cached in the transaction's catalog
        // for later items.
        if (!catalog.Managers.TryGetValue(user.UniqueID, out bool manager))
            catalog.Managers[user.UniqueID] = manager = target.ObjectPermissionManager.HasLibraryManagerRole(tx, user);
        // The version's own attributes are checked first, then each variant's. Names must be
        // unique within one set only, so a version and its variant may share a name.
        foreach (TestCaseVersionAttribute[] attributes in new[] { version.EffectiveAttributes }
                     .Concat(version.Variants.Select(v => v.EffectiveAttributes)))
        {
            var names = new HashSet<string>(StringComparer.Ordinal);
            foreach (TestCaseVersionAttribute value in attributes)
            {
                PortableAttribute definition;
                try { definition = ParsePortableAttribute(value); }
                catch (ProjectStandardImportException error) when (error.Code is "AttributeNotPortable" or "AttributeDefinitionImageNotPortable")
                {
                    // A definition that cannot be parsed is logged and reported under its own
                    // code. The attribute is then skipped, so it adds no ambiguity or conflict
                    // blockers.
                    LogCentral.Current.Warn(error,
                        $"Standards attribute portability validation failed in target project {target.UniqueID:D}.");
                    blockers.Add(error.Code);
                    continue;
                }
                if (string.IsNullOrWhiteSpace(value.Name) ||
                    !names.Add(definition.Key + "|" + value.Name.ToUpperInvariant())) blockers.Add("AttributeStructureAmbiguous");
                // Free attributes have no field definition, so there is nothing to look up in the
                // catalog.
                if (definition.Free) continue;
                (int Id, PortableAttribute Field)[] matches = catalog.Fields
                    .Where(field => field.Field.Name.Equals(definition.Name, StringComparison.OrdinalIgnoreCase)).ToArray();
                // Names match case-insensitively. Several same-named target fields, or one whose
                // key differs, is a conflict. A single match with an equal key reuses that field.
                if (matches.Length > 1 || matches.Length == 1 && matches[0].Field.Key != definition.Key)
                    blockers.Add("AttributeDefinitionConflict");
                // With no match the field would be created on write, and that is reported as
                // forbidden unless the user holds the library-manager role.
                if (matches.Length == 0 && !manager) blockers.Add("AttributeDefinitionCreationForbidden");
            }
        }
    }

    /// <summary>
    /// Turns an attribute's type and JSON definition into a comparable PortableAttribute. If the
    /// shape is not accepted, it throws an error coded AttributeNotPortable or
    /// AttributeDefinitionImageNotPortable.
    /// </summary>
    private static PortableAttribute ParsePortableAttribute(TestCaseVersionAttribute attribute)
    {
        // ID 0 with an empty type and definition marks a free attribute with no field. Every free
        // attribute shares the key "free".
        if (attribute.ID == 0 && attribute.Type.Length == 0 && attribute.Definition.Length == 0)
            return new PortableAttribute(true, "", "", Array.Empty<TestCaseVersionSetting>(), "free");
        if (!LibraryBaselineService.PortableAttributeTypes.Contains(attribute.Type, StringComparer.Ordinal))
            throw Error("AttributeNotPortable");
        JObject document;
        try { document = JObject.Parse(attribute.Definition); }
        catch (JsonException error) { throw Error("AttributeNotPortable", error); }
        // The document must give format version 1 as a JSON integer, a non-blank string Name, a
        // Type equal to the attribute's type, and a Settings array. A version written as the
        // string "1" fails the type check.
        if (document["PortableFormatVersion"]?.Type != JTokenType.Integer ||
            document.Value<int>("PortableFormatVersion") != 1 ||
            document["Name"]?.Type != JTokenType.String ||
            string.IsNullOrWhiteSpace(document.Value<string>("Name")) ||
            document.Value<string>("Type") != attribute.Type ||
            document["Settings"] is not JArray settings) throw Error("AttributeNotPortable");
        // The allowed setting names depend on the attribute type; unknown names are rejected per
        // entry below.
        string[] expected = LibraryBaselineService.PortableAttributeSettingNames(attribute.Type);
        var result = new List<TestCaseVersionSetting>();
        foreach (JToken token in settings)
        {
            // Each setting must be an object with string Name and Value, and the name must be one
            // the type allows.
            if (token is not JObject item ||
                item["Name"]?.Type != JTokenType.String ||
                item["Value"]?.Type != JTokenType.String ||
                !expected.Contains(item.Value<string>("Name"), StringComparer.Ordinal))
                throw Error("AttributeNotPortable");
            string name = item.Value<string>("Name")!;
            result.Add(new TestCaseVersionSetting
            {
                Name = name,
                Value = LibraryBaselineService.NormalizePortableAttributeSetting(name, item.Value<string>("Value")!)
            });
        }
        // This requires exactly one entry per expected name. For expected {A, B}, settings [A, A]
        // have count 2 but only 1 distinct name, so they are rejected.
        if (result.Count != expected.Length || result.Select(s => s.Name).Distinct(StringComparer.Ordinal).Count() != expected.Length)
            throw Error("AttributeNotPortable");
        // A default value containing an image tag is reported under its own code, separate from
        // general non-portability.
        if (result.Any(s => s.Name == "DefaultValue" && s.Value.Contains("<img", StringComparison.OrdinalIgnoreCase)))
            throw Error("AttributeDefinitionImageNotPortable");
        // Sorting by name makes the key independent of the order of the settings in the JSON.
        var ordered = result.OrderBy(s => s.Name, StringComparer.Ordinal).ToArray()!;
        string name2 = document.Value<string>("Name")!;
        // The key hashes the upper-cased name with the type and sorted settings, so definitions
        // that differ only in name casing get the same key.
        return new PortableAttribute(false, name2, attribute.Type, ordered,
            Hash((name2.ToUpperInvariant(), attribute.Type, ordered)));
    }

    /// <summary>
    /// Built once per transaction object and reused; later calls with the same transaction get the
    /// same catalog.
    /// </summary>
    private static AttributeCatalog AttributeDefinitions(Project target, ReleaseReviewTransaction tx) =>
        attributeCatalogs.GetValue(tx, _ =>
        {
            var catalog = new AttributeCatalog { ProjectId = target.UniqueID };
            // The definitions for all field IDs are fetched in one call, then looked up per row.
            DataRow[] rows = TestCaseVersionService.Rows(target, "SELECT * FROM [AttributeStyleFields]");
            Dictionary<int, string> definitions = LibraryBaselineService.PortableAttributeDefinitions(
                target, rows.Select(row => Convert.ToInt32(row["ID"])));
            foreach (DataRow row in rows)
            {
                int id = Convert.ToInt32(row["ID"]);
                string name = Convert.ToString(row["Name"]) ?? "";
                string type = Convert.ToString(row["FieldType"]) ?? "";
                if (definitions.TryGetValue(id, out string? definition))
                    try { catalog.Fields.Add((id, ParsePortableAttribute(new TestCaseVersionAttribute
                        { ID = id, Type = type, Definition = definition }))); }
                    catch (ProjectStandardImportException error) when (
                        error.Code is "AttributeNotPortable" or "AttributeDefinitionImageNotPortable")
                    {
                        LogCentral.Current.Warn(error,
                            $"Target attribute definition {id} is not portable in project {target.UniqueID:D}.");
                        // A field whose definition is absent or does not parse stays in the
                        // catalog with key "unsupported". Its name still matches by name, but its
                        // key is not a settings hash.
                        catalog.Fields.Add((id, new PortableAttribute(false, name, type,
                            Array.Empty<TestCaseVersionSetting>(), "unsupported")));
                    }
                else catalog.Fields.Add((id, new PortableAttribute(false, name, type,
                    Array.Empty<TestCaseVersionSetting>(), "unsupported")));
            }
            return catalog;
        });

    private static void WriteAttributes(Project target, ReleaseReviewTransaction tx, string objectType,
        int objectId, TestCaseVersionAttribute[] effectiveAttributes)
    {
        // objectType is placed directly into the SQL text, so only these two table names are
        // accepted.
        if (objectType is not ("TestCases" or "TestCaseVariants"))
            throw Error("StateInvalid");
        // The object must exist and have a non-empty UniqueID, which names the ownership setting.
        if (!Guid.TryParse(Convert.ToString(tx.Value($"SELECT [UniqueID] FROM [{objectType}] WHERE [ID]=@ID",
            ("@ID", objectId))), out Guid objectUid) || objectUid == Guid.Empty) throw Error("StateInvalid");
        string key = "Attributes." + objectType + "." + objectUid.ToString("N");
        AttributeOwnership? owned = ReadSetting<AttributeOwnership>(target, tx, key);
        // A stored record for another project or object, another format version, or with empty
        // item IDs aborts the write.
        if (owned is not null && (owned.Version != 1 || owned.ProjectId != target.UniqueID ||
            owned.ObjectUniqueId != objectUid || owned.Items.Any(item => item.UniqueId == Guid.Empty)))
            throw Error("StateInvalid");
        AttributeCatalog catalog = AttributeDefinitions(target, tx);
        var stored = new List<OwnedAttribute>();
        foreach (TestCaseVersionAttribute attribute in effectiveAttributes)
        {
            PortableAttribute definition = ParsePortableAttribute(attribute);
            // Free attributes use field 0, which the queries below treat as a NULL field ID. Other
            // attributes may create a field here.
            int fieldId = definition.Free ? 0 : ResolvePortableAttributeField(target, catalog, definition);
            DataRow[] existing = TestCaseVersionService.Rows(target,
                "SELECT * FROM [Attributes] WHERE [ObjectType]=@Type AND [ObjectID]=@ID AND ([AttributeStyleFieldID]=@Field OR ([AttributeStyleFieldID] IS NULL AND @Field=0)) AND [Name]=@Name",
                ("@Type", objectType), ("@ID", objectId), ("@Field", fieldId), ("@Name", attribute.Name));
            // Matching uses object, field and name; more than one such row cannot be mapped to a
            // single attribute.
            if (existing.Length > 1) throw Error("AttributeStructureAmbiguous");
            BisAttribute store = target.AttributeManager.CreateNewAttribute();
            // Loading an existing row makes Store update it in place instead of adding a
            // duplicate.
            if (existing.Length == 1) store.Load(existing[0]);
            store.ObjectType = objectType;
            store.ObjectID = objectId;
            store.AttributeStyleField = fieldId > 0 ? target.AttributeManager.GetAttributeStyleFieldByID(fieldId) : null;
            store.Name = attribute.Name;
            store.Value = attribute.Value;
            store.UICategoryName = attribute.Category;
            store.Entail = false;
            store.Store();
            stored.Add(new OwnedAttribute(store.ID, store.UniqueID, fieldId, attribute.Name));
        }
        // Rows owned before but not written now are deleted. With owned IDs {5, 7} and stored {5,
        // 9}, row 7 is removed. The full WHERE clause leaves it alone if its identity, field or
        // name has changed.
        foreach (OwnedAttribute old in owned?.Items ?? Array.Empty<OwnedAttribute>())
            if (stored.All(item => item.Id != old.Id))
                tx.Execute("DELETE FROM [Attributes] WHERE [ID]=@ID AND [UniqueID]=@UID AND [ObjectType]=@Type AND [ObjectID]=@Object AND ([AttributeStyleFieldID]=@Field OR ([AttributeStyleFieldID] IS NULL AND @Field=0)) AND [Name]=@Name",
                    ("@ID", old.Id), ("@UID", old.UniqueId), ("@Type", objectType), ("@Object", objectId),
                    ("@Field", old.FieldId), ("@Name", old.Name));
        // The ownership record is replaced with only this run's rows, so the next write compares
        // against them.
        WriteSetting(target, tx, key, new AttributeOwnership(1, target.UniqueID, objectUid, stored.ToArray()));
    }

    /// <summary>
    /// Uses the same matching rules as ValidateAttributes, but throws instead of collecting
    /// blockers. With no match, it creates a new style and field.
    /// </summary>
    private static int ResolvePortableAttributeField(Project target, AttributeCatalog catalog,
        PortableAttribute definition)
    {
        (int Id, PortableAttribute Field)[] matches = catalog.Fields
            .Where(field => field.Field.Name.Equals(definition.Name, StringComparison.OrdinalIgnoreCase)).ToArray();
        if (matches.Length > 1 || matches.Length == 1 && matches[0].Field.Key != definition.Key)
            throw Error("AttributeDefinitionConflict");
        if (matches.Length == 1) return matches[0].Id;
        BisStyle style = target.AttributeManager.CreateNewAttributeStyle();
        style.Name = definition.Name;
        style.Store();
        BisField field = target.AttributeManager.CreateNewAttributeStyleField();
        field.AttributeStyle = style;
        field.Name = definition.Name;
        // The type string was already checked against the portable types while parsing.
        field.FieldType = Enum.Parse<BisFieldType>(definition.Type);
        field.Store();
        // Settings are applied after the field's first Store and saved by the second Store.
        foreach (TestCaseVersionSetting setting in definition.Settings)
            field.DynamicSettings[setting.Name] = setting.Value;
        field.Store();
        // Adding the new field to the catalog lets later same-named attributes in this transaction
        // reuse it instead of creating another.
        catalog.Fields.Add((field.ID, definition));
        return field.ID;
    }
}
