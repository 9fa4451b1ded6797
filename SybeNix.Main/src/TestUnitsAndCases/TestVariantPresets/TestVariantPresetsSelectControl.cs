using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning.CustomComboBoxEdit;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;

// ReSharper disable once CheckNamespace
namespace SybeNix.Main.TestUnitsAndCases.TestVariantPresets
{
	[System.ComponentModel.Designer("System.Windows.Forms.Design.ButtonBaseDesigner, System.Design")]
	public class TestVariantPresetsSelectControl : ExtendedUserControlBase
	{
		#region Instance variables

		private bool _filled;
		private bool _filling;
		private TablePanel presetSelectionTablePanel;
		private System.ComponentModel.IContainer components;
		private MyComboBoxEdit presetsComboBox;

		#endregion

		#region (property) CurrentPreset

		private TestVariantPreset CurrentPreset
		{
			// Null both for the "(none selected)" entry and when nothing is selected.
			get => (presetsComboBox.SelectedItem as CbiWrapper)?.Tag;
		}

		#endregion

		#region (property) SelectedPreset

		[System.ComponentModel.Browsable(false), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never), System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)
		]
		public TestVariantPreset SelectedPreset
		{
			get
			{
				// In the designer no project is open, so reading presets is avoided entirely.
				if (DesignModeHelper.IsDesignMode)
				{
					return null;
				}

				checkFill();
				return CurrentPreset;
			}
			set
			{
				if (DesignModeHelper.IsDesignMode)
				{
					return;
				}

				checkFill();
				SelectPresetById(DBObjectBase.IsNullOrEmpty(value) ? null : value.ID);
			}
		}

		#endregion

		/// <summary>
		/// Selects the combo-box entry whose preset has the given ID. <c>null</c>
		/// selects the "(none selected)" entry, which is also the fallback when
		/// no entry matches.
		/// </summary>
		/// <param name="id">
		/// The preset ID to select, or <c>null</c> to select the "(none selected)"
		/// entry.
		/// </param>
		private void SelectPresetById(int? id)
		{
			var itemIndex = 0;
			// Starts at 1 because index 0 is always the "(none selected)" entry with a null Tag.
			// Index 0 stays the result when no preset matches, e.g. after the selected preset was
			// deleted.
			for (var ii = 1; ii < presetsComboBox.Properties.Items.Count; ii++)
			{
				var dbObject = (DBObjectBase)((CbiWrapper)presetsComboBox.Properties.Items[ii]).Tag;

				if (dbObject?.ID != id)
				{
					continue;
				}

				itemIndex = ii;
				break;
			}

			presetsComboBox.SelectedIndex = itemIndex;
		}


		public TestVariantPresetsSelectControl()
		{
			InitializeComponent();
			InitializePresetSelectionLayout();
		}

		#region Events

		private void testVariantPresetsSelectControl_Load(object sender, EventArgs e)
		{
			if (DesignModeHelper.IsDesignMode)
			{
				return;
			}

			checkFill();
		}

		#endregion

		#region Methods

		public void Refill()
		{
			FillPresets();
		}

		private void checkFill()
		{
			// Skipping while _filling lets SelectedPreset be read from a SelectedIndexChanged
			// handler without starting a nested fill.
			if (_filled || _filling)
			{
				return;
			}

			FillPresets();
		}

		private void FillPresets()
		{
			if (_filling)
			{
				return;
			}

			// Captured before the items are cleared, because clearing drops the selection and the
			// old ID is needed to restore it and to detect a change afterwards.
			var oldPresetId = CurrentPreset?.ID;

			var presets = ReadPresets();

			var wrappers = presets
				.Select(p => new CbiWrapper { Text = p.Name, Tag = p })
				.Prepend(new CbiWrapper { Text = Resources.SR_TestVariantPresetsSelectControl_checkFill_NoPresetSelected })
				.ToArray();

			// Set only after ReadPresets and the wrappers succeed, so a failing read can never
			// leave the flag stuck on and block every later fill.
			_filling = true;

			presetsComboBox.Properties.Items.BeginUpdate();
			try
			{
				presetsComboBox.Properties.Items.Clear();

				presetsComboBox.Properties.Items.AddRange(wrappers);

				SelectPresetById(oldPresetId);

				// Set inside the try, so a failed fill leaves _filled false and the next checkFill
				// tries again.
				_filled = true;
			}
			finally
			{
				presetsComboBox.Properties.Items.EndUpdate();
				_filling = false;
			}

			if (oldPresetId != CurrentPreset?.ID)
			{
				// this triggering is necessary because refilling only performs the event when the items are the same but the selected item is a different one.
				SelectedIndexChanged?.Invoke(presetsComboBox, EventArgs.Empty);
			}
		}

		#endregion

		public event EventHandler SelectedIndexChanged;

		private void presetsComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Events raised while Clear, AddRange and SelectPresetById run are swallowed.
			// FillPresets raises at most one event itself once it is done.
			if (_filling)
			{
				return;
			}

			SelectedIndexChanged?.Invoke(sender, e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			presetsComboBox = new MyComboBoxEdit();
			((System.ComponentModel.ISupportInitialize)presetsComboBox.Properties).BeginInit();
			SuspendLayout();
			// 
			// presetsComboBox
			// 
			presetsComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			presetsComboBox.CueText = null;
			presetsComboBox.Location = new Point(0, 0);
			presetsComboBox.Name = "presetsComboBox";
			presetsComboBox.Properties.Appearance.Font = new Font("Segoe UI", 10F, FontStyle.Regular, GraphicsUnit.Point);
			presetsComboBox.Properties.Appearance.Options.UseFont = true;
			presetsComboBox.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
			presetsComboBox.Properties.DropDownRows = 20;
			presetsComboBox.Properties.NullValuePrompt = null;
			presetsComboBox.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
			presetsComboBox.Size = new Size(244, 24);
			presetsComboBox.TabIndex = 0;
			presetsComboBox.SelectedIndexChanged += presetsComboBox_SelectedIndexChanged;
			// 
			// TestVariantPresetsSelectControl
			// 
			Appearance.Font = new Font("Segoe UI", 10F, FontStyle.Regular, GraphicsUnit.Point);
			Appearance.Options.UseFont = true;
			AutoScaleDimensions = new SizeF(7F, 17F);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(presetsComboBox);
			Name = "TestVariantPresetsSelectControl";
			Size = new Size(244, 24);
			Load += testVariantPresetsSelectControl_Load;
			((System.ComponentModel.ISupportInitialize)presetsComboBox.Properties).EndInit();
			ResumeLayout(false);
		}

		/// <summary>
		/// Places the combo-box into a content-sized table panel and fits the
		/// drop-down width to the widest item whenever the popup opens.
		/// </summary>
		private void InitializePresetSelectionLayout()
		{
			presetSelectionTablePanel = PresetLayout.Content(this, "presetSelectionTablePanel", 0);
			presetSelectionTablePanel.AutoSize = true;
			presetSelectionTablePanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			PresetLayout.Row(presetSelectionTablePanel, presetsComboBox, false, 0);

			presetsComboBox.QueryPopUp += (_, _) =>
			{
				ComboBoxLayoutHelper.FitPopupWidthToItems(presetsComboBox);
			};
		}

		/// <summary>
		/// Preferred size for the current width: the content panel's preferred height
		/// plus the vertical padding, else the base measurement.
		/// </summary>
		/// <param name="proposedSize">Proposed size, where <c>0</c> denotes an unconstrained dimension.</param>
		/// <returns>The preferred size.</returns>
		public override Size GetPreferredSize(Size proposedSize)
		{
			if (presetSelectionTablePanel == null) return base.GetPreferredSize(proposedSize);
			// A proposed width of 0 means unconstrained, so the current width is kept. For
			// example, 244 wide gives the panel's height at 244 plus the top and bottom padding.
			var w = proposedSize.Width > 0 ? proposedSize.Width : Width;
			return new Size(w,
				presetSelectionTablePanel.GetPreferredSize(new Size(w, 0)).Height + Padding.Vertical);
		}

		/// <summary>
		/// Reads the selectable presets from the open project's variant manager.
		/// </summary>
		/// <returns>The presets to list in the combo-box.</returns>
		protected virtual TestVariantPresetCollection ReadPresets()
		{
			return MainHost.Current.CurrentProject.TestVariantManager.GetAllTestVariantPresets();
		}

		#region Nested type: CbiWrapper

		private class CbiWrapper
		{
			#region (property) Text

			public string Text
			{
				private get;
				set;
			}

			#endregion

			#region (property) Tag

			public TestVariantPreset Tag { get; set; }

			#endregion

			#region METHODS

			/// <summary>
			/// The combo-box shows each item by calling ToString. The getter of Text is private, so
			/// this is the only way to read it.
			/// </summary>
			public override string ToString()
			{
				return Text;
			}

			#endregion
		}

		#endregion
	}
}
