/*
 * Shows a time-span picker with days and seconds hidden, next to a grey hint label in a two-column
 * table panel, and passes through the picker's value and enabled state. GetPreferredSize adds up
 * the picker's size, the hint text measured on a single line, the margins and the panel padding.
 * Changes to the label's text, appearance or size, and creation of the handle, queue a deferred
 * pass through BeginInvoke. That pass sets the label's minimum height and lays out the panel and
 * the parent again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using SybeNix.Main.Helper.Base;
using FendaNex;

namespace SybeNix.Main.TestUnitsAndCases.TestCases {
    [Designer("System.Windows.Forms.Design.ButtonBaseDesigner, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public class HourMinuteDurationControl : ExtendedUserControlBase {
        /// <summary>
        /// True while the deferred pass runs, so label changes it causes do not queue another pass.
        /// </summary>
        private bool _measuringHint;
        /// <summary>
        /// True from BeginInvoke until the callback starts, so at most one pass is waiting.
        /// </summary>
        private bool _hintMeasurementQueued;

        public HourMinuteDurationControl() {
            InitializeComponent();
            label7.AutoSizeMode = LabelAutoSizeMode.Default;
            label7.Appearance.TextOptions.WordWrap = WordWrap.NoWrap;
            label7.Dock = DockStyle.Fill;
            label7.Appearance.Changed += (_, _) => QueueHintMeasurement();
            label7.TextChanged += (_, _) => QueueHintMeasurement();
            label7.SizeChanged += (_, _) => QueueHintMeasurement();
            HandleCreated += (_, _) => QueueHintMeasurement();
        }

        public override Size GetPreferredSize(Size proposedSize) {
            // Until InitializeComponent has assigned layoutPanel, the base sizing is used.
            if (layoutPanel == null) {
                return base.GetPreferredSize(proposedSize);
            }

            Size durationPreferredSize = durationControl.GetPreferredSize(Size.Empty);
            int durationWidth = durationPreferredSize.Width +
                                durationControl.Margin.Horizontal;

            Size hintTextSize = TextRenderer.MeasureText(
                label7.Text,
                label7.Font,
                Size.Empty,
                TextFormatFlags.NoPadding | TextFormatFlags.SingleLine);

            int preferredWidth = durationWidth +
                                 hintTextSize.Width +
                                 label7.Margin.Horizontal +
                                 layoutPanel.Padding.Horizontal;

            // A positive proposed width caps the result, and zero means no limit. For example, a
            // preferred width of 120 with a proposed 100 gives 100.
            int effectiveWidth = proposedSize.Width > 0
                ? Math.Min(proposedSize.Width, preferredWidth)
                : preferredWidth;

            // Kept at least 1, so a narrow proposal never hands the label a zero or negative
            // width.
            int availableHintWidth = Math.Max(
                1,
                effectiveWidth - durationWidth - label7.Margin.Horizontal - layoutPanel.Padding.Horizontal);

            Size hintPreferredSize = label7.GetPreferredSize(new Size(availableHintWidth, 0));
            int hintHeight = hintPreferredSize.Height + label7.Margin.Vertical;

            // The row is as tall as the taller of picker and hint, plus the panel padding.
            int preferredHeight = Math.Max(
                                    durationPreferredSize.Height + durationControl.Margin.Vertical,
                                    hintHeight) +
                                  layoutPanel.Padding.Vertical;

            return new Size(
                Math.Max(effectiveWidth, MinimumSize.Width),
                Math.Max(preferredHeight, MinimumSize.Height));
        }

        private void QueueHintMeasurement() {
            // BeginInvoke needs a handle. The method also skips while disposing or when a pass is
            // already pending or running.
            if (!IsHandleCreated || IsDisposed || Disposing || _hintMeasurementQueued || _measuringHint) {
                return;
            }

            _hintMeasurementQueued = true;
            BeginInvoke(new Action(() => {
                // Cleared first, so changes made from here on can queue a new pass.
                _hintMeasurementQueued = false;

                // The control may be disposed between posting and running.
                if (IsDisposed || Disposing) {
                    return;
                }

                _measuringHint = true;

                try {
                    // Reset first, so the old minimum does not inflate the new preferred height.
                    label7.MinimumSize = Size.Empty;
                    label7.MinimumSize = new Size(0, label7.GetPreferredSize(new Size(Math.Max(1, label7.Width), 0)).Height);

                    // Re-measure the hint control after layout/font metrics have been resolved.
                    layoutPanel.PerformLayout();

                    Control parent = Parent;

                    if (parent == null) {
                        return;
                    }

                    // The parent is laid out as well, because this control auto-sizes inside it.
                    parent.PerformLayout();
                } finally {
                    // Cleared in finally, so an exception does not block later passes.
                    _measuringHint = false;
                }
            }));
        }

        public TimeSpan ValueTimeSpan {
            get => durationControl.ValueTimeSpan;
            set => durationControl.ValueTimeSpan = value;
        }

        protected override void OnEnabledChanged(EventArgs e) {
            base.OnEnabledChanged(e);
            durationControl.Enabled = Enabled;
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            durationControl = new TimeSpanPicker();
            label7 = new MyLabelControl();
            layoutPanel = new TablePanel();
            ((ISupportInitialize)layoutPanel).BeginInit();
            SuspendLayout();
            // 
            // durationControl
            // 
            durationControl.AutoSize = true;
            durationControl.BackColor = System.Drawing.Color.White;
            durationControl.Location = new System.Drawing.Point(0, 0);
            durationControl.MinimumSize = new System.Drawing.Size(46, 20);
            durationControl.Name = "durationControl";
            durationControl.ShowDays = false;
            durationControl.ShowSeconds = false;
            durationControl.ShowToolTip = true;
            durationControl.Size = new System.Drawing.Size(59, 24);
            durationControl.TabIndex = 0;
            durationControl.Tag = "";
            durationControl.ValueString = "00.00:00:00";
            durationControl.ValueTimeSpan = System.TimeSpan.Parse("00:00:00");
            // 
            // label7
            // 
            label7.Appearance.Font = new System.Drawing.Font("Segoe UI", 10F);
            label7.Appearance.ForeColor = System.Drawing.SystemColors.GrayText;
            label7.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            label7.Location = new System.Drawing.Point(65, 3);
            label7.Name = "label7";
            label7.Size = new System.Drawing.Size(53, 17);
            label7.TabIndex = 1;
            label7.Text = "(HH:MM)";
            // 
            // UserControl
            // 
            Appearance.Font = new System.Drawing.Font("Segoe UI", 10F);
            Appearance.Options.UseFont = true;
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            layoutPanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 1F));
            layoutPanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 100F));
            layoutPanel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Relative, 1F));
            layoutPanel.Controls.Add(durationControl);
            layoutPanel.Controls.Add(label7);
            layoutPanel.SetColumn(durationControl, 0);
            layoutPanel.SetColumn(label7, 1);
            layoutPanel.SetRow(durationControl, 0);
            layoutPanel.SetRow(label7, 0);
            durationControl.Dock = DockStyle.Fill;
            durationControl.Margin = new Padding(0, 0, 6, 0);
            label7.Margin = new Padding(0);
            layoutPanel.AutoSize = true;
            layoutPanel.Dock = DockStyle.Top;
            layoutPanel.Name = "layoutPanel";
            Controls.Add(layoutPanel);
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            MinimumSize = new System.Drawing.Size(0, 24);
            Name = "HourMinuteDurationControl";
            Size = new System.Drawing.Size(126, 24);
            ((ISupportInitialize)layoutPanel).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        private IContainer components;
        private TablePanel layoutPanel;
        private TimeSpanPicker durationControl;
        private MyLabelControl label7;
    }
}
