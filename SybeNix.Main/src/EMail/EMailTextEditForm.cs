/*
 * Edits one e-mail text's name, subject and content in a dialog. On load the form restores its
 * saved size, fills the three editors from the object given to Initialize, and treats the current
 * name as valid. Every edit re-runs UpdateUI, which enables OK only while all three trimmed fields
 * are non-empty and the last name check passed. Leaving the name editor looks up a stored template
 * with that name and rejects it if it belongs to another item. OK writes the trimmed values back
 * into the same object, and closing saves the form state.
 */
using System.ComponentModel;
using DevExpress.XtraBars;
using DevExpress.Utils.Layout;

using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using SybeNix.Main.Helper.Base;
using ExtendedControlsLibrary.Specialized.MessageBox;
using ExtendedControlsLibrary;
using ZetaShortPaths;
using SybeNix.Main.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.EMails;

namespace SybeNix.Main.EMail;

/// <summary>
/// EMail Edit Dialog
/// </summary>
public partial class EMailTextEditForm : ExtendedFormBase
{
    /// <summary>
    /// Set by Initialize, which must run before Load, because FillItemToControls reads this field
    /// without a null check; the edits are written back into this same instance.
    /// </summary>
    private EMailText _eMailText;
    /// <summary>
    /// Outcome of the last duplicate-name check; while false, UpdateUI keeps OK disabled even if
    /// all fields are filled.
    /// </summary>
    private bool _nameIsValid;

    /// <summary>
    /// Virtual, so a derived form can replace the project lookup that NameControl_Validating relies
    /// on.
    /// </summary>
    protected virtual EMailText FindStoredTemplate(string name)
    {
        return MainHost.Current.CurrentProject.EMailTextManager.GetEMailTextByName(name);
    }
    /// <summary>
    /// Konstruktor
    /// </summary>
    //------------------------------------------------------------------
    public EMailTextEditForm()
    {
        InitializeComponent();
        // Has to follow InitializeComponent, since it places the controls created there into the
        // table panel and reads their sizes.
        InitializeTemplateEditorLayout();
    }

    /// <summary>
    /// Initialisiere Daten
    /// </summary>
    /// <param name="eMailText"></param>
    //------------------------------------------------------------------
    public void Initialize(EMailText eMailText)
    {
        _eMailText = eMailText;
    }

    /// <summary>
    /// Füllt Controls
    /// </summary>
    //------------------------------------------------------------------
    protected override void FillItemToControls()
    {
        base.FillItemToControls();

        NameControl.Text = _eMailText.Name;
        SubjectControl.Text = _eMailText.Subject;
        ContentControl.Text = _eMailText.Content;
    }

    /// <summary>
    /// Füllt die Item
    /// </summary>
    //------------------------------------------------------------------
    protected override void FillControlsToItem()
    {
        base.FillControlsToItem();

        // Trimmed on save, so "  Offer " is stored as "Offer", matching the trimmed name the
        // duplicate check compared.
        _eMailText.Name = NameControl.Text.Trim();
        _eMailText.Subject = SubjectControl.Text.Trim();
        _eMailText.Content = ContentControl.Text.Trim();
    }

    /// <summary>
    /// Enabled UI
    /// </summary>
    //------------------------------------------------------------------
    public override void UpdateUI()
    {
        base.UpdateUI();
        // For example, name "Offer" with a subject of three spaces trims the subject to length 0,
        // so OK stays disabled.
        OKButton.Enabled = _nameIsValid
                           && NameControl.Text.Trim().Length > 0
                           && SubjectControl.Text.Trim().Length > 0
                           && ContentControl.Text.Trim().Length > 0;
    }

    //------------------------------------------------------------------
    private void OKButton_Click(object sender, EventArgs e)
    {
        // OKButton has DialogResult.OK, so the dialog closes after this copy; nothing else saves
        // the edits.
        FillControlsToItem();
    }

    //-----------------------------------------------------------------
    private void EMailTextEditForm_Load(object sender, EventArgs e)
    {
        if (!DesignModeHelper.IsDesignMode)
        {
            // The size is restored before the minimum is computed and before centering, so both
            // work on the final window size.
            Helper.Layout.DialogTableLayout.LoadWithOriginalSize(this, typeof(EMailTextEditForm), new(473, 348),
                () => this.RestoreState());
            UpdateTemplateEditorMinimumSize();
            base.CenterToParent();

            this.InitiallyFillLists();

            FillItemToControls();

            // The loaded name is accepted without a lookup; the check runs only when the name
            // editor validates.
            _nameIsValid = true;
            UpdateUI();
        }
    }

    //------------------------------------------------------------------
    private void EMailTextEditForm_FormClosing(object sender, FormClosingEventArgs e)
    {
        this.SaveState();
    }

    //------------------------------------------------------------------
    private void EMailTextEditForm_Shown(object sender, EventArgs e)
    {
        NameControl.Focus();
    }

    //------------------------------------------------------------------
    private void ContentControl_EditValueChanged(object sender, EventArgs e)
    {
        UpdateUI();
    }

    //------------------------------------------------------------------
    private void SubjectControl_EditValueChanged(object sender, EventArgs e)
    {
        UpdateUI();
    }

    //------------------------------------------------------------------
    private void NameControl_EditValueChanged(object sender, EventArgs e)
    {
        UpdateUI();
    }

    //------------------------------------------------------------------
    private void NameControl_Validating(object sender, CancelEventArgs e)
    {
        // Escape sets Cancel before closing, so dismissing the dialog skips the lookup and the
        // error message.
        if (this.DialogResult == DialogResult.Cancel)
        {
            return;
        }

        var storedTemplate = FindStoredTemplate(NameControl.Text.Trim());

        // The ID test lets the item being edited keep its own name, so only a different template
        // with that name counts as a clash.
        if ((storedTemplate != null)
            && (storedTemplate.ID != _eMailText.ID)
            && (storedTemplate.Name.EqualsNoCase(NameControl.Text.Trim())))
        {
            NameControl.ErrorIconAlignment = System.Windows.Forms.ErrorIconAlignment.MiddleRight;
            NameControl.ErrorText = Properties.Resources.SR_EMailTextEditForm_NameAlreadExist;

            MyMessageBox.Show(new MyMessageBoxInformation()
            {
                Owner = this,
                Text = Properties.Resources.SR_EMailTextEditForm_NameAlreadExist,
                Caption = AppVersion.AppVersionInfo.AppName,
                Buttons = MessageBoxButtons.OK,
                Icon = MessageBoxIcon.Error
            });
            _nameIsValid = false;
            // Cancelling keeps focus in the name editor until the user enters a name that passes.
            e.Cancel = true;
        }
        else
        {
            _nameIsValid = true;
        }

        UpdateUI();
    }

    //------------------------------------------------------------------
    protected override bool ProcessDialogKey(Keys keyData)
    {
        if (keyData == Keys.Escape)
        {
            // DialogResult is set before Close so that NameControl_Validating sees Cancel and
            // returns early.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
            return true;
        }

        return base.ProcessDialogKey(keyData);
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    //------------------------------------------------------------------
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // The components container owns barManager, so disposing it also releases the bar
            // manager.
            if(components != null)
            {
                components.Dispose();
            }
        }

        base.Dispose(disposing);
    }
}
