/*
 * Adapts the toolbar rich editor to IHtmlOrMarkdownEditor. A configuration is built from the
 * current project's settings on load, or in Initialize if none exists yet. Initialize then swaps
 * only the information provider, based on the text-module category. Text goes in and out through
 * the base class's document methods, and the images-placeholder argument is not used.
 */
using System;
using FenviTec.Runtime.Configuration;
using FenviTec.Runtime.Editor;
using SybeNix.Main.AppHost;
using SybeNix.Main.Project;

namespace SybeNix.Main.Helper.MultiLineEditors.Rich
{
	internal class RichEditorWithToolbarControl : MyRichEditWithToolbarUserControl, IHtmlOrMarkdownEditor
	{
		public RichEditorWithToolbarControl()
		{
			var myIsDesignMode = MainHost.IsDesignMode;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Configures only once, so a configuration already set, for example by an earlier
			// Initialize call, is kept.
			if(!MainHost.IsDesignMode && Configuration == null)
				configure();
		}

		private void configure()
		{
			if(!MainHost.IsDesignMode)
			{
				var project = MainHost.Current.CurrentProject;

				// With no open project, every flag falls back to false.
				Configure(new MyRichEditControlConfiguration
				{
					ExternalInformationProvider = RichEditorInformationProvider.Current,
					AllowFontChange = project?.Settings.AllowHtmlEditorToolbarFontChange ?? false,
					WantToolbar = project?.Settings.IsHtmlEditorToolbarVisible ?? false,
					WantSpellChecking = project?.Settings.UseSpellcheckingInRichEditor ?? false,
				});
			}
		}

		string IHtmlOrMarkdownEditor.GetRawText(string externalImagesFolderPath, ImagesFolderPathPlaceHolderUsage useImagesFolderPathPlaceHolder, OldImagesDeletion canDeleteOldImages)
		{
			// The document text is read before old images are deleted, so the result is taken from
			// the editor's state before the cleanup.
			var result = GetDocumentText(externalImagesFolderPath);
			DeleteOldImages(canDeleteOldImages == OldImagesDeletion.CanDelete);
			return result;
		}

		void IHtmlOrMarkdownEditor.SetRawText(string text, string externalImagesFolderPath, string externalImagesFolderUrl, ImagesFolderPathPlaceHolderUsage useImagesFolderPathPlaceHolder, OldImagesDeletion canDeleteOldImages)
		{
			// The caller's externalImagesFolderUrl is discarded and replaced by the value
			// PrepareEditorImages returns for this text and folder path.
			externalImagesFolderUrl = MainHost.Current.DesktopResources.PrepareEditorImages(text, externalImagesFolderPath);
			SetDocumentText(text, externalImagesFolderPath, externalImagesFolderUrl, canDeleteOldImages == OldImagesDeletion.CanDelete);
		}

		void IHtmlOrMarkdownEditor.ManuallySetFocus()
		{
			ManuallySetFocus();
		}

		void IHtmlOrMarkdownEditor.Initialize(Runtime.Code.BusinessLogic.Projects.HtmlEditorTextModules.TextModuleCategory? category)
		{
			// Works whether or not OnLoad has run yet, because it builds the base configuration
			// first when none exists.
			var config = Configuration;
			if(config == null)
			{
				configure();
				config = Configuration;
			}
			// A category gives a specialized provider and null gives an empty one. Either way, it
			// replaces the provider that configure set from RichEditorInformationProvider.Current.
			config.ExternalInformationProvider = category.HasValue
				? new SpecializedRichEditorInformationProvider(category.Value)
				: new EmptyRichEditorInformationProvider();
			Configure(config);
		}
	}
}
