using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using ExtendedControlsLibrary.Specialized;
using SybeNix.Main.Helper.Layout;

namespace SybeNix.Main.BugTracker.Settings
{
    internal static class BugTrackerSettingsFormLayout
    {
        internal static TablePanel Content(Control panel, string name, bool growContent = false)
        {
            panel.Dock = DockStyle.Fill;
            panel.Padding = Padding.Empty;
            panel.TabIndex = 0;
            Control surface = panel;
            if (growContent)
            {
                XtraScrollableControl scrollable = new XtraScrollableControl();
                scrollable.Name = name + "Scroll";
                scrollable.Dock = DockStyle.Fill;
                scrollable.AutoScroll = true;
                surface = scrollable;
                panel.Controls.Add(surface);
                // The front-most docked control is laid out last, so bringing it to the front lets
                // Fill take only the space left by its siblings.
                surface.BringToFront();
            }

            TablePanel content = new TablePanel
            {
                UseSkinIndents = false,
                Name = name,
                Dock = growContent ? DockStyle.Top : DockStyle.Fill,
                AutoSize = growContent,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Padding = Padding.Empty,
                Margin = Padding.Empty
            };
            // A single full-width column. Field needs a second column, so call InsertLabelColumn
            // before adding fields.
            content.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100));
            surface.Controls.Add(content);
            content.BringToFront();
            DialogContentInset.Bind(surface, content);
            return content;
        }

        internal static void Row(TablePanel table, Control control, bool fill = false, int bottom = 6)
        {
            int row = table.Rows.Count;
            table.Rows.Add(new TablePanelRow(fill ? TablePanelEntityStyle.Relative : TablePanelEntityStyle.Absolute, fill ? 100 : 1));
            DialogTableLayout.AddCell(table, control, row, 0, new Padding(0, 0, 0, bottom));
        }

        /// <summary>A row with the given space above the control.</summary>
        internal static void Row(TablePanel table, Control control, int topSpace)
        {
            int row = table.Rows.Count;
            table.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Absolute, 1));
            DialogTableLayout.AddCell(table, control, row, 0, new Padding(0, topSpace, 0, 0));
        }

        /// <summary>
        /// A row whose control gets the top margin only when asked for; the generic form keeps this call shape
        /// apart from the one with fill and bottom.
        /// </summary>
        internal static void Row<TControl>(TablePanel table, TControl control, bool withTopMargin, int topMargin) where TControl : Control
        {
            int row = table.Rows.Count;
            table.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Absolute, 1));
            DialogTableLayout.AddCell(table, control, row, 0, new Padding(0, withTopMargin ? topMargin : 0, 0, 0));
        }

        internal static void Field(TablePanel table, Control label, Control editor, int bottom = 6, int labelTop = 3)
        {
            int row = table.Rows.Count;
            table.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Absolute, 1));
            DialogTableLayout.AddCell(table, label, row, 0, new Padding(0, labelTop, 6, bottom));
            DialogTableLayout.AddCell(table, editor, row, 1, new Padding(0, 0, 0, bottom));
            LabelControl text = label as LabelControl;
            if (text != null)
            {
                // A fixed-size label wraps long text instead of widening the label column.
                text.AutoSizeMode = LabelAutoSizeMode.None;
                text.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
            }
        }

        internal static void InsertLabelColumn(TablePanel table)
        {
            table.Columns.Insert(0, new TablePanelColumn(TablePanelEntityStyle.Absolute, 1));
        }

        internal static TablePanel ActionColumn(string name, SimpleButton[] topButtons, SimpleButton[] bottomButtons)
        {
            TablePanel column = new TablePanel
            {
                UseSkinIndents = false,
                Name = name,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Padding = Padding.Empty,
                Margin = Padding.Empty
            };
            column.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Absolute, 1));
            foreach (var current in topButtons)
            {
                AddActionRow(column, current);
            }
            // This relative row takes the spare height, pushing the bottom buttons to the foot of
            // the column.
            column.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 100));
            foreach (var current in bottomButtons)
            {
                AddActionRow(column, current);
            }
            // With no bottom buttons, nothing is changed. Otherwise the last button gets no
            // margin, so no gap follows it.
            if (bottomButtons.Length != 0)
            {
                bottomButtons[bottomButtons.Length - 1].Margin = Padding.Empty;
            }
            return column;
        }

        private static void AddActionRow(TablePanel column, SimpleButton button)
        {
            int row = column.Rows.Count;
            column.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Absolute, 1));
            DialogTableLayout.AddCell(column, button, row, 0, new Padding(0, 0, 0, 4));
            ConfigureActionButton(button);
        }

        private static void ConfigureActionButton(SimpleButton button)
        {
            button.AutoSize = true;
            // Recomputed on handle creation and after each DPI change, because the device-pixel
            // values depend on the button's current DPI. At 200%, 12 becomes 24.
            EventHandler captured = delegate
            {
                int horizontal = button.LogicalToDeviceUnits(12);
                int vertical = button.LogicalToDeviceUnits(4);
                button.Padding = new Padding(horizontal, vertical, horizontal, vertical);
                button.MinimumSize = button.LogicalToDeviceUnits(new Size(75, 28));
            };
            button.HandleCreated += captured;
            button.DpiChangedAfterParent += captured;
        }

        internal static FlowLayoutPanel Actions(string name, params SimpleButton[] buttons)
        {
            FlowLayoutPanel panel = new FlowLayoutPanel();
            panel.Name = name;
            panel.AutoSize = true;
            panel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            panel.FlowDirection = FlowDirection.LeftToRight;
            panel.WrapContents = false;
            panel.Padding = Padding.Empty;
            foreach (var button in buttons)
            {
                panel.Controls.Add(button);
                button.Dock = DockStyle.None;
                button.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                // Every button except the last gets a 6-unit right gap. With no buttons the loop
                // never runs, so the index is never evaluated.
                button.Margin = (object)button == (object)buttons[buttons.Length - 1] ? Padding.Empty : new Padding(0, 0, 6, 0);
                ConfigureActionButton(button);
            }
            return panel;
        }

        internal static void Finish<T>(T form, FormBottomPanel footer, SimpleButton primary, SimpleButton cancel, Size minimumClientSize, Size minimumFormSize) where T : Form
        {
            DialogTableLayout.AddFooter(form, footer, primary, cancel, true, typeof(T));
            form.FormBorderStyle = FormBorderStyle.Sizable;
            // The minimum is set before the client size, so a requested size below the minimum is
            // raised to it.
            form.MinimumSize = form.LogicalToDeviceUnits(minimumFormSize);
            form.ClientSize = form.LogicalToDeviceUnits(minimumClientSize);
        }

        internal static void FollowVisibility(Control control)
        {
            Action update = delegate
            {
                TablePanel table = control.Parent as TablePanel;
                // This is a no-op if the parent is not a TablePanel. The handler stays attached
                // and retries on the next visibility change.
                if (table == null)
                {
                    return;
                }
                TablePanelRow row = table.Rows[table.GetRow(control)];
                // A hidden control's row collapses to zero height, and a visible control's row
                // returns to absolute height.
                row.Style = control.Visible ? TablePanelEntityStyle.Absolute : TablePanelEntityStyle.AutoSize;
                row.Height = control.Visible ? 1 : 0;
                table.PerformLayout();
            };
            control.VisibleChanged += delegate { update(); };
            // Applied once at once, so the row matches the control's starting visibility.
            update();
        }
    }
}
