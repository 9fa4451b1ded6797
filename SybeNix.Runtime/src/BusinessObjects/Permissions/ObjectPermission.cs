using System;
using System.Data;
using SybeNix.Runtime.Code.BusinessObjects.Attributes;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.UserManagement;
using SybeNix.Runtime.Properties;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Attributes;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Tools;
using System.Diagnostics;

namespace SybeNix.Runtime.Code.BusinessObjects.Permissions
{
    /// <summary>
    /// Provides a level of access control for a specified business object type.
    /// </summary>
    [DebuggerDisplay("ID = {ID}, group = '{UserGroupName}', permissions = {_allowedPermissions}, entail = '{_entail}'")]
    public class ObjectPermission : DBObjectBase, ICloneable
    {
        /// <summary>
        /// Gets a user friendly description of an object type.
        /// </summary>
        public override string UserReadableObjectType
        {
            get { return Resources.SR_ObjectPermission_UserReadableObjectType_ObjectPermission; }
        }

        /// <summary>
        /// Stores the value of the ObjectID property.
        /// </summary>
        private int _objectID;
        /// <summary>
        /// Gets or sets the object ID of the object on which an object permission was granted in an user object relationship.
        /// </summary>
        public int ObjectID
        {
            get { return _objectID; }
            set { _objectID = value; }
        }

        /// <summary>
        /// Stores the value of the ObjectType property.
        /// </summary>
        private string _objectType;
        /// <summary>
        /// Gets or sets the object type of the object on which an object permission was granted in an user object relationship.
        /// </summary>
        public string ObjectType
        {
            get { return _objectType; }
            set { _objectType = value; }
        }

        /// <summary>
        /// Sets the values of the ObjectID and ObjectType properties according to the supplied object.
        /// </summary>
        public IPermittableObject Object
        {
            set
            {
                // A null object clears both ObjectID and ObjectType together, so the pair never
                // holds half of a reference.
                if (value == null)
                {
                    _objectID = 0;
                    _objectType = null;
                }
                else
                {
                    // Only the ID and type are kept, and the object itself is not held. Later
                    // changes to the object's ID are not reflected here.
                    _objectID = value.ID;
                    _objectType = value.Type;
                }
            }
        }

        /// <summary>
        /// Stores the value of the UserGroupID property.
        /// </summary>
        private int _userGroupID;
        /// <summary>
        /// Gets or sets the user group ID of the group involved in the user object relationship.
        /// </summary>
        public int UserGroupID
        {
            get { return _userGroupID; }
            set { _userGroupID = value; }
        }

        /// <summary>
        /// Gets or sets the user group involved in the user object relationship.
        /// </summary>
        public UserGroup UserGroup
        {
            get
            {
                // The group is looked up by ID on every read, and nothing is cached on this
                // instance.
                return Project.UserManager.GetUserGroupByID(_userGroupID);
            }
            set
            {
                // A null or empty group is stored as ID 0.
                _userGroupID = IsNullOrEmpty(value) ? 0 : value.ID;
            }
        }

        /// <summary>
        /// Stores the value of the AllowedPermissions property.
        /// </summary>
        private AllowedObjectPermissions _allowedPermissions;
        /// <summary>
        /// Gets or sets which activites are allowed by the object permission represented by this instance.
        /// </summary>
        public AllowedObjectPermissions AllowedPermissions
        {
            get { return _allowedPermissions; }
            set { _allowedPermissions = value; }
        }

        /// <summary>
        /// Gets a text description of the AllowedPerimissions property for UI purposes.
        /// </summary>
        public string DisplayAllowedPermissions
        {
            get
            {
                // The text comes from the enum's description for the current AllowedPermissions
                // value.
                return StringHelper.GetEnumDescription(AllowedPermissions);
            }
        }

        /// <summary>
        /// Stores the value of the DeniedPermissions property.
        /// </summary>
        private AllowedObjectPermissions _deniedPermissions;
        /// <summary>
        /// Gets or sets which activities are denied by the object permission represented by this instance.
        /// </summary>
        public AllowedObjectPermissions DeniedPermissions
        {
            get { return _deniedPermissions; }
            set { _deniedPermissions = value; }
        }

        /// <summary>
        /// Gets a relative path to the folder holding the inline images of an editable HTML field in an Html editor.
        /// </summary>
        protected internal override string RelativeHtmlEditorInlineImagesFolderPath
        {
            get { return "ObjectPermission"; }
        }

        /// <summary>
        /// Gets the table name for records of this type.
        /// </summary>
        public override string TableName
        {
            get { return "ObjectPermissions"; }
        }

        /// <summary>
        /// Gets the short table name for the object permission table.
        /// </summary>
        public override string ShortTableName
        {
            get
            {
                return "OP";
            }
        }

