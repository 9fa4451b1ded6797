using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Path;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Properties;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Attribute = SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases
{
	/// <summary>
	/// Schnelleingabezeile innerhalb eines Testfalls.
	/// </summary>
	[DebuggerDisplay("ID = {ID}, parent variant = {_testCaseVariantID}")]
	public class TestCaseQuickRow : DBObjectBase, IComparable<TestCaseQuickRow>, IComparable, ICloneable, IHierarchy, IVisualPathProvider, IOrderPosition, IAttributeAware
	{
		/// <summary>
		/// Sort key for rows within a variant; compared first, with the ID breaking ties.
		/// </summary>
		private int _orderPosition;

		/// <summary>
		/// ID of the owning variant; 0 means no variant is set.
		/// </summary>
		private int _testCaseVariantID;

		/// <summary>
		/// Cached parent chain as computed by HierarchyHelper; stored as DB NULL when null.
		/// </summary>
		private string _parentHierarchyIDs;

		/// <summary>
		/// Variante, der die Schnelleingabezeile zugeordnet ist.
		/// </summary>
		public TestCaseVariant Variant
		{
			// Resolved on every access through the manager, so it reflects the current ID and not
			// a held reference.
			get => Project.TestCaseManager.GetTestCaseVariantByID(_testCaseVariantID);
			// An empty or null variant is stored as ID 0.
			set => _testCaseVariantID = IsNullOrEmpty(value) ? 0 : value.ID;
		}


		/// <summary>
		/// Liste der zugehörigen Zellen.
		/// </summary>
		public TestCaseQuickCellCollection Cells => Project.TestCaseManager.GetTestQuickCells(this);

		/// <summary>
		/// Anzeigename der Kategorie, in der alle benutzerdefinierten Testfälle standardmäßig angezeigt werden.
		/// </summary>
		public static string DefaultUICategoryName => Resources.SR_User_DefaultUICategoryName_Standard;

		/// <summary>
		/// Relativer Ordnerpfad für eingebettete Bilder des HTML-Editors.
		/// </summary>
		protected internal override string RelativeHtmlEditorInlineImagesFolderPath => "TestCaseQuickRow";

		public override string TableName => "TestCaseQuickRows";

		public override string ShortTableName => "TCQR";

		public override string UserReadableObjectType => Resources.TestCaseQuickRow_UserReadableObjectType;

		/// <summary>
		/// The copy shares the source's ID and parent fields; attributes are left as they are.
		/// </summary>
		public object Clone()
		{
			var clone = new TestCaseQuickRow();
			clone.CopyFrom(this, AttributeMaterialization.Leave);
			return clone;
		}

		#region IHierarchy Members

		int IHierarchy.HierarchyItemID => ID;

		string IHierarchy.HierarchyItemTypeName => ShortTableName;

		IHierarchy IHierarchy.ParentHierarchyItem => Variant;

		/// <summary>
		/// Cells are the child items of a row in the hierarchy.
		/// </summary>
		IHierarchy[] IHierarchy.ChildHierarchyItems => Array.ConvertAll(Cells.ToArray(), x => (IHierarchy) x);

		string IHierarchy.ParentHierarchyIDs => _parentHierarchyIDs;

		int IHierarchy.ParentHierarchyItemID => _testCaseVariantID;

		bool IHierarchy.DoParticipateInResultCumulation => true;

		/// <summary>
		/// Updates the cached field first and then writes only that column, so the in-memory row
		/// and the table agree.
		/// </summary>
		void IHierarchy.RecalculateParentHierarchyIDs()
		{
			var parentIDs = HierarchyHelper.RecalculateParentHierarchyIDs(this);
			_parentHierarchyIDs = parentIDs;
			Project.DataQuerier.ExecuteNonQuery(
				$"UPDATE [TestCaseQuickRows] SET [ParentHierarchyIDs]=@IDs WHERE [ID]=@ID",
				Project.DataQuerier.CreateParameterCollection(
					Project.DataQuerier.CreateParameter("@IDs", parentIDs),
					Project.DataQuerier.CreateParameter("@ID", ID)),
				new DataCacheInformation("TestCaseQuickRows"));
		}

		/// <summary>
		/// A null parent detaches the row by storing variant ID 0. This statement and its cache key
		/// target the table named TestCaseQuickRows.
		/// </summary>
		void IHierarchy.SetAndStoreNewParent(IHierarchy parent, AsynchronousMode asynchronousMode)
		{
			_testCaseVariantID = (parent != null) ? parent.HierarchyItemID : 0;
			Project.DataQuerier.ExecuteNonQuery(
				"UPDATE [TestCaseQuickRows]\r\n\t\t\t\t\tSET [TestCaseVariantID]=@VariantID\r\n\t\t\t\t\tWHERE [ID]=@ID",
				Project.DataQuerier.CreateParameterCollection(
					Project.DataQuerier.CreateParameter("@VariantID", _testCaseVariantID),
					Project.DataQuerier.CreateParameter("@ID", ID)),
				new DataCacheInformation("TestCaseQuickRows"));
		}

		HierarchyRootType IHierarchy.RootType => HierarchyRootType.TestCaseLibrary;

		#endregion

		#region IOrderPosition Members

		public int OrderPosition
		{
			get => ((IOrderPosition)this).OrderPosition;
			set => ((IOrderPosition)this).OrderPosition = value;
		}

		int IOrderPosition.OrderPosition
		{
			get => _orderPosition;
			set => _orderPosition = value;
		}

		/// <summary>
		/// Writes only the OrderPosition column; the other fields are left as stored.
		/// </summary>
		void IOrderPosition.StoreOrderPosition(OrderPositionStoreInformation storeInformation)
		{
			Project.DataQuerier.ExecuteNonQuery(
				"UPDATE [TestCaseQuickRows]\r\n\t\t\t\t\tSET [OrderPosition]=@OrderPosition\r\n\t\t\t\t\tWHERE [ID]=@ID",
				Project.DataQuerier.CreateParameterCollection(
					Project.DataQuerier.CreateParameter("@OrderPosition", _orderPosition),
					Project.DataQuerier.CreateParameter("@ID", ID)),
				new DataCacheInformation("TestCaseQuickRows"));
		}

		#endregion

		#region IVisualPathProvider Members

		/// <summary>
		/// Vollständiger Pfad.
		/// </summary>
		string IVisualPathProvider.FullVisualPath
		{
			get
			{
				IVisualPathProvider parentPath = Variant;
				string parentString = (parentPath == null) ? string.Empty : parentPath.FullVisualPath;

				// Trim removes the leading blanks when there is no variant, leaving just the ID,
				// e.g. "17"; with a parent it gives "parent separator 17".
				return $"{((parentPath == null) ? string.Empty : parentString)} {((parentPath == null) ? string.Empty : VisualPathHelper.VisualPathSeparator)} {_id}".Trim();
			}
		}

		public string FullVisualPath => ((IVisualPathProvider)this).FullVisualPath;

		/// <summary>
		/// Vollständiger Eltern-Pfad.
		/// </summary>
		string IVisualPathProvider.FullVisualParentPath
		{
			get
			{
				IVisualPathProvider parentPath = Variant;
				return (parentPath != null) ? parentPath.FullVisualPath : string.Empty;
			}
		}

		/// <summary>
		/// Vollständiger Pfad, mit den Nummern des Testplans.
		/// </summary>
		string IVisualPathProvider.NumberedFullVisualPath
		{
			get
			{
				IVisualPathProvider parentPath = Variant;
				string parentString = (parentPath == null) ? string.Empty : parentPath.NumberedFullVisualPath;

				// Same layout as FullVisualPath, but built on the parent's numbered path.
				return $"{((parentPath == null) ? string.Empty : parentString)} {((parentPath == null) ? string.Empty : VisualPathHelper.VisualPathSeparator)} {_id}".Trim();
			}
		}

		#endregion

		/// <summary>
		/// The source must be a TestCaseQuickRow, or the cast throws.
		/// </summary>
		public override void CopyFrom(DBObjectBase source, AttributeMaterialization attributeMaterialization)
		{
			base.CopyFrom(source, attributeMaterialization);

			// Clone
			var sourceItem = (TestCaseQuickRow) source;
			_testCaseVariantID = sourceItem._testCaseVariantID;
			_orderPosition = sourceItem._orderPosition;
			_parentHierarchyIDs = sourceItem._parentHierarchyIDs;
		}

		/// <summary>
		/// Kernel-API- und zu überschreibende Methode.
		/// Löscht das Objekt aus der Datebank.
		/// </summary>
		public override void Delete()
		{
			// Cells are removed before their row so that no cell is left pointing to a deleted
			// row.
			Project.DataQuerier.ExecuteNonQuery(
				"DELETE FROM [TestCaseQuickCells]\r\n\t\t\t\t\tWHERE [TestCaseQuickRowID]=@ID",
				Project.DataQuerier.CreateParameterCollection(
					Project.DataQuerier.CreateParameter("@ID", ID)),
				new DataCacheInformation("TestCaseQuickCells"));

			Project.DataQuerier.ExecuteNonQuery(
				"DELETE FROM [TestCaseQuickRows] WHERE [ID]=@ID",
				Project.DataQuerier.CreateParameterCollection(
					Project.DataQuerier.CreateParameter("@ID", ID)),
				new DataCacheInformation("TestCaseQuickRows"));

			base.Delete();
		}

		/// <summary>
		/// Kernel-API- und zu überschreibende Methode.
		/// Persistiert das Objekt in der Datebank.
		/// </summary>
		public override void Store(DBObjectStoreOptions storeOptions = null)
		{
			// Loads the existing row by ID or adds a new one; Update writes back the generated ID
			// for new rows through the ref.
			using (IAdoNetUpdater updater = Project.DataQuerier.CreateUpdater())
			{
				updater.Open(new DataCacheInformation("TestCaseQuickRows"), "SELECT * FROM [TestCaseQuickRows] WHERE [ID]=@ID", Project.DataQuerier.CreateParameterCollection(
					Project.DataQuerier.CreateParameter("@ID", ID)));
				DataRow row = updater.CheckGetOrAddNewRow();
				Store(row, null);
				updater.Update(ref _id, "TestCaseQuickRows");
			}

			// Base persistence runs only after this table's row has been written.
			base.Store(storeOptions);
		}

		/// <summary>
		/// Persistiert das Objekt in der Datebank.
		/// </summary>
		protected internal override void Store(DataRow row, DBObjectStoreOptions storeOptions = null)
		{
			base.Store(row, storeOptions);

			row["TestCaseVariantID"] = DBHelper.WriteField(_testCaseVariantID);
			row["OrderPosition"] = DBHelper.WriteField(_orderPosition);
			row["ParentHierarchyIDs"] = DBHelper.WriteField(_parentHierarchyIDs, NullBehaviour.DbNull);
		}

		/// <summary>
		/// Erzeugt ein Objekt anhand vorhandener DB-Informationen.
		/// </summary>
		public override void Load(DataRow row)
		{
			base.Load(row);

			DBHelper.ReadField(out _testCaseVariantID, row["TestCaseVariantID"]);
			DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);
			DBHelper.ReadField(out _parentHierarchyIDs, row["ParentHierarchyIDs"]);
		}

		int IComparable<TestCaseQuickRow>.CompareTo(TestCaseQuickRow other)
		{
			// Order position comes first; equal positions fall back to ID so the order is total
			// and stable.
			int orderPositionCompareResult = _orderPosition.CompareTo(other._orderPosition);

			if (orderPositionCompareResult != 0)
			{
				return orderPositionCompareResult;
			}

			return _id.CompareTo(other._id);
		}

		/// <summary>
		/// obj must be a TestCaseQuickRow; any other type makes the cast throw.
		/// </summary>
		int IComparable.CompareTo(object obj)
		{
			return ((IComparable<TestCaseQuickRow>) this).CompareTo((TestCaseQuickRow) obj);
		}

		#region persistent relations

		/// <summary>
		/// Same backing field as Variant; both properties read and write the variant ID.
		/// </summary>
		public TestCaseVariant TestCaseVariant
		{
			get => Project.TestCaseManager.GetTestCaseVariantByID(_testCaseVariantID);
			set => _testCaseVariantID = IsNullOrEmpty(value) ? 0 : value.ID;
		}

		#endregion

		/// <summary>
		/// Der Standard-Attributsstil, der für alle direkt untergeordneten Attribute gilt.
		/// Der Setter ist nur ein Dummy. Ein Einspielen des Standard-Attributsstils für untergeordnete Attribute kann nicht erfolgen.
		/// </summary>
		AttributeStyle IAttributeAware.DefaultAttributeStyleForChildElements
		{
			// Rows carry no style for child elements; writes are ignored.
			get => null;
			set { }
		}

		/// <summary>
		/// Der alternativ zu verwendende Standard-Attributsstil, der für alle direkt untergeordneten Attribute gilt.
		/// Der Setter ist nur ein Dummy.
		/// </summary>
		AttributeStyle IAttributeAware.AlternativeDefaultAttributeStyleForChildElements
		{
			get => null;
			set { }
		}

		/// <summary>
		/// Ermittelt den effektiven Attributsstil aus den Projekteinstellungen.
		/// </summary>
		AttributeStyle IAttributeAware.EffectiveDefaultAttributeStyleForThisElement => Project.Settings.SettingsAttributeStyles.GetDefaultAttributeStyleFor(AttributeStyleFor.TestCaseQuickRows);

		/// <summary>
		/// Es gibt keinen alternativen effektiven Attributsstil.
		/// </summary>
		AttributeStyle IAttributeAware.AlternativeEffectiveDefaultAttributeStyleForThisElement => null;

		/// <summary>
		/// Nothing is stored, since rows have no child attribute style.
		/// </summary>
		void IAttributeAware.StoreDefaultAttributeStyleForChildElements()
		{
			// not supported
		}

		int IAttributeAware.ID => ID;

		string IAttributeAware.Type => TableName;

		AttributeCollection IAttributeAware.Attributes => Project.AttributeManager.GetAttributesForObject(this);

		/// <summary>
		/// Liefert die höhergestuften Attribute des aktuellen Attributsbewahrers zurück.
		/// </summary>
		AttributeCollection IAttributeAware.PromotedAttributes => Project.AttributeManager.GetPromotedAttributesForObject(this);

		/// <summary>
		/// Liefert die höhergestuften Attribute des aktuellen Attributsbewahrers zurück (deep).
		/// </summary>
		AttributeCollection IAttributeAware.PromotedAttributesDeep => Project.AttributeManager.GetPromotedAttributesForObjectDeep(this);

		/// <summary>
		/// Liefert die kumulierten effektiven Attribute des aktuellen Attributsbewahrers zurück.
		/// </summary>
		AttributeCollection IAttributeAware.CumulatedEffectiveAttributes => Project.AttributeManager.GetCumulatedEffectiveAttributesForObject(this);

		/// <summary>
		/// Ermittelt den übergeordneten Attributsbewahrer des aktuellen Attributsbewahrers.
		/// </summary>
		IAttributeAware IAttributeAware.ParentAttributeAware => TestCaseVariant;

		/// <summary>
		/// Liefert die untergeordneten Attributsbewahrer.
		/// </summary>
		IAttributeAware[] IAttributeAware.ChildAttributeAwares => System.Array.Empty<IAttributeAware>();

		Attribute IAttributeAware.GetAttribute(AttributeStyleField field)
		{
			return Project.AttributeManager.GetAttribute(this, field);
		}

		/// <summary>
		/// Liefert ein Attribut.
		/// </summary>
		public Attribute GetAttribute(string attributeName, AttributeStyleField field)
		{
			return Project.AttributeManager.GetAttribute(this, attributeName, field);
		}

		/// <summary>
		/// Liefert ein Attribut.
		/// </summary>
		public Attribute GetAttribute(string attributeName, bool inheritedToo)
		{
			return Project.AttributeManager.GetAttribute(this, attributeName, inheritedToo);
		}

		/// <summary>
		/// Löscht alle Attribute des Attributsbewahrers.
		/// </summary>
		void IAttributeAware.DeleteAllAttributes()
		{
			Project.AttributeManager.DeleteAllAttributes(this);
		}
	}
}
