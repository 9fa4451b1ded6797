/*
 * Stores and looks up attributes, which are named values attached to an object identified by its
 * ID and type string, along with the attribute styles and style fields that describe them, all for
 * one project. Each query runs inside DataAccessProtector.ProtectFunc through the project's
 * DataQuerier and passes a DataCacheInformation naming the tables it reads. When a lookup finds no
 * row, some overloads return a new unsaved Attribute seeded with the field's default and others
 * return null. Inherited lookups walk up the ParentAttributeAware chain, and a parent's attribute
 * only counts when its Entail flag is set. Copying reads from this manager's project and writes
 * through the destination project's updater.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Transactions;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Data.Common;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.Data;
using SybeNix.Runtime.Code.Sys;
using SybeNix.Runtime.Properties;
using ZetaShortPaths;

namespace SybeNix.Runtime.Code.BusinessLogic.Attributes
{
    /// <summary>
    /// Here you can specify, what attributes your application can handle.
    /// Once defined as an <see cref="AttributeStyleField">AttributeStyleField</see>, you can assign
    /// users with them and make available to your code,
    /// so that you can use them as roles, permissions or anything else.
    /// A user-assigned attribute has a value, which <i>is</i> queriable.
    /// </summary>
    public class AttributeManager : DBObjectsManagerBase, ILockable, IDynamicObjectDiscoverer
    {
        /// <summary>
        /// Backing field for DefaultAttributeStyleField. It stays null until that property is first
        /// read.
        /// </summary>
        AttributeStyleField defaultAttributeStyleField;

        public AttributeManager(Project project) : base(project)
        {
        }

        public AttributeStyleField DefaultAttributeStyleField
        {
            get
            {
                // The default field is built once per manager, on first read, and the same
                // instance is returned afterwards. It is made through
                // CreateNewAttributeStyleField, so it belongs to this manager, but nothing here
                // stores it to the database.
                if (defaultAttributeStyleField == null)
                {
                    defaultAttributeStyleField = CreateNewAttributeStyleField();
                    // The default field shows values in a multi-line text box.
                    defaultAttributeStyleField.FieldType = AttributeStyleFieldType.TextBoxMultiLine;
                }
                return defaultAttributeStyleField;
            }
        }

        /// <summary>
        /// Resolves attribute rows for script usage. Only attribute dynamic tables are handled.
        /// </summary>
        DBObjectBase? SybeNix.Runtime.Code.Sys.IDynamicObjectDiscoverer.LoadDynamicDBObject(
            int id,
            string tableName
        )
        {
            // A throwaway Attribute is created only to read its TableName. The comparison ignores
            // case, and a null return means the table is not one this manager resolves.
            if (!tableName.EqualsNoCase(new Attribute().TableName))
            {
                return null;
            }

            return GetAttributeByID(id);
        }

        /// <summary>
        /// The lock identity is fixed, ID 1 with type "AttributeManager", so every instance of this
        /// manager reports the same identity to the locking code.
        /// </summary>
        int ILockable.ID
        {
            get { return 1; }
        }
        string ILockable.Type
        {
            get { return "AttributeManager"; }
        }

        /// <summary>
        /// Each factory sets OwningManager to this manager before handing the object out. None of
        /// them writes anything to the database; the caller decides whether to store the object.
        /// </summary>
        public Attribute CreateNewAttribute()
        {
            Attribute newObject = new Attribute();
            newObject.OwningManager = this;
            return newObject;
        }

        public AttributeStyle CreateNewAttributeStyle()
        {
            AttributeStyle newObject = new AttributeStyle();
            newObject.OwningManager = this;
            return newObject;
        }

        public AttributeStyleField CreateNewAttributeStyleField()
        {
            AttributeStyleField newObject = new AttributeStyleField();
            newObject.OwningManager = this;
            return newObject;
        }

        /// <summary>
        /// Gets a custom attribute for an object.
        /// </summary>
        /// <param name="obj">The object</param>
        /// <param name="field">The attribute style field</param>
        public Attribute GetAttribute(
            IAttributeAware obj,
            AttributeStyleField field)
        {
            // Matches the object's ID and type and the given field. ORDER BY [Name] fixes which
            // row comes first when several attributes of the object use the same field.
            Attribute newObject = DataAccessProtector.ProtectFunc(
            this.Project,
            delegate ()
            {
                return LoadObjectFromRow<Attribute>(this.Project.DataQuerier.ExecuteRow(
                    $@"SELECT *
                            FROM [Attributes] 
                            WHERE [ObjectID]={obj.ID}
                            AND [ObjectType]=@ObjectType
                            AND [AttributeStyleFieldID]={field.ID}
                            ORDER BY [Name]",
                    this.Project.DataQuerier.CreateParameterCollection(
                        this.Project.DataQuerier.CreateParameter("@ObjectType", obj.Type)
                    ),
                    new DataCacheInformation("Attributes")
                ));
            });

            // When no stored attribute exists, an unsaved one is built in memory and bound to the
            // field and object. Its value starts as the field's expanded default only when the
            // field has FieldInfo; otherwise it is left unset. Callers therefore always get a
            // non-null Attribute, but it only reaches the database if they store it.
            if (DBObjectBase.IsNullOrEmpty(newObject))
            {
                newObject = CreateNewAttribute();
                newObject.AttributeStyleField = field;
                newObject.Object = obj;
                if (field.FieldInfo != null)
                {
                    newObject.Value = field.FieldInfo.DefaultValueExpanded;
                }
                return newObject;
            }
            else
            {
                return newObject;
            }
        }

        /// <summary>
        /// Gets a custom attribute for an object.
        /// </summary>
        /// <param name="obj">The object</param>
        /// <param name="field">The attribute style field</param>
        public Attribute GetAttribute(
            IAttributeAware obj,
            string attributeName,
            AttributeStyleField field)
        {
            // Same lookup as the field-only overload, with an extra exact match on the attribute
            // name, which is passed as the @Name parameter.
            Attribute newObject = DataAccessProtector.ProtectFunc(
            this.Project,
            delegate ()
            {
                return LoadObjectFromRow<Attribute>(this.Project.DataQuerier.ExecuteRow(
                    $@"SELECT *
                            FROM [Attributes] 
                            WHERE [ObjectID]={obj.ID}
                            AND [ObjectType]=@ObjectType
                            AND [AttributeStyleFieldID]={field.ID}
                            AND [Name]=@Name",
                    this.Project.DataQuerier.CreateParameterCollection(
                        this.Project.DataQuerier.CreateParameter("@ObjectType", obj.Type),
                        this.Project.DataQuerier.CreateParameter("@Name", attributeName)
                    ),
                    new DataCacheInformation("Attributes")
                ));
            });

            // The unsaved fallback also carries the requested name, so storing it later creates
            // the attribute under that name.
            if (DBObjectBase.IsNullOrEmpty(newObject))
            {
                newObject = CreateNewAttribute();
                newObject.AttributeStyleField = field;
                newObject.Name = attributeName;
                newObject.Object = obj;
                if (field.FieldInfo != null)
                {
                    newObject.Value = field.FieldInfo.DefaultValueExpanded;
                }
                return newObject;
            }
            else
            {
                return newObject;
            }
        }

        /// <summary>
        /// Obtains an attribute.
        /// </summary>
        /// <param name="obj">The object</param>
        /// <param name="attributeName">the attribute name</param>
        /// <param name="inheritedToo">Look up also into parent objects?</param>
        public Attribute? GetAttribute(
            IAttributeAware obj,
            string attributeName,
            bool inheritedToo
        )
        {
            // With inheritedToo false, only the object's own attribute is looked up. With it true,
            // the search walks up through parent objects, starting at nesting level 0 for the
            // object itself.
            if (!inheritedToo)
            {
                return GetAttribute(obj, attributeName);
            }
            return doGetAttributeByNameWithInheritance(obj, attributeName, 0);
        }

        public Attribute? GetAttribute(IAttributeAware? obj, string attributeName)
        {
            // Matches by object and name only, with no field filter. Unlike the field-based
            // overloads, this one returns null instead of a new default attribute when no row is
            // found.
            Attribute newObject = DataAccessProtector.ProtectFunc(
            this.Project,
            delegate ()
            {
                return LoadObjectFromRow<Attribute>(this.Project.DataQuerier.ExecuteRow(
                    $@"SELECT *
                            FROM [Attributes] 
                            WHERE [ObjectID]={obj.ID}
                            AND [ObjectType]=@ObjectType
                            AND [Name]=@Name",
                    this.Project.DataQuerier.CreateParameterCollection(
                        this.Project.DataQuerier.CreateParameter("@ObjectType", obj.Type),
                        this.Project.DataQuerier.CreateParameter("@Name", attributeName)
                    ),
                    new DataCacheInformation("Attributes")
                ));
            });

            if (!DBObjectBase.IsNullOrEmpty(newObject))
            {
                return newObject;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Recursive walk up the parent chain, where nestingLevel counts how far the current object
        /// is from the one first asked about. Example: C has no "Role", its parent P has "Role"
        /// with Entail false, and P's parent G has "Role" with Entail true. The walk finds P's at
        /// level 1, skips it because it does not entail, and returns G's at level 2. If C itself
        /// had "Role", that attribute would be returned at level 0 whatever its Entail flag.
        /// </summary>
        private Attribute? doGetAttributeByNameWithInheritance(
            IAttributeAware obj,
            string name,
            int nestingLevel
        )
        {
            Attribute attribute = obj == null ? null : GetAttribute(obj, name);
            if (DBObjectBase.IsNullOrEmpty(attribute))
            {
                // if there is not, try to fetch one from our parent.
                IAttributeAware newlyCheckableObject = obj != null ? obj.ParentAttributeAware : null;
                // The end of the chain has been reached without a match, so the name is not
                // defined anywhere.
                if (obj == null || newlyCheckableObject == null)
                {
                    return null;
                }
                return doGetAttributeByNameWithInheritance(
                    newlyCheckableObject,
                    name,
                    nestingLevel + 1
                );
            }
            else
            {
                // if it is *our own* - return it any time
                if (nestingLevel <= 0)
                {
                    return attribute;
                }
                // An ancestor's attribute is only used when it is marked Entail. A non-entailing
                // one does not stop the search; the walk continues past it to the next parent.
                if (attribute != null && attribute.Entail)
                {
                    return attribute;
                }
                // if it is *not our own* but entails daddy, go on with that
                else return doGetAttributeByNameWithInheritance(
                    obj != null ? obj.ParentAttributeAware : null,
                    name,
                    nestingLevel + 1
                );
            }
        }

        /// <summary>
        /// Returns only the object's own attributes, sorted by name; parents are not consulted
        /// here.
        /// </summary>
        public AttributeCollection GetAttributesForObject(IAttributeAware? obj)
        {
            return DataAccessProtector.ProtectFunc(
                this.Project,
                () =>
                    new AttributeCollection(
                        this.LoadArrayFromTable<Attribute>(
                            this.Project.DataQuerier.ExecuteTable(
                                $@"SELECT *
                                FROM [Attributes] 
                                WHERE [ObjectID]={obj.ID}
                                AND [ObjectType]=@ObjectType
                                ORDER BY [Name]",
                                this.Project.DataQuerier.CreateParameterCollection(
                                    this.Project.DataQuerier.CreateParameter("@ObjectType", obj.Type)
                                ),
                                new DataCacheInformation("Attributes")
                            )
                        )
                    )
            );
        }

        /// <summary>
        /// Keeps only attributes whose style field has a Settings row with scope
        /// 'AttributeStyleField', name 'IsPromoted' and value '1'. Value is converted to
        /// NVARCHAR(100) before the comparison. The cache information names both tables the query
        /// reads.
        /// </summary>
        public AttributeCollection GetPromotedAttributesForObject(IAttributeAware? obj)
        {
            return DataAccessProtector.ProtectFunc(
                this.Project,
                () =>
                    new AttributeCollection(
                        this.LoadArrayFromTable<Attribute>(
                            this.Project.DataQuerier.ExecuteTable(
                                $@"SELECT *
                                FROM [Attributes] 
                                WHERE [ObjectID]={obj.ID}
                                AND [ObjectType]=@ObjectType
                                AND [AttributeStyleFieldID] IN
                                (
                                    SELECT [Settings].[ScopeElementID]
                                    FROM [Settings]
                                    WHERE [Settings].[Scope]='AttributeStyleField'
                                    AND [Settings].[Name]='IsPromoted'
                                    AND CONVERT(NVARCHAR(100),[Settings].[Value])='1'
                                )
                                ORDER BY [Name]",
                                this.Project.DataQuerier.CreateParameterCollection(
                                    this.Project.DataQuerier.CreateParameter("@ObjectType", obj.Type)
                                ),
                                new DataCacheInformation("Attributes", "Settings")
                            )
                        )
                    )
            );
        }

        public void CopyAttributesFromTo(
            Project destinationProject,
            IAttributeAware source,
            IAttributeAware destination
        )
        {
            // Both objects must already be stored (positive ID). The copies are bound to
            // destination.ID and read from source.ID, so an unsaved object on either side is
            // rejected before anything is written.
            if (source.ID <= 0)
                throw new System.ArgumentException(
                    Properties.Resources.SR_AttributeManager_CopyAttributesFromTo_StoredBeforeCopying,
                    "source"
                );
            if (destination.ID <= 0)
                throw new System.ArgumentException(
                    Properties.Resources.SR_AttributeManager_CopyAttributesFromTo_StoredBeforeCopying,
                    "destination"
                );
            // Attributes are read from this manager's project and written through the destination
            // project's updater, where the destination project's manager creates the new objects.
            AttributeCollection attributes = GetAttributesForObject(source);
            // With no source attributes, the updater is never opened.
            if (attributes.Count > 0)
            {
                using (IAdoNetUpdater helper = destinationProject.DataQuerier.CreateUpdater())
                {
                    // This select only sets up the Attributes columns for the updater; the new
                    // rows are added to it below.
                    helper.Open(
                        new DataCacheInformation("Attributes"),
                        "SELECT * FROM [Attributes] WHERE [ID]=0"
                    );
                    foreach (Attribute attribute in attributes)
                    {
                        Attribute newAttribute = destinationProject.AttributeManager.CreateNewAttribute();
                        // Each copy is made by the destination project's manager, so it belongs to
                        // that project. Its ID and unique ID are then reset so it is written as a
                        // new row rather than taking the source row's identity. It is rebound to
                        // the destination object's ID and type before being written into a fresh
                        // row.
                        newAttribute.CopyFrom(
                            attribute,
                            AttributeMaterialization.Leave
                        );
                        newAttribute.ResetID();
                        newAttribute.ResetUniqueID();
                        newAttribute.ObjectID = destination.ID;
                        newAttribute.ObjectType = destination.Type;
                        DataRow row = helper.AddNewRow();
                        newAttribute.Store(row);
                    }
                    // One Update after the loop writes all the added rows together.
                    helper.Update();
                }
            }
        }

        /// <summary>
        /// Distinct category names across every attribute in the table, not limited to any object
        /// or type.
        /// </summary>
        public UICategoryNameCollection GetAllDistinctAttributeCategoryNames()
        {
            return DataAccessProtector.ProtectFunc(
                this.Project,
                () =>
                    new UICategoryNameCollection(
                        DBObjectsManagerBase.LoadSimpleArrayFromTable<string>(
                            this.Project.DataQuerier.ExecuteTable(
                                $@"SELECT DISTINCT ([UICategoryName])
                        FROM [Attributes]",
                                new DataCacheInformation("Attributes")
                            )
                        )
                    )
            );
        }

        /// <summary>
        /// Gets an array with the used attribute names.
        /// </summary>
        /// <returns>The An array with the used attribute names.</returns>
        public string[] GetAllDistinctAttributeNames()
        {
            // Names from all object types. The overload below restricts the names to one object
            // type.
            return DataAccessProtector.ProtectFunc(
                this.Project,
                () =>
                    DBObjectsManagerBase.LoadSimpleArrayFromTable<string>(
                        this.Project.DataQuerier.ExecuteTable(
                            $@"SELECT DISTINCT ([Name])
                        FROM [Attributes]",
                            new DataCacheInformation("Attributes")
                        )
                    )
            );
        }

        /// <summary>
        /// Gets an array with the used attribute names.
        /// </summary>
        /// <param name="objectType">The object type</param>
        /// <returns>The An array with the used attribute names.</returns>
        public string[] GetAllDistinctAttributeNames(string objectType)
        {
            // The object type is passed as the @OT parameter and matched exactly against
            // [ObjectType].
            return DataAccessProtector.ProtectFunc(
                this.Project,
                () =>
                    DBObjectsManagerBase.LoadSimpleArrayFromTable<string>(
                        this.Project.DataQuerier.ExecuteTable(
                            $@"SELECT DISTINCT ([Name])
                        FROM [Attributes]
                        WHERE [ObjectType]=@OT",
                            this.Project.DataQuerier.CreateParameterCollection(
                                this.Project.DataQuerier.CreateParameter("@OT", objectType)
                            ),
                            new DataCacheInformation("Attributes")
                        )
                    )
            );
        }

        /// <summary>
        /// Gets an array with the used attribute style category names.
        /// </summary>
        /// <returns>The used attribute style category names.</returns>
        public UICategoryNameCollection GetAllDistinctAttributeStyleCategoryNames()
        {
            // Reads category names from the AttributeStyles table, not from the Attributes table.
            return DataAccessProtector.ProtectFunc(
                this.Project,
                () =>
                    new UICategoryNameCollection(
                        DBObjectsManagerBase.LoadSimpleArrayFromTable<string>(
                            this.Project.DataQuerier.ExecuteTable(
                                $@"SELECT DISTINCT ([UICategoryName])
                        FROM [AttributeStyles]",
                                new DataCacheInformation("AttributeStyles")
                            )
                        )
                    )
            );
        }

        /// <summary>
        /// Gets the effective attributes of an object
        /// </summary>
        /// <param name="obj">the object</param>
        /// <returns>An <see cref="AttributeCollection">AttributeCollection</see> of effective attributes</returns>
        public AttributeCollection GetCumulatedEffectiveAttributesForObject(IAttributeAware obj)
        {
            // Walks from the object up its parents, with i as the level (0 is the object itself).
            // At level 0 every attribute is taken. Above it, an attribute is skipped if its
            // lowercased name was seen at any lower level. Otherwise it is taken only if it
            // entails and no attribute already collected has the same ID or a case-insensitively
            // equal name.
            List<Attribute> coll = new List<Attribute>();
            List<string> nameChecker = new List<string>();
            int i = 0;
            for (; obj != null; obj = obj.ParentAttributeAware)
            {
                foreach (Attribute privilege in GetAttributesForObject(obj))
                {
                    Attribute privilege2 = privilege;
                    bool move;
                    if (i == 0)
                    {
                        move = true;
                    }
                    else if (nameChecker.Contains(privilege2.Name.ToLowerInvariant()))
                    {
                        move = false;
                    }
                    else if (privilege.Entail)
                    {
                        // only use this, when we don't already have an attribute with that name
                        if (
                            coll.Find(
                                delegate (Attribute a)
                                {
                                    return a.ID == privilege2.ID
                                        || string.Compare(
                                            a.Name,
                                            privilege2.Name,
                                            StringComparison.OrdinalIgnoreCase
                                        ) == 0;
                                }
                            ) == null
                        )
                        {
                            move = true;
                        }
                        else
                        {
                            move = false;
                        }
                    }
                    else
                    {
                        move = false;
                    }
                    // Names are recorded whether or not the attribute was taken, so a
                    // non-entailing parent attribute still hides same-named ones further up.
                    // Example: C has A; parent P has B (Entail false) and A (Entail true);
                    // grandparent G has B (Entail true). P's A is skipped because the name was
                    // seen at C. P's B is skipped and its name recorded, so G's B is skipped too.
                    // The result is C's A only.
                    nameChecker.Add(privilege2.Name.ToLowerInvariant());
                    if (move)
                    {
                        coll.Add(privilege);
                    }
                }
                i++;
            }
            return new AttributeCollection(coll);
        }

        public Attribute? GetSimilarEntailedAttributeForObject(
            IAttributeAware obj,
            Attribute permission
        )
        {
            // The search starts at the parent, so the object's own attributes are never returned.
            // The nearest ancestor with an entailing attribute of the same name, compared
            // case-insensitively, wins; null is returned when none has one.
            obj = obj.ParentAttributeAware;
            for (; obj != null; obj = obj.ParentAttributeAware)
            {
                Attribute privilege = GetAttributesForObject(obj).Find(delegate (Attribute a)
                {
                    return a.Entail
                        && string.Compare(
                            a.Name,
                            permission.Name,
                            StringComparison.OrdinalIgnoreCase
                        ) == 0;
                });

                if (privilege != null)
                {
                    return privilege;
                }
            }
            return null;
        }

        /// <summary>
        /// Fields come in OrderPosition order, with ID breaking ties. The ?? makes the caller get
        /// an empty collection instead of null when ProtectFunc returns null.
        /// </summary>
        public AttributeStyleFieldCollection GetAttributeStyleFields(AttributeStyle style)
        {
            return DataAccessProtector.ProtectFunc(
                this.Project,
                () =>
                    new AttributeStyleFieldCollection(
                        style,
                        this.LoadArrayFromTable<AttributeStyleField>(
                            this.Project.DataQuerier.ExecuteTable(
                                $@"SELECT *
                                FROM [AttributeStyleFields] 
                                WHERE [AttributeStyleID]={style.ID}
                                ORDER BY [OrderPosition], [ID]",
                                new DataCacheInformation("AttributeStyleFields")
                            )
                        )
                    )
            ) ?? new AttributeStyleFieldCollection();
        }

        /// <summary>
        /// Same as GetAttributeStyleFields, but only fields whose Settings row has 'IsPromoted' set
        /// to '1' are kept.
        /// </summary>
        public AttributeStyleFieldCollection GetPromotedAttributeStyleFields(AttributeStyle style)
        {
            return DataAccessProtector.ProtectFunc(
                this.Project,
                () =>
                    new AttributeStyleFieldCollection(
                        style,
                        this.LoadArrayFromTable<AttributeStyleField>(
                            this.Project.DataQuerier.ExecuteTable(
                                $@"SELECT *
                                FROM [AttributeStyleFields] 
                                WHERE [AttributeStyleID]={style.ID}
                                AND [ID] IN
                                (
                                    SELECT [Settings].[ScopeElementID]
                                    FROM [Settings]
                                    WHERE [Settings].[Scope]='AttributeStyleField'
                                    AND [Settings].[Name]='IsPromoted'
                                    AND CONVERT(NVARCHAR(100),[Settings].[Value])='1'
                                )
                                ORDER BY [OrderPosition], [ID]",
                                new DataCacheInformation(
                                    "AttributeStyleFields",
                                    "Settings"
                                )
                            )
                        )
                    )
            ) ?? new AttributeStyleFieldCollection();
        }

        /// <summary>
        /// Same filter pattern, keyed on the 'IsDisplayedInLists' setting instead of 'IsPromoted'.
        /// </summary>
        public AttributeStyleFieldCollection GetListDisplayableAttributeStyleFields(
            AttributeStyle style
        )
        {
            return DataAccessProtector.ProtectFunc(
                this.Project,
                () =>
                    new AttributeStyleFieldCollection(
                        style,
                        this.LoadArrayFromTable<AttributeStyleField>(
                            this.Project.DataQuerier.ExecuteTable(
                                $@"SELECT *
                                FROM [AttributeStyleFields] 
                                WHERE [AttributeStyleID]={style.ID}
                                AND [ID] IN
                                (
                                    SELECT [Settings].[ScopeElementID]
                                    FROM [Settings]
                                    WHERE [Settings].[Scope]='AttributeStyleField'
                                    AND [Settings].[Name]='IsDisplayedInLists'
                                    AND CONVERT(NVARCHAR(100),[Settings].[Value])='1'
                                )
                                ORDER BY [OrderPosition], [ID]",
                                new DataCacheInformation(
                                    "AttributeStyleFields",
                                    "Settings"
                                )
                            )
                        )
                    )
            ) ?? new AttributeStyleFieldCollection();
        }

        /// <summary>
        /// Obtains an AttributeStyle from its ID.
        /// </summary>
        /// <param name="id">the ID</param>
        /// <returns>the AttributeStyle</returns>
        public AttributeStyle GetAttributeStyleByID(int id)
        {
            return DataAccessProtector.ProtectFunc(
                this.Project,
                () => LoadObjectFromRow<AttributeStyle>(GetAttributeStyleByIDCore(id))
            );
        }

        internal DataRow GetAttributeStyleByIDCore(int id)
        {
            return DataAccessProtector.ProtectFunc(
                this.Project,
                () =>
                    this.Project.DataQuerier.ExecuteRow(
                        @"SELECT *
                    FROM [AttributeStyles]
                    WHERE [ID]=@ID",
                        this.Project.DataQuerier.CreateParameterCollection(
                            this.Project.DataQuerier.CreateParameter("@ID", id)
                        ),
                        new DataCacheInformation("AttributeStyles")
                    )
            );
        }

        /// <summary>
        /// Obtains an AttributeStyleField from its ID.
        /// </summary>
        /// <param name="id">the ID</param>
        /// <returns>the AttributeStyleField</returns>
        public AttributeStyleField GetAttributeStyleFieldByID(int id)
        {
            return DataAccessProtector.ProtectFunc(
                this.Project,
                () => LoadObjectFromRow<AttributeStyleField>(GetAttributeStyleFieldByIDCore(id))
            );
        }

        private DataRow GetAttributeStyleFieldByIDCore(int id)
        {
            return DataAccessProtector.ProtectFunc(
                this.Project,
                () =>
                    this.Project.DataQuerier.ExecuteRow(
                        @"SELECT *
                    FROM [AttributeStyleFields]
                    WHERE [ID]=@ID",
                        this.Project.DataQuerier.CreateParameterCollection(
                            this.Project.DataQuerier.CreateParameter("@ID", id)
                        ),
                        new DataCacheInformation("AttributeStyleFields")
                    )
            );
        }

        /// <summary>
        /// Obtains a collection of all attribute styles
        /// </summary>
        /// <returns>A collection of attribute styles</returns>
        public AttributeStyleCollection GetAllAttributeStyles()
        {
            return DataAccessProtector.ProtectFunc(
                this.Project,
                () =>
                    new AttributeStyleCollection(
                        this.LoadArrayFromTable<AttributeStyle>(
                            this.Project.DataQuerier.ExecuteTable(
                                $@"SELECT *
                            FROM [AttributeStyles] 
                            ORDER BY [Name]",
                                new DataCacheInformation("AttributeStyles")
                            )
                        )
                    )
            );
        }

        /// <summary>
        /// Gets an attribute style by its name. Attribute style names are unique.
        /// </summary>
        /// <param name="name">the atttribute style name</param>
        /// <returns>The attribute style</returns>
        public AttributeStyle GetAttributeStyleByName(string name)
        {
            // The name is passed as the @Name parameter, and LoadObjectFromRow builds the style
            // from whatever single row ExecuteRow returns.
            return DataAccessProtector.ProtectFunc(
                this.Project,
                () =>
                    LoadObjectFromRow<AttributeStyle>(
                        this.Project.DataQuerier.ExecuteRow(
                            @"SELECT *
                        FROM [AttributeStyles]
                        WHERE [Name]=@Name",
                            this.Project.DataQuerier.CreateParameterCollection(
                                this.Project.DataQuerier.CreateParameter("@Name", name)
                            ),
                            new DataCacheInformation("AttributeStyles")
                        )
                    )
            );
        }

        /// <summary>
        /// Obtains an Attribute from its ID.
        /// </summary>
        /// <param name="id">the ID</param>
        /// <returns>the Attribute</returns>
        public Attribute GetAttributeByID(int id)
        {
            return DataAccessProtector.ProtectFunc(
                this.Project,
                () => LoadObjectFromRow<Attribute>(GetAttributeByIDCore(id))
            );
        }

        /// <summary>
        /// Unlike the style and field Core readers, this one does no protection itself. It is only
        /// wrapped in ProtectFunc when called through GetAttributeByID.
        /// </summary>
        internal DataRow GetAttributeByIDCore(int id)
        {
            return this.Project.DataQuerier.ExecuteRow(
                @"SELECT *
                        FROM [Attributes]
                        WHERE [ID]=@ID",
                this.Project.DataQuerier.CreateParameterCollection(
                    this.Project.DataQuerier.CreateParameter("@ID", id)
                ),
                new DataCacheInformation("Attributes")
            );
        }

        /// <summary>
        /// Works on the object's in-memory Attributes collection: each one is deleted first, then
        /// the collection is cleared. Clearing inside the loop would change the collection while it
        /// is being enumerated.
        /// </summary>
        public void DeleteAllAttributes(IAttributeAware attributeAware)
        {
            foreach (Attribute attribute in attributeAware.Attributes)
            {
                attribute.Delete();
            }
            attributeAware.Attributes.Clear();
        }

        /// <summary>
        /// Searches the inherited view in CumulatedEffectiveAttributes and returns the first name
        /// match. It returns null when the name is absent.
        /// </summary>
        public string GetCumulatedAttributeValue(IAttributeAware aa, string attributeName)
        {
            foreach (Attribute attribute in aa.CumulatedEffectiveAttributes)
            {
                // we must use string comparison, because the DB is case-insensitive
                if (
                    string.Compare(
                        attribute.Name,
                        attributeName,
                        StringComparison.OrdinalIgnoreCase
                    ) == 0
                )
                {
                    return attribute.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Looks only at the object's own Attributes, so inherited values are not seen. Returns the
        /// first match ignoring case, or null.
        /// </summary>
        public string GetAttributeValue(IAttributeAware aa, string attributeName)
        {
            foreach (Attribute attribute in aa.Attributes)
            {
                if (attribute.Name.EqualsNoCase(attributeName))
                {
                    return attribute.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// NOT a part of the API. May change in future versions.
        /// Get the promoted properties for an object and its child objects.
        /// Promoted propeties are DBObjects with attributes that are declared with
        /// Promote=true.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public AttributeCollection GetPromotedAttributesForObjectDeep(IAttributeAware item)
        {
            // Depth-first: the item's own promoted attributes come first, then each child's whole
            // subtree in the order ChildAttributeAwares yields them. A null ChildAttributeAwares
            // ends the recursion at that item.
            AttributeCollection coll = new AttributeCollection(item.PromotedAttributes);
            if (item.ChildAttributeAwares != null)
            {
                foreach (IAttributeAware childAttributeAware in item.ChildAttributeAwares)
                {
                    coll.AddRange(GetPromotedAttributesForObjectDeep(childAttributeAware));
                }
            }
            return coll;
        }
    }
}
