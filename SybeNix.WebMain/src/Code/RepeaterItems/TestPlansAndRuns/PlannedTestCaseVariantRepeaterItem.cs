/*
 * Wraps one planned test case variant as a data-binding row, exposing flat display properties that
 * tolerate a missing item or result. The variant values and the result item are read lazily from
 * Item and cached in fields. Through ICustomTypeDescriptor the row also presents a dynamic
 * property set: an ID column followed by one column per test variant of the current project. That
 * set is built on the first GetProperties call and kept per instance. Each variant column looks up
 * its value in this row's cached VariantValues.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web;
using ZetaLongPaths;
using SybeNix.Runtime.Code.BusinessLogic.Path;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Sys;
using SybeNix.WebMain.Code.AppHost;

namespace SybeNix.WebMain.Code.RepeaterItems.TestPlansAndRuns
{
	public class PlannedTestCaseVariantRepeaterItem
		: Base.RepeaterItemBase<PlannedTestCaseVariantRepeaterItem, PlannedTestCaseVariant>
		, ICustomTypeDescriptor
	{
		#region Consts
		private const string ConstID = "__ID";
		#endregion // Consts

		#region Properties

		#region Non Visible Properties

		#region VariantValues

		/// <summary>
		/// Cache for VariantValues; stays null until a read finds Item set.
		/// </summary>
		private PlannedTestCaseVariantValueCollection _vvs;
		public PlannedTestCaseVariantValueCollection VariantValues
		{
			get
			{
				// A null Item leaves the cache empty so a later read can still fill it.
				if (_vvs == null && Item != null)
				{
					_vvs = Item.PlannedTestCaseVariantValues;
				}
				return _vvs;
			}
		}
		#endregion // VariantValues
		#region resultItem

		/// <summary>
		/// Cache for the result item, filled on first read once Item is set; shared by Date,
		/// Result, Description, Duration and Tester.
		/// </summary>
		private PlannedTestCaseResultItem _resultItem;

		private PlannedTestCaseResultItem resultItem
		{
			get
			{
				if (_resultItem == null
					&& Item != null)
				{
					_resultItem = Item.ResultItem;
				}

				return _resultItem;
			}

		}
		#endregion // resultItem

		#endregion

		#region Visible Variant Dependent Properties

		/// <summary>
		/// Typed as object so a row without a started result binds as null instead of
		/// DateTime.MinValue.
		/// </summary>
		public object Date
		{
			get
			{
				PlannedTestCaseResultItem resultItem = this.resultItem;

				// DateTime.MinValue marks a result that has no start date, so it is shown as
				// empty.
				if ((resultItem != null)
					&& (resultItem.DateStarted != DateTime.MinValue))
					return resultItem.DateStarted;

				return null;
			}
		}

		#endregion


		/// <summary>
		/// Empty string, not null, when there is no result item or no test result.
		/// </summary>
		public String Result
		{
			get
			{
				PlannedTestCaseResultItem resultItem = this.resultItem;
				TestResult res = resultItem?.TestResult;
				return res == null ? string.Empty : res.Title;
			}
		}


		public String Description
		{
			get
			{
				PlannedTestCaseResultItem resultItem = this.resultItem;
				// Null when there is no result item; otherwise the result description reduced by
				// GetHtmlExcerpt.
				return resultItem?.Description.GetHtmlExcerpt();
			}
		}

		public string TestCase
		{
			get
			{
				PlannedTestCase t = this.Item?.PlannedTestCase;
				return t?.TitleIntelligent;
			}
		}

		/// <summary>
		/// Walks from the planned test case through its test run to the environment name; only Item
		/// and PlannedTestCase are null-guarded.
		/// </summary>
		public string Environment
		{
			get
			{
				return this.Item?.PlannedTestCase?.TestRun.TestEnvironment.Name;
			}
		}

		public String Variant
		{
			get
			{
				// When the project does not use test variants the column is null, even if the item
				// has a variant.
				if (this.Item != null && Item.Project.Settings.UseTestVariants)
				{
					TestCaseVariant tcv = this.Item.TestCaseVariant;
					return tcv?.TitleIntelligent;
				}
				else
					return null;
			}
		}

		public string Path
		{
			get
			{
				// Item is passed both as the target and as the path provider, so the path is taken
				// relative to the item itself.
				IVisualPathProvider vpp = this.Item;
				return this.Item?.GetRelativeVisualParentPath(vpp);
			}
		}

		/// <summary>
		/// Object-typed so a missing result binds as null rather than a default duration.
		/// </summary>
		public object Duration
		{
			get
			{
				var resultItem = this.resultItem;
				return resultItem?.Duration;
			}
		}

		public String Tester
		{
			get
			{
				var resultItem = this.resultItem;
				User user = resultItem?.TestingUser;
				// Empty string when no testing user is recorded.
				return user == null ? string.Empty : user.NameIntelli;
			}
		}

		#endregion // Properties

		#region ICustomTypeDescriptor

		#region PropertyDescriptorCollectionCache

		/// <summary>
		/// Built once by GetProperties and reused by every later call on this instance; later
		/// changes to the project's test variants are not picked up by it.
		/// </summary>
		private PropertyDescriptorCollection _propertyDescriptorCollectionCache;
		#endregion // PropertyDescriptorCollectionCache

		/// <summary>
		/// An empty attribute collection; the remaining members return null or empty collections,
		/// so only the properties carry information.
		/// </summary>
		AttributeCollection ICustomTypeDescriptor.GetAttributes()
		{
			return new AttributeCollection(null);
		}

		string ICustomTypeDescriptor.GetClassName()
		{
			return null;
		}

		string ICustomTypeDescriptor.GetComponentName()
		{
			return null;
		}

		TypeConverter ICustomTypeDescriptor.GetConverter()
		{
			return null;
		}

		EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
		{
			return null;
		}

		PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
		{
			return null;
		}

		object ICustomTypeDescriptor.GetEditor( Type editorBaseType )
		{
			return null;
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents( Attribute[] attributes )
		{
			return new EventDescriptorCollection( null );
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
		{
			return new EventDescriptorCollection( null );
		}

		#region descriptors

		/// <summary>
		/// Exposes the item's ID under the name "__ID" as a read-only string column.
		/// </summary>
		public class IDPropertyDescriptor
			: PropertyDescriptor
		{
			#region Constructor / Destructor

			/// <summary>
			/// Registers the descriptor under ConstID with no attributes.
			/// </summary>
			public IDPropertyDescriptor()
				: base( ConstID, null )
			{
			}
			#endregion // Constructor / Destructor

			#region PropertyDescriptor's members

			public override Type ComponentType
			{
				get
				{
					return null;
				}
			}

			public override bool IsReadOnly
			{
				get
				{
					return true;
				}
			}

			public override Type PropertyType
			{
				get
				{
					return typeof( string );
				}
			}

			public override bool CanResetValue( object component )
			{
				return false;
			}

			/// <summary>
			/// The component must be a PlannedTestCaseVariantRepeaterItem; any other type fails the
			/// cast.
			/// </summary>
			public override object GetValue( object component )
			{
				var mrid = (PlannedTestCaseVariantRepeaterItem)component;
				return mrid.ID;
			}

			/// <summary>
			/// Reset and set do nothing, matching IsReadOnly and CanResetValue.
			/// </summary>
			public override void ResetValue( object component )
			{
			}

			public override void SetValue( object component , object value )
			{
			}

			public override bool ShouldSerializeValue( object component )
			{
				return false;
			}

			#endregion // PropertyDescriptor's members
		}

		/// <summary>
		/// One read-only column per test variant, named after the variant title; the column index
		/// is the variant's position in the project's variant list.
		/// </summary>
		public class MyCustomClassPropertyDescriptor
			: PropertyDescriptor
		{

			#region Member Fields

			private readonly int _columnIndex;
			private readonly TestVariant _variant;
			#endregion // Member Fields

			#region Constructor / Destructor

			/// <summary>
			/// The variant title becomes the column name that binding code uses to find this
			/// descriptor.
			/// </summary>
			public MyCustomClassPropertyDescriptor(int columnIndex, TestVariant variant)
				: base(variant.Title, null)
			{
				this._columnIndex = columnIndex;
				this._variant = variant;
			}
			#endregion // Constructor / Destructor

			#region PropertyDescriptor's members

			public override Type ComponentType
			{
				get
				{
					return null;
				}
			}

			public override bool IsReadOnly
			{
				get
				{
					return true;
				}
			}
			public override Type PropertyType
			{
				get
				{
					return typeof(string);
				}
			}

			public override bool CanResetValue(object component)
			{
				return false;
			}

			/// <summary>
			/// Example: variants "OS" (index 0) and "Browser" (index 1), and a row whose only value
			/// is OS = "Windows". OS shows "Windows" and Browser shows "-". A row without variant
			/// values shows the primary variant name under OS and "" under Browser.
			/// </summary>
			public override object GetValue(object component)
			{
				PlannedTestCaseVariantRepeaterItem plannedTestCaseVariantRepeaterItem = (PlannedTestCaseVariantRepeaterItem)component;
				var vvs = plannedTestCaseVariantRepeaterItem.VariantValues;
				if (vvs == null)
				{
					// Only the first column gets the project's primary variant name, so a row
					// without values is labelled just once.
					if ( _columnIndex == 0 )
						return WebFormsHost.Current.CurrentProject.Settings.GetPrimaryTestCaseVariantName();
					else
						return string.Empty;
				}

				foreach (var o in vvs)
				{
					var tvv = o?.TestVariantValue;
					var tv = tvv?.TestVariant;
					// Matches by variant title using EqualsNoCase, not by variant identity; the
					// first match wins.
					if (tv != null
						&& tv.Title.EqualsNoCase(this._variant.Title))
						return tvv.Name;
				}

				// "-" marks a row that has values, none of them for this variant.
				return "-";
			}

			public override void ResetValue(object component)
			{
			}

			public override void SetValue(object component, object value)
			{
			}

			public override bool ShouldSerializeValue(object component)
			{
				return false;
			}
			#endregion // PropertyDescriptor's members
		}
		#endregion //descriptors
		/// <summary>
		/// The attributes filter is ignored; every call returns the same cached collection.
		/// </summary>
		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties( Attribute[] attributes )
		{
			if (_propertyDescriptorCollectionCache == null)
			{
				TestVariantCollection allTestVariants = WebFormsHost.Current.CurrentProject.TestVariantManager.GetAllTestVariants();
				var propList = new List<PropertyDescriptor>();
				// The ID column always comes first, ahead of the variant columns.
				propList.Add(new IDPropertyDescriptor());
				// The Select index i gives each variant column its position, and GetValue treats
				// position 0 as the primary variant.
				propList.AddRange(allTestVariants.Select((t, i) => new MyCustomClassPropertyDescriptor(i, t)));
				this._propertyDescriptorCollectionCache = new PropertyDescriptorCollection( propList.ToArray() );
			}

			return this._propertyDescriptorCollectionCache;
		}

		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
		{
			// Forwards to the filtered overload, so both overloads share the cache.
			return ( (ICustomTypeDescriptor)this ).GetProperties( null );
		}

		object ICustomTypeDescriptor.GetPropertyOwner( PropertyDescriptor pd )
		{
			// Returning this makes each descriptor receive this row as its component.
			return this;
		}

		#endregion // ICustomTypeDescriptor
	}
}
