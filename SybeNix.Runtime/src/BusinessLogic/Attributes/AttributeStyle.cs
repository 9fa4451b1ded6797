/*
 * Persistent attribute style: a named, categorised database object with a description, stored in
 * the AttributeStyles table, whose fields are read from the project's AttributeManager. Load and
 * the DataRow overload of Store map four text columns to the private fields. The public Store
 * selects the row with this ID, fills it, writes it back, then runs the base store and flushes the
 * dynamic settings. The description is kept twice: as the text the user entered and as HTML, with
 * Markdown mode converting one into the other on set. CopyFrom, which Clone uses, copies the
 * fields and gives the copy its own settings object.
 */
using System;
using System.Data;
using System.Diagnostics;
using ZetaHtmlEditControl.Code.Html;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.Data;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Code.Sys;
using SybeNix.Runtime.Code.Sys.Properties;
using SybeNix.Runtime.Properties;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Common;
using AttributeMaterialization = SybeNix.Runtime.Code.BusinessLogic.Attributes.AttributeMaterialization;

namespace SybeNix.Runtime.Code.BusinessLogic.Attributes
{
    [DebuggerDisplay("Name = {_name}, ID = {ID}")]
    public class AttributeStyle :
            DBObjectBase,
            IDescriptionAware,
            ICloneable
    {
        #region Transient content
        /// <summary>
        /// Created on the first access to DynamicSettings. CopyFrom replaces it with a clone bound
        /// to the copy.
        /// </summary>
        private ISettingsArrayAccess _dynamicSettings;
        /// <summary>
        /// Created on the first access to AdvancedSettings. CopyFrom sets it to null, so the next
        /// access builds a new provider.
        /// </summary>
        private AdvancedSettingsPropertyGridProvider _advancedSettings;

        #endregion

        #region Variables
        private string _name;
        private string _uiCategoryName;
        private string _description;
        /// <summary>
        /// Holds the text as the user entered it, while _description holds the HTML that is shown.
        /// The two differ only in Markdown mode.
        /// </summary>
        private string _descriptionRaw;
        #endregion
        #region Constants
        public override string TableName => "AttributeStyles";
        public override string ShortTableName => "AS";
        public override string UserReadableObjectType => Resources.SR_AttributeStyle_UserReadableObjectType_AttributeStyle;

        #endregion
        #region Calculated variables
        /// <summary>
        /// Built with the Global settings mode. Store casts this value to PersistentDynamicSettings
        /// to flush it, so it must stay that type.
        /// </summary>
        public ISettingsArrayAccess DynamicSettings => _dynamicSettings ??= new PersistentDynamicSettings(Project, this, true, PersistentDynamicSettings.SettingsModes.Global);

        /// <summary>
        /// Not cached: every access asks the AttributeManager again. The two properties below work
        /// the same way.
        /// </summary>
        public AttributeStyleFieldCollection Fields => Project.AttributeManager.GetAttributeStyleFields(this);

        public AttributeStyleFieldCollection PromotedFields => Project.AttributeManager.GetPromotedAttributeStyleFields(this);
        public AttributeStyleFieldCollection ListDisplayableFields => Project.AttributeManager.GetListDisplayableAttributeStyleFields(this);

        #endregion
        #region Interface IDBObject implementation - plus other virtual methods
        /// <summary> Returns the relative folder path component for ZetaHtmlEdit editor inline images associated with this <see cref="DBObjectBase"/>-derived instance. </summary>
        protected internal override string RelativeHtmlEditorInlineImagesFolderPath => "AttributeStyle";
        public string Name { get => _name; set => _name = value; }
        /// <summary>
        /// An empty stored category reads as Attribute.DefaultUICategoryName, but the field itself
        /// stays empty, so Store writes the empty value and not the default.
        /// </summary>
        public string UICategoryName { get => !string.IsNullOrEmpty(_uiCategoryName) ? _uiCategoryName: Attribute.DefaultUICategoryName; set => _uiCategoryName = value; }
        
        public AdvancedSettingsPropertyGridProvider AdvancedSettings => _advancedSettings ??= new AdvancedSettingsPropertyGridProvider(this);
        
        /// <summary>
        /// Passes Leave, the mode in which AttributeRenderer.ExpandAttributes returns text
        /// unchanged.
        /// </summary>
        public object Clone()
        {
            var clone = new AttributeStyle();
            clone.CopyFrom(this, AttributeMaterialization.Leave);
            return clone;
        }
        public string PlainTextDescription => GetPlainTextDescription(ImageExpandMode.EditorRelativeAbsolutePath);

        public string GetDescription(ImageExpandMode expandImagePaths)
        {
            // Image placeholders are expanded only on read, according to the mode. The stored
            // field keeps the placeholders.
            return ExpandImageFolderPathPlaceHolders(_description, expandImagePaths);
        }

        public string GetDescriptionRaw(ImageExpandMode expandImagePaths)
        {
            return ExpandImageFolderPathPlaceHolders(_descriptionRaw, expandImagePaths);
        }

        public bool IsDescriptionEmpty => SybeNixHtmlHelper.IsHtmlEmpty(_description);

        /// <summary>
        /// The setter writes only the HTML field and leaves _descriptionRaw as it was. In Markdown
        /// mode, DescriptionRaw can then return older raw text that no longer matches this HTML.
        /// </summary>
        public string Description { get => GetDescription(ImageExpandMode.EditorRelativeAbsolutePath); set => _description = value; }

        /// <summary>The original description text as entered by the user (without HTML conversion), defaults to <see cref="Description"/>.</summary>
        public string DescriptionRaw
        {
            get
            {
                // Outside Markdown mode the raw field is ignored and the HTML description is
                // returned.
                if (Project.Settings.TextEditorMode != TextEditorMode.Markdown)
                {
                    return Description;
                }

                var raw = GetDescriptionRaw(ImageExpandMode.EditorRelativeAbsolutePath);
                // In Markdown mode with no stored raw text, for example after only Description was
                // set, this falls back to the HTML description.
                return string.IsNullOrEmpty(raw) ? Description : raw;
            }
            set
            {
                // Both fields are written. In Markdown mode _description gets the converted HTML;
                // otherwise it gets the same text as the raw field.
                _descriptionRaw = value;
                _description = Project.Settings.TextEditorMode == TextEditorMode.Markdown
                    ? MarkdownToHtmlConverter.Convert(value)
                    : value;
            }
        }

        public string GetPlainTextDescription(ImageExpandMode expandImagePaths)
        {
            // expandImagePaths is unused here, as the HTML is cleaned up into plain text anyway.
            return SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(Description));
        }
        public string EffectiveInheritedDescription => GetEffectiveInheritedDescription(ImageExpandMode.EditorRelativeAbsolutePath);

