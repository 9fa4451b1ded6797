/*
 * Selects the first combo box item whose value, compared as a string, equals the given value.
 */
namespace SybeNix.WebMain.Code.UI
{
    using DevExpress.Web;

    /// <summary>
    /// Erweiterungen für DevExpress-Zeug.
    /// </summary>
    public static class DevExpressExtensionMethods
    {
        /// <summary>
        /// Selected By Value.
        /// </summary>
        /// <param name="control">Welches.</param>
        /// <param name="value">Welcher wert.</param>
        public static void SelectedByValue(this ASPxComboBox control, object value)
        {
            if (control != null)
            {
                foreach (ListEditItem item in control.Items)
                {
                    // Values are compared by their ToString results, so the number 5 selects an
                    // item whose value is the string "5".
                    if (item.Value.ToString() == value.ToString())
                    {
                        // Stops at the first match; if none matches, the current selection stays
                        // as it was.
                        control.SelectedItem = item;
                        return;
                    }
                }
            }
        }
    }
}
