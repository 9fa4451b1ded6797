/*
 * Models quick-test styles and their fields as database-backed objects, together with the
 * property-grid providers that describe how each field's value is edited, converted and shown.
 * QuickStyle and QuickStyleField each map to one table row: Load copies a DataRow into private
 * fields, and the protected Store(DataRow) copies them back. The public Store opens an updater on
 * the row by ID, writes it, runs the base store and then flushes the lazily created dynamic
 * settings. Field values pass through FieldInfo, a provider chosen by field type, whose
 * FormatValue gives display text and whose ConvertValue gives a typed value. Options of a
 * provider, such as drop-down items or numeric limits, live in the owning object's
 * DynamicSettings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Tools;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessObjects.Attributes;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using SybeNix.Runtime.Code.BusinessObjects.Quicks.Styles.StyleFieldPropertyGridProviders;
using SybeNix.Runtime.Code.BusinessObjects.Sys;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Code.Sys.Properties;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessObjects.Quicks.Styles
{
    /// <summary>
    /// A style that defines the fields of a quick test entry.
    /// </summary>
    [DebuggerDisplay("Name = {_name}, ID = {ID}")]
    public class QuickStyle : DBObjectBase, IDescriptionAware, ICloneable
    {
        /// <summary>
        /// Created on first use of AdvancedSettings, and cleared by CopyFrom so that the next
        /// access builds one around this instance.
        /// </summary>
        private AdvancedSettingsPropertyGridProvider _advancedSettings;
        private string _description;
        /// <summary>
        /// Created on first use of DynamicSettings; Store casts it back to
        /// PersistentDynamicSettings to flush it.
        /// </summary>
        private ISettingsArrayAccess _dynamicSettings;
        private string _name;
        /// <summary>
        /// Holds the raw stored value, which may be null or empty; the UICategoryName getter
        /// applies the fallback.
        /// </summary>
        private string _uiCategoryName;

        public override string TableName
        {
            get { return "QuickStyles"; }
        }

        public override string ShortTableName
        {
            get { return "QS"; }
        }

        public override string UserReadableObjectType
        {
            get { return Resources.QuickStyle_UserReadableObjectType; }
        }

        /// <summary>
        /// Global-mode settings bound to this style and its project. Because the getter creates the
        /// object on demand, every call to Store creates one before flushing it.
        /// </summary>
        public ISettingsArrayAccess DynamicSettings
        {
            get
            {
                return _dynamicSettings ??
                       (_dynamicSettings =
                           new PersistentDynamicSettings(Project, this, true,
                               PersistentDynamicSettings.SettingsModes.Global));
            }
        }

        /// <summary>
        /// Asks the project's QuickManager on every access; nothing is cached here, so each read
        /// can return a new collection.
        /// </summary>
        public QuickStyleFieldCollection Fields
        {
            get { return Project.QuickManager.GetQuickStyleFields(this); }
        }

        public QuickStyleFieldCollection ListDisplayableFields
        {
            get { return Project.QuickManager.GetListDisplayableQuickStyleFields(this); }
        }

        protected internal override string RelativeHtmlEditorInlineImagesFolderPath
        {
            get { return "QuickStyle"; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// An empty or null stored name reads back as TestCaseQuickRow.DefaultUICategoryName. The
        /// setter and Store keep the raw value, so a style that has no name keeps none in its row
        /// and still shows the default.
        /// </summary>
        public string UICategoryName
        {
            get
            {
                if (!string.IsNullOrEmpty(_uiCategoryName))
                {
                    return _uiCategoryName;
                }
                return TestCaseQuickRow.DefaultUICategoryName;
            }
            set { _uiCategoryName = value; }
        }

        public AdvancedSettingsPropertyGridProvider AdvancedSettings
        {
            get
            {
                return _advancedSettings ??
                       (_advancedSettings = new AdvancedSettingsPropertyGridProvider(this));
            }
        }

        /// <summary>
        /// Builds a fresh instance and fills it through CopyFrom with
        /// AttributeMaterialization.Leave, so the copy takes the same fields CopyFrom copies.
        /// </summary>
        public object Clone()
        {
            var clone = new QuickStyle();
            clone.CopyFrom(this, AttributeMaterialization.Leave);
            return clone;
        }

        public string PlainTextDescription
        {
            get { return GetPlainTextDescription(true); }
        }

        /// <summary>
        /// Placeholders for the inline-image folder are expanded only when expandImagePaths is
        /// true; the raw HTML stays in _description.
        /// </summary>
        public string GetDescription(bool expandImagePaths)
        {
            return this.ExpandImageFolderPathPlaceHolders(_description, expandImagePaths);
        }

        public bool IsDescriptionEmpty
        {
            // Tests the raw stored HTML, not the expanded text that Description returns.
            get { return SybeNixHtmlHelper.IsHtmlEmpty(_description); }
        }

        /// <summary>
        /// The getter always returns the expanded form, while the setter stores its input
        /// unchanged.
        /// </summary>
        public string Description
        {
            get { return GetDescription(true); }
            set { _description = value; }
        }

        public string GetPlainTextDescription(bool expandImagePaths)
        {
            // Removes the HTML tags from the expanded Description first, then decodes the HTML
            // entities left in the remaining text.
            return SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(Description));
        }

        public string EffectiveInheritedDescription
        {
            get { return GetEffectiveInheritedDescription(true); }
        }

        /// <summary>
        /// The inherited description is worked out by the project's TestPlanManager, not by this
        /// object.
        /// </summary>
        public string GetEffectiveInheritedDescription(bool expandImagePaths)
        {
            return Project.TestPlanManager.GetEffectiveInheritedDescription(this, expandImagePaths);
        }

        public bool IsEffectiveInheritedDescriptionEmpty
        {
            get { return SybeNixHtmlHelper.IsHtmlEmpty(EffectiveInheritedDescription); }
        }

        public override void AddToPropertyGrid(ExtendedPropertyTable grid)
        {
            base.AddToPropertyGrid(grid);
            // The name is added after the base entries, under the localized Name caption.
            grid[Resources.SR_Project_AddToPropertyGrid_Name] = _name;
        }

        public override void Load(DataRow row)
        {
            base.Load(row);
            // The column names used here must match those in Store(DataRow) so that a stored row
            // reloads into the same field values.
            DBHelper.ReadField(out _name, row["Name"]);
            DBHelper.ReadField(out _description, row["Description"]);
            DBHelper.ReadField(out _uiCategoryName, row["UICategoryName"]);
        }

        protected internal override void Store(DataRow row)
        {
            base.Store(row);
            row["Name"] = DBHelper.WriteField(_name);
            row["Description"] = DBHelper.WriteField(_description);
            row["UICategoryName"] = DBHelper.WriteField(_uiCategoryName);
        }

        /// <summary>
        /// Removes the QuickStyles row by ID and tells the data cache that the QuickStyles table
        /// changed, and only then runs the base delete.
        /// </summary>
        public override void Delete()
        {
            Project.DataQuerier.ExecuteNonQuery(
                "DELETE FROM [QuickStyles] WHERE [ID]=@ID",
                Project.DataQuerier.CreateParameterCollection(
                    new DbParameter[]
                    {
                        ((IAdoNetParameterCreator)Project.DataQuerier).CreateParameter("@ID", ID)
                    }),
                new DataCacheInformation(new[] { "QuickStyles" }));
            base.Delete();
        }

        public override void Store()
        {
            // The updater is disposed when the block ends, even when Update throws.
            using (var updater = Project.DataQuerier.CreateUpdater())
            {
                updater.Open(
                    new DataCacheInformation(new[] { "QuickStyles" }),
                    "SELECT * FROM [QuickStyles] WHERE [ID]=@ID",
                    Project.DataQuerier.CreateParameterCollection(
                        new DbParameter[]
                        {
                            ((IAdoNetParameterCreator)Project.DataQuerier).CreateParameter("@ID", ID)
                        }));
                // Gets the row that the select by ID returned, or a new one if it returned none,
                // so one method both inserts and updates.
                var row = updater.CheckGetOrAddNewRow();
                Store(row);
                // Update takes _id by reference, so it can write an assigned ID into it.
                // base.Store and the settings flush run after this.
                updater.Update(ref _id, "QuickStyles");
            }
            base.Store();
            ((PersistentDynamicSettings)DynamicSettings).Flush();
        }

        /// <summary>
        /// Copies only the members of this class after the base copy. The cast throws
        /// InvalidCastException when source is not a QuickStyle.
        /// </summary>
        public override void CopyFrom(DBObjectBase source, AttributeMaterialization quickMaterialization)
        {
            base.CopyFrom(source, quickMaterialization);
            var style = (QuickStyle)source;
            _name = style._name;
            _uiCategoryName = style._uiCategoryName;
            _description = style._description;
            _dynamicSettings = style._dynamicSettings;
            _advancedSettings = null;
        }

        public override void Reload()
        {
            // An empty object has no row to read back, so it is left as it is.
            if (!IsEmpty)
            {
                Load(Project.QuickManager.GetQuickStyleByIDCore(ID));
            }
        }

        public QuickStyle()
        {
        }

        /// <summary>
        /// Advanced settings of a style, shown in a property grid.
        /// </summary>
        public class AdvancedSettingsPropertyGridProvider
        {
            private readonly QuickStyle _style;

            /// <summary>
            /// Internal, so instances are built only by QuickStyle.AdvancedSettings, which ties
            /// each one to its style.
            /// </summary>
            internal AdvancedSettingsPropertyGridProvider(QuickStyle style)
            {
                _style = style;
            }

            [TypeConverter(typeof(BooleanLocalizedConverter))]
            [DefaultValue(false)]
            [LocalizableDescription("SR_ShowHtmlPreviewDuringTesting_Description", typeof(Resources))]
            [LocalizableDisplayName("SR_ShowHtmlPreviewDuringTesting_DisplayName", typeof(Resources))]
            [LocalizableCategory("SR_Basic_Category", typeof(Resources))]
            public bool ShowHtmlPreviewDuringTesting
            {
                // Reads and writes the style's DynamicSettings under the key
                // ShowHtmlPreviewDuringTesting, so a change is saved when the style is next stored
                // and its settings are flushed.
                get { return ConvertHelper.ToBoolean(_style.DynamicSettings["ShowHtmlPreviewDuringTesting"]); }
                set { _style.DynamicSettings["ShowHtmlPreviewDuringTesting"] = value; }
            }
        }
    }

    public class QuickStyleCollection : DBObjectCollectionBase<QuickStyle>
    {
        public QuickStyleCollection()
        {
        }

        /// <summary>
        /// Sorts by ascending ID once, at construction; the empty constructor does no sorting.
        /// </summary>
        public QuickStyleCollection(IEnumerable<QuickStyle> collection)
            : base(collection)
        {
            Sort((a, b) => a.ID.CompareTo(b.ID));
        }
    }

    /// <summary>
    /// A single field of a quick style.
    /// </summary>
    [DebuggerDisplay("Name = {_name}, ID = {ID}, field type = {_fieldType}, order position = {_orderPosition}")]
    public class QuickStyleField : DBObjectBase, ICloneable, IOrderPosition
    {
        private ISettingsArrayAccess _dynamicSettings;
        /// <summary>
        /// The editing provider built by StyleFieldPropertyGridProviderFactory for this field. Only
        /// CopyFrom clears it, so after FieldType changes the cached provider stays the one built
        /// for the earlier type.
        /// </summary>
        private QuickStyleFieldPropertyGridProviderBase _fieldInfo;
        private QuickStyleFieldMainType _fieldMainType;
        private QuickStyleFieldType _fieldType;
        private string _name;
        private bool _isForInput;
        private int _orderPosition;
        /// <summary>
        /// Only the ID of the owning style is held; the QuickStyle getter looks the style up again
        /// on each access.
        /// </summary>
        private int _quickStyleID;

        public QuickStyle QuickStyle
        {
            get { return Project.QuickManager.GetQuickStyleByID(_quickStyleID); }
            // A null or empty style is stored as ID 0.
            set { _quickStyleID = DBObjectBase.IsNullOrEmpty(value) ? 0 : value.ID; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public QuickStyleFieldType FieldType
        {
            get { return _fieldType; }
            set { _fieldType = value; }
        }

        public bool IsForInput
        {
            get { return _isForInput; }
            set { _isForInput = value; }
        }

        public QuickStyleFieldMainType FieldMainType
        {
            get { return _fieldMainType; }
            set { _fieldMainType = value; }
        }

        public QuickStyleFieldPropertyGridProviderBase FieldInfo
        {
            get
            {
                // Built on first access from the field type in effect at that time.
                return _fieldInfo ??
                       (_fieldInfo = StyleFieldPropertyGridProviderFactory.CreateByFieldType(this));
            }
        }

        public ISettingsArrayAccess DynamicSettings
        {
            get
            {
                return _dynamicSettings ??
                       (_dynamicSettings =
                           new PersistentDynamicSettings(Project, this, true,
                               PersistentDynamicSettings.SettingsModes.Global));
            }
        }

        protected internal override string RelativeHtmlEditorInlineImagesFolderPath
        {
            get { return "QuickStyleField"; }
        }

        public override string TableName
        {
            get { return "QuickStyleFields"; }
        }

        public override string ShortTableName
        {
            get { return "QSF"; }
        }

        public override string UserReadableObjectType
        {
            get { return Resources.QuickStyleField_UserReadableObjectType; }
        }

        /// <summary>
        /// A new SelectableCombination is built around this field each time and its ToString gives
        /// the text.
        /// </summary>
        public string UserReadableFieldType
        {
            get { return new SelectableCombination(this).ToString(); }
        }

        public object Clone()
        {
            var clone = new QuickStyleField();
            clone.CopyFrom(this, AttributeMaterialization.Leave);
            return clone;
        }

        /// <summary>
        /// Writes only the OrderPosition column of this field's row, for reordering, and tells the
        /// cache that QuickStyleFields changed. The thread-pool, callback, mode and user-value
        /// arguments are not used in the body.
        /// </summary>
        void IOrderPosition.StoreOrderPosition(
            object threadPoolManager,
            object postExecuteCallback,
            AsynchronousMode asynchronousMode,
            object userValue)
        {
            var querier = Project.DataQuerier;
            const string sql = "UPDATE [QuickStyleFields]\r\n\t\t\t\tSET [OrderPosition]=@OrderPosition\r\n\t\t\t\tWHERE [ID]=@ID";
            var parameters = Project.DataQuerier.CreateParameterCollection(
                new DbParameter[]
                {
                    ((IAdoNetParameterCreator)Project.DataQuerier).CreateParameter("@OrderPosition", _orderPosition),
                    ((IAdoNetParameterCreator)Project.DataQuerier).CreateParameter("@ID", _id)
                });
            querier.ExecuteNonQuery(sql, parameters, new DataCacheInformation(new[] { "QuickStyleFields" }));
        }

        public int OrderPosition
        {
            get { return _orderPosition; }
            set { _orderPosition = value; }
        }

        public override void AddToPropertyGrid(ExtendedPropertyTable grid)
        {
            base.AddToPropertyGrid(grid);
            grid[Resources.SR_AddToPropertyGrid_OrderPosition] = _orderPosition;
        }

        public override void Load(DataRow row)
        {
            base.Load(row);
            DBHelper.ReadField(out _quickStyleID, row["QuickStyleID"]);
            DBHelper.ReadField(out _name, row["Name"]);
            DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);
            // When the column gives no value, FieldType falls back to TextBoxMultiLine and
            // FieldMainType to InputGeneric.
            DBHelper.ReadField(out _fieldType, row["FieldType"], QuickStyleFieldType.TextBoxMultiLine);
            DBHelper.ReadField(out _fieldMainType, row["FieldMainType"], QuickStyleFieldMainType.InputGeneric);
            DBHelper.ReadField(out _isForInput, row["IsForInput"], _fieldMainType == QuickStyleFieldMainType.InputGeneric);
            _isForInput = _fieldMainType == QuickStyleFieldMainType.InputGeneric;
        }

        protected internal override void Store(DataRow row)
        {
            base.Store(row);
            // The flag is derived from the main type again before it is written, so the IsForInput
            // column is true exactly when FieldMainType is InputGeneric.
            _isForInput = _fieldMainType == QuickStyleFieldMainType.InputGeneric;
            row["QuickStyleID"] = DBHelper.WriteField(_quickStyleID);
            row["Name"] = DBHelper.WriteField(_name);
            row["OrderPosition"] = DBHelper.WriteField(_orderPosition);
            row["IsForInput"] = DBHelper.WriteField(_isForInput);
            // Enums are stored by name; a FieldType of TextBoxMultiLine is written as the text
            // "TextBoxMultiLine".
            row["FieldType"] = DBHelper.WriteField(_fieldType.ToString());
            row["FieldMainType"] = DBHelper.WriteField(_fieldMainType.ToString());
        }

        /// <summary>
        /// Same order as QuickStyle.Delete: the row delete and cache notice come first, then the
        /// base delete.
        /// </summary>
        public override void Delete()
        {
            Project.DataQuerier.ExecuteNonQuery(
                "DELETE FROM [QuickStyleFields] WHERE [ID]=@ID",
                Project.DataQuerier.CreateParameterCollection(
                    new DbParameter[]
                    {
                        ((IAdoNetParameterCreator)Project.DataQuerier).CreateParameter("@ID", ID)
                    }),
                new DataCacheInformation(new[] { "QuickStyleFields" }));
            base.Delete();
        }

        /// <summary>
        /// Same sequence as QuickStyle.Store, but on QuickStyleFields; Update may set _id for a new
        /// row before the settings flush.
        /// </summary>
        public override void Store()
        {
            using (var updater = Project.DataQuerier.CreateUpdater())
            {
                updater.Open(
                    new DataCacheInformation(new[] { "QuickStyleFields" }),
                    "SELECT * FROM [QuickStyleFields] WHERE [ID]=@ID",
                    Project.DataQuerier.CreateParameterCollection(
                        new DbParameter[]
                        {
                            ((IAdoNetParameterCreator)Project.DataQuerier).CreateParameter("@ID", ID)
                        }));
                var row = updater.CheckGetOrAddNewRow();
                Store(row);
                updater.Update(ref _id, "QuickStyleFields");
            }
            base.Store();
            ((PersistentDynamicSettings)DynamicSettings).Flush();
        }

        public override void CopyFrom(DBObjectBase source, AttributeMaterialization quickMaterialization)
        {
            base.CopyFrom(source, quickMaterialization);
            // Throws InvalidCastException when source is not a QuickStyleField.
            var field = (QuickStyleField)source;
            _quickStyleID = field._quickStyleID;
            _isForInput = field._isForInput;
            _fieldType = field._fieldType;
            _fieldMainType = field._fieldMainType;
            _name = field._name;
            _orderPosition = field._orderPosition;
            // Cleared so that the next access to FieldInfo builds a provider around this instance.
            _fieldInfo = null;
            _dynamicSettings = field._dynamicSettings;
        }

        public string FormatValue(string value)
        {
            return FieldInfo.FormatValue(value);
        }

        public object ConvertValue(string value)
        {
            return FieldInfo.ConvertValue(value);
        }

        /// <summary>
        /// With convert true the result is the provider's typed value, for example a bool for a
        /// check box. With false it is the display string, for example the localized True text.
        /// </summary>
        public object ConvertOrFormatValue(string value, bool convert)
        {
            if (!convert)
            {
                return FormatValue(value);
            }
            return ConvertValue(value);
        }

        public QuickStyleField()
        {
        }
    }

    public class QuickStyleFieldCollection : DBObjectCollectionBase<QuickStyleField>
    {
        private readonly QuickStyle _owner;

        public QuickStyleFieldCollection()
        {
        }

        public QuickStyleFieldCollection(IEnumerable<QuickStyleField> collection)
            : base(collection)
        {
            // Sorts by OrderPosition ascending at construction, so enumeration follows the stored
            // field order.
            base.Sort((a, b) => a.OrderPosition.CompareTo(b.OrderPosition));
        }

        /// <summary>
        /// Same sorting as the constructor above, and also records the owning style, which stays
        /// null with the other constructors.
        /// </summary>
        public QuickStyleFieldCollection(QuickStyle owner, IEnumerable<QuickStyleField> collection)
            : base(collection)
        {
            _owner = owner;
            base.Sort((a, b) => a.OrderPosition.CompareTo(b.OrderPosition));
        }

        public QuickStyle Owner
        {
            get { return _owner; }
        }

        public QuickStyleField GetQuickStyleFieldByName(string name)
        {
            // The name match ignores case under the invariant culture, so "Result" finds a field
            // named "RESULT". When several fields match, the first in OrderPosition order wins;
            // with no match the result is null.
            return this.FirstOrDefault(
                field => string.Equals(field.Name, name, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}

namespace SybeNix.Runtime.Code.BusinessObjects.Quicks.Styles.StyleFieldPropertyGridProviders
{
    /// <summary>
    /// Check-box editor for a generic field: its values are booleans, shown as the localized True
    /// and False texts.
    /// </summary>
    public class QuickStyleFieldPropertyGridProviderGenericCheckBox : QuickStyleFieldPropertyGridProviderGenericBase
    {
        public QuickStyleFieldPropertyGridProviderGenericCheckBox(QuickStyleField associatedStyleField)
            : base(associatedStyleField)
        {
        }

        [LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
        [DefaultValue("")]
        [LocalizableDisplayName("SR_LabelText_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_LabelText_Description", typeof(Resources))]
        public string LabelText
        {
            // The label is kept in the field's DynamicSettings under LabelText and is saved when
            // the field is stored.
            get { return ConvertHelper.ToString(AssociatedStyleField.DynamicSettings["LabelText"]); }
            set { AssociatedStyleField.DynamicSettings["LabelText"] = value; }
        }

        /// <summary>
        /// Unset check boxes count as false.
        /// </summary>
        public override object NullValue
        {
            get { return false; }
        }

        /// <summary>
        /// The NetType property is hidden from the property grid, designer serialization and the
        /// editor's member list; the other providers hide it the same way.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public override Type NetType
        {
            get { return typeof(bool); }
        }

        /// <summary>
        /// Parses the stored text to a boolean, then picks the matching localized resource string.
        /// </summary>
        public override string FormatValue(string value)
        {
            if (!ConvertHelper.ToBoolean(value))
            {
                return Resources.SR_BooleanLocalizedConverter_False;
            }
            return Resources.SR_BooleanLocalizedConverter_True;
        }

        public override object ConvertValue(string value)
        {
            return ConvertHelper.ToBoolean(value);
        }
    }

    /// <summary>
    /// Date editor: its values are DateTime, and its NullValue is default(DateTime), which equals
    /// DateTime.MinValue.
    /// </summary>
    public class QuickStyleFieldPropertyGridProviderGenericDatePicker : QuickStyleFieldPropertyGridProviderGenericBase
    {
        public QuickStyleFieldPropertyGridProviderGenericDatePicker(QuickStyleField associatedStyleField)
            : base(associatedStyleField)
        {
        }

        public override object NullValue
        {
            get { return default(DateTime); }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Type NetType
        {
            get { return typeof(DateTime); }
        }

        public override string FormatValue(string value)
        {
            var date = ConvertHelper.ToDateTime(value);
            // Dates at or beyond either bound of DateTime are shown as empty text, so a MinValue
            // from an unset field displays blank. Any other date uses the current culture's short
            // date pattern "d".
            if (!(date <= DateTime.MinValue) && !(date >= DateTime.MaxValue))
            {
                return date.ToString("d");
            }
            return string.Empty;
        }

        public override object ConvertValue(string value)
        {
            return ConvertHelper.ToDateTime(value);
        }
    }

    /// <summary>
    /// Drop-down editor whose values are plain strings; the allowed items are kept as one joined
    /// string in the field's settings.
    /// </summary>
    public class QuickStyleFieldPropertyGridProviderGenericDropDownList : QuickStyleFieldPropertyGridProviderGenericBase
    {
        public QuickStyleFieldPropertyGridProviderGenericDropDownList(QuickStyleField associatedStyleField)
            : base(associatedStyleField)
        {
        }

        [LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_DropDownItems_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_DropDownItems_Description", typeof(Resources))]
        public string[] DropDownItems
        {
            get
            {
                // A missing setting is read as an empty string. Splitting on "##--##" keeps empty
                // entries, so "A##--##B" gives ["A","B"] and an empty setting gives one empty
                // item.
                return ConvertHelper.ToString(AssociatedStyleField.DynamicSettings["DropDownItems"], string.Empty)
                    .Split(new[] { "##--##" }, StringSplitOptions.None);
            }
            set
            {
                // A null or empty array is stored as an empty string, which reads back as one
                // empty item rather than no items.
                var joined = value == null || value.Length <= 0 ? string.Empty : string.Join("##--##", value);
                AssociatedStyleField.DynamicSettings["DropDownItems"] = joined;
            }
        }

        public override object NullValue
        {
            get { return null; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override Type NetType
        {
            get { return typeof(string); }
        }

        public override object ConvertValue(string value)
        {
            return ConvertHelper.ToString(value);
        }
    }

    /// <summary>
    /// Hyperlink editor with string values; it keeps its label and its link target as two separate
    /// settings of the field.
    /// </summary>
    public class QuickStyleFieldPropertyGridProviderGenericEditableHyperLink : QuickStyleFieldPropertyGridProviderGenericBase
    {
        public QuickStyleFieldPropertyGridProviderGenericEditableHyperLink(QuickStyleField associatedStyleField)
            : base(associatedStyleField)
        {
        }

        public override object NullValue
        {
            get { return null; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override Type NetType
        {
            get { return typeof(string); }
        }

        public override object ConvertValue(string value)
        {
            return ConvertHelper.ToString(value);
        }

        [LocalizableDisplayName("SR_LabelText_DisplayName", typeof(Resources))]
        [LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
        [LocalizableDescription("SR_LabelText_Description", typeof(Resources))]
        [DefaultValue("")]
        public string LabelText
        {
            get { return ConvertHelper.ToString(AssociatedStyleField.DynamicSettings["LabelText"]); }
            set { AssociatedStyleField.DynamicSettings["LabelText"] = value; }
        }

        [DefaultValue("")]
        [LocalizableDescription("SR_Url_Description", typeof(Resources))]
        [LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_Url_DisplayName", typeof(Resources))]
        public string Url
        {
            // Kept under the Url key of the field's DynamicSettings, apart from the LabelText key.
            get { return ConvertHelper.ToString(AssociatedStyleField.DynamicSettings["Url"]); }
            set { AssociatedStyleField.DynamicSettings["Url"] = value; }
        }
    }

    /// <summary>
    /// Integer up-down editor; its values are Int32, and an unset value counts as 0.
    /// </summary>
    public class QuickStyleFieldPropertyGridProviderGenericNumericIntegerUpDown : QuickStyleFieldPropertyGridProviderGenericBase
    {
        public QuickStyleFieldPropertyGridProviderGenericNumericIntegerUpDown(QuickStyleField associatedStyleField)
            : base(associatedStyleField)
        {
        }

        public override object NullValue
        {
            get { return 0; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public override Type NetType
        {
            get { return typeof(int); }
        }

        public override object ConvertValue(string value)
        {
            return ConvertHelper.ToInt32(value);
        }

        [LocalizableDisplayName("SR_MinValue_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_MinValue_Description", typeof(Resources))]
        [DefaultValue(0)]
        [LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
        public int MinValue
        {
            // A missing setting falls back to 0, which matches the declared DefaultValue.
            get { return ConvertHelper.ToInt32(AssociatedStyleField.DynamicSettings["MinValue"], 0); }
            set { AssociatedStyleField.DynamicSettings["MinValue"] = value; }
        }

        [LocalizableDisplayName("SR_MaxValue_DisplayName", typeof(Resources))]
        [DefaultValue(100)]
        [LocalizableDescription("SR_MaxValue_Description", typeof(Resources))]
        [LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
        public int MaxValue
        {
            // A missing setting falls back to 100, which matches the declared DefaultValue.
            // Nothing here compares MaxValue with MinValue.
            get { return ConvertHelper.ToInt32(AssociatedStyleField.DynamicSettings["MaxValue"], 100); }
            set { AssociatedStyleField.DynamicSettings["MaxValue"] = value; }
        }
    }

    /// <summary>
    /// Multi-line text editor. It is the provider that matches TextBoxMultiLine, the type
    /// QuickStyleField.Load falls back to.
    /// </summary>
    public class QuickStyleFieldPropertyGridProviderGenericTextBoxMultiLine : QuickStyleFieldPropertyGridProviderGenericBase
    {
        public QuickStyleFieldPropertyGridProviderGenericTextBoxMultiLine(QuickStyleField associatedStyleField)
            : base(associatedStyleField)
        {
        }

        public override object NullValue
        {
            get { return null; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override Type NetType
        {
            get { return typeof(string); }
        }

        /// <summary>
        /// Overridden only to make the base line height browsable in the property grid for this
        /// editor; reading and writing still go to the base.
        /// </summary>
        [Browsable(true)]
        public override int HeightInLines
        {
            get { return base.HeightInLines; }
            set { base.HeightInLines = value; }
        }

        public override object ConvertValue(string value)
        {
            return ConvertHelper.ToString(value);
        }

        /// <summary>
        /// Multi-line text is shown exactly as stored, with no conversion.
        /// </summary>
        public override string FormatValue(string value)
        {
            return value;
        }
    }
}
