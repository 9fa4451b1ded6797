/*
 * Edits one canned external tool call. Initialize stores the item, FillItemToControls copies its
 * name, startup code and two cancel flags into the controls, and FillControlsToItem writes the
 * trimmed values back. Edits to the name, the code or the cancellable box each call UpdateUI,
 * which enables the kill checkbox only when cancellable is checked and refreshes the hosting form,
 * whose OK button can read IsOKButtonValid. Name validation looks up other tools by name and
 * blocks duplicates.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Specialized.MessageBox;
using SybeNix.AppVersion;
using NLua;
using ZetaShortPaths;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.ExternalTools;

namespace SybeNix.Main.ExternalTools
{
	#region Class ExternalToolEditControl

	public partial class CannedExternalToolEditControl : ExtendedUserControlBase
	{
		#region Members

		public const string LuaLanguage = "cpp";

		#region Information

		private CannedExternalToolCall _cannedExternalToolCall;
		/// <summary>
		/// Builds a new manager over the current project for each lookup, and validation calls it
		/// on every Validating event.
		/// </summary>
		protected virtual CannedExternalToolCall FindCannedToolByName(string name)
		{
			ExternalToolCallManager manager = new ExternalToolCallManager(SybeNix.Main.AppHost.MainHost.Current.CurrentProject);
			return manager.GetCannedExternalToolCallByName(name);
		}
		private bool _nameIsValid;
		private bool _inside;

		#endregion Information

		#endregion Members

		#region Constructors

		public CannedExternalToolEditControl()
		{
			this.InitializeComponent();
			ApplyOriginalLayout();

			// The code editor is set up only at run time, so the designer can host the control
			// without it.
			if (DesignModeHelper.IsDesignMode == false)
			{
				this.startCodeControl.Initialize(true, CannedExternalToolEditControl.LuaLanguage);
			}
		}

		#endregion Constructors

		#region Public Methods

		/// <summary>
		/// Must run before FillItemToControls, FillControlsToItem or name validation, because all
		/// of them read the stored item.
		/// </summary>
		public void Initialize(CannedExternalToolCall cannedExternalToolCall)
		{
			this._cannedExternalToolCall = cannedExternalToolCall;
		}

		public override void FillItemToControls()
		{
			base.FillItemToControls();
			this.nameControl.Text = this._cannedExternalToolCall.Name;
			this.startCodeControl.Text = this._cannedExternalToolCall.StartupCode;
			this.cancellableCheckEdit.Checked = this._cannedExternalToolCall.ScriptIsCancellable;
			this.killExternalOnCancelCheckEdit.Checked = this._cannedExternalToolCall.KillExternalProgramOnCancel;
			// A name just loaded from the item counts as valid until the next validation says
			// otherwise.
			this._nameIsValid = true;
		}

		public void NotifyFormShown()
		{
			this.nameControl.Focus();
		}

		public override void FillControlsToItem()
		{
			base.FillControlsToItem();
			this._cannedExternalToolCall.Name = this.nameControl.Text.Trim();
			this._cannedExternalToolCall.StartupCode = this.startCodeControl.Text.Trim();
			this._cannedExternalToolCall.ScriptIsCancellable = this.cancellableCheckEdit.Checked;
			this._cannedExternalToolCall.KillExternalProgramOnCancel = this.killExternalOnCancelCheckEdit.Checked;
		}

		public override void UpdateUI()
		{
			// Guards against re-entry: if the form's UpdateUI calls back into this control, the
			// nested call returns at once.
			if (this._inside)
			{
				return;
			}

			this._inside = true;
			this.killExternalOnCancelCheckEdit.Enabled = this.cancellableCheckEdit.Checked;
			base.UpdateUI();
			((ExtendedFormBase)this.FindForm()).UpdateUI();
			this._inside = false;
		}

		public bool IsOKButtonValid
		{
			get
			{
				// Both fields are checked after trimming, so a name of only spaces gives length 0
				// and the result is false.
				return this._nameIsValid && this.nameControl.Text.Trim().Length > 0 && this.startCodeControl.Text.Trim().Length > 0;
			}
		}

		#endregion Public Methods

		#region Private Methods

		private void nameControl_EditValueChanged(object sender, System.EventArgs e)
		{
			this.UpdateUI();
		}

		private void nameControl_Validating(object sender, CancelEventArgs e)
		{
			CannedExternalToolCall otherCannedExternalToolCall = this.FindCannedToolByName(this.nameControl.Text.Trim());
			// A match on the item's own ID is not a clash, so changing only the letter case of the
			// current tool's name passes; the name compare ignores case.
			if (otherCannedExternalToolCall != null && otherCannedExternalToolCall.ID != this._cannedExternalToolCall.ID && otherCannedExternalToolCall.Name.EqualsNoCase(this.nameControl.Text.Trim()))
			{
				this.nameControl.ErrorIconAlignment = ErrorIconAlignment.MiddleRight;
				this.nameControl.ErrorText = Resources.SR_EMailTextEditForm_NameAlreadExist;
				MyMessageBox.Show(new MyMessageBoxInformation { Owner = this, Text = Resources.SR_EMailTextEditForm_NameAlreadExist, Caption = AppVersionInfo.AppName, Buttons = MessageBoxButtons.OK, Icon = MessageBoxIcon.Error });
				this._nameIsValid = false;
				// Cancelling keeps focus in the name box until the name is changed.
				e.Cancel = true;
			}
			else
			{
				this._nameIsValid = true;
			}
			this.UpdateUI();
		}

		private void startCodeControl_ContentTextChanged(object sender, EventArgs e)
		{
			this.UpdateUI();
		}

		private void cancellableCheckEdit_CheckedChanged(object sender, EventArgs e)
		{
			// Clearing the kill flag here keeps it from being saved as checked while UpdateUI
			// disables its box.
			if (!this.cancellableCheckEdit.Checked)
			{
				this.killExternalOnCancelCheckEdit.Checked = false;
			}

			this.UpdateUI();
		}

		private void pictureEdit1_EditValueChanged(object sender, EventArgs e)
		{
			MainHost.Current.ExecuteOnlineCommand("ExternalToolCodingGuidelines");
		}

		#endregion Private Methods
	}

	#endregion Class ExternalToolEditControl
}
