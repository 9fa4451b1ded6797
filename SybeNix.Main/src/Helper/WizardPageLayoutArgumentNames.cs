using DevExpress.Utils.Layout;

namespace SybeNix.Main.Helper
{
    // The forms call WizardPageLayout's table helpers under several argument names. Each name
    // gets its own extension block here, since overloads on one type cannot differ by name alone.

    /// <summary><c>growsWithForm</c>: the table fills its page; a row with it set takes the height left.</summary>
    internal static class WizardPageLayoutGrowsWithForm
    {
        extension(WizardPageLayout)
        {
            public static TablePanel CreateTable(Control page, bool growsWithForm) =>
                WizardPageLayout.CreateTable(page, growsWithForm, false);

            public static void AddRow(TablePanel table, Control control, bool growsWithForm) =>
                WizardPageLayout.AddRow(table, control, growsWithForm);
        }
    }

    /// <summary><c>fill</c> on a table: it scrolls over its content; <c>width</c> on a row: the row takes the height left.</summary>
    internal static class WizardPageLayoutFillWidth
    {
        extension(WizardPageLayout)
        {
            public static TablePanel CreateTable(Control page, bool fill) =>
                WizardPageLayout.CreateTable(page, scroll: fill);

            public static void AddRow(TablePanel table, Control control, bool width) =>
                WizardPageLayout.AddRow(table, control, fill: width);
        }
    }

    /// <summary><c>fillRow</c>: the row takes the height left.</summary>
    internal static class WizardPageLayoutFillRow
    {
        extension(WizardPageLayout)
        {
            public static void AddRow(TablePanel table, Control control, bool fillRow) =>
                WizardPageLayout.AddRow(table, control, fill: fillRow);
        }
    }

    /// <summary><c>choiceTable</c>: a table of choices keeps its content's height at the top of the page; <c>spacingBelow</c>: a row
    /// followed by a wider gap.</summary>
    internal static class WizardPageLayoutChoices
    {
        extension(WizardPageLayout)
        {
            public static TablePanel CreateTable(Control page, bool choiceTable) =>
                WizardPageLayout.CreateTable(page, growHeight: !choiceTable);

            public static void AddRow(TablePanel table, Control control, bool spacingBelow)
            {
                WizardPageLayout.AddRow(table, control);
                if (spacingBelow) control.Margin = new Padding(control.Margin.Left, control.Margin.Top, control.Margin.Right, control.Margin.Bottom * 2);
            }
        }
    }

    /// <summary><c>top</c> and <c>left</c>: the cell's row and column, the first ones where left out.</summary>
    internal static class WizardPageLayoutCell
    {
        extension(WizardPageLayout)
        {
            public static void PlaceControl(TablePanel table, Control control, int top = 0, int left = 0) =>
                WizardPageLayout.PlaceControl(table, control, top, left);
        }
    }
}
