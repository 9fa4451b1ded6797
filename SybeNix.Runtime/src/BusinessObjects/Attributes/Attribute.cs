namespace SybeNix.Runtime.Code.BusinessObjects.Attributes
{
    using System;
    using System.Data;
    using System.Diagnostics;
    using Base;
    using Helper;
    using Properties;
    using StyleFieldTypeInfos;
    using Sys;
    using Code.Sys.Properties;
    using Ralvenor.VoyagerLibrary.Data;
    using Ralvenor.VoyagerLibrary.Data.Base;
    using Ralvenor.VoyagerLibrary.Data.Caching;

    /// <summary>
    /// Represents an attribute.
    /// </summary>
    [DebuggerDisplay("Name = {_name}, value = {_value}, ID = {ID}, object ID = {_objectID}, object type = {_objectType}")]
    public class Attribute : DBObjectBase, ICloneable
    {
        #region FIELDS

        private int _attributeStyleFieldID;

        private bool _entail;

        private string _name;

        private int _objectID;

        private string _objectType;

        private string _uiCategoryName;

        private string _value;

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Gets a user readable representation of this object.
        /// </summary>
        /// <value>User readable object type string.</value>
        public override String UserReadableObjectType
        {
            get { return Resources.SR_Attribute_UserReadableObjectType_Attribute; }
        }

        /// <summary>
        /// Gets/sets the ID of the parent object (e. g. a test plan or a test case) this attribute belongs to.
        /// </summary>
        public Int32 ObjectID
        {
            get { return _objectID; }
            set { _objectID = value; }
        }

        /// <summary>
        /// Gets/sets the "type string" of the parent object (e. g. "TestPlan", "TestCase" or "TestExecution") this case belongs to.
        /// </summary>
        public String ObjectType
        {
            get { return _objectType; }
            set { _objectType = value; }
        }

        /// <summary>
        /// Sets the object this attribute belongs to.
        /// </summary>
        public IAttributeAware Object
        {
            set
            {
                if (value == null)
                {
                    _objectID = 0;
                    _objectType = null;
                }
                else
                {
                    _objectID = value.ID;
                    _objectType = value.Type;
                }
            }
        }

        /// <summary>
        /// Returns a hash that identifies the object associated with this attribute, calculated from
        /// the object ID and the object type.
        /// </summary>
        public Int32 ObjectHash
        {
            // Equal ObjectID and ObjectType always give the same hash, which lets attributes be
            // grouped by their owner without loading it.
            get { return CalculateHash(ObjectID, ObjectType); }
        }

        /// <summary>
        /// Gets/sets the object this instance belongs to.
        /// </summary>
        public IAttributeAware Parent
        {
            // Like Attachment.Parent, this builds a new wrapper around ObjectID and ObjectType on
            // every read.
            get { return new DummyParent(this); }

            set
            {
                if (value == null)
                {
                    _objectID = 0;
                    _objectType = null;
                }
                else
                {
                    _objectID = value.ID;
                    _objectType = value.Type;
                }
            }
        }

        /// <summary>
        /// Gets the default UI category name.
        /// </summary>
        /// <value>The UI category name.</value>
        public static string DefaultUICategoryName
        {
            get { return Resources.SR_User_DefaultUICategoryName_Standard; }
        }

        /// <summary>
        /// Returns the relative HTML editor inline images folder path.
        /// </summary>
        /// <value>The relative HTML editor inline images folder path.</value>
        protected internal override string RelativeHtmlEditorInlineImagesFolderPath
        {
            get { return "Attribute"; }
        }

        /// <summary>
        /// Gets the name of the database table associated with this object. Each derived class must override this property.
        /// </summary>
        /// <value>Name of the database table.</value>
        public override String TableName
        {
            get { return "Attributes"; }
        }

        /// <summary>
        /// Gets the abbreviatory name of the database table associated with this object.
        /// Each derived class must override this property.
        /// </summary>
        /// <value>Name of the short database table.</value>
        public override String ShortTableName
        {
            get { return "A"; }
        }

        /// <summary>
        /// Gets/sets the name of this <b>Attribute</b>.
        /// </summary>
        /// <value>The name.</value>
        public String Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Gets/sets the (raw) value of this <b>Attribute</b>.
        /// </summary>
        /// <value>The value.</value>
        public String Value
        {
            get { return _value; }
            set { _value = value; }
        }

        /// <summary>
        /// Gets the formatted value, if the field is `TextBoxSingleLine` this would return a formatted single line. Multiline
        /// values aren't supported (for now).
        /// </summary>
        public string ValueFormatted
        {
            get
            {
                // We don't accept anything with spaces or "empty" values. 
                if (String.IsNullOrEmpty(_value) || (_value.Trim().Length <= 0))
                    return String.Empty;
                AttributeStyleField asf = AttributeStyleField;
                // Falls back to the raw value when there is no usable style field.
                if (IsNullOrEmpty(asf))
                    return Value;
                return asf.FormatValue(_value);
            }
        }

        /// <summary>
        /// Gets/sets a value indicating whether this attribute should be copied when copying a project or rather
        /// a specific <see cref="ITopLevelProjectObject"/>.
        /// </summary>
        public Boolean Entail
        {
            get { return _entail; }
            set { _entail = value; }
        }

        /// <summary>
        /// Gets/sets the attribute style field. If no attribute style field is found, the default attribute style field
        /// of the attribute manager is returned.
        /// </summary>
        /// <value>The attribute style field.</value>
        public AttributeStyleField AttributeStyleField
        {
            get
            {
                // Unknown IDs, including 0, fall back to the manager's default field, so this
                // getter does not return null unless that default is null.
                AttributeStyleField asf = Project.AttributeManager.GetAttributeStyleFieldByID(_attributeStyleFieldID);
                if (asf == null)
                    return Project.AttributeManager.DefaultAttributeStyleField;
                return asf;
            }
            set
            {
                if (IsNullOrEmpty(value))
                {
                    _attributeStyleFieldID = 0;
                }
                else
                {
                    _attributeStyleFieldID = value.ID;
                    // A default name is taken from the field's label only on an empty object
                    // without a name, so later assignments never overwrite a name.
                    if (IsEmpty && String.IsNullOrEmpty(_name))
                    {
                        _name = AttributeStyleFieldTypeInfoBase.CheckRemoveColon(value.FieldInfo.PromotionTextLabelIntelli);
                    }
                }
            }
        }

        /// <summary>
        /// Gets/sets the attribute style (if any). This method first gets this attribute's attribute style field and when
        /// having such a field, it returns the attribute style of the field. If the attribute style field is null so
        /// the attribute style is null.
        /// </summary>
        public AttributeStyle AttributeStyle
        {
            get
            {
                AttributeStyleField asf = AttributeStyleField;
                if (IsNullOrEmpty(asf))
                    return null;
                return asf.AttributeStyle;
            }
        }

        /// <summary>
        /// Gets the name of the UI category for this attribute. If the name is null, a default name is being generated (and
        /// returned), which is the same for all attributes that haven't been set explicitly.
        /// </summary>
        /// <value>Name of the UI category.</value>
        public string UICategoryName
        {
            get
            {
                if (!String.IsNullOrEmpty(_uiCategoryName))
                    return _uiCategoryName;
                return DefaultUICategoryName;
            }

            set { _uiCategoryName = value; }
        }

        /// <summary>
        /// Gets the attribute style field ID.
        /// </summary>
        /// <value>The attribute style field ID.</value>
        public Decimal AttributeStyleFieldID
        {
            get { return _attributeStyleFieldID; }
        }

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        public Attribute()
        {
        }

        #endregion

        #region METHODS

        /// <summary>
        /// Needed for copying an attribute.
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            Attribute clone = new Attribute();
            clone.CopyFrom(this, AttributeMaterialization.Leave);
            return clone;
        }

        public override void AddToPropertyGrid(ExtendedPropertyTable grid)
        {
            base.AddToPropertyGrid(grid);
            grid[Resources.SR_Attribute_AddToPropertyGrid_ObjectID] = _objectID;
            grid[Resources.SR_Attribute_AddToPropertyGrid_ObjectType] = _objectType;
            grid[Resources.SR_Attribute_AddToPropertyGrid_AttributeStyleFieldID] = _attributeStyleFieldID;
        }

        /// <summary>
        /// Loads the content of this object from the specified DataRow.
        /// </summary>
        /// <param name="row">Row to load object from.</param>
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
        /// Stores the content of this object to the specified DataRow.
        /// </summary>
        /// <param name="row">Row.</param>
        protected internal override void Store(DataRow row)
        {
            base.Store(row);
            row["ObjectID"] = DBHelper.WriteField(_objectID);
            row["ObjectType"] = DBHelper.WriteField(_objectType);
            row["Name"] = DBHelper.WriteField(_name);
            row["Value"] = DBHelper.WriteField(_value);
            row["Entail"] = DBHelper.WriteField(_entail);
            row["UICategoryName"] = DBHelper.WriteField(_uiCategoryName);
            // An ID of 0 is written as NULL, keeping rows without a field out of any foreign key
            // to the style fields.
            row["AttributeStyleFieldID"] = DBHelper.WriteField(_attributeStyleFieldID, NullBehaviour.ConvertZeroZeroIdsToNull);
        }

        /// <summary>
        /// Deletes this attribute.
        /// </summary>
        public override void Delete()
        {
            // Delete entry.
            Project.DataQuerier.ExecuteNonQuery(
                String.Format("DELETE FROM [Attributes] WHERE [ID]={0}", ID),
                new DataCacheInformation("Attributes"));

            // OK, now base class may delete the current object.
            base.Delete();
        }

        /// <summary>
        /// This method store contents of this project to the database.
        /// </summary>
        public override void Store()
        {
            using (IAdoNetUpdater updater = Project.DataQuerier.CreateUpdater())
            {
                // Open query.
                updater.Open(
                    new DataCacheInformation("Attributes"),
                    String.Format("SELECT * FROM [Attributes] WHERE [ID]={0}", ID),
                    Project.DataQuerier.CreateParameterCollection());
                
                // Get/set row.
                DataRow row = updater.CheckGetOrAddNewRow();
                Store(row);
                
                // Save info.
                updater.Update(ref _id, "Attributes");
            }

            base.Store();
        }

        public override void CopyFrom(
            DBObjectBase source,
            AttributeMaterialization attributeMaterialization)
        {
            base.CopyFrom(source, attributeMaterialization);
            // Throws InvalidCastException if the source is not an Attribute.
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
        /// Compares another attribute to this attribute. The instance is considered equal if the content equals.
        /// (Object IDs are not compared).
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns></returns>
        public bool HasSameContent(Attribute other)
        {
            // The UICategoryName property is compared, so a null category and an explicit default
            // category count as equal. The style field ID is not compared. The call throws if
            // other is null.
            return _name == other._name && _value == other._value && UICategoryName == other.UICategoryName &&
                _entail == other._entail;
        }

        #endregion

        private class DummyParent : IAttributeAware
        {
            private readonly Attribute _attribute;

            public DummyParent(Attribute attribute)
            {
                _attribute = attribute;
            }

            void IAttributeAware.DeleteAllAttributes()
            {
                _attribute.Project.AttributeManager.DeleteAllAttributes(this);
            }

            int IAttributeAware.AttributeStyleIDForNewAttributes
            {
                get
                {
                    AttributeStyle style = _attribute.Project.Settings.SettingsAttributeStyles.DefaultAttributeStyleForProjects;
                    if (!IsNullOrEmpty(style))
                        return style.ID;
                    // 0 means that no default style is configured.
                    return 0;
                }
            }

            Int32 IAttributeAware.ID
            {
                get { return _attribute.ObjectID; }
            }

            String IAttributeAware.Type
            {
                get { return _attribute.ObjectType; }
            }

            public SybeNix.Runtime.Code.BusinessObjects.Projects.Project Project
            {
                get { return _attribute.Project; }
            }

            /// <summary>
            /// Gets the hash of this attribute aware object.
            /// </summary>
            /// <value>The hash.</value>
            public int Hash
            {
                // Returns the owner's ObjectHash, not this attribute's own Hash.
                get { return _attribute.ObjectHash; }
            }

            /// <summary>
            /// Gets the attribute for a specified field.
            /// </summary>
            /// <param name="field">The field to search attribute for.</param>
            /// <returns></returns>
            public Attribute GetAttribute(AttributeStyleField field)
            {
                return _attribute.Project.AttributeManager.GetAttribute(this, field);
            }

            public Attribute GetAttribute(string attributeName, AttributeStyleField field)
            {
                return Project.AttributeManager.GetAttribute(this, attributeName, field);
            }

            public Attribute GetAttribute(string attributeName, bool inheritedToo)
            {
                return Project.AttributeManager.GetAttribute(this, attributeName, inheritedToo);
            }

            AttributeCollection IAttributeAware.Attributes
            {
                get { return _attribute.Project.AttributeManager.GetAttributesForObject(this); }
            }

            AttributeCollection IAttributeAware.PromotedAttributes
            {
                get { return _attribute.Project.AttributeManager.GetPromotedAttributesForObject(this); }
            }

            public AttributeCollection PromotedAttributesDeep
            {
                get;
                // Nothing sets this, so it always stays null.
                private set;
            }

            bool IAttributeAware.CanStore
            {
                get { return _attribute.CanStore; }
            }

            void IAttributeAware.StoreIfEmpty()
            {
                _attribute.StoreIfEmpty();
            }

            /// <summary>
            /// Gets the cumulated effective attributes. This instance may calculate the list every time
            /// it is being called, thus pre-calculating and storing the result is higly recommended.
            /// </summary>
            /// <value>The cumulated attributes.</value>
            public AttributeCollection CumulatedEffectiveAttributes
            {
                // Each read runs a new query.
                get { return ((IAttributeAware)this).Attributes; }
            }

            /// <summary>
            /// Gets the parent attribute aware instance, if any.
            /// </summary>
            /// <value>The parent attribute aware instance.</value>
            public IAttributeAware ParentAttributeAware
            {
                get { return null; }
            }

            /// <summary>
            /// Gets the child attribute aware instances, if any.
            /// </summary>
            /// <value>The child attribute aware instances.</value>
            public IAttributeAware[] ChildAttributeAwares
            {
                get { return new IAttributeAware[0]; }
            }
        }
    }
}
