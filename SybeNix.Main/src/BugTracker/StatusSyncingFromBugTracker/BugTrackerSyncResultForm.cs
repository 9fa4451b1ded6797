/*
 * Shows the counts from one bug-tracker sync result in a resizable dialog and lets the user open
 * the collected error details in a separate text dialog. A caller creates the form, hands it a
 * result through Initialize and then shows it. The Load handler sets the client size, centers the
 * dialog and fills the count labels from the stored result. The constructor runs the designer
 * setup and then rebuilds the labels into a table layout with a single footer button. Size, font
 * and DPI changes queue one deferred minimum-size fit through BeginInvoke, and a flag merges
 * bursts of such events into one pass.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SybeNix.Main.BugTracker.Settings;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;

namespace SybeNix.Main.BugTracker.StatusSyncingFromBugTracker;

public class BugTrackerSyncResultForm : ExtendedFormBase
{
    /// <summary>
    /// Null until Initialize runs; every reader uses ?. so a form without a result shows empty
    /// labels, a hidden error link and empty error text.
    /// </summary>
    private BugTrackerRefreshOneResult _result;

    public BugTrackerSyncResultForm()
    {
        InitializeComponent();
        InitializeResultLayout();
    }

    /// <summary>
    /// Only stores the result; the labels are filled on Load, so call this before showing the form
    /// or the values stay empty.
    /// </summary>
    public void Initialize(BugTrackerRefreshOneResult result)
    {
        _result = result;
    }

    protected override void FillItemToControls()
    {
        base.FillItemToControls();
        // The link appears only when at least one error was recorded; a null result counts as zero
        // errors.
        errorLink.Visible = (_result?.ErrorCount ?? 0) > 0;
        totalItemCountValueLabel.Text = _result?.Count.ToString() ?? string.Empty;
        changedItemCountValueLabel.Text = _result?.ChangedCount.ToString() ?? string.Empty;
        unchangedItemCountValueLabel.Text = _result?.UnchangedCount.ToString() ?? string.Empty;
        errorItemCountValueLabel.Text = _result?.ErrorCount.ToString() ?? string.Empty;
    }

    private void BugTrackerSyncResultForm_Load(object sender, EventArgs e)
    {
        ClientSize = DialogTableLayout.ResourceClientDevice(this, typeof(BugTrackerSyncResultForm), new Size(284, 172)); CenterToParent();
        InitiallyFillLists();
        FillItemToControls();
        PerformUpdateUI(null);
    }

    private void errorLink_OpenLink(object sender, DevExpress.XtraEditors.Controls.OpenLinkEventArgs e)
    {
        e.Handled = true;
        using var form = new TextBoxForm();
        var text = new System.Text.StringBuilder();
        // Entries are separated only after the first one, because the builder is empty until then.
        // Two errors give ElementInfo, blank line, summary, then blank, dashes, blank, then the
        // second entry.
        foreach (var error in _result?.Errors ?? new List<BugTrackerOneSyncError>())
        {
            if (text.Length > 0)
            {
                text.AppendLine();
                text.AppendLine("-------------------------------");
                text.AppendLine();
            }
            text.AppendLine(error.ElementInfo);
            text.AppendLine();
            text.AppendLine(error.ErrorSummary);
        }
        form.Initialize(false, text.ToString(), Resources.SynchronizationErrors);
        ShowErrorDetails(form);
    }

    /// <summary>
    /// Virtual so a subclass can replace the modal display; the caller ignores the returned result.
    /// </summary>
    protected virtual DialogResult ShowErrorDetails(TextBoxForm form)
    {
        return form.ShowDialog(this);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BugTrackerSyncResultForm));
        panel1 = new ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl();
        errorItemCountValueLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelBoldControl();
        unchangedItemCountValueLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelBoldControl();
        changedItemCountValueLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelBoldControl();
        totalItemCountValueLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelBoldControl();
        errorLink = new ExtendedControlsLibrary.Skinning.CustomHyperLinkEdit.MyHyperLinkEdit();
        errorItemCountLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
        unchangedItemCountLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
        totalItemCountLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
        changedItemCountLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl();
        formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
        buttonCancel = new ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton();
        ((System.ComponentModel.ISupportInitialize)(panel1)).BeginInit();
        panel1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(errorLink.Properties)).BeginInit();
        formBottomPanel1.SuspendLayout();
        SuspendLayout();
        // 
        // panel1
        // 
        resources.ApplyResources(panel1, "panel1");
        panel1.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("panel1.Appearance.BackColor")));
        panel1.Appearance.FontSizeDelta = ((int)(resources.GetObject("panel1.Appearance.FontSizeDelta")));
        panel1.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("panel1.Appearance.FontStyleDelta")));
        panel1.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("panel1.Appearance.GradientMode")));
        panel1.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("panel1.Appearance.Image")));
        panel1.Appearance.Options.UseBackColor = true;
        panel1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        panel1.Controls.Add(errorItemCountValueLabel);
        panel1.Controls.Add(unchangedItemCountValueLabel);
        panel1.Controls.Add(changedItemCountValueLabel);
        panel1.Controls.Add(totalItemCountValueLabel);
        panel1.Controls.Add(errorLink);
        panel1.Controls.Add(errorItemCountLabel);
        panel1.Controls.Add(unchangedItemCountLabel);
        panel1.Controls.Add(totalItemCountLabel);
        panel1.Controls.Add(changedItemCountLabel);
        panel1.Name = "panel1";
        // 
        // errorItemCountValueLabel
        // 
        resources.ApplyResources(errorItemCountValueLabel, "errorItemCountValueLabel");
        errorItemCountValueLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("errorItemCountValueLabel.Appearance.Font")));
        errorItemCountValueLabel.Appearance.FontSizeDelta = ((int)(resources.GetObject("errorItemCountValueLabel.Appearance.FontSizeDelta")));
        errorItemCountValueLabel.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("errorItemCountValueLabel.Appearance.FontStyleDelta")));
        errorItemCountValueLabel.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("errorItemCountValueLabel.Appearance.GradientMode")));
        errorItemCountValueLabel.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("errorItemCountValueLabel.Appearance.Image")));
        errorItemCountValueLabel.Appearance.Options.UseFont = true;
        errorItemCountValueLabel.Appearance.Options.UseTextOptions = true;
        errorItemCountValueLabel.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
        errorItemCountValueLabel.Name = "errorItemCountValueLabel";
        // 
        // unchangedItemCountValueLabel
        // 
        resources.ApplyResources(unchangedItemCountValueLabel, "unchangedItemCountValueLabel");
        unchangedItemCountValueLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("unchangedItemCountValueLabel.Appearance.Font")));
        unchangedItemCountValueLabel.Appearance.FontSizeDelta = ((int)(resources.GetObject("unchangedItemCountValueLabel.Appearance.FontSizeDelta")));
        unchangedItemCountValueLabel.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("unchangedItemCountValueLabel.Appearance.FontStyleDelta")));
        unchangedItemCountValueLabel.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("unchangedItemCountValueLabel.Appearance.GradientMode")));
        unchangedItemCountValueLabel.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("unchangedItemCountValueLabel.Appearance.Image")));
        unchangedItemCountValueLabel.Appearance.Options.UseFont = true;
        unchangedItemCountValueLabel.Appearance.Options.UseTextOptions = true;
        unchangedItemCountValueLabel.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
        unchangedItemCountValueLabel.Name = "unchangedItemCountValueLabel";
        // 
        // changedItemCountValueLabel
        // 
        resources.ApplyResources(changedItemCountValueLabel, "changedItemCountValueLabel");
        changedItemCountValueLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("changedItemCountValueLabel.Appearance.Font")));
        changedItemCountValueLabel.Appearance.FontSizeDelta = ((int)(resources.GetObject("changedItemCountValueLabel.Appearance.FontSizeDelta")));
        changedItemCountValueLabel.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("changedItemCountValueLabel.Appearance.FontStyleDelta")));
        changedItemCountValueLabel.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("changedItemCountValueLabel.Appearance.GradientMode")));
        changedItemCountValueLabel.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("changedItemCountValueLabel.Appearance.Image")));
        changedItemCountValueLabel.Appearance.Options.UseFont = true;
        changedItemCountValueLabel.Appearance.Options.UseTextOptions = true;
        changedItemCountValueLabel.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
        changedItemCountValueLabel.Name = "changedItemCountValueLabel";
        // 
        // totalItemCountValueLabel
        // 
        resources.ApplyResources(totalItemCountValueLabel, "totalItemCountValueLabel");
        totalItemCountValueLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("totalItemCountValueLabel.Appearance.Font")));
        totalItemCountValueLabel.Appearance.FontSizeDelta = ((int)(resources.GetObject("totalItemCountValueLabel.Appearance.FontSizeDelta")));
        totalItemCountValueLabel.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("totalItemCountValueLabel.Appearance.FontStyleDelta")));
        totalItemCountValueLabel.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("totalItemCountValueLabel.Appearance.GradientMode")));
        totalItemCountValueLabel.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("totalItemCountValueLabel.Appearance.Image")));
        totalItemCountValueLabel.Appearance.Options.UseFont = true;
        totalItemCountValueLabel.Appearance.Options.UseTextOptions = true;
        totalItemCountValueLabel.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
        totalItemCountValueLabel.Name = "totalItemCountValueLabel";
        // 
        // errorLink
        // 
        errorLink.AllowAutoWidth = true;
        resources.ApplyResources(errorLink, "errorLink");
        errorLink.CausesValidation = false;
        errorLink.Name = "errorLink";
        errorLink.Properties.AccessibleDescription = resources.GetString("errorLink.Properties.AccessibleDescription");
        errorLink.Properties.AccessibleName = resources.GetString("errorLink.Properties.AccessibleName");
        errorLink.Properties.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("errorLink.Properties.Appearance.BackColor")));
        errorLink.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("errorLink.Properties.Appearance.Font")));
        errorLink.Properties.Appearance.FontSizeDelta = ((int)(resources.GetObject("errorLink.Properties.Appearance.FontSizeDelta")));
        errorLink.Properties.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("errorLink.Properties.Appearance.FontStyleDelta")));
        errorLink.Properties.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("errorLink.Properties.Appearance.GradientMode")));
        errorLink.Properties.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("errorLink.Properties.Appearance.Image")));
        errorLink.Properties.Appearance.Options.UseBackColor = true;
        errorLink.Properties.Appearance.Options.UseFont = true;
        errorLink.Properties.AutoHeight = ((bool)(resources.GetObject("errorLink.Properties.AutoHeight")));
        errorLink.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        errorLink.Properties.Caption = resources.GetString("errorLink.Properties.Caption");
        errorLink.Properties.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)(resources.GetObject("errorLink.Properties.Mask.AutoComplete")));
        errorLink.Properties.Mask.BeepOnError = ((bool)(resources.GetObject("errorLink.Properties.Mask.BeepOnError")));
        errorLink.Properties.Mask.EditMask = resources.GetString("errorLink.Properties.Mask.EditMask");
        errorLink.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("errorLink.Properties.Mask.IgnoreMaskBlank")));
        errorLink.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("errorLink.Properties.Mask.MaskType")));
        errorLink.Properties.Mask.PlaceHolder = ((char)(resources.GetObject("errorLink.Properties.Mask.PlaceHolder")));
        errorLink.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("errorLink.Properties.Mask.SaveLiteral")));
        errorLink.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("errorLink.Properties.Mask.ShowPlaceHolders")));
        errorLink.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("errorLink.Properties.Mask.UseMaskAsDisplayFormat")));
        errorLink.Properties.NullValuePrompt = resources.GetString("errorLink.Properties.NullValuePrompt");
        errorLink.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("errorLink.Properties.NullValuePromptShowForEmptyValue")));
        errorLink.Properties.ReadOnly = true;
        errorLink.OpenLink += errorLink_OpenLink;
        // 
        // errorItemCountLabel
        // 
        resources.ApplyResources(errorItemCountLabel, "errorItemCountLabel");
        errorItemCountLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("errorItemCountLabel.Appearance.Font")));
        errorItemCountLabel.Appearance.FontSizeDelta = ((int)(resources.GetObject("errorItemCountLabel.Appearance.FontSizeDelta")));
        errorItemCountLabel.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("errorItemCountLabel.Appearance.FontStyleDelta")));
        errorItemCountLabel.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("errorItemCountLabel.Appearance.GradientMode")));
        errorItemCountLabel.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("errorItemCountLabel.Appearance.Image")));
        errorItemCountLabel.Appearance.Options.UseFont = true;
        errorItemCountLabel.Name = "errorItemCountLabel";
        // 
        // unchangedItemCountLabel
        // 
        resources.ApplyResources(unchangedItemCountLabel, "unchangedItemCountLabel");
        unchangedItemCountLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("unchangedItemCountLabel.Appearance.Font")));
        unchangedItemCountLabel.Appearance.FontSizeDelta = ((int)(resources.GetObject("unchangedItemCountLabel.Appearance.FontSizeDelta")));
        unchangedItemCountLabel.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("unchangedItemCountLabel.Appearance.FontStyleDelta")));
        unchangedItemCountLabel.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("unchangedItemCountLabel.Appearance.GradientMode")));
        unchangedItemCountLabel.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("unchangedItemCountLabel.Appearance.Image")));
        unchangedItemCountLabel.Appearance.Options.UseFont = true;
        unchangedItemCountLabel.Name = "unchangedItemCountLabel";
        // 
        // totalItemCountLabel
        // 
        resources.ApplyResources(totalItemCountLabel, "totalItemCountLabel");
        totalItemCountLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("totalItemCountLabel.Appearance.Font")));
        totalItemCountLabel.Appearance.FontSizeDelta = ((int)(resources.GetObject("totalItemCountLabel.Appearance.FontSizeDelta")));
        totalItemCountLabel.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("totalItemCountLabel.Appearance.FontStyleDelta")));
        totalItemCountLabel.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("totalItemCountLabel.Appearance.GradientMode")));
        totalItemCountLabel.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("totalItemCountLabel.Appearance.Image")));
        totalItemCountLabel.Appearance.Options.UseFont = true;
        totalItemCountLabel.Name = "totalItemCountLabel";
        // 
        // changedItemCountLabel
        // 
        resources.ApplyResources(changedItemCountLabel, "changedItemCountLabel");
        changedItemCountLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("changedItemCountLabel.Appearance.Font")));
        changedItemCountLabel.Appearance.FontSizeDelta = ((int)(resources.GetObject("changedItemCountLabel.Appearance.FontSizeDelta")));
        changedItemCountLabel.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("changedItemCountLabel.Appearance.FontStyleDelta")));
        changedItemCountLabel.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("changedItemCountLabel.Appearance.GradientMode")));
        changedItemCountLabel.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("changedItemCountLabel.Appearance.Image")));
        changedItemCountLabel.Appearance.Options.UseFont = true;
        changedItemCountLabel.Name = "changedItemCountLabel";
        // 
        // formBottomPanel1
        // 
        resources.ApplyResources(formBottomPanel1, "formBottomPanel1");
        formBottomPanel1.Controls.Add(buttonCancel);
        formBottomPanel1.Name = "formBottomPanel1";
        // 
        // buttonCancel
        // 
        resources.ApplyResources(buttonCancel, "buttonCancel");
        buttonCancel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonCancel.Appearance.Font")));
        buttonCancel.Appearance.FontSizeDelta = ((int)(resources.GetObject("buttonCancel.Appearance.FontSizeDelta")));
        buttonCancel.Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("buttonCancel.Appearance.FontStyleDelta")));
        buttonCancel.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("buttonCancel.Appearance.GradientMode")));
        buttonCancel.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("buttonCancel.Appearance.Image")));
        buttonCancel.Appearance.Options.UseFont = true;
        buttonCancel.DialogResult = DialogResult.Cancel;
        buttonCancel.ImageOptions.ImageIndex = ((int)(resources.GetObject("buttonCancel.ImageOptions.ImageIndex")));
        buttonCancel.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonCancel.ImageOptions.SvgImage")));
        buttonCancel.Name = "buttonCancel";
        buttonCancel.WantDrawFocusRectangle = true;
        // 
        // BugTrackerSyncResultForm
        // 
        AcceptButton = buttonCancel;
        resources.ApplyResources(this, "$this");
        Appearance.FontSizeDelta = ((int)(resources.GetObject("BugTrackerSyncResultForm.Appearance.FontSizeDelta")));
        Appearance.FontStyleDelta = ((System.Drawing.FontStyle)(resources.GetObject("BugTrackerSyncResultForm.Appearance.FontStyleDelta")));
        Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("BugTrackerSyncResultForm.Appearance.GradientMode")));
        Appearance.Image = ((System.Drawing.Image)(resources.GetObject("BugTrackerSyncResultForm.Appearance.Image")));
        Appearance.Options.UseFont = true;
        AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = buttonCancel;
        Controls.Add(panel1);
        Controls.Add(formBottomPanel1);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "BugTrackerSyncResultForm";
        ShowIcon = false;
        ShowInTaskbar = false;
        Load += BugTrackerSyncResultForm_Load;
        ((System.ComponentModel.ISupportInitialize)(panel1)).EndInit();
        panel1.ResumeLayout(false);
        panel1.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(errorLink.Properties)).EndInit();
        formBottomPanel1.ResumeLayout(false);
        ResumeLayout(false);
    }

    private System.ComponentModel.IContainer components;
    private ExtendedControlsLibrary.Skinning.CustomPanel.MyPanelControl panel1;
    private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;
    private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonCancel;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl changedItemCountLabel;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl errorItemCountLabel;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl unchangedItemCountLabel;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl totalItemCountLabel;
    private ExtendedControlsLibrary.Skinning.CustomHyperLinkEdit.MyHyperLinkEdit errorLink;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelBoldControl errorItemCountValueLabel;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelBoldControl unchangedItemCountValueLabel;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelBoldControl changedItemCountValueLabel;
    private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelBoldControl totalItemCountValueLabel;
    private DevExpress.Utils.Layout.TablePanel resultTablePanel;
    private bool _resultMinimumQueued;

    private void InitializeResultLayout()
    {
        resultTablePanel = BugTrackerSettingsLayout.Content(panel1, "bugSyncResultTablePanel", true);
        resultTablePanel.Columns.Add(new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 1F));
        resultTablePanel.Padding = new Padding(15, 8, 15, 0);
        BugTrackerSettingsLayout.Field(resultTablePanel, totalItemCountLabel,
            totalItemCountValueLabel, 2);
        BugTrackerSettingsLayout.Field(resultTablePanel, changedItemCountLabel,
            changedItemCountValueLabel, 2);
        BugTrackerSettingsLayout.Field(resultTablePanel, unchangedItemCountLabel,
            unchangedItemCountValueLabel, 2);
        BugTrackerSettingsLayout.Field(resultTablePanel, errorItemCountLabel,
            errorItemCountValueLabel, 2);
        BugTrackerSettingsLayout.Row(resultTablePanel, errorLink,
            false, 2);
        // The link spans both columns and its text is right-aligned, so it sits under the value
        // column.
        resultTablePanel.SetColumnSpan(errorLink, 2);
        errorLink.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
        errorLink.Properties.Appearance.Options.UseTextOptions = true;
        BugTrackerSettingsLayout.FollowVisibility(errorLink);
        BugTrackerWorkflowLayout.SingleFooter(this, formBottomPanel1, buttonCancel,
            typeof(BugTrackerSyncResultForm));
        buttonCancel.CausesValidation = false;
        // Replaces the designer values: the footer button both accepts and cancels, and the dialog
        // becomes sizable instead of fixed, so the minimum-size fit below is what keeps content
        // from being clipped.
        AcceptButton = CancelButton = buttonCancel;
        FormBorderStyle = FormBorderStyle.Sizable;
        // Each of these changes can alter how much room the content needs.
        resultTablePanel.SizeChanged += (_, _) => QueueResultMinimum();
        formBottomPanel1.SizeChanged += (_, _) => QueueResultMinimum();
        buttonCancel.SizeChanged += (_, _) => QueueResultMinimum();
        FontChanged += (_, _) => QueueResultMinimum();
        DpiChanged += (_, _) => QueueResultMinimum();
    }

    private void QueueResultMinimum()
    {
        // BeginInvoke needs a window handle, so events raised before the handle exists or during
        // disposal are dropped, as is any event while a fit is already pending.
        if (_resultMinimumQueued || !IsHandleCreated || IsDisposed || Disposing)
        {
            return;
        }

        _resultMinimumQueued = true;
        BeginInvoke(new Action(() =>
        {
            // Cleared before the fit so that size changes caused by the fit itself can queue
            // another pass.
            _resultMinimumQueued = false;
            if (IsDisposed || Disposing)
            {
                return;
            }

            // The needed height is the table's content bottom plus the footer height, e.g. 140 +
            // 40 = 180, handed to DialogMinimum.Fit with the 284x172 base size and the footer's
            // width.
            int contentBottom = BugTrackerSettingsLayout.ContentBottom(resultTablePanel) +
                formBottomPanel1.Height;
            DialogMinimum.Fit(this, typeof(BugTrackerSyncResultForm),
                new Size(284, 172), contentBottom,
                BugTrackerWorkflowLayout.FooterWidth(formBottomPanel1));
        }));
    }
}
