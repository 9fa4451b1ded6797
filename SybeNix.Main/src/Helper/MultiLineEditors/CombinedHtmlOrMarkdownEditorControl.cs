/*
 * Hosts exactly one editor child, chosen from the current project's settings, and forwards every
 * IHtmlOrMarkdownEditor call to it. The child is built lazily by checkCreateControl, either when
 * the control is created or on the first forwarded call, and only when no child implementing the
 * interface exists yet. In Html mode, the toolbar setting decides between the rich editor with or
 * without a toolbar. Markdown mode uses the markdown editor, and any other mode throws. Focus that
 * enters this container is handed to the child, and read-only state is pushed down through the
 * child's whole control tree.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using ExtendedControlsLibrary;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.MultiLineEditors.Markdown;
using SybeNix.Main.Helper.MultiLineEditors.Rich;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;

namespace SybeNix.Main.Helper.MultiLineEditors
{
	internal class CombinedHtmlOrMarkdownEditorControl : Control, IHtmlOrMarkdownEditor
	{
		public CombinedHtmlOrMarkdownEditorControl()
		{
			// Outside design mode the container is not a tab stop itself; focus that reaches it is
			// passed to the editor child in OnEnter.
			if(!DesignModeHelper.IsDesignMode)
				TabStop = false;
		}

		/// <summary>
		/// Ensures the child exists before looking it up, so forwarded calls also work before the
		/// control has been created on screen.
		/// </summary>
		private IHtmlOrMarkdownEditor getEditor()
		{
			checkCreateControl();
			return coreGetEditor();
		}

		protected override void OnEnter(EventArgs e)
		{
			base.OnEnter(e);
			if(!DesignModeHelper.IsDesignMode)
				(getEditor() as Control)?.Focus();
		}

		private IHtmlOrMarkdownEditor coreGetEditor()
		{
			// Returns the first child implementing the interface, or null when there is none yet.
			return Controls.OfType<IHtmlOrMarkdownEditor>().FirstOrDefault();
		}

		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			if(!DesignModeHelper.IsDesignMode)
				checkCreateControl();
		}

		private void checkCreateControl()
		{
			if(coreGetEditor() == null)
			{
				// Any other children are removed first, so afterwards the container holds only the
				// new editor.
				Controls.Clear();

				// The mode is read only while no editor exists; once a child has been added, later
				// changes to the setting do not replace it.
				var editorType = MainHost.Current.CurrentProject.Settings.TextEditorMode;

				switch(editorType)
				{
					case TextEditorMode.Html:
						{
							if(MainHost.Current.CurrentProject.Settings.IsHtmlEditorToolbarVisible)
							{
								var win = new RichEditorWithToolbarControl
								{
									Dock = DockStyle.Fill
								};

								Controls.Add(win);
							}
							else
							{
								var win = new RichEditorWithoutAnyToolbarControl
								{
									Dock = DockStyle.Fill
								};

								Controls.Add(win);
							}
						}
						break;


					case TextEditorMode.Markdown:
						{
							var control = new MarkdownEditorControl
							{
								Dock = DockStyle.Fill
							};

							Controls.Add(control);
						}
						break;

					default:
						throw new ArgumentOutOfRangeException(nameof(TextEditorMode), MainHost.Current.CurrentProject.Settings.TextEditorMode, "Invalid editor type.");
				}
			}
		}

		public string GetRawText(string externalImagesFolderPath, ImagesFolderPathPlaceHolderUsage useImagesFolderPathPlaceHolder, OldImagesDeletion canDeleteOldImages)
		{
			return getEditor().GetRawText(externalImagesFolderPath, useImagesFolderPathPlaceHolder, canDeleteOldImages);
		}

		public void SetRawText(string text, string externalImagesFolderPath, string externalImagesFolderUrl, ImagesFolderPathPlaceHolderUsage useImagesFolderPathPlaceHolder, OldImagesDeletion canDeleteOldImages)
		{
			getEditor().SetRawText(text, externalImagesFolderPath, externalImagesFolderUrl, useImagesFolderPathPlaceHolder, canDeleteOldImages);
		}

		public void Initialize(Runtime.Code.BusinessLogic.Projects.HtmlEditorTextModules.TextModuleCategory? category = null)
		{
			getEditor().Initialize(category);
		}

		public void ManuallySetFocus()
		{
			getEditor().ManuallySetFocus();
		}

		public void SetReadOnly(bool readOnly)
		{
			// The cast throws InvalidCastException if the editor is not a Control.
			ApplyReadOnly((Control)getEditor(), readOnly);
		}

		/// <summary>
		/// Walks the subtree starting at the control itself. It sets ReadOnly on each DevExpress
		/// RichEditControl and Properties.ReadOnly on each MarkdownEditorControl; every other
		/// control is only descended into.
		/// </summary>
		private static void ApplyReadOnly(Control control, bool readOnly)
		{
			if(control is DevExpress.XtraRichEdit.RichEditControl richEdit)
				richEdit.ReadOnly = readOnly;
			if(control is MarkdownEditorControl markdown)
				markdown.Properties.ReadOnly = readOnly;
			foreach(Control child in control.Controls)
				ApplyReadOnly(child, readOnly);
		}
	}
}
