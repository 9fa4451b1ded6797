/*
 * Backs a test data sets view: the current set, its sibling sets, owners, permission flags and two
 * optional binding previews. SelectedRowId works out which row of the current set counts as
 * selected.
 */
using System;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestData;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestDataMatrix
{
	public sealed class TestDataSetsViewModel
	{
		public TestDataSet Data { get; set; } = new();
		public TestDataSet[] Items { get; set; } = [];
		public TestDataOwner[] Owners { get; set; } = [];
		public string OwnerTitle { get; set; } = "";
		public string VariantTitle { get; set; } = "";
		public int TestCaseId { get; set; }
		public int VariantId { get; set; }
		public bool CanCreate { get; set; }
		public bool CanEdit { get; set; }
		public bool CanBind { get; set; }
		public bool ImportPreview { get; set; }
		public TestDataBindingPreview? CurrentBinding { get; set; }
		public TestDataBindingPreview? Binding { get; set; }
		public Guid? SelectedRowId
		{
			get
			{
				var selection = Binding is not null
					? Binding
					: CurrentBinding;
				// Binding wins over CurrentBinding when both are set. Its row is kept only if it
				// points at Data and that row still exists; otherwise the first row is used, or
				// null when Data has no rows.
				return selection?.DataSetId == Data.Id &&
					Data.Rows.Any(row => row.Id == selection.RowId)
						? selection.RowId
						: Data.Rows.FirstOrDefault()?.Id;
			}
		}
		public string? Error { get; set; }
		public string? Message { get; set; }
	}

	public sealed record TestDataOwner(
		int Id,
		string Title
	);
}