        public string GetEffectiveInheritedDescription(ImageExpandMode expandImagePaths)
        {
            return DescriptionAndAttachmentInheritanceHelper.GetEffectiveInheritedDescription(this, expandImagePaths);
        }

        public bool IsEffectiveInheritedDescriptionEmpty => SybeNixHtmlHelper.IsHtmlEmpty(EffectiveInheritedDescription);

        public override void AddToPropertyGrid(ExtendedPropertyTable grid)
        {
            base.AddToPropertyGrid(grid);

            // Adds only the name to what the base class puts in the grid.
            grid[Resources.SR_Project_AddToPropertyGrid_Name] = _name;
        }

        public override void Load(DataRow row)
        {
            base.Load(row);

            // These column names must match the ones the DataRow overload of Store writes, or
            // values are lost on a round trip.
            DBHelper.ReadField(out _name, row["Name"]);
            DBHelper.ReadField(out _description, row["Description"]);
            DBHelper.ReadField(out _descriptionRaw, row["DescriptionRaw"]);
            DBHelper.ReadField(out _uiCategoryName, row["UICategoryName"]);
        }

        protected internal override void Store(DataRow row, DBObjectStoreOptions storeOptions = null)
        {
            base.Store(row, storeOptions);

            row["Name"] = DBHelper.WriteField(_name);
            row["Description"] = DBHelper.WriteField(_description);
            row["DescriptionRaw"] = DBHelper.WriteField(_descriptionRaw);
            row["UICategoryName"] = DBHelper.WriteField(_uiCategoryName);
        }

