/*
 * Lays out the pages of a requirement-creation wizard and keeps its fonts and minimum size in step
 * with the form. Configure places each page's controls into table layouts through
 * WizardPageLayout. It then hooks form and wizard events to a local refit routine. Refit posts at
 * most one deferred pass at a time through BeginInvoke. That pass pushes the form font down the
 * control tree and recomputes DPI-scaled sizes.
 */
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Layout;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraWizard;

namespace SybeNix.Main.Requirements.TestCaseCreation;

internal static class RequirementCreationWizardLayout
{
	/// <summary>
	/// Call this after the controls exist and before the form loads, because it subscribes to Load
	/// and Shown and those handlers only see later events.
	/// </summary>
	public static void Configure(System.Windows.Forms.Form form, System.Windows.Forms.Control panel, WizardControl wizard, BaseWizardPage selection, System.Windows.Forms.Control picker, BaseWizardPage options, CheckEdit keepStructure, BaseWizardPage processing, MarqueeProgressBarControl progress, LabelControl status, BaseWizardPage error, MemoEdit errorText, DropDownButton errorOptions, BaseWizardPage success, System.Windows.Forms.PictureBox image, LabelControl summary, LabelControl review, System.Type resourceType, System.Drawing.Size resourceClient)
	{
		panel.Dock = wizard.Dock = System.Windows.Forms.DockStyle.Fill;
		form.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
		foreach (BaseWizardPage page in wizard.Pages)
		{
			page.Padding = System.Windows.Forms.Padding.Empty;
		}

		TablePanel selectionLayout = WizardPageLayout.CreateTable(selection, false);

		// review is optional; when it is present it is added as the first row, ahead of the
		// picker.
		if (review is not null)
		{
			WizardPageLayout.AddRow(selectionLayout, review, false);
		}
		WizardPageLayout.AddRow(selectionLayout, picker, true);
		picker.Margin = System.Windows.Forms.Padding.Empty;

		WizardPageLayout.AddRow(WizardPageLayout.CreateTable(options, true), keepStructure, false);

		TablePanel processingLayout = WizardPageLayout.CreateTable(processing, true);
		WizardPageLayout.AddRow(processingLayout, progress, false);
		WizardPageLayout.AddRow(processingLayout, status, false);

		TablePanel errorLayout = WizardPageLayout.CreateTable(error, false);
		WizardPageLayout.AddRow(errorLayout, errorText, true);
		errorText.Properties.ReadOnly = true;
		WizardPageLayout.AddRow(errorLayout, errorOptions, false);
		WizardPageLayout.ConfigureButton(errorOptions);

		TablePanel successLayout = WizardPageLayout.CreateTable(success, true);
		// The inserted column at index 0 and the added row give the image and the summary their
		// own cells.
		successLayout.Columns.Insert(0, new TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1.0F));
		successLayout.Rows.Add(new TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 1.0F));
		WizardPageLayout.PlaceControl(successLayout, image, 0, 0);
		WizardPageLayout.ConfigurePicture(image);
		WizardPageLayout.PlaceControl(successLayout, summary, 0, 1);

		// Shared by the closure: while one posted pass is pending, further refit calls return at
		// once, so bursts of events collapse into a single pass.
		bool queued = false;

		void refit()
		{
			if (queued || !form.IsHandleCreated || form.IsDisposed || form.Disposing)
			{
				return;
			}

			// Set before posting and cleared at the start of the posted delegate, so a change that
			// arrives during a pass queues another pass.
			queued = true;
			form.BeginInvoke(new System.Action(() =>
			{
				queued = false;
				// A hidden form skips the pass; the Shown handler triggers a fresh pass once it is
				// visible.
				if (form.IsDisposed || form.Disposing || !form.Visible)
				{
					return;
				}

				void layout(System.Windows.Forms.Control parent)
				{
					foreach (System.Windows.Forms.Control child in parent.Controls)
					{
						// Each DevExpress control type also gets its Appearance font with UseFont
						// set, and the recursion reaches nested children.
						child.Font = form.Font;
						if (child is BaseEdit edit)
						{
							edit.Properties.Appearance.Font = form.Font;
							edit.Properties.Appearance.Options.UseFont = true;
						}
						if (child is LabelControl label)
						{
							label.Appearance.Font = form.Font;
							label.Appearance.Options.UseFont = true;
						}
						if (child is TreeList tree)
						{
							tree.Appearance.Row.Font = form.Font;
							tree.Appearance.Row.Options.UseFont = true;
						}
						layout(child);
					}
				}
				layout(panel);
				// The bar's height is the larger of 24 scaled pixels and one font line; for
				// example, at 150% scaling, 24 becomes 36.
				progress.MinimumSize = new System.Drawing.Size(0, System.Math.Max(form.LogicalToDeviceUnits(24), form.Font.Height));
				errorOptions.Padding = new System.Windows.Forms.Padding(form.LogicalToDeviceUnits(12), form.LogicalToDeviceUnits(4), form.LogicalToDeviceUnits(12), form.LogicalToDeviceUnits(4));
				System.Drawing.Size content = DialogTableLayout.ResourceClientDevice(form, resourceType, resourceClient);
				// The height is the larger of the resource client height and ten font lines plus
				// 170 scaled pixels; for example, a font height of 15 at 96 DPI gives 320. Adding
				// the border difference turns this client minimum into an outer-size minimum.
				form.MinimumSize = new System.Drawing.Size(content.Width, System.Math.Max(content.Height, form.Font.Height * 10 + form.LogicalToDeviceUnits(170))) + (form.Size - form.ClientSize);
			}));
		}

		form.FontChanged += (_, _) => refit();
		form.DpiChanged += (_, _) => refit();
		form.Shown += (_, _) => refit();
		wizard.SelectedPageChanged += (_, _) => refit();
		// Sets the starting client size once; later passes change only the minimum size.
		form.Load += (_, _) => form.ClientSize = DialogTableLayout.ResourceClientDevice(form, resourceType, resourceClient);
	}
}
