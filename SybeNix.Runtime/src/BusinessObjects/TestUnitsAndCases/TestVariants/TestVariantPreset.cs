/*
 * Persists a named preset of test variant values and the groups beneath it. The preset row holds
 * only a name and a UI category. Groups and their values live in their own tables and are fetched
 * through Project.TestVariantManager on every access. Load, Store and Delete wrap their database
 * work in a Before and an After dependency check, and the context returned by the first check is
 * passed to the second. DeepClone builds a stored copy top-down, saving each parent before its
 * children so the children can take its new ID.
 */
using System;
using System.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using SybeNix.Runtime.Code.BusinessLogic.Dependencies;
using SybeNix.Runtime.Code.BusinessObjects.Attributes;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.Sys;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestVariants
{
	public class TestVariantPreset : DBObjectBase, IComparable<TestVariantPreset>, IComparable, ICloneable
	{
		private string _name;
		private string _uiCategoryName;


		public TestVariantValueCollection VariantValues
		{
			get { return Project.TestVariantManager.GetTestVariantValues(this); }
		}

		public TestVariantPresetValueGroupCollection PresetValueGroups
		{
			get { return Project.TestVariantManager.GetAllTestVariantPresetValueGroups(this); }
		}

		public int PresetValueGroupsCount
		{
			get { return PresetValueGroups.Count; }
		}

		public override string TableName
		{
			get { return "TestVariantPresets"; }
		}

		public override string ShortTableName
		{
			get { return "TVP"; }
		}

		public override string UserReadableObjectType
		{
			get { return Resources.SR_TestVariantPreset_UserReadableObjectType_TestVariantPreset; }
		}

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		/// <summary>
		/// A null or empty stored value reads back as the default category. The setter and Store
		/// keep the raw value, so a blank category stays blank in the database.
		/// </summary>
		public string UICategoryName
		{
			get
			{
				if (!string.IsNullOrEmpty(_uiCategoryName))
					return _uiCategoryName;
				else
					return UICategoryNameCollection.DefaultUICategoryName;
			}
			set { _uiCategoryName = value; }
		}

		protected internal override string RelativeHtmlEditorInlineImagesFolderPath
		{
			get { return "TestVariantPreset"; }
		}

		/// <summary>
		/// Makes a shallow, unsaved copy: groups and values are not duplicated. DeepClone makes a
		/// stored copy with its children.
		/// </summary>
		public object Clone()
		{
			TestVariantPreset it = new TestVariantPreset();
			it.CopyFrom(this, AttributeMaterialization.Leave);
			return it;
		}

		public int CompareTo(object obj)
		{
			TestVariantPreset project = obj as TestVariantPreset;
			return CompareTo(project);
		}

		/// <summary>
		/// Orders by name using an ordinal, case-sensitive comparison; string.CompareOrdinal ranks
		/// a null name before any non-null one.
		/// </summary>
		public int CompareTo(TestVariantPreset other)
		{
			return string.CompareOrdinal(_name, other._name);
		}

		/// <summary>
		/// Each group's Delete removes its values before its own row, so the preset row stays but
		/// nothing below it does.
		/// </summary>
		public void RemoveAllValueGroups()
		{
			foreach (TestVariantPresetValueGroup group in PresetValueGroups)
				group.Delete();
		}
		/// <summary>
		/// Does nothing for an empty object; otherwise it re-reads this preset's row by ID and runs
		/// it through Load.
		/// </summary>
		public override void Reload()
		{
			if (!IsEmpty)
				Load(Project.TestVariantManager.GetTestVariantPresetByIDCore(ID));
		}

		public override void Load(DataRow row)
		{
			DependencyCheckContext context = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation { Item = this, CheckMode = DependencyCheckMode.BeforeLoad, OperationMode = DependencyOperationMode.FullObject }, DependencyCheckContext.Empty);
			base.Load(row);
			DBHelper.ReadField(out _name, row["Name"]);
			DBHelper.ReadField(out _uiCategoryName, row["UICategoryName"]);
			Project.DependencyManager.CheckDependencies(new DependencyCheckInformation { Item = this, CheckMode = DependencyCheckMode.AfterLoad, OperationMode = DependencyOperationMode.FullObject }, context);
		}

		protected internal override void Store(DataRow row)
		{
			base.Store(row);
			row["Name"] = DBHelper.WriteField(_name);
			row["UICategoryName"] = DBHelper.WriteField(_uiCategoryName);
		}

		public override void Store()
		{
			DependencyCheckContext context = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation { Item = this, CheckMode = DependencyCheckMode.BeforeStore, OperationMode = DependencyOperationMode.FullObject }, DependencyCheckContext.Empty);

			using (IAdoNetUpdater updater = Project.DataQuerier.CreateUpdater())
			{
				// Selects the row for the current ID. CheckGetOrAddNewRow yields the row to fill,
				// and Update receives _id by reference so a newly inserted record's key can be
				// written back.
				updater.Open(new DataCacheInformation("TestVariantPresets"), string.Format(@"SELECT * FROM [TestVariantPresets] WHERE [ID]={0}", ID), Project.DataQuerier.CreateParameterCollection());
				DataRow row = updater.CheckGetOrAddNewRow();
				Store(row);
				updater.Update(ref _id, "TestVariantPresets");
			}

			base.Store();
			Project.DependencyManager.CheckDependencies(new DependencyCheckInformation { Item = this, CheckMode = DependencyCheckMode.AfterStore, OperationMode = DependencyOperationMode.FullObject }, context);
		}

		public override void Delete()
		{
			DependencyCheckContext context = Project.DependencyManager.CheckDependencies(new DependencyCheckInformation { Item = this, CheckMode = DependencyCheckMode.BeforeDelete, OperationMode = DependencyOperationMode.FullObject }, DependencyCheckContext.Empty);

			// All three deletes share one transaction and are committed together only after the
			// last one has run.
			using (IAdoNetTransactionScope transactionScope = Project.DataQuerier.CreateTransactionScope())
			{
				transactionScope.BeginTransaction();
				// Values are deleted first because their rows are found through a subquery on the
				// groups table, which only works while the groups still exist. Child rows are
				// removed by SQL directly, not through each object's Delete.
				Project.DataQuerier.ExecuteNonQuery(transactionScope,
					string.Format(@"DELETE 
						FROM [TestVariantPresetValues] 
						WHERE [TestVariantPresetValues].[TestVariantPresetValueGroupID] IN
						(
							SELECT [TestVariantPresetValueGroups].[ID]
							FROM [TestVariantPresetValueGroups]
							WHERE [TestVariantPresetValueGroups].[TestVariantPresetID]={0}
						)", ID), new DataCacheInformation("TestVariantPresetValues", "TestVariantPresetValueGroups"));
				Project.DataQuerier.ExecuteNonQuery(transactionScope,
					string.Format(@"DELETE 
						FROM [TestVariantPresetValueGroups] 
						WHERE [TestVariantPresetID]={0}", ID), new DataCacheInformation("TestVariantPresetValueGroups"));
				Project.DataQuerier.ExecuteNonQuery(transactionScope,
					string.Format(@"DELETE 
						FROM [TestVariantPresets] 
						WHERE [ID]={0}", ID), new DataCacheInformation("TestVariantPresets"));
				transactionScope.CommitTransaction();
			}

			base.Delete();
			Project.DependencyManager.CheckDependencies(new DependencyCheckInformation { Item = this, CheckMode = DependencyCheckMode.AfterDelete, OperationMode = DependencyOperationMode.FullObject }, context);
		}

		/// <summary>
		/// Copies the base fields, then the name and the raw category. The cast throws
		/// InvalidCastException if source is not a TestVariantPreset.
		/// </summary>
		public override void CopyFrom(DBObjectBase source, AttributeMaterialization attributeMaterialization)
		{
			base.CopyFrom(source, attributeMaterialization);
			TestVariantPreset preset = (TestVariantPreset) source;
			_name = preset._name;
			_uiCategoryName = preset._uiCategoryName;
		}

		public TestVariantPreset DeepClone()
		{
			TestVariantPreset preset = Project.TestVariantManager.CreateNewTestVariantPreset();
			preset.CopyFrom(this, AttributeMaterialization.Leave);
			// IDs are reset before Store so its SELECT on [ID] does not pick up the source's row;
			// Store then gives the copy its own ID.
			preset.ResetID();
			preset.ResetUniqueID();
			preset.Store();

			foreach (TestVariantPresetValueGroup srcValueGroup in PresetValueGroups)
			{
				TestVariantPresetValueGroup destValueGroup = Project.TestVariantManager.CreateNewTestVariantPresetValueGroup();
				destValueGroup.CopyFrom(srcValueGroup, AttributeMaterialization.Leave);
				destValueGroup.ResetID();
				destValueGroup.ResetUniqueID();
				// Setting Preset copies preset.ID at this moment, which is why the new preset is
				// stored first. Likewise, the group is stored before its values take its ID.
				destValueGroup.Preset = preset;
				destValueGroup.Store();

				foreach (TestVariantPresetValue srcValue in srcValueGroup.PresetValues)
				{
					TestVariantPresetValue destValue = Project.TestVariantManager.CreateNewTestVariantPresetValue();
					destValue.CopyFrom(srcValue, AttributeMaterialization.Leave);
					destValue.ResetID();
					destValue.ResetUniqueID();
					destValue.TestVariantPresetValueGroup = destValueGroup;
					destValue.Store();
				}
			}
			return preset;
		}
	}
}
