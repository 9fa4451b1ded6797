/*
 * Builds an empty DataTable whose column layout follows a quick style's fields.
 * CreateQuickDataTable stores the style in a field and then calls CreateColumns. CreateColumns
 * reads that field, so it needs a style to have been set by an earlier CreateQuickDataTable call.
 */
using System.Data;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;

namespace SybeNix.WebMvcApplication.Code.Helper
{
    public class TestCaseHelper
    {
        /// <summary>
        /// Set by CreateQuickDataTable and read by the column builders. A later call replaces it,
        /// so an instance works with one style at a time.
        /// </summary>
        private QuickStyle _quickStyle;

        public DataTable CreateQuickDataTable(QuickStyle style, DataTable dataSource)
        {
            _quickStyle = style;

            DataTable dtSource = new DataTable();
            CreateColumns(dataSource, dtSource);
            return dtSource;
        }


        public void CreateColumns(DataTable sourceTable, DataTable targetTable)
        {
            //Columns-Header setzen
            targetTable.Columns.Clear();

            // When ResultColumnsComeFirst is true, the editable non-output fields are added first
            // and the read-only Output fields after them; otherwise Output fields come first.
            if (_quickStyle.AdvancedSettings.ResultColumnsComeFirst)
            {
                createLeftColumns(targetTable);
                createRightColumns(targetTable);
            }
            else
            {
                createRightColumns(targetTable);
                createLeftColumns(targetTable);
            }
        }


        /// <summary>
        /// wir bauen die Spalten Linksbündig auf
        /// Input Columns,
        /// Options
        /// Output Columns (mit OV)  
        /// </summary>
        /// <param name="targetTable"></param>
        private void createLeftColumns(DataTable targetTable)
        {
            // Fields keep the style's own order. Every field falls into exactly one of the two
            // groups, because this filter tests != Output and the one in createRightColumns tests
            // == Output.
            foreach (var f in _quickStyle.Fields.Where(@field =>
                                                       @field.FieldMainType !=
                                                       QuickStyleFieldMainType.Output))
            {
                createColumn(f, targetTable, canEdit: true);
            }
        }

        /// <summary>
        /// wir bauen die Spalten rechtsbündig auf
        /// Output Results + Actual Output
        /// </summary>
        /// <param name="targetTable"></param>
        private void createRightColumns(DataTable targetTable)
        {
            foreach (var f in _quickStyle.Fields.Where(@field =>
                                                       @field.FieldMainType ==
                                                       QuickStyleFieldMainType.Output))
            {
                createColumn(f, targetTable, canEdit: false);
            }
        }

        private static void createColumn(QuickStyleField field, DataTable targetTable, bool canEdit)
        {
        }
    }
}