        public override void Delete()
        {
            // Removes this style's own row by ID before base.Delete runs.
            Project.DataQuerier.ExecuteNonQuery($"DELETE FROM [AttributeStyles] WHERE [ID]={ID}",
                new DataCacheInformation("AttributeStyles"));

            base.Delete();
        }

        public override void Store(DBObjectStoreOptions storeOptions = null)
        {
            using (var updater = Project.DataQuerier.CreateUpdater())
            {
                updater.Open(new DataCacheInformation("AttributeStyles"),
                    $"SELECT * FROM [AttributeStyles] WHERE [ID]={ID}", Project.DataQuerier.CreateParameterCollection());
                // Yields the row that the DataRow overload of Store fills on the next line.
                var row = updater.CheckGetOrAddNewRow();
                Store(row);
                // _id is passed by ref, which lets the update write an ID back to this object.
                updater.Update(ref _id, "AttributeStyles");
            }
            // The base store runs only after the table row is written. Reading DynamicSettings for
            // the flush creates the settings object if it was never accessed.
            base.Store(storeOptions);
            ((PersistentDynamicSettings)DynamicSettings).Flush();
        }

        public override void CopyFrom(DBObjectBase source, AttributeMaterialization attributeMaterialization)
        {
            base.CopyFrom(source, attributeMaterialization);

            // base.CopyFrom runs first. The cast throws InvalidCastException if the source is not
            // an AttributeStyle.
            var typedSource = (AttributeStyle)source;
            _name = typedSource._name;
            _uiCategoryName = typedSource._uiCategoryName;
            _description = typedSource._description;
            _descriptionRaw = typedSource._descriptionRaw;
            // The copy gets its own clone of the source's settings object, not a shared one.
            _dynamicSettings = (typedSource._dynamicSettings as PersistentDynamicSettings)?.Clone(Project, this);

            // The old provider is dropped, so AdvancedSettings builds a new one on next use.
            _advancedSettings = null;
        }

        public override void Reload()
        {
            // An empty object is never reloaded. If no row comes back for the ID, the current
            // field values are kept.
            if (!IsEmpty)
            {
                DataAccessProtector.Protect(Project, delegate
                {
                    var row = Project.AttributeManager.GetAttributeStyleByIDCore(ID);
                    if (row != null)
                    {
                        Load(row);
                    }
                });
            }
        }

        #endregion

        #region AdvancedSettingsPropertyGridProvider
        /// <summary>
        /// Exposes style settings for a property grid through localised category, name and
        /// description attributes. It reads and writes the owning style's DynamicSettings under the
        /// key "PromotionDisplayColumnCount".
        /// </summary>
        public class AdvancedSettingsPropertyGridProvider
        {
            #region private constructor
            private readonly AttributeStyle _style;

            internal AdvancedSettingsPropertyGridProvider(AttributeStyle style)
            {
                _style = style;
            }
            #endregion

            #region Basic properties
            /// <summary>
            /// Column count for promotion property grid
            /// </summary>
            [LocalizableCategory("SR_Basic_Category", typeof(Resources)),
             LocalizableDisplayName("SR_PromotionDisplayColumnCount_DisplayName", typeof(Resources)),
             LocalizableDescription("SR_PromotionDisplayColumnCount_Description", typeof(Resources))]
            [System.ComponentModel.DefaultValue(2)]
            public int PromotionDisplayColumnCount
            {
                get
                {
                    // The value handed to ConvertHelper with 2 as its fallback is read as 2 when
                    // no setting exists yet. Zero or negative values read as 1, so a stored -3
                    // yields 1. The setter stores any value unchanged.
                    var value = ConvertHelper.ToInt32(_style.DynamicSettings["PromotionDisplayColumnCount"], 2);
                    if (value <= 0)
                    {
                        return 1;
                    }
                    return value;
                }
                set { _style.DynamicSettings["PromotionDisplayColumnCount"] = value; }
            }
            #endregion
        }
        #endregion
    }
}
