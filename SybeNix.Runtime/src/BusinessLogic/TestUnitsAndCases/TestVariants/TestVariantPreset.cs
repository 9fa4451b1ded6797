/*
 * Represents a named preset stored as a row of the TestVariantPresets table. Its value groups and
 * variant values are not held in fields; they are fetched through Project.TestVariantManager each
 * time they are read. Load, Store and Delete each wrap their database work in a Before and an
 * After dependency check, and the context returned by the first check is passed to the second.
 * Delete removes the preset's child rows with direct SQL instead of calling the child objects'
 * Delete methods. DeepClone stores each copy before its children, so those children can record the
 * new ID. TestVariantPresetCollection sorts presets by name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using SybeNix.RuntimeBase.Code.Collections;
using SybeNix.Runtime.Code.Sys;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Dependencies;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants
{
	public class TestVariantPreset : 
		SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase, 
		System.IComparable<TestVariantPreset>, 
		System.IComparable, 
		ICloneable
	{
		#region private fields
		
		
		private string _name;
		
		
		private string _uiCategoryName;
		#endregion
		
		#region public properties
		
		/// <summary>
		/// Each read asks the manager again, so two reads may return different collection
		/// instances.
		/// </summary>
		public TestVariantValueCollection VariantValues {
			get {
				return Project.TestVariantManager.GetTestVariantValues(this);
			}
		}
		
		
		public TestVariantPresetValueGroupCollection PresetValueGroups {
			get {
				return Project.TestVariantManager.GetAllTestVariantPresetValueGroups(this);
			}
		}
		
		
		/// <summary>
		/// Fetches the whole group collection only to count it, so calling this in a loop repeats
		/// that lookup every time.
		/// </summary>
		public int PresetValueGroupsCount {
			get {
				return PresetValueGroups.Count;
			}
		}
		
		
		public override string TableName {
			get {
				return "TestVariantPresets";
			}
		}
		
		
		public override string ShortTableName {
			get {
				return "TVP";
			}
		}
		
		
		public override string UserReadableObjectType {
			get {
				return SybeNix.Runtime.Properties.Resources.SR_TestVariantPreset_UserReadableObjectType_TestVariantPreset;
			}
		}
		
		
		public string Name {
			get {
				return _name;
			}
			set {
				_name = value;
			}
		}
		
		
		/// <summary>
		/// A null or empty stored value reads back as
		/// UICategoryNameCollection.DefaultUICategoryName. Store writes the raw field, so setting
		/// "" still persists "" while the getter returns the default.
		/// </summary>
		public string UICategoryName {
			get {
				if (string.IsNullOrEmpty(_uiCategoryName) == false)
				{
					return _uiCategoryName;
				}
				else
				{
					return UICategoryNameCollection.DefaultUICategoryName;
				}
			}
			set {
				_uiCategoryName = value;
			}
		}
		
		
		protected internal override string RelativeHtmlEditorInlineImagesFolderPath {
			get {
				return "TestVariantPreset";
			}
		}
		#endregion
		
		#region public methods
		
		/// <summary>
		/// Builds a new unstored instance and copies it with CopyFrom. No value groups or values
		/// are copied; DeepClone does that.
		/// </summary>
		public object Clone()
		{
			TestVariantPreset obj = 
				new TestVariantPreset();
			obj.CopyFrom(this, AttributeMaterialization.Leave);
			return obj;
		}
		
		
		/// <summary>
		/// Any argument that is not a TestVariantPreset reaches the typed overload as null.
		/// </summary>
		public int CompareTo(object obj) {
			return CompareTo((obj as TestVariantPreset));
		}
		
		
		public int CompareTo(TestVariantPreset other) {
			// Ordinal comparison is case-sensitive and uses code-unit order, so "B" sorts before
			// "a". A null name sorts before any non-null name.
			return string.CompareOrdinal(_name, other._name);
		}
		
		
		/// <summary>
		/// The group collection is fetched once when the loop starts. Each group's own Delete also
		/// removes that group's values.
		/// </summary>
		public void RemoveAllValueGroups()
		{
			foreach (TestVariantPresetValueGroup presetValueGroup in PresetValueGroups)
			{
				presetValueGroup.Delete();
			}
		}
		
		
		/// <summary>
		/// Empty objects are skipped. If no row is found for the ID, the object keeps its current
		/// field values.
		/// </summary>
		public override void Reload() {
			if (IsEmpty == false) {
				SybeNix.Runtime.Code.Data.DataAccessProtector.Protect(
					Project,
					delegate {
						DataRow row = Project.TestVariantManager.GetTestVariantPresetByIDCore(ID);
						if (row != null) {
							Load(row);
						}
					});
			}
		}
		
		/// <summary>
		/// The AfterLoad check receives the context from the BeforeLoad check. The base fields are
		/// read before Name and UICategoryName.
		/// </summary>
		public override void Load(DataRow row) {
			SybeNix.Runtime.Code.BusinessLogic.Dependencies.DependencyCheckContext context;
			context = Project.DependencyManager.CheckDependencies(
				new DependencyCheckInformation() {
					Item = this, 
					CheckMode = SybeNix.Runtime.Code.BusinessLogic.Dependencies.DependencyCheckMode.BeforeLoad, 
					OperationMode = SybeNix.Runtime.Code.BusinessLogic.Dependencies.DependencyOperationMode.FullObject }, 
				SybeNix.Runtime.Code.BusinessLogic.Dependencies.DependencyCheckContext.Empty);

			base.Load(row);
			DBHelper.ReadField(out _name, row["Name"]);
			DBHelper.ReadField(out _uiCategoryName, row["UICategoryName"]);

			Project.DependencyManager.CheckDependencies(
				new DependencyCheckInformation() {
					Item = this, 
					CheckMode = SybeNix.Runtime.Code.BusinessLogic.Dependencies.DependencyCheckMode.AfterLoad, 
					OperationMode = SybeNix.Runtime.Code.BusinessLogic.Dependencies.DependencyOperationMode.FullObject }, 
				context);
		}
		
		/// <summary>
		/// Fills a row the caller supplies. The public Store below calls this overload between
		/// opening the updater and calling Update.
		/// </summary>
		protected internal override void Store(DataRow row, DBObjectStoreOptions storeOptions = null) {
			base.Store(row, storeOptions);
			row["Name"] = DBHelper.WriteField(_name);
			row["UICategoryName"] = DBHelper.WriteField(_uiCategoryName);
		}
		
		/// <summary>
		/// Opens an updater on the row with this ID. CheckGetOrAddNewRow supplies the row that the
		/// row-level Store overload fills. Update takes _id by ref, so it can write an ID back into
		/// this object.
		/// </summary>
		public override void Store(DBObjectStoreOptions storeOptions = null) {
			SybeNix.Runtime.Code.BusinessLogic.Dependencies.DependencyCheckContext context;
			context = Project.DependencyManager.CheckDependencies(
				new DependencyCheckInformation() {
					Item = this, 
					CheckMode = SybeNix.Runtime.Code.BusinessLogic.Dependencies.DependencyCheckMode.BeforeStore, 
					OperationMode = SybeNix.Runtime.Code.BusinessLogic.Dependencies.DependencyOperationMode.FullObject }, 
				SybeNix.Runtime.Code.BusinessLogic.Dependencies.DependencyCheckContext.Empty);

			using (IAdoNetUpdater updater = (Project.DataQuerier.CreateUpdater())) 
			{
				updater.Open(
					new DataCacheInformation(new [] { "TestVariantPresets" }),
					$"SELECT * FROM [TestVariantPresets] WHERE [ID]={ID}", 
					Project.DataQuerier.CreateParameterCollection());
				DataRow row = updater.CheckGetOrAddNewRow();
				Store(row);
				updater.Update(ref _id, "TestVariantPresets");
			}
			
			// Runs only after the row has been written and _id updated.
			base.Store(storeOptions);

			Project.DependencyManager.CheckDependencies(
				new DependencyCheckInformation() {
					Item = this, 
					CheckMode = SybeNix.Runtime.Code.BusinessLogic.Dependencies.DependencyCheckMode.AfterStore, 
					OperationMode = SybeNix.Runtime.Code.BusinessLogic.Dependencies.DependencyOperationMode.FullObject }, 
				context);
		}
		
		/// <summary>
		/// The deletes run from the deepest level up: values, then groups, then the preset. The
		/// first statement finds values through a subquery on the group rows. If the groups were
		/// deleted first, that subquery would match nothing and the value rows would stay behind.
		/// </summary>
		public override void Delete() {
			SybeNix.Runtime.Code.BusinessLogic.Dependencies.DependencyCheckContext context;
			context = Project.DependencyManager.CheckDependencies(
				new DependencyCheckInformation() { 
					Item = this, 
					CheckMode = SybeNix.Runtime.Code.BusinessLogic.Dependencies.DependencyCheckMode.BeforeDelete, 
					OperationMode = SybeNix.Runtime.Code.BusinessLogic.Dependencies.DependencyOperationMode.FullObject }, 
				SybeNix.Runtime.Code.BusinessLogic.Dependencies.DependencyCheckContext.Empty);
			
			Project.DataQuerier.ExecuteNonQuery(
				$@"DELETE 
						FROM [TestVariantPresetValues] 
						WHERE [TestVariantPresetValues].[TestVariantPresetValueGroupID] IN
						(
							SELECT [TestVariantPresetValueGroups].[ID]
							FROM [TestVariantPresetValueGroups]
							WHERE [TestVariantPresetValueGroups].[TestVariantPresetID]={ID}
						)", 
				new DataCacheInformation(
					new [] { 
						"TestVariantPresetValues", 
						"TestVariantPresetValueGroups" 
					}
				));
			Project.DataQuerier.ExecuteNonQuery(
				$@"DELETE 
						FROM [TestVariantPresetValueGroups] 
						WHERE [TestVariantPresetID]={ID}", 
				new DataCacheInformation(
					new [] { 
						"TestVariantPresetValueGroups"
					}
				));
			Project.DataQuerier.ExecuteNonQuery(
				$@"DELETE 
						FROM [TestVariantPresets] 
						WHERE [ID]={ID}", 
				new DataCacheInformation(
					new [] { 
						"TestVariantPresets"
					}
				));
			
			base.Delete();

			Project.DependencyManager.CheckDependencies(
				new DependencyCheckInformation() {
					Item = this, CheckMode = 
					SybeNix.Runtime.Code.BusinessLogic.Dependencies.DependencyCheckMode.AfterDelete, 
					OperationMode = SybeNix.Runtime.Code.BusinessLogic.Dependencies.DependencyOperationMode.FullObject },
				context);
		}
		
		public override void CopyFrom(
			SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase source, 
			Attributes.AttributeMaterialization attributeMaterialization) {
			
			base.CopyFrom(source, attributeMaterialization);
			TestVariantPreset src = 
				((TestVariantPreset)(source));
			_name = src._name;
			_uiCategoryName = src._uiCategoryName;
		}
		
		/// <summary>
		/// Copies the preset, every group and every value into new rows. ResetID and ResetUniqueID
		/// are called before each Store, so every copy becomes its own row and does not overwrite
		/// its source.
		/// </summary>
		public TestVariantPreset DeepClone()
		{
			var clone = Project.TestVariantManager.CreateNewTestVariantPreset();
			clone.CopyFrom(this, AttributeMaterialization.Leave);
			clone.ResetID();
			clone.ResetUniqueID();
			// The clone must be stored before its groups: the Preset setter records 0 for an empty
			// preset, so an unstored clone would leave every copied group without a parent.
			clone.Store();
			
			foreach (TestVariantPresetValueGroup presetValueGroup in PresetValueGroups)
			{
				var presetValueGroupClone = Project.TestVariantManager.CreateNewTestVariantPresetValueGroup();
				presetValueGroupClone.CopyFrom(presetValueGroup, AttributeMaterialization.Leave);
				presetValueGroupClone.ResetID();
				presetValueGroupClone.ResetUniqueID();
				// Sets the group's preset ID to the stored clone's ID, replacing the source
				// preset's ID that CopyFrom carried over.
				presetValueGroupClone.Preset = clone;
				presetValueGroupClone.Store();
				
				foreach (TestVariantPresetValue presetValue in presetValueGroup.PresetValues)
				{
					var presetValueClone = Project.TestVariantManager.CreateNewTestVariantPresetValue();
					presetValueClone.CopyFrom(presetValue, AttributeMaterialization.Leave);
					presetValueClone.ResetID();
					presetValueClone.ResetUniqueID();
					// The group clone was stored just above, so this records its ID and not 0.
					presetValueClone.TestVariantPresetValueGroup = presetValueGroupClone;
					presetValueClone.Store();
				}
			}
			
			return clone;
		}
		#endregion
	}
	
	
	
	
	
	/// <summary>
	/// Only the constructor that takes a sequence sorts, and it sorts by name through CompareTo;
	/// the parameterless constructor leaves the collection empty and unsorted.
	/// </summary>
	public class TestVariantPresetCollection : DBObjectCollectionBase<TestVariantPreset>
	{
		public TestVariantPresetCollection()
		{
		}
		
		public TestVariantPresetCollection(
			IEnumerable<TestVariantPreset> collection) : 
				base(collection, true /* checkForIllegalCast */)
		{
			Sort();
		}
	}
}
