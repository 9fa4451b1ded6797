/*
 * Edits one attribute that belongs to a parent object. Initialize must run before the form loads:
 * it stores the attribute and parent and swaps the placeholder value editor for the one
 * CreateAttributeValueControl returns. On Load, saved window state is restored, the category list
 * is filled, the attribute is copied into the controls and the OK button state is refreshed. OK
 * copies the controls back into the attribute. Page resizes post a single deferred layout pass,
 * and an auto-sized value editor is kept at its preferred height.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using SybeNix.Main.AppHost;
using SybeNix.Main.Attributes;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.Sys;
using SybeNix.Main.Properties;

namespace SybeNix.Main.Attributes
{
	using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
	public partial class AttributeEditForm : ExtendedFormBase
	{
		/// <summary>
		/// Set while UpdateValueEditorSize assigns Height, because that assignment raises
		/// SizeChanged and would re-enter the handler.
		/// </summary>
		bool _updatingValueEditorSize;
		/// <summary>
		/// True while a deferred page layout is posted but has not yet run, so repeated resize
		/// events post only one.
		/// </summary>
		bool _attributePageLayoutQueued;
		HyperlinkLabelControl _provenanceLink;

		public AttributeEditForm()
		{
			InitializeComponent();
			// Read only after InitializeComponent has created the buttons; until then the field is
			// null and the layout and DPI overrides skip the minimum-size update. The
			// PerformLayout that follows applies the scaled minimums.
			_attributeButtonMetrics = ReadAttributeButtonMetrics();
			PerformLayout();
			// Inserts a row at index 5, which shifts the last filler row to index 6;
			// InitializeValueEditor relies on that index.
			InitializeProvenanceLink();
		}

		SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute _attribute;
		DBObjectBase _attributeParent;

		public void Initialize(DBObjectBase attributeParent, SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute attribute)
		{
			_attribute = attribute;
			_attributeParent = attributeParent;
			// Entail cannot be changed for a project parent, and FillItemToControls shows it as
			// checked in that case.
			if (attributeParent is Project)
			{
				entailCheckBox.Enabled = false;
			}
			else
			{
				entailCheckBox.Enabled = true;
			}
			// The name is editable only when DBObjectBase.IsNullOrEmpty reports the attribute as
			// null or empty.
			textBoxName.Enabled = DBObjectBase.IsNullOrEmpty(attribute);
			InitializeValueEditor();
		}

		public override void UpdateUI()
		{
			base.UpdateUI();
			// A name of only spaces, such as "   ", trims to empty and disables OK.
			buttonOK.Enabled = !string.IsNullOrEmpty(textBoxName.Text.Trim());
		}

		protected override void InitiallyFillLists()
		{
			base.InitiallyFillLists();

			categoryComboBox.Properties.Items.Clear();
			categoryComboBox.Properties.Items.AddRange(GetAttributeCategoryNames().Cast<object>().ToArray());

			InitializeAttributeInformation(_attribute);
		}

		protected override void FillItemToControls()
		{
			base.FillItemToControls();
			categoryComboBox.Text = _attribute.UICategoryName;
			textBoxName.Text = _attribute.Name;
			valueControl.Value = _attribute.Value;
			entailCheckBox.Checked = _attribute.Entail || _attributeParent is Project;
			RefreshProvenanceLink();
		}

		protected override void FillControlsToItem()
		{
			base.FillControlsToItem();

			valueControl.ValidateControl();

			_attribute.UICategoryName = categoryComboBox.Text;
			_attribute.Name = textBoxName.Text;
			_attribute.Value = valueControl.Value;
			_attribute.Entail = entailCheckBox.Checked;
		}

		#region Controls

		private void attributeEditForm_Load(object sender, EventArgs e)
		{
			WinFormsPersistanceHelper.RestoreState(this);
			CenterToParent();
			InitiallyFillLists();
			FillItemToControls();
			UpdateUI();
		}

		private void attributeEditForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			WinFormsPersistanceHelper.SaveState(this);
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			try
			{
				FillControlsToItem();
			}
			catch (ValidationException)
			{
				// Without this the button's DialogResult.OK would close the form; None keeps it
				// open before the exception is rethrown.
				DialogResult = DialogResult.None;
				throw;
			}
		}

		private void categoryComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateUI();
		}

		private void categoryComboBox_TextChanged(object sender, EventArgs e)
		{
			UpdateUI();
		}

		private void textBoxName_TextChanged(object sender, EventArgs e)
		{
			UpdateUI();
		}

		private void textBoxValue_TextChanged(object sender, PromotedAttributeValueChangedEventArgs e)
		{
			UpdateValueEditorSize(sender, e);
			UpdateUI();
		}

		#endregion

		/// <summary>
		/// Focus goes to the name box if it is editable, otherwise to the first selectable control
		/// inside the value editor, then to the entail box, and finally to the category box.
		/// </summary>
		private void AttributeEditForm_Shown(object sender, EventArgs e)
		{
			if (textBoxName.Enabled)
			{
				textBoxName.Focus();
			}
			else if (!valueControl.SelectNextControl(null, true, true, true, false))
			{
				if (entailCheckBox.Enabled)
				{
					entailCheckBox.Focus();
				}
				else
				{
					categoryComboBox.Focus();
				}
			}
			QueueAttributePageLayout(sender, e);
		}

		void InitializeValueEditor()
		{
			contentTablePanel.SuspendLayout();

			try
			{
				// The designer-created editor only holds a name, font, margin, tab index and cell;
				// the replacement takes all of them, and the placeholder is then disposed.
				var placeholder = valueControl;
				valueControl = CreateAttributeValueControl(_attribute);
				valueControl.Name = placeholder.Name;
				valueControl.Font = placeholder.Font;
				valueControl.Margin = placeholder.Margin;
				valueControl.TabIndex = placeholder.TabIndex;
				contentTablePanel.Controls.Add(valueControl);
				contentTablePanel.SetColumn(valueControl, 0);
				contentTablePanel.SetColumnSpan(valueControl, 2);
				contentTablePanel.SetRow(valueControl, 3);
				placeholder.Dispose();
				valueControl.ValueChanged += textBoxValue_TextChanged;
				valueControl.SizeChanged += UpdateValueEditorSize;
				valueControl.Initialize(_attribute, null);

				// A filling editor takes the stretching relative row 3 and collapses filler row 6
				// to a height of 0; otherwise row 3 sizes to its content and row 6 absorbs the
				// spare height.
				var fillsAvailableHeight = valueControl.FillsAvailableHeight;
				valueControl.AutoSize = !fillsAvailableHeight;
				valueControl.Dock = fillsAvailableHeight ? DockStyle.Fill : DockStyle.Top;
				contentTablePanel.Rows[3].Style = fillsAvailableHeight
					? TablePanelEntityStyle.Relative
					: TablePanelEntityStyle.AutoSize;
				contentTablePanel.Rows[6].Style = fillsAvailableHeight
					? TablePanelEntityStyle.Absolute
					: TablePanelEntityStyle.Relative;
				contentTablePanel.Rows[6].Height = fillsAvailableHeight ? 0f : 1f;
			}
			finally
			{
				contentTablePanel.ResumeLayout(true);
			}
		}

		void AttributePage_SizeChanged(object sender, EventArgs e)
		{
			// Stretches the panel to at least the visible page height so relative rows can fill
			// it, for example 400 - 0 = 400 for a 400-pixel client area with no padding. The
			// result is clamped at 0 when padding exceeds the height.
			contentTablePanel.MinimumSize = new Size(0, Math.Max(0, xtraTabPage1.ClientSize.Height - xtraTabPage1.Padding.Vertical));
			QueueAttributePageLayout(sender, e);
		}

		void QueueAttributePageLayout(object sender, EventArgs e)
		{
			// BeginInvoke requires a window handle, so events raised before the handle exists are
			// ignored.
			if (!IsHandleCreated || IsDisposed || _attributePageLayoutQueued)
			{
				return;
			}

			_attributePageLayoutQueued = true;
			BeginInvoke((Action)(() =>
			{
				_attributePageLayoutQueued = false;
				if (!IsDisposed)
				{
					xtraTabPage1.PerformLayout();
				}
			}));
		}

		void UpdateValueEditorSize(object sender, EventArgs e)
		{
			// An editor that fills the available height has AutoSize off and is sized by its
			// docking instead.
			if (_updatingValueEditorSize || !valueControl.AutoSize)
			{
				return;
			}

			try
			{
				_updatingValueEditorSize = true;
				// Asks for the preferred height at the current width, so wrapped content grows or
				// shrinks the editor vertically.
				valueControl.Height = valueControl.GetPreferredSize(new Size(valueControl.Width, 0)).Height;
			}
			finally
			{
				_updatingValueEditorSize = false;
			}
		}

		void InitializeProvenanceLink()
		{
			_provenanceLink = new HyperlinkLabelControl
			{
				Name = "attributeProvenanceDetails",
				AutoSizeMode = LabelAutoSizeMode.Vertical,
				Dock = DockStyle.Top,
				AllowHtmlString = false,
				TabStop = true,
				TabIndex = 6,
				Text = Resources.AttributeProvenanceDetails
			};
			_provenanceLink.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
			contentTablePanel.Rows.Insert(5, new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
			contentTablePanel.Controls.Add(_provenanceLink);
			contentTablePanel.SetColumnSpan(_provenanceLink, 2);
			contentTablePanel.SetRow(_provenanceLink, 5);
			contentTablePanel.SetColumn(_provenanceLink, 0);
			_provenanceLink.HyperlinkClick += (_, _) =>
				AttributeProvenancePresentation.Show(this, AttributeProvenancePresentation.Describe(ReadProvenance(), (IAttributeAware)_attributeParent));
		}

		protected virtual SybeNix.Runtime.Code.BusinessLogic.Attributes.AttributeProvenanceMetadata ReadProvenance()
		{
			return AttributeProvenance.Create((IAttributeAware)_attributeParent, _attribute, null);
		}

		void RefreshProvenanceLink()
		{
			// Produces text like "<source> · <details caption>" from the provenance of the current
			// attribute.
			_provenanceLink.Text = AttributeProvenancePresentation.Source(ReadProvenance()) + " · " + Resources.AttributeProvenanceDetails;
		}
	}
}
