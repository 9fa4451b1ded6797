/*
 * Holds one row of the Attributes table: a name and value attached to an owner object, which is
 * identified only by the pair ObjectID and ObjectType, plus an optional style field ID. Load
 * copies the columns into fields and Store(DataRow) writes the same columns back. The public Store
 * opens an updater on the row for the current ID, fills it and receives the assigned ID. Both
 * Store and Delete first check that the owner's metadata is writable and run inside a test case
 * version scope that is completed only after the database work has finished. The style field, the
 * formatted values and the owner view are resolved on every read through the project's attribute
 * manager; nothing is cached here.
 */
using System;
using System.Data;
using System.Diagnostics;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using SybeNix.Runtime.Code.BusinessLogic.Attributes.StyleFieldTypeInfos;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.Sys.Properties;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Attributes
{
    /// <summary>
    /// All attributes in an own table. Used for arbitrary XML-like tags. Different kind of attributes are supported:
    /// <list type="bullet">
    /// <item>Normal string attributes</item>
    /// <item>Styled attributes using a style field record (see <see cref="AttributeStyleField" />)</item>
    /// </list>
    /// <para>The style field record stores the possible field types and its possible values. Alternatively these
    /// values can be loaded from a user-defined database query. The visualization (i.e. page generation) is done by
    /// the style record and the related <see cref="AttributeStyleFieldTypeInfoBase"/> object.</para>
    /// <para>
    /// <see cref="Attribute">Attributes</see> are usually stored in associated object (see <see cref="ObjectID" />).
    /// This is because attributes should "inherit" from higher level objects, e.g. test plan uses the same
    /// attributes as its child test setup or stored in a test container. All attribute related business logic like
    /// this must be handled by the <see cref="AttributeManager" />.
    /// </para>
    /// <para>
    /// If you use the attributes for other object you have to update the attribute inheritance manually otherwise
    /// the attributes will not be "inherited".
    /// </para>
    /// </summary>
    [DebuggerDisplay(
        "Name = {" + nameof(_name) + "}, " + "value = {" + nameof(_value) + "}, " + "ID = {" + nameof(ID) + "}, " +
        "object ID = {" + nameof(_objectID) + "}, " + "object type = {" + nameof(_objectType) + "}")]
    public class Attribute : DBObjectBase, ICloneable
    {
        /// <summary>
        /// 0 stands for "no style field assigned"; the AttributeStyleField getter then falls back
        /// to the manager's default style field.
        /// </summary>
        private int _attributeStyleFieldID;
        private bool _entail;
        private string? _name;
        /// <summary>
        /// Together with _objectType this is the only link to the owning object; no reference to
        /// the owner is kept, and a null owner clears both to 0 and null.
        /// </summary>
        private int _objectID;
        private string? _objectType;
        /// <summary>
        /// May hold null or empty; the UICategoryName getter reports DefaultUICategoryName in that
        /// case, while Store writes the raw field.
        /// </summary>
        private string? _uiCategoryName;
        private string? _value;

        public override string UserReadableObjectType => Resources.SR_Attribute_UserReadableObjectType_Attribute;
        public int ObjectID { get => _objectID; set => _objectID = value; }
        public string? ObjectType { get => _objectType; set => _objectType = value; }

        /// <summary>
        /// Write-only: copies the owner's ID and Type at assignment time, so a later change to the
        /// owner's ID is not reflected here.
        /// </summary>
        public IAttributeAware Object
        {
            set
            {
                if (value != null)
                    (_objectID, _objectType) = (value.ID, value.Type);
                else
                    (_objectID, _objectType) = (0, null);
            }
        }

        /// <summary>
        /// The owner's hash, computed by CalculateHash from ObjectID and ObjectType rather than
        /// from this attribute's own identity; DummyParent.Hash returns it.
        /// </summary>
        public int ObjectHash => CalculateHash(ObjectID, ObjectType);

        public IAttributeAware? Parent
        {
            // Each read builds a new DummyParent around this attribute and never returns null,
            // even when no owner is set and ObjectID is 0.
            get => new DummyParent(this);
            set
            {
                if (value != null)
                    (_objectID, _objectType) = (value.ID, value.Type);
                else
                    (_objectID, _objectType) = (0, null);
            }
        }

        public static string DefaultUICategoryName => Resources.SR_User_DefaultUICategoryName_Standard;
        protected internal override string RelativeHtmlEditorInlineImagesFolderPath => "Attribute";

        public override string TableName => "Attributes";
        public override string ShortTableName => "A";
        public string? Name { get => _name; set => _name = value; }
        public string? Value { get => _value; set => _value = value; }

        /// <summary>
        /// Null, empty or whitespace-only values give string.Empty, e.g. "   " trims to length 0.
        /// Otherwise the resolved style field formats the value with the HTML flag false, and the
        /// raw Value is returned only when that field counts as null or empty for IsNullOrEmpty.
        /// </summary>
        public string ValueFormatted
        {
            get
            {
                if (string.IsNullOrEmpty(_value) || _value.Trim().Length <= 0)
                {
                    return string.Empty;
                }

                AttributeStyleField? @field = AttributeStyleField;
                return (!IsNullOrEmpty(@field))
                    ? @field.FormatValue(_value, this, false)
                    : Value;
            }
        }

        /// <summary>
        /// Same steps as ValueFormatted, except that FormatValue is called with the HTML flag true.
        /// </summary>
        public string ValueFormattedForHtml
        {
            get
            {
                if (string.IsNullOrEmpty(_value) || _value.Trim().Length <= 0)
                {
                    return string.Empty;
                }

                AttributeStyleField? @field = AttributeStyleField;
                return (!IsNullOrEmpty(@field))
                    ? @field.FormatValue(_value, this, true)
                    : Value;
            }
        }

        public bool Entail { get => _entail; set => _entail = value; }

        /// <summary> Setting this field determines the style of the attribute. </summary>
        public AttributeStyleField? AttributeStyleField
        {
            // The lookup runs on every read. ID 0, or any ID the manager returns null for, yields
            // DefaultAttributeStyleField, so the result is usually a field even when none was
            // assigned.
            get => Project.AttributeManager.GetAttributeStyleFieldByID(_attributeStyleFieldID)
                   ?? Project.AttributeManager.DefaultAttributeStyleField;

            set
            {
                if (IsNullOrEmpty(value))
                {
                    _attributeStyleFieldID = 0;
                }
                else
                {
                    _attributeStyleFieldID = value.ID;

                    // if attribute name was not set, use the one from the attribute style field
                    if (IsEmpty && string.IsNullOrEmpty(_name))
                    {
                        _name = AttributeStyleFieldTypeInfoBase.CheckRemoveColon(value.FieldInfo.PromotionTextLabelIntelli);
                    }
                }
            }
        }

        /// <summary>
        /// Null whenever the resolved style field counts as null or empty; otherwise the style that
        /// owns that field.
        /// </summary>
        public AttributeStyle? AttributeStyle
        {
            get
            {
                AttributeStyleField? @field = AttributeStyleField;
                return (!IsNullOrEmpty(@field))
                    ? @field.AttributeStyle
                    : null;
            }
        }

        /// <summary>
        /// The setter stores the value as given. A null or empty category therefore reads back as
        /// the default name, and HasSameContent, which compares through this getter, treats null
        /// and the default name as equal.
        /// </summary>
        public string? UICategoryName
        {
            get
            {
                if (!string.IsNullOrEmpty(_uiCategoryName))
                {
                    return _uiCategoryName;
                }

                return DefaultUICategoryName;
            }

            set
            {
                _uiCategoryName = value;
            }
        }

        /// <summary>
        /// Exposes the raw stored ID, so it reads 0 when no field is assigned, even though the
        /// AttributeStyleField getter then returns the default field.
        /// </summary>
        public decimal AttributeStyleFieldID => _attributeStyleFieldID;

        #region ICloneable Members

        /// <summary>
        /// Copies every field through CopyFrom with AttributeMaterialization.Leave into a fresh
        /// instance; the clone carries the same owner pair, so it is attached to the same object.
        /// </summary>
        public object Clone()
        {
            Attribute attribute = new();
            attribute.CopyFrom(this, AttributeMaterialization.Leave);
            return attribute;
        }

        #endregion ICloneable Members

        public override void AddToPropertyGrid(ExtendedPropertyTable grid)
        {
            base.AddToPropertyGrid(grid);

            grid[Resources.SR_Attribute_AddToPropertyGrid_ObjectID] = _objectID;
            grid[Resources.SR_Attribute_AddToPropertyGrid_ObjectType] = _objectType;
            grid[Resources.SR_Attribute_AddToPropertyGrid_AttributeStyleFieldID] = _attributeStyleFieldID;
        }

        /// <summary>
        /// The column names must match the ones written in Store(DataRow); each value goes through
        /// DBHelper.ReadField into the backing field without any setter logic.
        /// </summary>
        public override void Load(DataRow row)
        {
            base.Load(row);

            DBHelper.ReadField(out _objectID, row["ObjectID"]);
            DBHelper.ReadField(out _objectType, row["ObjectType"]);
            DBHelper.ReadField(out _name, row["Name"]);
            DBHelper.ReadField(out _value, row["Value"]);
            DBHelper.ReadField(out _entail, row["Entail"]);
            DBHelper.ReadField(out _uiCategoryName, row["UICategoryName"]);
            DBHelper.ReadField(out _attributeStyleFieldID, row["AttributeStyleFieldID"]);
        }

        /// <summary>
        /// The source must be an Attribute, otherwise the cast throws InvalidCastException. Fields
        /// are copied directly, so the name-filling rule in the AttributeStyleField setter does not
        /// apply.
        /// </summary>
        public override void CopyFrom(DBObjectBase source, AttributeMaterialization attributeMaterialization)
        {
            base.CopyFrom(source, attributeMaterialization);
            Attribute attribute = (Attribute)source;

            _objectID = attribute._objectID;
            _objectType = attribute._objectType;
            _name = attribute._name;
            _value = attribute._value;
            _entail = attribute._entail;
            _uiCategoryName = attribute._uiCategoryName;
            _attributeStyleFieldID = attribute._attributeStyleFieldID;
        }

        /// <summary>
        /// Compares only name, value, effective UI category and Entail, using ordinal
        /// case-sensitive string equality. Owner, style field ID and database ID are ignored. other
        /// must not be null.
        /// </summary>
        public bool HasSameContent(Attribute other)
        {
            return _name == other._name &&
                   _value == other._value &&
                   UICategoryName == other.UICategoryName &&
                   _entail == other._entail;
        }

        public override void Delete()
        {
            // Runs before anything is changed, so a read-only owner stops the delete with no row
            // touched. The stored attribute is passed only when ID > 0; for an unsaved attribute
            // null is passed.
            TestRun.EnsureMetadataOwnerWritable(Project, _objectID, _objectType, ID > 0 ? Project.AttributeManager.GetAttributeByIDCore(ID) : null);
            using TestCaseVersionChangeScope? versionScope = TestCaseVersionService.Track(Project, ObjectType, ObjectID);
            // The row is deleted by ID before base.Delete runs. Complete is reached only if both
            // succeed, so an exception disposes the version scope without completing it.
            Project.DataQuerier.ExecuteNonQuery($"DELETE FROM [Attributes] WHERE [ID]={ID}", new DataCacheInformation("Attributes"));
            base.Delete();
            versionScope?.Complete();
        }

        protected internal override void Store(DataRow row, DBObjectStoreOptions? storeOptions = null)
        {
            // The writability check uses the target row before any column is written, so a
            // rejected store leaves the row unchanged.
            TestRun.EnsureMetadataOwnerWritable(Project, _objectID, _objectType, row);
            base.Store(row, storeOptions);
            row["ObjectID"] = DBHelper.WriteField(_objectID);
            row["ObjectType"] = DBHelper.WriteField(_objectType);
            row["Name"] = DBHelper.WriteField(_name);
            row["Value"] = DBHelper.WriteField(_value);
            row["Entail"] = DBHelper.WriteField(_entail);
            row["UICategoryName"] = DBHelper.WriteField(_uiCategoryName);
            // Unlike the other columns, the style field ID is written with
            // DBNullWhenReferenseTypeIsNull behaviour.
            row["AttributeStyleFieldID"] = DBHelper.WriteField(_attributeStyleFieldID, NullBehaviour.DBNullWhenReferenseTypeIsNull);
        }

        /// <summary>
        /// The version scope is opened before the updater and completed only after both the row
        /// update and base.Store have returned without throwing.
        /// </summary>
        public override void Store(DBObjectStoreOptions? storeOptions = null)
        {
            using TestCaseVersionChangeScope? versionScope = TestCaseVersionService.Track(Project, ObjectType, ObjectID);
            using (IAdoNetUpdater updater = Project.DataQuerier.CreateUpdater())
            {
                // The query selects by the current ID; CheckGetOrAddNewRow then supplies the row
                // that Store(DataRow) fills.
                updater.Open(new DataCacheInformation("Attributes"), $"SELECT * FROM [Attributes] WHERE [ID]={ID}", Project.DataQuerier.CreateParameterCollection());
                DataRow row = updater.CheckGetOrAddNewRow();
                Store(row);
                // _id is passed by reference so that the ID assigned to a newly inserted row is
                // written back into this object before base.Store runs.
                updater.Update(ref _id, "Attributes");
            }
            base.Store(storeOptions);
            versionScope?.Complete();
        }

        #region Nested type: DummyParent

        private class DummyParent(Attribute attribute) : IAttributeAware
        {
            void IAttributeAware.DeleteAllAttributes()
            {
                // Removes every attribute of the owner, including the attribute this wrapper was
                // built from.
                attribute.Project.AttributeManager.DeleteAllAttributes(this);
            }

            int IAttributeAware.ID => attribute.ObjectID;
            string? IAttributeAware.Type => attribute.ObjectType;
            public Project Project => attribute.Project;

            /// <summary>
            /// The hash is the owner's, derived from ObjectID and ObjectType, not the attribute's own Hash.
            /// </summary>
            public int Hash => attribute.ObjectHash;

            public Attribute? GetAttribute(string attributeName, bool inheritedToo)
            {
                return Project.AttributeManager.GetAttribute(this, attributeName, inheritedToo);
            }

            public Attribute? GetAttribute(string attributeName, AttributeStyleField? field)
            {
                return Project.AttributeManager.GetAttribute(this, attributeName, field);
            }

            public Attribute? GetAttribute(AttributeStyleField? field)
            {
                return attribute.Project.AttributeManager.GetAttribute(this, field);
            }

            AttributeStyle? IAttributeAware.DefaultAttributeStyleForChildElements { get => null; set => _ = value; }
            AttributeStyle? IAttributeAware.AlternativeDefaultAttributeStyleForChildElements { get => null; set => _ = value; }
            AttributeStyle? IAttributeAware.EffectiveDefaultAttributeStyleForThisElement => null;
            AttributeStyle? IAttributeAware.AlternativeEffectiveDefaultAttributeStyleForThisElement => null;
            void IAttributeAware.StoreDefaultAttributeStyleForChildElements() { }

            AttributeCollection IAttributeAware.Attributes
            {
                get => attribute.Project.AttributeManager.GetAttributesForObject(this);
            }

            AttributeCollection IAttributeAware.PromotedAttributes
            {
                get => attribute.Project.AttributeManager.GetPromotedAttributesForObject(this);
            }

            public AttributeCollection? PromotedAttributesDeep { get; private set; }

            /// <summary>
            /// Storage members forward to the attribute itself, not to the owner.
            /// </summary>
            bool IAttributeAware.CanStore => attribute.CanStore;
            void IAttributeAware.StoreIfEmpty(DBObjectStoreOptions? storeOptions) => attribute.StoreIfEmpty(storeOptions);
            /// <summary>
            /// Returns only the owner's direct attributes; with no parent and no children there is
            /// nothing further to add up.
            /// </summary>
            public AttributeCollection CumulatedEffectiveAttributes => ((IAttributeAware)this).Attributes;
            public IAttributeAware? ParentAttributeAware => null;
            public IAttributeAware[] ChildAttributeAwares => [];
        }

        #endregion Nested type: DummyParent
    }
}