        /// <summary>
        /// Gets the user group name of the user group for this object permission.
        /// </summary>
        public string UserGroupName
        {
            get
            {
                // The group is read into a local once, because every read of UserGroup performs a
                // fresh lookup.
                UserGroup ug = UserGroup;
                // A missing group yields an empty string instead of null, so UI bindings can use
                // it directly.
                if (!IsNullOrEmpty(ug))
                {
                    return ug.Name;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Stores the value of the Entail property.
        /// </summary>
        private bool _entail;
        /// <summary>
        /// Gets or sets if the allowed and denied permissions should be applied to the subordinate objects of the common entity object type.
        /// </summary>
        public bool Entail
        {
            get
            {
                return _entail;
            }
            set
            {
                _entail = value;
            }
        }

        /// <summary>
        /// Gets the UI category name of the user group for this object permission.
        /// </summary>
        public string UserGroupUICategoryName
        {
            get
            {
                UserGroup ug = UserGroup;
                // A missing group yields an empty string here as well.
                if (!IsNullOrEmpty(ug))
                {
                    return ug.UICategoryName;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Clones this user object permission relationship and returns it.
        /// </summary>
        /// <returns>Returns a clone of this user object permission relationship.</returns>
        public object Clone()
        {
            // The clone is a new instance filled through CopyFrom, so it carries every field that
            // CopyFrom copies and nothing else.
            ObjectPermission retValue = new ObjectPermission();
            // Leave is passed so that hidden attribute values are not overwritten in the copy.
            retValue.CopyFrom(this, AttributeMaterialization.Leave);
            return retValue;
        }

        /// <summary>
        /// Loads a DataRow into this instance.
        /// </summary>
        /// <param name="row">The DataRow to load.</param>
        public override void Load(DataRow row)
        {
            base.Load(row);

            DBHelper.ReadField(out _objectID, row["ObjectID"]);
            DBHelper.ReadField(out _objectType, row["ObjectType"]);
            // The database column is GroupID, while the property is UserGroupID.
            DBHelper.ReadField(out _userGroupID, row["GroupID"]);
            DBHelper.ReadField(out _entail, row["Entail"]);

            // The permission flags are stored as integers and cast back to the enum. Values that
            // are not defined in the enum pass through unchanged.
            int tempInt;
            DBHelper.ReadField(out tempInt, row["AllowedPermissions"]);
            _allowedPermissions = (AllowedObjectPermissions)tempInt;

            int tempInt2;
            DBHelper.ReadField(out tempInt2, row["DeniedPermissions"]);
            _deniedPermissions = (AllowedObjectPermissions)tempInt2;
        }

        /// <summary>
        /// Stores information from this instance into the specified DataRow.
        /// </summary>
        /// <param name="row">The DataRow to store information in.</param>
        protected internal override void Store(DataRow row)
        {
            base.Store(row);

            row["ObjectID"] = DBHelper.WriteField(_objectID);
            row["ObjectType"] = DBHelper.WriteField(_objectType);
            row["GroupID"] = DBHelper.WriteField(_userGroupID);
            // Both permission sets are written as their integer values, which mirrors Load.
            row["AllowedPermissions"] = DBHelper.WriteField((int)_allowedPermissions);
            row["DeniedPermissions"] = DBHelper.WriteField((int)_deniedPermissions);
            row["Entail"] = DBHelper.WriteField(_entail);
        }

        /// <summary>
        /// Deletes the record represented by this class from the respective database table.
        /// </summary>
        public override void Delete()
        {
            // The row is deleted by ID before the base Delete runs, and the ObjectPermissions
            // cache entry is passed along with the statement.
            Project.DataQuerier.ExecuteNonQuery(string.Format(@"DELETE FROM [ObjectPermissions] WHERE [ID]={0}", ID),
                                                new DataCacheInformation("ObjectPermissions"));
            base.Delete();
        }

        /// <summary>
        /// Stores this object user object permission relationship to database.
        /// </summary>
        public override void Store()
        {
            // Fetch the row from database or create a new one
            using (IAdoNetUpdater updater = Project.DataQuerier.CreateUpdater())
            {
                // The row is selected by the current ID. When no row exists, for example for a new
                // object, CheckGetOrAddNewRow adds one.
                updater.Open(new DataCacheInformation("ObjectPermissions"), string.Format(
                    @"SELECT * FROM [ObjectPermissions] WHERE [ID]={0}", ID),
                    Project.DataQuerier.CreateParameterCollection());
                DataRow row = updater.CheckGetOrAddNewRow();
                Store(row);
                // The ID is passed by reference so that a newly inserted row writes its generated
                // identity back into this instance.
                updater.Update(ref _id, "ObjectPermissions");
            }
            // The base Store runs only after the row has been written.
            base.Store();
        }

        /// <summary>
        /// Copies the properties and fields of source to this business object.
        /// </summary>
        /// <param name="source">The source object to copy from.</param>
        /// <param name="attributeMaterialization">Specifies whether hidden attribute values should be overwritten in the copied object.</param>
        public override void CopyFrom(DBObjectBase source, AttributeMaterialization attributeMaterialization)
        {
            base.CopyFrom(source, attributeMaterialization);

            // The cast throws if the source is not an ObjectPermission.
            var src = (ObjectPermission)source;

            _allowedPermissions = src._allowedPermissions;
            _deniedPermissions = src._deniedPermissions;
            _userGroupID = src._userGroupID;
            _objectID = src._objectID;
            _objectType = src._objectType;
            _entail = src._entail;
        }
    }
}
