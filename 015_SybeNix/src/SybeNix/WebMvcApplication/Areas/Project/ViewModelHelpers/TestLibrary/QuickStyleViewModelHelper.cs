using System.Linq;

using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestCase;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestLibrary
{
    public static class QuickStyleViewModelHelper
    {
        public static QuickStyleViewModel ToViewModel(QuickStyle quickStyle)
        {
            return new QuickStyleViewModel
            {
                Fields = quickStyle.Fields.Select(x => new QuickStyleFieldViewModel { FieldMainType = x.FieldMainType }).ToList()
            };
        }

        /// <summary>
        /// The grid's data field of a quick style field: built from its ID, so renaming the field keeps
        /// the column.
        /// </summary>
        public static string MakeStableNameForGrid(QuickStyleField field)
        {
            return "Field" + field.ID;
        }
    }
}
