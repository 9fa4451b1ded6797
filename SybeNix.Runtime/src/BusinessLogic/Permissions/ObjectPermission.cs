using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Permissions
{
  /// <summary>
  /// Enthält alle Rechte die ein Entwickler an einem Objekt für eine Benutzergruppe vergibt.
  /// </summary>
  [DebuggerDisplay("ID = {ID}, group = '{UserGroupName}', permissions = {AllowedPermissions}, entail = '{_entail}'")]
  public class ObjectPermission : DBObjectBase, ICloneable
  {
    #region protected Members

    /// <summary>
    /// Whether this permission is passed on further; it is stored in the Entail column and kept by
    /// CopyFrom and Clone.
    /// </summary>
    private bool _entail = false;
    private int _objectID;
    private string _objectType;
    private int _userGroupID;

    #endregion protected Members

    #region Implementation Of DBobjectBase

    public override string UserReadableObjectType
    {
      get { return Resources.SR_ObjectPermission_UserReadableObjectType_ObjectPermission; }
    }

    #endregion Implementation Of DBobjectBase

    #region Properties

    /// <summary>
    /// Die ID des <see cref="IPermittableObject"/>s, welchem dieser ObjectPermission zugeordnet wird.
    /// </summary>
    public int ObjectID
    {
      get { return _objectID; }
      set { _objectID = value; }
    }

    /// <summary>
    /// Der Typ des <see cref="IPermittableObject"/>s, welchem dieser ObjectPermission zugeordnet wird.
    /// </summary>
    public string ObjectType
    {
      get { return _objectType; }
      set { _objectType = value; }
    }

    /// <summary>
    /// Das Objekt, dem die <see cref="ObjectPermission"/> zugeordnet wird.
    /// </summary>
    public IPermittableObject Object
    {
      // Setting only copies ID and Type; there is no getter, so the object itself is not kept.
      // Null resets both, ID to 0 and type to null.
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
    /// Die ID der Benutzergruppe, die in <see cref="AllowedPermissions"/> enthaltenen Rechte besitzt.
    /// </summary>
    public int UserGroupID
    {
      set { _userGroupID = value; }
      get { return _userGroupID; }
    }

    /// <summary>
    /// Die <see cref="UserGroup"/>, der dieser ObjectPermission zugeordnet wird.
    /// </summary>
    public UserGroup UserGroup
    {
      // Resolved through the user manager on every read, so a changed UserGroupID takes effect at
      // once.
      get { return Project.UserManager.GetUserGroupByID(_userGroupID); }
      // A null or empty group is stored as ID 0.
      set { _userGroupID = (IsNullOrEmpty(value) ? 0 : value.ID); }
    }

    /// <summary>
    /// Das was die <see cref="UserGroup"/> alles machen darf.
    /// </summary>
    public AllowedObjectPermissions AllowedPermissions { get; set; }

    /// <summary>
    /// Text built from the enum descriptions of AllowedPermissions, for display only.
    /// </summary>
    public string DisplayAllowedPermissions { get { return StringHelper.GetEnumDescription(AllowedPermissions, true); } }

    /// <summary>
    /// Das was die <see cref="UserGroup"/> nicht machen darf.
    /// </summary>
    public AllowedObjectPermissions DeniedPermissions { get; set; }

    protected internal override string RelativeHtmlEditorInlineImagesFolderPath
    {
      get { return "ObjectPermission"; }
    }

    #endregion Properties

    #region Properties From Interface IDBObject

    /// <summary>
    /// Gibt den Namen der Tabelle an, in welche Objekte vom Typ des betreffenden abgeleiteten Objektes,
    /// MSSQL-Datenbank geschrieben werden.
    /// </summary>
    public override string TableName
    {
      get { return "ObjectPermissions"; }
    }

    /// <summary>
    /// Gibt einen Kurznamen für den TableName an.
    /// Dieser Name wird benutzt um ungültige Bezeichner eines Datenbankmoduls zu kürzen.
    /// Einige Datenbankmodule (insbesondere MSJet) sind nicht dazu in der Lage eine SELECT Abfrage durchzuführen
    /// falls sich der Bezeichner der Tabelle (TableName) oder einer der Spalten im SELECT mehr als 15 Zeichen und/oder einen Unterstrich ( _ ) enthält.
    /// Falls es zu solchen Bezeichnern kommt so muss man TableName künstlich verkürzen.
    /// Da die Datenbankmodule keinen Kurzname der Tabelle liefern können, muss man ihn selbst festlegen.
    /// Der Kurzname muss ein eindeutiger Bezeichner sein. (Bsp.: Tabelle OpenOrdersView kann
    /// auf OOV gekürzt werden).
    /// WICHTIG: Der Kurzname darf nicht in der OriginalTabellen vorhanden sein. Solche Verwechslungen
    /// können von Datenbankmodul wie MSJet nciht erkannt werden.
    /// </summary>
    public override string ShortTableName
    {
      // Must stay unique and must not also appear as a name in the original tables, because some
      // database engines cannot tell the two apart.
      get { return "OP"; }
    }

    #endregion Properties From Interface IDBObject

    /// <summary>
    /// Empty string rather than null when the group cannot be resolved, so bindings always get
    /// text.
    /// </summary>
    public string UserGroupName
    {
      get
      {
        var userGroup = this.UserGroup;
        if (!IsNullOrEmpty(userGroup))
        {
          return userGroup.Name;
        }
        return string.Empty;
      }
    }

    public bool Entail
    {
      get
      {
        return this._entail;
      }
      set
      {
        _entail = value;
      }
    }

    /// <summary>
    /// Same rule as UserGroupName: empty string when no group is found.
    /// </summary>
    public string UserGroupUICategoryName
    {
      get
      {
        var userGroup = this.UserGroup;
        if (!IsNullOrEmpty(userGroup))
        {
          return userGroup.UICategoryName;
        }
        return string.Empty;
      }
    }

    #region Public Methods

    /// <summary>
    /// Erzeugt einen Clone dieses Objekts.
    /// </summary>
    /// <returns></returns>
    public object Clone()
    {
      var clone = new ObjectPermission();
      // Leave is passed on to the base copy; every field of this class is value-typed or a string,
      // so the clone shares no mutable state with the source.
      clone.CopyFrom(this, AttributeMaterialization.Leave);
      return clone;
    }

    /// <summary>
    /// Sets the properties of the Object with the DataContent.
    /// </summary>
    /// <param name="row"></param>
    public override void Load(DataRow row)
    {
      base.Load(row);

      DBHelper.ReadField(out _objectID, row["ObjectID"]);
      DBHelper.ReadField(out _objectType, row["ObjectType"]);
      // The column is named GroupID, not UserGroupID; Store writes to the same name.
      DBHelper.ReadField(out _userGroupID, row["GroupID"]);
      DBHelper.ReadField(out _entail, row["Entail"]);

      // Permissions are kept as int columns and cast back to the flags enum; unknown bits are kept
      // as they are, not dropped.
      int iAllowedPermissions;
      DBHelper.ReadField(out iAllowedPermissions, row["AllowedPermissions"]);
      this.AllowedPermissions = (AllowedObjectPermissions)iAllowedPermissions;

      int iDeniedPermissions;
      DBHelper.ReadField(out iDeniedPermissions, row["DeniedPermissions"]);
      this.DeniedPermissions = (AllowedObjectPermissions)iDeniedPermissions;
    }

    /// <summary>
    /// Write the properties to the datarow
    /// </summary>
    /// <param name="row"></param>
    protected internal override void Store(DataRow row, DBObjectStoreOptions storeOptions = null)
    {
      // The base fields are written first, then the fields of this class, mirroring the order in
      // Load.
      base.Store(row, storeOptions);

      row["ObjectID"] = DBHelper.WriteField(_objectID);
      row["ObjectType"] = DBHelper.WriteField(_objectType);
      row["GroupID"] = DBHelper.WriteField(_userGroupID);
      row["AllowedPermissions"] = DBHelper.WriteField((int)this.AllowedPermissions);
      row["DeniedPermissions"] = DBHelper.WriteField((int)this.DeniedPermissions);
      row["Entail"] = DBHelper.WriteField(this._entail);
    }

    /// <summary>
    /// Deletes the row with the referenced field ID in the MSSQL-Table.
    /// It is permitted to call this method for non existing rows.
    /// </summary>
    public override void Delete()
    {
      // The row goes first, then base.Delete; the cache entry for the table is given so cached
      // reads of ObjectPermissions are invalidated.
      Project.DataQuerier.ExecuteNonQuery("DELETE FROM [" + TableName + "] WHERE [ID]=" + this.ID, new DataCacheInformation(new[] { TableName }));
      base.Delete();
    }

		/// <summary>
		/// Speichert die Daten dieses Objektes in der Datenbank.
		/// </summary>
		public override void Store(DBObjectStoreOptions storeOptions = null)
    {
      // The updater is opened on this object's row only. A new object has no matching row, so
      // CheckGetOrAddNewRow adds one.
      using (IAdoNetUpdater updater = Project.DataQuerier.CreateUpdater())
      {
        updater.Open(new DataCacheInformation(new[] { TableName }), "SELECT * FROM [" + TableName + "] WHERE [ID]=" + this.ID, Project.DataQuerier.CreateParameterCollection(Array.Empty<DbParameter>()));
        DataRow row = updater.CheckGetOrAddNewRow();
        this.Store(row);
        // Update writes back through ref _id, so a newly inserted row gives this object its
        // database ID before base.Store runs.
        updater.Update(ref _id, TableName);
      }
      base.Store(storeOptions);
    }

    public override void CopyFrom(DBObjectBase source, AttributeMaterialization attributeMaterialization)
    {
      base.CopyFrom(source, attributeMaterialization);
      // Throws InvalidCastException if the source is not an ObjectPermission; the base copy has
      // already run by then.
      var src = ((ObjectPermission)source);
      this.AllowedPermissions = src.AllowedPermissions;
      this.DeniedPermissions = src.DeniedPermissions;
      this._userGroupID = src._userGroupID;
      this._objectID = src._objectID;
      this._objectType = src._objectType;
      this._entail = src._entail;
    }

    #endregion Public Methods
  }
}
