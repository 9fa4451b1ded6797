/*
 * Shows the distinct planned test case variants of a test plan in a grid, with one read-only text
 * column per test variant, and returns the variant values of the rows the user has selected.
 * Page_Load rebuilds the variant columns and then fills the grid. Setting TestPlan also refills
 * it, so the grid is bound as soon as a plan is known. Each fill selects all rows.
 * SelectedVariantValues maps the selected "__ID" keys back to planned test case variants through
 * the test run manager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web.UI.WebControls;
using MoreLinq;
using Resources;
using DevExpress.Web;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.Base;
using SybeNix.WebMain.Code.RepeaterItems.TestPlansAndRuns;
using SybeNix.WebMain.Code.UI;

namespace SybeNix.WebMain.UI.TestPlansAndRuns.PlannedTestCases
{
	public partial class PlannedTestCaseVariantsSequenceControl : SybeNixUserControlBase
	{
		private TestPlan _testPlan;

		#region Public
		public Unit Width
		{
			get { return this.VariantsGridView.Width; }
			set { this.VariantsGridView.Width = value; }
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TestPlan TestPlan
		{
			get	{ return _testPlan;	}

			set
			{
				_testPlan = value;
				fillList();
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public PlannedTestCaseVariantValueCollectionCollection SelectedVariantValues
		{
			get
			{
				// Each selected key is converted to an int and looked up by ID; the result holds
				// one value collection per selected row.
				var selection = this.VariantsGridView.GetSelectedFieldValues("__ID");
				var result = new PlannedTestCaseVariantValueCollectionCollection();
				// When there is no selection the empty collection is returned, so callers get an
				// empty result rather than null.
				if (selection != null)
					result.AddRange(from id in selection select WebFormsHost.Current.CurrentProject.TestRunManager.GetPlannedTestCaseVariantByID(id.ToInt32()) into ptcv select ptcv.PlannedTestCaseVariantValues);

				return result;
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool HasSelectedItems
		{
			get
			{
				var selectedVariantValues = this.SelectedVariantValues;
				return (selectedVariantValues != null) && (selectedVariantValues.Count > 0);
			}
		}
		#endregion

		#region Event Handlers

		protected void Page_Load(object sender, EventArgs e)
		{
			var variants = WebFormsHost.Current.CurrentProject.TestVariantManager.GetAllTestVariants();
			// With no test variants, the existing columns are left as they are.
			if (variants.Count > 0)
			{
				// Every column after the first is removed, so repeated loads do not add the
				// variant columns twice.
				while (VariantsGridView.Columns.Count > 1)
					VariantsGridView.Columns.RemoveAt(1);

				// Each variant column gets an equal share of the width; with 4 variants, 1/4 * 100
				// gives 25% each.
				var addWidth = new Unit(1d / variants.Count * 100d, UnitType.Percentage);

				var visibleIndex = 1;
				foreach (var variant in variants)
				{
					// The column binds by the variant title, so each cell shows the field of that
					// name from the bound item.
					var s = new GridViewDataTextColumn()
					        {
						        Caption = variant.Title,
						        FieldName = variant.Title,
						        ReadOnly = true,
						        VisibleIndex = visibleIndex,
						        Width = addWidth
					        };
					this.VariantsGridView.Columns.Add(s);
					visibleIndex++;
				}
			}

			fillList();
		}

		private void fillList()
		{
			// Without a plan the grid keeps whatever it was last bound to.
			if (this.TestPlan != null)
			{
				var plannedTestCaseVariants = WebFormsHost.Current.CurrentProject.TestRunManager.GetAllDistinctPlannedTestCaseVariants(this.TestPlan);
				var result = new PlannedTestCaseVariantRepeaterItemCollection();
				result.AddRange(plannedTestCaseVariants.Select(plannedTestCaseVariant => new PlannedTestCaseVariantRepeaterItem() { Item = plannedTestCaseVariant }));

				this.VariantsGridView.DataSource = result.ToArray();
				this.VariantsGridView.DataBind();
				// Selecting all rows after every bind replaces any earlier selection by the user.
				this.VariantsGridView.Selection.SelectAll();
			}
		}

		#endregion
	}
}
