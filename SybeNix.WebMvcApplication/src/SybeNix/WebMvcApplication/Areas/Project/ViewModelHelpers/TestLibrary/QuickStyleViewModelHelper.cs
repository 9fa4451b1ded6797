using System.Linq;

using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.StyleFieldPropertyGridProviders;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestCase;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestLibrary
{
    public static class QuickStyleViewModelHelper
    {
        public static QuickStyleViewModel ToViewModel(QuickStyle quickStyle)
        {
            return new QuickStyleViewModel
            {
                Fields = quickStyle.Fields.OrderBy(x => x.OrderPosition).ThenBy(x => x.ID).Select(x => new QuickStyleFieldViewModel
                {
                    Id = x.ID,
                    FieldMainType = x.FieldMainType,
                    // A check-box result's value is a check box, which the run page's grid shows as such.
                    FieldType = x.FieldMainType == QuickStyleFieldMainType.ResultAsCheckBox ? QuickStyleFieldType.CheckBox : x.FieldType,
                    Name = x.Name,
                    StableNameForGrid = MakeStableNameForGrid(x),
                    TextEnterable = (x.FieldInfo as QuickStyleFieldPropertyGridProviderGenericDropDownList)?.TextEnterable == true,
                    DropDownItems = (x.FieldInfo as QuickStyleFieldPropertyGridProviderGenericDropDownList)?.DropDownItems,
                    DefaultValue = x.FieldInfo.DefaultValue,
                    DefaultValueExpanded = x.FieldInfo.DefaultValueExpanded
                }).ToList(),
                ResultColumnsComeFirst = quickStyle.AdvancedSettings.ResultColumnsComeFirst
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
