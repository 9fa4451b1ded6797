/*
 * Builds lists of predefined character, paragraph and table styles for a document model, leaving
 * out any whose exact name the model already uses, and draws small preview bitmaps of styles.
 * PopulatePresetStyles is the entry point: it replaces the three shared static lists, gathers the
 * model's existing style names per kind, then fills character styles, paragraph styles and table
 * styles, in that order. The paragraph step also appends linked character styles and registers
 * each link with the model. Table presets come from a fixed plain set plus one grid routine run
 * once per color palette. The image methods draw a given style into a fixed-size bitmap through
 * RichEditStylePainter.
 */
using DevExpress.Office;
using DevExpress.Office.Drawing;
using DevExpress.RichEdit.Export.Rtf;
using DevExpress.Web;
using DevExpress.Web.Internal;
using DevExpress.Office.Utils;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.API.Native.Implementation;
using DevExpress.XtraRichEdit.Commands;
using DevExpress.XtraRichEdit.Fields;
using DevExpress.XtraRichEdit.Localization;
using DevExpress.XtraRichEdit.Localization.Messages;
using DevExpress.XtraRichEdit.Layout;
using DevExpress.XtraRichEdit.Model;
using DevExpress.XtraRichEdit.Options;
using DevExpress.XtraRichEdit.Services;
using DevExpress.XtraRichEdit.Services.Implementation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using Color = System.Drawing.Color;
using Brush = System.Drawing.Brush;
using DevExpress.XtraSpellChecker;
using ClientInfo = DevExpress.Web.Internal.ClientInfo;

namespace DevExpress.Web.ASPxRichEdit.Internal {
	/// <summary>
	/// Holds only static members, so every caller shares the same preset lists and the same size
	/// settings; the lists reflect whichever model was passed to the most recent
	/// PopulatePresetStyles call.
	/// </summary>
	public class RichEditPresetStylesHelper {
		/// <summary>
		/// Pixel sizes of the preview bitmaps: character and paragraph previews are 60 by 32, table
		/// previews 60 by 36. These are mutable statics, not constants, so a change here affects
		/// every image made afterwards.
		/// </summary>
		internal static int PresetStyleItemWidth = 60;
		internal static int PresetStyleItemHeight = 32;
		internal static int PresetTableStyleItemHeight = 36;

		/// <summary>
		/// The three lists stay null until ResetPresetStyles or PopulatePresetStyles runs. Each
		/// population assigns brand-new lists, so a reference a caller took earlier keeps the old
		/// contents. The setters are private, so only this class refills them.
		/// </summary>
		public static List<CharacterStyle> PresetCharacterStyles { get; private set; }
		public static List<ParagraphStyle> PresetParagraphStyles { get; private set; }
		public static List<TableStyle> PresetTableStyles { get; private set; }

		private static BorderInfo emptyTableBorder;
		/// <summary>
		/// Created on first read and then reused by every table style that clears a border. It
		/// carries a fully transparent color, line style Nil and width 0. It is only ever passed to
		/// CopyFrom on a style's own border object and is never assigned to a style directly.
		/// </summary>
		private static BorderInfo EmptyTableBorder {
			get {
				if (emptyTableBorder == null) {
					emptyTableBorder = new BorderInfo();
					ColorHelper.SetBorderInfoEmptyColor(emptyTableBorder, Color.FromArgb(0, 0, 0, 0));
					emptyTableBorder.Style = BorderLineStyle.Nil;
					emptyTableBorder.Width = 0;
				}
				return emptyTableBorder;
			}
		}
		/// <summary>
		/// Assigns new empty lists rather than clearing the current ones, so lists handed out
		/// earlier are left as they were. Calling this alone leaves all three lists empty;
		/// PopulatePresetStyles calls it first.
		/// </summary>
		public static void ResetPresetStyles() {
			PresetCharacterStyles = new List<CharacterStyle>();
			PresetParagraphStyles = new List<ParagraphStyle>();
			PresetTableStyles = new List<TableStyle>();
		}

		/// <summary>
		/// Rebuilds every preset list for the given model. Names are collected per kind from the
		/// model's own style collections and handed to the matching populate step, which skips any
		/// preset whose name is in that list. For example, a model that already holds a character
		/// style named Strong yields a PresetCharacterStyles list without Strong, while the other
		/// four character presets remain.
		/// </summary>
		public static void PopulatePresetStyles(DocumentModel documentModel) {
			ResetPresetStyles();
			// The name lists are plain copies of StyleName values, so the populate steps compare
			// strings only and never look at the existing styles' settings.
			List<string> existingCharacterStyles = new List<string>();
			foreach (CharacterStyle el in documentModel.CharacterStyles) {
				existingCharacterStyles.Add(el.StyleName);
			}
			// Character presets are added before paragraph presets because the paragraph step
			// appends the linked character styles it creates to the end of the same
			// PresetCharacterStyles list. The existing character names gathered here are not
			// consulted for those linked styles; only the paragraph name decides whether a pair is
			// made.
			PopulateCharacterStyles(documentModel, existingCharacterStyles);
			List<string> existingParagraphStyles = new List<string>();
			foreach (ParagraphStyle el in documentModel.ParagraphStyles) {
				existingParagraphStyles.Add(el.StyleName);
			}
			PopulateParagraphStyles(documentModel, existingParagraphStyles);
			List<string> existingTableStyles = new List<string>();
			foreach (TableStyle el in documentModel.TableStyles) {
				existingTableStyles.Add(el.StyleName);
			}
			PopulateTableStyles(documentModel, existingTableStyles);
		}

		/// <summary>
		/// Builds five character styles, each based on the model's default character style, and
		/// keeps only those whose exact name is absent from existingCharacterStyles. All five are
		/// built even when some are then dropped, and the kept ones enter the list in the order
		/// they are built here.
		/// </summary>
		private static void PopulateCharacterStyles(DocumentModel documentModel, List<string> existingCharacterStyles) {
			List<CharacterStyle> characterStyles = new List<CharacterStyle>();

			// Each style here sets Primary and then only the properties listed for it, such as
			// bold for Strong and italic for Emphasis.
			CharacterStyle strong = new CharacterStyle(documentModel, documentModel.CharacterStyles.DefaultItem, "Strong");
			strong.Primary = true;
			strong.CharacterProperties.FontBold = true;
			characterStyles.Add(strong);

			CharacterStyle emphasis = new CharacterStyle(documentModel, documentModel.CharacterStyles.DefaultItem, "Emphasis");
			emphasis.Primary = true;
			emphasis.CharacterProperties.FontItalic = true;
			characterStyles.Add(emphasis);

			CharacterStyle intenseEmphasis = new CharacterStyle(documentModel, documentModel.CharacterStyles.DefaultItem, "Intense Emphasis");
			intenseEmphasis.Primary = true;
			intenseEmphasis.CharacterProperties.FontItalic = true;
			// Intense Emphasis and Subtle Emphasis are both italic and differ only in the opaque
			// foreground color set through ColorHelper.
			ColorHelper.SetForeColor(intenseEmphasis.CharacterProperties, Color.FromArgb(255, 0x4F, 0x81, 0xBD));
			characterStyles.Add(intenseEmphasis);

			CharacterStyle subtleEmphasis = new CharacterStyle(documentModel, documentModel.CharacterStyles.DefaultItem, "Subtle Emphasis");
			subtleEmphasis.Primary = true;
			subtleEmphasis.CharacterProperties.FontItalic = true;
			ColorHelper.SetForeColor(subtleEmphasis.CharacterProperties, Color.FromArgb(255, 0x40, 0x40, 0x40));
			characterStyles.Add(subtleEmphasis);

			CharacterStyle bookTitle = new CharacterStyle(documentModel, documentModel.CharacterStyles.DefaultItem, "Book Title");
			bookTitle.Primary = true;
			bookTitle.CharacterProperties.FontBold = true;
			// Book Title is the only character preset that is both bold and italic.
			bookTitle.CharacterProperties.FontItalic = true;
			characterStyles.Add(bookTitle);

			// List.Contains compares strings with ordinal, case-sensitive equality, so an existing
			// style named strong in lower case does not stop Strong from being offered.
			foreach (CharacterStyle characterStyle in characterStyles) {
				if (!existingCharacterStyles.Contains(characterStyle.StyleName))
					PresetCharacterStyles.Add(characterStyle);
			}
		}

		/// <summary>
		/// Paragraph presets are gathered in two groups: first the linked heading, subtitle, title
		/// and quote styles, then the unlinked No Spacing and List Paragraph styles.
		/// PresetParagraphStyles therefore lists the linked ones first, and only the linked group
		/// adds anything to PresetCharacterStyles.
		/// </summary>
		private static void PopulateParagraphStyles(DocumentModel documentModel, List<string> existingParagraphStyles) {
			AddLinkedStylesToDocumentModel(documentModel, existingParagraphStyles);

			var noSpacingStyleName = "No Spacing";
			if (!existingParagraphStyles.Contains(noSpacingStyleName)) {
				// No Spacing passes null as its parent instead of the default paragraph style,
				// sets no Primary flag and gets no linked character style. Its only settings are
				// left alignment and single line spacing.
				var noSpacingStyle = new ParagraphStyle(documentModel, null, noSpacingStyleName);
				noSpacingStyle.ParagraphProperties.Alignment = ParagraphAlignment.Left;
				noSpacingStyle.ParagraphProperties.LineSpacingType = ParagraphLineSpacing.Single;
				PresetParagraphStyles.Add(noSpacingStyle);
			}

			var listParagraphStyleName = "List Paragraph";
			if (!existingParagraphStyles.Contains(listParagraphStyleName)) {
				var listParagraphStyle = new ParagraphStyle(documentModel, documentModel.ParagraphStyles.DefaultItem, listParagraphStyleName);
				// List Paragraph sets LineSpacing to 0 together with the Single spacing type, and
				// a left indent of half an inch.
				listParagraphStyle.ParagraphProperties.LineSpacing = 0;
				listParagraphStyle.ParagraphProperties.LineSpacingType = ParagraphLineSpacing.Single;
				// InchesToModelUnitsF returns a float in the model's units; the int cast truncates
				// any fraction toward zero, so the indent is a whole number of model units. The
				// quote styles below truncate their 0.6 inch indents the same way.
				listParagraphStyle.ParagraphProperties.LeftIndent = (int)documentModel.UnitConverter.InchesToModelUnitsF(0.5f);
				PresetParagraphStyles.Add(listParagraphStyle);
			}
		}

		/// <summary>
		/// Creates the heading, subtitle, title and quote paragraph styles that are missing and,
		/// through AddLinkedStyleToDocumentModel, a character style linked to each. Every block has
		/// the same shape: build from the default paragraph style, set spacing, outline level,
		/// following style and font, then link. This method adds the styles to the preset lists; it
		/// does not add them to the model's style collections itself.
		/// </summary>
		private static void AddLinkedStylesToDocumentModel(DocumentModel documentModel, List<string> existingParagraphStyles) {

			var heading1StyleName = "Heading 1";
			// The heading paragraph style is both looked up and created under the lower-case name,
			// for example heading 1, while the capitalized Heading 1 is passed separately to name
			// the linked character style.
			string heading1StyleNameLowered = heading1StyleName.ToLower();
			// Because Contains is case-sensitive, only a model style named exactly heading 1
			// suppresses this preset; one named Heading 1 does not.
			if (!existingParagraphStyles.Contains(heading1StyleNameLowered)) {
				ParagraphStyle heading1Style = new ParagraphStyle(documentModel, documentModel.ParagraphStyles.DefaultItem, heading1StyleNameLowered);
				// Headings 1 and 2 are marked Primary; headings 3 to 9 set SemihiddenCore instead.
				heading1Style.Primary = true;
				// PointsToModelUnits converts the 12 pt space before into model units; every later
				// heading uses 2 pt. Space after is set to 0 for all nine headings.
				heading1Style.ParagraphProperties.SpacingBefore = documentModel.UnitConverter.PointsToModelUnits(12);
				heading1Style.ParagraphProperties.SpacingAfter = 0;
				// OutlineLevel matches the heading number, running from 1 here to 9 for the last
				// heading.
				heading1Style.ParagraphProperties.OutlineLevel = 1;
				heading1Style.NextParagraphStyle = documentModel.ParagraphStyles.DefaultItem; //Normal
				heading1Style.CharacterProperties.FontName = "Calibri Light";
				// DoubleFontSize holds twice the point size, so 32 gives a 16 pt font; Heading 2
				// uses 26 (13 pt) and Heading 3 uses 24 (12 pt).
				heading1Style.CharacterProperties.DoubleFontSize = 32;
				// Headings 1, 2, 4 and 5 share this foreground color; headings 3, 6 and 7 share a
				// second one, and headings 8 and 9 a third.
				ColorHelper.SetForeColor(heading1Style.CharacterProperties, Color.FromArgb(255, 0x2E, 0x74, 0xB5));
				// Passing the capitalized name makes the linked character style's name come from
				// Heading 1 rather than from the style's own lower-case name.
				AddLinkedStyleToDocumentModel(documentModel, heading1Style, heading1StyleName);
			}

			var heading2StyleName = "Heading 2";
			string heading2StyleNameLowered = heading2StyleName.ToLower();
			if (!existingParagraphStyles.Contains(heading2StyleNameLowered)) {
				ParagraphStyle heading2Style = new ParagraphStyle(documentModel, documentModel.ParagraphStyles.DefaultItem, heading2StyleNameLowered);
				heading2Style.Primary = true;
				// Heading 2 differs from Heading 1 only in its 2 pt space before, outline level 2
				// and smaller font size.
				heading2Style.ParagraphProperties.SpacingBefore = documentModel.UnitConverter.PointsToModelUnits(2);
				heading2Style.ParagraphProperties.SpacingAfter = 0;
				heading2Style.ParagraphProperties.OutlineLevel = 2;
				heading2Style.NextParagraphStyle = documentModel.ParagraphStyles.DefaultItem; //Normal
				heading2Style.CharacterProperties.FontName = "Calibri Light";
				heading2Style.CharacterProperties.DoubleFontSize = 26;
				ColorHelper.SetForeColor(heading2Style.CharacterProperties, Color.FromArgb(255, 0x2E, 0x74, 0xB5));
				AddLinkedStyleToDocumentModel(documentModel, heading2Style, heading2StyleName);
			}

			var heading3StyleName = "Heading 3";
			string heading3StyleNameLowered = heading3StyleName.ToLower();
			if (!existingParagraphStyles.Contains(heading3StyleNameLowered)) {
				ParagraphStyle heading3Style = new ParagraphStyle(documentModel, documentModel.ParagraphStyles.DefaultItem, heading3StyleNameLowered);
				// SemihiddenCore must be set before the link call: AddLinkedStyleToDocumentModel
				// reads the paragraph style's Semihidden and Hidden when it builds the character
				// style, so a flag set after that call would not reach the linked style.
				heading3Style.SemihiddenCore = true;
				heading3Style.ParagraphProperties.SpacingBefore = documentModel.UnitConverter.PointsToModelUnits(2);
				heading3Style.ParagraphProperties.SpacingAfter = 0;
				heading3Style.ParagraphProperties.OutlineLevel = 3;
				heading3Style.NextParagraphStyle = documentModel.ParagraphStyles.DefaultItem; //Normal
				// Every heading uses the same font name; only size, italic and color vary among
				// them.
				heading3Style.CharacterProperties.FontName = "Calibri Light";
				ColorHelper.SetForeColor(heading3Style.CharacterProperties, Color.FromArgb(255, 0x1F, 0x4D, 0x78));
				heading3Style.CharacterProperties.DoubleFontSize = 24;
				AddLinkedStyleToDocumentModel(documentModel, heading3Style, heading3StyleName);
			}

			var heading4StyleName = "Heading 4";
			string heading4StyleNameLowered = heading4StyleName.ToLower();
			if (!existingParagraphStyles.Contains(heading4StyleNameLowered)) {
				ParagraphStyle heading4Style = new ParagraphStyle(documentModel, documentModel.ParagraphStyles.DefaultItem, heading4StyleNameLowered);
				heading4Style.SemihiddenCore = true;
				heading4Style.ParagraphProperties.SpacingBefore = documentModel.UnitConverter.PointsToModelUnits(2);
				heading4Style.ParagraphProperties.SpacingAfter = 0;
				heading4Style.ParagraphProperties.OutlineLevel = 4;
				heading4Style.NextParagraphStyle = documentModel.ParagraphStyles.DefaultItem; //Normal
				heading4Style.CharacterProperties.FontName = "Calibri Light";
				ColorHelper.SetForeColor(heading4Style.CharacterProperties, Color.FromArgb(255, 0x2E, 0x74, 0xB5));
				// Heading 4 sets no DoubleFontSize and is the first heading made italic; Heading 5
				// sets neither size nor italic.
				heading4Style.CharacterProperties.FontItalic = true;
				AddLinkedStyleToDocumentModel(documentModel, heading4Style, heading4StyleName);
			}

			var heading5StyleName = "Heading 5";
			string heading5StyleNameLowered = heading5StyleName.ToLower();
			if (!existingParagraphStyles.Contains(heading5StyleNameLowered)) {
				ParagraphStyle heading5Style = new ParagraphStyle(documentModel, documentModel.ParagraphStyles.DefaultItem, heading5StyleNameLowered);
				heading5Style.SemihiddenCore = true;
				heading5Style.ParagraphProperties.SpacingBefore = documentModel.UnitConverter.PointsToModelUnits(2);
				heading5Style.ParagraphProperties.SpacingAfter = 0;
				heading5Style.ParagraphProperties.OutlineLevel = 5;
				heading5Style.NextParagraphStyle = documentModel.ParagraphStyles.DefaultItem; //Normal
				heading5Style.CharacterProperties.FontName = "Calibri Light";
				ColorHelper.SetForeColor(heading5Style.CharacterProperties, Color.FromArgb(255, 0x2E, 0x74, 0xB5));
				AddLinkedStyleToDocumentModel(documentModel, heading5Style, heading5StyleName);
			}

			var heading6StyleName = "Heading 6";
			string heading6StyleNameLowered = heading6StyleName.ToLower();
			if (!existingParagraphStyles.Contains(heading6StyleNameLowered)) {
				ParagraphStyle heading6Style = new ParagraphStyle(documentModel, documentModel.ParagraphStyles.DefaultItem, heading6StyleNameLowered);
				heading6Style.SemihiddenCore = true;
				heading6Style.ParagraphProperties.SpacingBefore = documentModel.UnitConverter.PointsToModelUnits(2);
				heading6Style.ParagraphProperties.SpacingAfter = 0;
				heading6Style.ParagraphProperties.OutlineLevel = 6;
				heading6Style.NextParagraphStyle = documentModel.ParagraphStyles.DefaultItem; //Normal
				heading6Style.CharacterProperties.FontName = "Calibri Light";
				// Heading 6 matches Heading 5 apart from its outline level and color.
				ColorHelper.SetForeColor(heading6Style.CharacterProperties, Color.FromArgb(255, 0x1F, 0x4D, 0x78));
				AddLinkedStyleToDocumentModel(documentModel, heading6Style, heading6StyleName);
			}

			var heading7StyleName = "Heading 7";
			string heading7StyleNameLowered = heading7StyleName.ToLower();
			if (!existingParagraphStyles.Contains(heading7StyleNameLowered)) {
				ParagraphStyle heading7Style = new ParagraphStyle(documentModel, documentModel.ParagraphStyles.DefaultItem, heading7StyleNameLowered);
				heading7Style.SemihiddenCore = true;
				heading7Style.ParagraphProperties.SpacingBefore = documentModel.UnitConverter.PointsToModelUnits(2);
				heading7Style.ParagraphProperties.SpacingAfter = 0;
				heading7Style.ParagraphProperties.OutlineLevel = 7;
				heading7Style.NextParagraphStyle = documentModel.ParagraphStyles.DefaultItem; //Normal
				heading7Style.CharacterProperties.FontName = "Calibri Light";
				ColorHelper.SetForeColor(heading7Style.CharacterProperties, Color.FromArgb(255, 0x1F, 0x4D, 0x78));
				// Heading 7 is Heading 6 with italic added.
				heading7Style.CharacterProperties.FontItalic = true;
				AddLinkedStyleToDocumentModel(documentModel, heading7Style, heading7StyleName);
			}

			var heading8StyleName = "Heading 8";
			string heading8StyleNameLowered = heading8StyleName.ToLower();
			if (!existingParagraphStyles.Contains(heading8StyleNameLowered)) {
				ParagraphStyle heading8Style = new ParagraphStyle(documentModel, documentModel.ParagraphStyles.DefaultItem, heading8StyleNameLowered);
				heading8Style.SemihiddenCore = true;
				heading8Style.ParagraphProperties.SpacingBefore = documentModel.UnitConverter.PointsToModelUnits(2);
				heading8Style.ParagraphProperties.SpacingAfter = 0;
				heading8Style.ParagraphProperties.OutlineLevel = 8;
				heading8Style.NextParagraphStyle = documentModel.ParagraphStyles.DefaultItem; //Normal
				heading8Style.CharacterProperties.FontName = "Calibri Light";
				ColorHelper.SetForeColor(heading8Style.CharacterProperties, Color.FromArgb(255, 0x27, 0x27, 0x27));
				// Headings 8 and 9 both set DoubleFontSize 22 (11 pt) and the same color; Heading
				// 9 also adds italic.
				heading8Style.CharacterProperties.DoubleFontSize = 22;
				AddLinkedStyleToDocumentModel(documentModel, heading8Style, heading8StyleName);
			}

			var heading9StyleName = "Heading 9";
			string heading9StyleNameLowered = heading9StyleName.ToLower();
			if (!existingParagraphStyles.Contains(heading9StyleNameLowered)) {
				ParagraphStyle heading9Style = new ParagraphStyle(documentModel, documentModel.ParagraphStyles.DefaultItem, heading9StyleNameLowered);
				heading9Style.SemihiddenCore = true;
				heading9Style.ParagraphProperties.SpacingBefore = documentModel.UnitConverter.PointsToModelUnits(2);
				heading9Style.ParagraphProperties.SpacingAfter = 0;
				heading9Style.ParagraphProperties.OutlineLevel = 9;
				heading9Style.NextParagraphStyle = documentModel.ParagraphStyles.DefaultItem; //Normal
				heading9Style.CharacterProperties.FontName = "Calibri Light";
				ColorHelper.SetForeColor(heading9Style.CharacterProperties, Color.FromArgb(255, 0x27, 0x27, 0x27));
				heading9Style.CharacterProperties.DoubleFontSize = 22;
				heading9Style.CharacterProperties.FontItalic = true;
				// Heading 9 is linked with its capitalized name, like headings 1 to 8.
				AddLinkedStyleToDocumentModel(documentModel, heading9Style, heading9StyleName);
			}

			var subtitleParagraphStyleName = "Subtitle";
			// Subtitle, Title, Quote and Intense Quote are checked under their names as written,
			// with no lower-casing.
			if (!existingParagraphStyles.Contains(subtitleParagraphStyleName)) {
				ParagraphStyle subtitle = new ParagraphStyle(documentModel, documentModel.ParagraphStyles.DefaultItem, subtitleParagraphStyleName);
				subtitle.Primary = true;
				subtitle.NextParagraphStyle = documentModel.ParagraphStyles.DefaultItem; //Normal
				ColorHelper.SetForeColor(subtitle.CharacterProperties, Color.FromArgb(255, 0x5A, 0x5A, 0x5A));
				// No name is passed, so knownCharStyleName is null and the linked character
				// style's name is built from the StyleName Subtitle.
				AddLinkedStyleToDocumentModel(documentModel, subtitle);
			}

			var titleParagraphStyleName = "Title";
			if (!existingParagraphStyles.Contains(titleParagraphStyleName)) {
				// Title sets single line spacing, no space after and DoubleFontSize 56 (28 pt) but
				// no color.
				ParagraphStyle title = new ParagraphStyle(documentModel, documentModel.ParagraphStyles.DefaultItem, titleParagraphStyleName);
				title.Primary = true;
				title.ParagraphProperties.LineSpacingType = ParagraphLineSpacing.Single;
				title.ParagraphProperties.SpacingAfter = 0;
				title.NextParagraphStyle = documentModel.ParagraphStyles.DefaultItem; //Normal
				title.CharacterProperties.FontName = "Calibri Light";
				title.CharacterProperties.DoubleFontSize = 56;
				AddLinkedStyleToDocumentModel(documentModel, title);
			}

			var quoteParagraphStyleName = "Quote";
			if (!existingParagraphStyles.Contains(quoteParagraphStyleName)) {
				ParagraphStyle quote = new ParagraphStyle(documentModel, documentModel.ParagraphStyles.DefaultItem, quoteParagraphStyleName);
				quote.Primary = true;
				// Quote is centered, with 10 pt before and 0.6 inch indents on both sides, each
				// truncated to whole model units.
				quote.ParagraphProperties.Alignment = ParagraphAlignment.Center;
				quote.ParagraphProperties.SpacingBefore = documentModel.UnitConverter.PointsToModelUnits(10);
				quote.ParagraphProperties.LeftIndent = (int)documentModel.UnitConverter.InchesToModelUnitsF(0.6f);
				quote.ParagraphProperties.RightIndent = (int)documentModel.UnitConverter.InchesToModelUnitsF(0.6f);
				quote.NextParagraphStyle = documentModel.ParagraphStyles.DefaultItem; //Normal
				quote.CharacterProperties.FontName = "Calibri Light";
				quote.CharacterProperties.FontItalic = true;
				ColorHelper.SetForeColor(quote.CharacterProperties, Color.FromArgb(255, 0x40, 0x40, 0x40));
				AddLinkedStyleToDocumentModel(documentModel, quote);
			}

			var intenseQuoteParagraphStyleName = "Intense Quote";
			if (!existingParagraphStyles.Contains(intenseQuoteParagraphStyleName)) {
				ParagraphStyle intenseQuote = new ParagraphStyle(documentModel, documentModel.ParagraphStyles.DefaultItem, intenseQuoteParagraphStyleName);
				intenseQuote.Primary = true;
				intenseQuote.ParagraphProperties.Alignment = ParagraphAlignment.Center;
				// Intense Quote adds 18 pt both before and after, with the same centered layout
				// and indents as Quote but a different color.
				intenseQuote.ParagraphProperties.SpacingBefore = documentModel.UnitConverter.PointsToModelUnits(18);
				intenseQuote.ParagraphProperties.SpacingAfter = documentModel.UnitConverter.PointsToModelUnits(18);
				intenseQuote.ParagraphProperties.LeftIndent = (int)documentModel.UnitConverter.InchesToModelUnitsF(0.6f);
				intenseQuote.ParagraphProperties.RightIndent = (int)documentModel.UnitConverter.InchesToModelUnitsF(0.6f);
				intenseQuote.NextParagraphStyle = documentModel.ParagraphStyles.DefaultItem; //Normal
				intenseQuote.CharacterProperties.FontName = "Calibri Light";
				intenseQuote.CharacterProperties.FontItalic = true;
				ColorHelper.SetForeColor(intenseQuote.CharacterProperties, Color.FromArgb(255, 0x5B, 0x9B, 0xD5));
				AddLinkedStyleToDocumentModel(documentModel, intenseQuote);
			}
		}

		/// <summary>
		/// Registers a paragraph style as a preset and pairs it with a new character style linked
		/// to it. knownCharStyleName, when given, is the text placed into the localized name
		/// pattern; when null the paragraph style's own name is used. The character style is based
		/// on the default character style, takes the paragraph style's hidden flags and character
		/// properties, and is appended to PresetCharacterStyles. Each call adds exactly one entry
		/// to each of the two lists.
		/// </summary>
		private static void AddLinkedStyleToDocumentModel(DocumentModel documentModel, ParagraphStyle paragraphStyle, string knownCharStyleName = null) {
			// The paragraph style is appended before the character style is built, so if building
			// or linking throws, the paragraph style stays in the list without a partner.
			PresetParagraphStyles.Add(paragraphStyle);
			// The name comes from string.Format applied to the localized
			// Style_LinkedCharacterNamePattern string, so it follows the current localization; for
			// Heading 1 the argument is Heading 1, for Title it is Title.
			CharacterStyle characterStyle = new CharacterStyle(documentModel, documentModel.CharacterStyles.DefaultItem, string.Format(XtraRichEditLocalizer.GetString(XtraRichEditStringId.Style_LinkedCharacterNamePattern), knownCharStyleName ?? paragraphStyle.StyleName));
			// Copies both hidden flags, so a semihidden heading from 3 to 9 yields a semihidden
			// linked character style.
			characterStyle.SemihiddenCore = paragraphStyle.Semihidden;
			characterStyle.HiddenCore = paragraphStyle.Hidden;
			// The character properties are taken when this runs, which is why every caller sets
			// font, size and color on the paragraph style before calling here.
			characterStyle.CharacterProperties.CopyFrom(paragraphStyle.CharacterProperties);
			PresetCharacterStyles.Add(characterStyle);
			// CreateLinkCore on the model's StyleLinkManager records the pairing of the two styles
			// in the document model.
			documentModel.StyleLinkManager.CreateLinkCore(paragraphStyle, characterStyle);
		}

		/// <summary>
		/// Plain presets are added first and grid presets after them, so PresetTableStyles lists
		/// Grid Table Light and Plain Table 1 to 5 before the grid families.
		/// </summary>
		private static void PopulateTableStyles(DocumentModel documentModel, List<string> existingTableStyles) {
			AddPlainTableStylesToDocumentModel(documentModel, existingTableStyles);
			AddGridTableStylesToDocumentModel(documentModel, existingTableStyles);
		}

		/// <summary>
		/// Builds up to six table styles on top of the model's default table style: Grid Table
		/// Light and Plain Table 1 to 5. Each is skipped when its exact name already exists.
		/// Conditional formats are constructed with the table style that owns them and then
		/// registered on it through ConditionalStyleProperties.AddStyle; building one without
		/// AddStyle would leave it off the style.
		/// </summary>
		private static void AddPlainTableStylesToDocumentModel(DocumentModel documentModel, List<string> existingTableStyles) {
			TableStyle tableNormalStyle = documentModel.TableStyles.DefaultItem;
			// Two border templates that differ only in color; both are Single with Width 10. They
			// are applied through CopyFrom on each style's own border objects rather than
			// assigned.
			BorderInfo borderInfo1Pt = new BorderInfo();
			ColorHelper.SetBorderInfoColor(documentModel, borderInfo1Pt, Color.FromArgb(255, 0xBF, 0xBF, 0xBF));
			borderInfo1Pt.Width = 10;
			borderInfo1Pt.Style = BorderLineStyle.Single;

			BorderInfo borderInfo15Pt = new BorderInfo();
			ColorHelper.SetBorderInfoColor(documentModel, borderInfo15Pt, Color.FromArgb(255, 0x7F, 0x7F, 0x7F));
			borderInfo15Pt.Width = 10;
			borderInfo15Pt.Style = BorderLineStyle.Single;

			// Grid Table Light draws all six table borders, outer and inside, with the lighter
			// template and has no conditional formats.
			var gridTableLightStyleName = "Grid Table Light";
			if (!existingTableStyles.Contains(gridTableLightStyleName)) {
				TableStyle gridStyle1Light2Accent1 = new TableStyle(documentModel, tableNormalStyle, gridTableLightStyleName);
				gridStyle1Light2Accent1.Primary = true;
				gridStyle1Light2Accent1.TableProperties.Borders.TopBorder.CopyFrom(borderInfo1Pt);
				gridStyle1Light2Accent1.TableProperties.Borders.BottomBorder.CopyFrom(borderInfo1Pt);
				gridStyle1Light2Accent1.TableProperties.Borders.LeftBorder.CopyFrom(borderInfo1Pt);
				gridStyle1Light2Accent1.TableProperties.Borders.RightBorder.CopyFrom(borderInfo1Pt);
				gridStyle1Light2Accent1.TableProperties.Borders.InsideHorizontalBorder.CopyFrom(borderInfo1Pt);
				gridStyle1Light2Accent1.TableProperties.Borders.InsideVerticalBorder.CopyFrom(borderInfo1Pt);
				PresetTableStyles.Add(gridStyle1Light2Accent1);
			}

			var plainTable1StyleName = "Plain Table 1";
			if (!existingTableStyles.Contains(plainTable1StyleName)) {
				TableStyle plainTable1Style = new TableStyle(documentModel, tableNormalStyle, plainTable1StyleName);
				plainTable1Style.Primary = true;
				plainTable1Style.TableProperties.Borders.TopBorder.CopyFrom(borderInfo1Pt);
				plainTable1Style.TableProperties.Borders.BottomBorder.CopyFrom(borderInfo1Pt);
				plainTable1Style.TableProperties.Borders.LeftBorder.CopyFrom(borderInfo1Pt);
				plainTable1Style.TableProperties.Borders.RightBorder.CopyFrom(borderInfo1Pt);
				plainTable1Style.TableProperties.Borders.InsideHorizontalBorder.CopyFrom(borderInfo1Pt);
				plainTable1Style.TableProperties.Borders.InsideVerticalBorder.CopyFrom(borderInfo1Pt);
				// Plain Table 1 keeps the same full grid and adds conditional formats: odd row and
				// odd column bands get a shaded background, and the first and last rows and
				// columns are bold.
				TableConditionalStyle oddRowBandingStyle = new TableConditionalStyle(plainTable1Style, ConditionalTableStyleFormattingTypes.OddRowBanding);
				ColorHelper.SetCellBackgroundColor(oddRowBandingStyle.TableCellProperties, Color.FromArgb(255, 0xF2, 0xF2, 0xF2));
				plainTable1Style.ConditionalStyleProperties.AddStyle(oddRowBandingStyle);
				TableConditionalStyle oddColumnBandingStyle = new TableConditionalStyle(plainTable1Style, ConditionalTableStyleFormattingTypes.OddColumnBanding);
				ColorHelper.SetCellBackgroundColor(oddColumnBandingStyle.TableCellProperties, Color.FromArgb(255, 0xF2, 0xF2, 0xF2));
				plainTable1Style.ConditionalStyleProperties.AddStyle(oddColumnBandingStyle);
				TableConditionalStyle lastColumnStyle = new TableConditionalStyle(plainTable1Style, ConditionalTableStyleFormattingTypes.LastColumn);
				lastColumnStyle.CharacterProperties.FontBold = true;
				plainTable1Style.ConditionalStyleProperties.AddStyle(lastColumnStyle);
				TableConditionalStyle firstColumnStyle = new TableConditionalStyle(plainTable1Style, ConditionalTableStyleFormattingTypes.FirstColumn);
				firstColumnStyle.CharacterProperties.FontBold = true;
				plainTable1Style.ConditionalStyleProperties.AddStyle(firstColumnStyle);
				TableConditionalStyle lastRowStyle = new TableConditionalStyle(plainTable1Style, ConditionalTableStyleFormattingTypes.LastRow);
				// Of the header formats, only the last row gets an extra border, on its top edge
				// facing the body.
				lastRowStyle.TableCellProperties.Borders.TopBorder.CopyFrom(borderInfo1Pt);
				lastRowStyle.CharacterProperties.FontBold = true;
				plainTable1Style.ConditionalStyleProperties.AddStyle(lastRowStyle);
				TableConditionalStyle firstRowStyle = new TableConditionalStyle(plainTable1Style, ConditionalTableStyleFormattingTypes.FirstRow);
				firstRowStyle.CharacterProperties.FontBold = true;
				plainTable1Style.ConditionalStyleProperties.AddStyle(firstRowStyle);

				PresetTableStyles.Add(plainTable1Style);
			}

			// Plain Table 2 sets only top and bottom table borders and draws the rest through
			// conditional formats.
			var plainTable2StyleName = "Plain Table 2";
			if (!existingTableStyles.Contains(plainTable2StyleName)) {
				TableStyle plainTable2Style = new TableStyle(documentModel, tableNormalStyle, plainTable2StyleName);
				plainTable2Style.Primary = true;
				plainTable2Style.TableProperties.Borders.TopBorder.CopyFrom(borderInfo15Pt);
				plainTable2Style.TableProperties.Borders.BottomBorder.CopyFrom(borderInfo15Pt);

				// Odd row bands get top and bottom cell borders, which also bound the even rows
				// that sit between them.
				TableConditionalStyle oddRowBandingStyle = new TableConditionalStyle(plainTable2Style, ConditionalTableStyleFormattingTypes.OddRowBanding);
				oddRowBandingStyle.TableCellProperties.Borders.TopBorder.CopyFrom(borderInfo15Pt);
				oddRowBandingStyle.TableCellProperties.Borders.BottomBorder.CopyFrom(borderInfo15Pt);
				plainTable2Style.ConditionalStyleProperties.AddStyle(oddRowBandingStyle);
				// Both even and odd column bands set left and right borders, so every column is
				// outlined whatever its band.
				TableConditionalStyle evenColumnBanding = new TableConditionalStyle(plainTable2Style, ConditionalTableStyleFormattingTypes.EvenColumnBanding);
				evenColumnBanding.TableCellProperties.Borders.LeftBorder.CopyFrom(borderInfo15Pt);
				evenColumnBanding.TableCellProperties.Borders.RightBorder.CopyFrom(borderInfo15Pt);
				plainTable2Style.ConditionalStyleProperties.AddStyle(evenColumnBanding);
				TableConditionalStyle oddColumnBanding = new TableConditionalStyle(plainTable2Style, ConditionalTableStyleFormattingTypes.OddColumnBanding);
				oddColumnBanding.TableCellProperties.Borders.LeftBorder.CopyFrom(borderInfo15Pt);
				oddColumnBanding.TableCellProperties.Borders.RightBorder.CopyFrom(borderInfo15Pt);
				plainTable2Style.ConditionalStyleProperties.AddStyle(oddColumnBanding);
				TableConditionalStyle lastColumnStyle = new TableConditionalStyle(plainTable2Style, ConditionalTableStyleFormattingTypes.LastColumn);
				lastColumnStyle.CharacterProperties.FontBold = true;
				plainTable2Style.ConditionalStyleProperties.AddStyle(lastColumnStyle);
				TableConditionalStyle firstColumnStyle = new TableConditionalStyle(plainTable2Style, ConditionalTableStyleFormattingTypes.FirstColumn);
				firstColumnStyle.CharacterProperties.FontBold = true;
				plainTable2Style.ConditionalStyleProperties.AddStyle(firstColumnStyle);
				TableConditionalStyle lastRowStyle = new TableConditionalStyle(plainTable2Style, ConditionalTableStyleFormattingTypes.LastRow);
				lastRowStyle.TableCellProperties.Borders.TopBorder.CopyFrom(borderInfo15Pt);
				lastRowStyle.CharacterProperties.FontBold = true;
				plainTable2Style.ConditionalStyleProperties.AddStyle(lastRowStyle);
				// The first row has a bottom border and the last row a top border, framing the
				// body between the header rows.
				TableConditionalStyle firstRowStyle = new TableConditionalStyle(plainTable2Style, ConditionalTableStyleFormattingTypes.FirstRow);
				firstRowStyle.TableCellProperties.Borders.BottomBorder.CopyFrom(borderInfo15Pt);
				firstRowStyle.CharacterProperties.FontBold = true;
				plainTable2Style.ConditionalStyleProperties.AddStyle(firstRowStyle);
				PresetTableStyles.Add(plainTable2Style);
			}

			// Plain Table 3 has no table-level borders. It shades both band kinds, and its first
			// and last rows and columns use AllCaps and bold.
			var plainTable3StyleName = "Plain Table 3";
			if (!existingTableStyles.Contains(plainTable3StyleName)) {
				TableStyle plainTable3Style = new TableStyle(documentModel, tableNormalStyle, plainTable3StyleName);
				plainTable3Style.Primary = true;

				TableConditionalStyle topLeftCellStyle = new TableConditionalStyle(plainTable3Style, ConditionalTableStyleFormattingTypes.TopLeftCell);
				// The top-left cell clears its right border and the top-right cell its left
				// border, using the shared empty border.
				topLeftCellStyle.TableCellProperties.Borders.RightBorder.CopyFrom(EmptyTableBorder);
				plainTable3Style.ConditionalStyleProperties.AddStyle(topLeftCellStyle);
				TableConditionalStyle topRightCellStyle = new TableConditionalStyle(plainTable3Style, ConditionalTableStyleFormattingTypes.TopRightCell);
				topRightCellStyle.TableCellProperties.Borders.LeftBorder.CopyFrom(EmptyTableBorder);
				plainTable3Style.ConditionalStyleProperties.AddStyle(topRightCellStyle);
				TableConditionalStyle oddRowBandingStyle = new TableConditionalStyle(plainTable3Style, ConditionalTableStyleFormattingTypes.OddRowBanding);
				ColorHelper.SetCellBackgroundColor(oddRowBandingStyle.TableCellProperties, Color.FromArgb(255, 0xF2, 0xF2, 0xF2));
				plainTable3Style.ConditionalStyleProperties.AddStyle(oddRowBandingStyle);
				TableConditionalStyle oddColumnBanding = new TableConditionalStyle(plainTable3Style, ConditionalTableStyleFormattingTypes.OddColumnBanding);
				ColorHelper.SetCellBackgroundColor(oddColumnBanding.TableCellProperties, Color.FromArgb(255, 0xF2, 0xF2, 0xF2));
				plainTable3Style.ConditionalStyleProperties.AddStyle(oddColumnBanding);
				TableConditionalStyle lastColumnStyle = new TableConditionalStyle(plainTable3Style, ConditionalTableStyleFormattingTypes.LastColumn);
				// The last column and last row clear the border facing the body, while the first
				// column and first row set one from the darker template.
				lastColumnStyle.TableCellProperties.Borders.LeftBorder.CopyFrom(EmptyTableBorder);
				lastColumnStyle.CharacterProperties.AllCaps = true;
				lastColumnStyle.CharacterProperties.FontBold = true;
				plainTable3Style.ConditionalStyleProperties.AddStyle(lastColumnStyle);
				TableConditionalStyle firstColumnStyle = new TableConditionalStyle(plainTable3Style, ConditionalTableStyleFormattingTypes.FirstColumn);
				firstColumnStyle.TableCellProperties.Borders.RightBorder.CopyFrom(borderInfo15Pt);
				firstColumnStyle.CharacterProperties.AllCaps = true;
				firstColumnStyle.CharacterProperties.FontBold = true;
				plainTable3Style.ConditionalStyleProperties.AddStyle(firstColumnStyle);
				TableConditionalStyle lastRowStyle = new TableConditionalStyle(plainTable3Style, ConditionalTableStyleFormattingTypes.LastRow);
				lastRowStyle.TableCellProperties.Borders.TopBorder.CopyFrom(EmptyTableBorder);
				lastRowStyle.CharacterProperties.AllCaps = true;
				lastRowStyle.CharacterProperties.FontBold = true;
				plainTable3Style.ConditionalStyleProperties.AddStyle(lastRowStyle);
				TableConditionalStyle firstRowStyle = new TableConditionalStyle(plainTable3Style, ConditionalTableStyleFormattingTypes.FirstRow);
				firstRowStyle.TableCellProperties.Borders.BottomBorder.CopyFrom(borderInfo15Pt);
				firstRowStyle.CharacterProperties.AllCaps = true;
				firstRowStyle.CharacterProperties.FontBold = true;
				plainTable3Style.ConditionalStyleProperties.AddStyle(firstRowStyle);

				PresetTableStyles.Add(plainTable3Style);
			}

			// Plain Table 4 sets no borders at all; it only shades odd row and odd column bands
			// and bolds the first and last rows and columns.
			var plainTable4StyleName = "Plain Table 4";
			if (!existingTableStyles.Contains(plainTable4StyleName)) {
				TableStyle plainTable4Style = new TableStyle(documentModel, tableNormalStyle, plainTable4StyleName);
				plainTable4Style.Primary = true;

				TableConditionalStyle oddRowBandingStyle = new TableConditionalStyle(plainTable4Style, ConditionalTableStyleFormattingTypes.OddRowBanding);
				ColorHelper.SetCellBackgroundColor(oddRowBandingStyle.TableCellProperties, Color.FromArgb(255, 0xF2, 0xF2, 0xF2));
				plainTable4Style.ConditionalStyleProperties.AddStyle(oddRowBandingStyle);
				TableConditionalStyle oddColumnBanding = new TableConditionalStyle(plainTable4Style, ConditionalTableStyleFormattingTypes.OddColumnBanding);
				ColorHelper.SetCellBackgroundColor(oddColumnBanding.TableCellProperties, Color.FromArgb(255, 0xF2, 0xF2, 0xF2));
				plainTable4Style.ConditionalStyleProperties.AddStyle(oddColumnBanding);
				TableConditionalStyle lastColumnStyle = new TableConditionalStyle(plainTable4Style, ConditionalTableStyleFormattingTypes.LastColumn);
				lastColumnStyle.CharacterProperties.FontBold = true;
				plainTable4Style.ConditionalStyleProperties.AddStyle(lastColumnStyle);
				TableConditionalStyle firstColumnStyle = new TableConditionalStyle(plainTable4Style, ConditionalTableStyleFormattingTypes.FirstColumn);
				firstColumnStyle.CharacterProperties.FontBold = true;
				plainTable4Style.ConditionalStyleProperties.AddStyle(firstColumnStyle);
				TableConditionalStyle lastRowStyle = new TableConditionalStyle(plainTable4Style, ConditionalTableStyleFormattingTypes.LastRow);
				lastRowStyle.CharacterProperties.FontBold = true;
				plainTable4Style.ConditionalStyleProperties.AddStyle(lastRowStyle);
				TableConditionalStyle firstRowStyle = new TableConditionalStyle(plainTable4Style, ConditionalTableStyleFormattingTypes.FirstRow);
				firstRowStyle.CharacterProperties.FontBold = true;
				plainTable4Style.ConditionalStyleProperties.AddStyle(firstRowStyle);

				PresetTableStyles.Add(plainTable4Style);
			}

			// Plain Table 5 clears the inner vertical border on all four corner cells, shades both
			// band kinds, and gives every header row and column a white background, DoubleFontSize
			// 26 (13 pt), italic text and a border facing the body.
			var plainTable5StyleName = "Plain Table 5";
			if (!existingTableStyles.Contains(plainTable5StyleName)) {
				TableStyle plainTable5Style = new TableStyle(documentModel, tableNormalStyle, plainTable5StyleName);
				plainTable5Style.Primary = true;

				TableConditionalStyle bottomLeftCellStyle = new TableConditionalStyle(plainTable5Style, ConditionalTableStyleFormattingTypes.BottomLeftCell);
				bottomLeftCellStyle.TableCellProperties.Borders.RightBorder.CopyFrom(EmptyTableBorder);
				plainTable5Style.ConditionalStyleProperties.AddStyle(bottomLeftCellStyle);
				TableConditionalStyle bottomRightCellStyle = new TableConditionalStyle(plainTable5Style, ConditionalTableStyleFormattingTypes.BottomRightCell);
				bottomRightCellStyle.TableCellProperties.Borders.LeftBorder.CopyFrom(EmptyTableBorder);
				plainTable5Style.ConditionalStyleProperties.AddStyle(bottomRightCellStyle);
				TableConditionalStyle topLeftCellStyle = new TableConditionalStyle(plainTable5Style, ConditionalTableStyleFormattingTypes.TopLeftCell);
				topLeftCellStyle.TableCellProperties.Borders.RightBorder.CopyFrom(EmptyTableBorder);
				plainTable5Style.ConditionalStyleProperties.AddStyle(topLeftCellStyle);
				TableConditionalStyle topRightCellStyle = new TableConditionalStyle(plainTable5Style, ConditionalTableStyleFormattingTypes.TopRightCell);
				topRightCellStyle.TableCellProperties.Borders.LeftBorder.CopyFrom(EmptyTableBorder);
				plainTable5Style.ConditionalStyleProperties.AddStyle(topRightCellStyle);
				TableConditionalStyle oddRowBandingStyle = new TableConditionalStyle(plainTable5Style, ConditionalTableStyleFormattingTypes.OddRowBanding);
				ColorHelper.SetCellBackgroundColor(oddRowBandingStyle.TableCellProperties, Color.FromArgb(255, 0xF2, 0xF2, 0xF2));
				plainTable5Style.ConditionalStyleProperties.AddStyle(oddRowBandingStyle);
				TableConditionalStyle oddColumnBanding = new TableConditionalStyle(plainTable5Style, ConditionalTableStyleFormattingTypes.OddColumnBanding);
				ColorHelper.SetCellBackgroundColor(oddColumnBanding.TableCellProperties, Color.FromArgb(255, 0xF2, 0xF2, 0xF2));
				plainTable5Style.ConditionalStyleProperties.AddStyle(oddColumnBanding);
				TableConditionalStyle lastColumnStyle = new TableConditionalStyle(plainTable5Style, ConditionalTableStyleFormattingTypes.LastColumn);
				ColorHelper.SetCellBackgroundColor(lastColumnStyle.TableCellProperties, Color.FromArgb(255, 0xFF, 0xFF, 0xFF));
				lastColumnStyle.TableCellProperties.Borders.LeftBorder.CopyFrom(borderInfo15Pt);
				lastColumnStyle.CharacterProperties.DoubleFontSize = 26;
				lastColumnStyle.CharacterProperties.FontItalic = true;
				plainTable5Style.ConditionalStyleProperties.AddStyle(lastColumnStyle);
				TableConditionalStyle firstColumnStyle = new TableConditionalStyle(plainTable5Style, ConditionalTableStyleFormattingTypes.FirstColumn);
				ColorHelper.SetCellBackgroundColor(firstColumnStyle.TableCellProperties, Color.FromArgb(255, 0xFF, 0xFF, 0xFF));
				firstColumnStyle.TableCellProperties.Borders.RightBorder.CopyFrom(borderInfo15Pt);
				firstColumnStyle.CharacterProperties.DoubleFontSize = 26;
				firstColumnStyle.CharacterProperties.FontItalic = true;
				// Only the first column is right aligned, set through the conditional format's
				// paragraph properties.
				firstColumnStyle.ParagraphProperties.Alignment = ParagraphAlignment.Right;
				plainTable5Style.ConditionalStyleProperties.AddStyle(firstColumnStyle);
				TableConditionalStyle lastRowStyle = new TableConditionalStyle(plainTable5Style, ConditionalTableStyleFormattingTypes.LastRow);
				ColorHelper.SetCellBackgroundColor(lastRowStyle.TableCellProperties, Color.FromArgb(255, 0xFF, 0xFF, 0xFF));
				lastRowStyle.TableCellProperties.Borders.TopBorder.CopyFrom(borderInfo15Pt);
				lastRowStyle.CharacterProperties.DoubleFontSize = 26;
				lastRowStyle.CharacterProperties.FontItalic = true;
				plainTable5Style.ConditionalStyleProperties.AddStyle(lastRowStyle);
				TableConditionalStyle firstRowStyle = new TableConditionalStyle(plainTable5Style, ConditionalTableStyleFormattingTypes.FirstRow);
				ColorHelper.SetCellBackgroundColor(firstRowStyle.TableCellProperties, Color.FromArgb(255, 0xFF, 0xFF, 0xFF));
				firstRowStyle.TableCellProperties.Borders.BottomBorder.CopyFrom(borderInfo15Pt);
				firstRowStyle.CharacterProperties.DoubleFontSize = 26;
				firstRowStyle.CharacterProperties.FontItalic = true;
				plainTable5Style.ConditionalStyleProperties.AddStyle(firstRowStyle);

				PresetTableStyles.Add(plainTable5Style);
			}
		}

		/// <summary>
		/// Runs the grid routine seven times, once with an empty suffix and once per accent from 1
		/// to 6, each with its own four colors. Each run can add up to seven styles, so this step
		/// adds at most 49, and with the six plain styles PresetTableStyles holds at most 55
		/// entries.
		/// </summary>
		private static void AddGridTableStylesToDocumentModel(DocumentModel documentModel, List<string> existingTableStyles) {
			// The four colors go to lightColor, mediumBackgroundColor, mediumBorderColor and
			// darkColor in that order. In this run and the Accent 1 run the last two differ; in
			// Accent 2 to 6 they are equal, so the medium borders and the dark fills share one
			// color there.
			AddGridTableStylesToDocumentModelCore(documentModel, Color.FromArgb(255, 0x99, 0x99, 0x99), Color.FromArgb(255, 0xCC, 0xCC, 0xCC), Color.FromArgb(255, 0x66, 0x66, 0x66), Color.FromArgb(255, 0, 0, 0), "", existingTableStyles);
			AddGridTableStylesToDocumentModelCore(documentModel, Color.FromArgb(255, 0xBD, 0xD6, 0xEE), Color.FromArgb(255, 0xDE, 0xEA, 0xF6), Color.FromArgb(255, 0x9C, 0xC2, 0xE5), Color.FromArgb(255, 0x5B, 0x9B, 0xD5), " Accent 1", existingTableStyles);
			AddGridTableStylesToDocumentModelCore(documentModel, Color.FromArgb(255, 0xF7, 0xCA, 0xAC), Color.FromArgb(255, 0xFB, 0xE4, 0xD5), Color.FromArgb(255, 0xED, 0x7D, 0x31), Color.FromArgb(255, 0xED, 0x7D, 0x31), " Accent 2", existingTableStyles);
			AddGridTableStylesToDocumentModelCore(documentModel, Color.FromArgb(255, 0xDB, 0xDB, 0xDB), Color.FromArgb(255, 0xED, 0xED, 0xED), Color.FromArgb(255, 0xA5, 0xA5, 0xA5), Color.FromArgb(255, 0xA5, 0xA5, 0xA5), " Accent 3", existingTableStyles);
			AddGridTableStylesToDocumentModelCore(documentModel, Color.FromArgb(255, 0xFF, 0xE5, 0x99), Color.FromArgb(255, 0xFF, 0xF2, 0xCC), Color.FromArgb(255, 0xFF, 0xC0, 0x00), Color.FromArgb(255, 0xFF, 0xC0, 0x00), " Accent 4", existingTableStyles);
			AddGridTableStylesToDocumentModelCore(documentModel, Color.FromArgb(255, 0xB4, 0xC6, 0xE7), Color.FromArgb(255, 0xD9, 0xE2, 0xF3), Color.FromArgb(255, 0x44, 0x72, 0xC4), Color.FromArgb(255, 0x44, 0x72, 0xC4), " Accent 5", existingTableStyles);
			AddGridTableStylesToDocumentModelCore(documentModel, Color.FromArgb(255, 0xC5, 0xE0, 0xB3), Color.FromArgb(255, 0xE2, 0xEF, 0xD9), Color.FromArgb(255, 0x70, 0xAD, 0x47), Color.FromArgb(255, 0x70, 0xAD, 0x47), " Accent 6", existingTableStyles);
		}

		/// <summary>
		/// Builds the seven grid styles of one palette. Border templates are rebuilt on each call
		/// because they carry that palette's colors. Each style name is a fixed base plus
		/// styleNamePostfix, and each style is skipped when that exact name already exists in the
		/// model.
		/// </summary>
		private static void AddGridTableStylesToDocumentModelCore(DocumentModel documentModel, Color lightColor, Color mediumBackgroundColor, Color mediumBorderColor, Color darkColor, string styleNamePostfix, List<string> existingTableStyles) {
			// All grid styles use the model's default table style as parent.
			TableStyle tableNormalStyle = documentModel.TableStyles.DefaultItem;
			// Opaque white, used for header backgrounds in Grid Table 2, 3 and 7, for text in Grid
			// Table 4 and 5, and for the white border template.
			Color whiteColor = Color.FromArgb(255, 255, 255, 255);
			// lightColor feeds this Single, width 10 border, which only Grid Table 1 Light uses;
			// Grid Table 5 Dark also uses lightColor for its band shading.
			BorderInfo borderInfoLight = new BorderInfo();
			ColorHelper.SetBorderInfoColor(documentModel, borderInfoLight, lightColor);
			borderInfoLight.Width = 10;
			borderInfoLight.Style = BorderLineStyle.Single;

			// borderInfoMedium and borderInfoPt share mediumBorderColor but differ in line: Double
			// with width 5 versus Single with width 10.
			BorderInfo borderInfoMedium = new BorderInfo();
			ColorHelper.SetBorderInfoColor(documentModel, borderInfoMedium, mediumBorderColor);
			borderInfoMedium.Style = BorderLineStyle.Double;
			borderInfoMedium.Width = 5;

			BorderInfo borderInfoPt = new BorderInfo();
			ColorHelper.SetBorderInfoColor(documentModel, borderInfoPt, mediumBorderColor);
			borderInfoPt.Width = 10;
			borderInfoPt.Style = BorderLineStyle.Single;

			// borderInfoDark is used only by Grid Table 4, for its first row borders and its last
			// row top border.
			BorderInfo borderInfoDark = new BorderInfo();
			ColorHelper.SetBorderInfoColor(documentModel, borderInfoDark, darkColor);
			borderInfoDark.Style = BorderLineStyle.Single;
			borderInfoDark.Width = 10;

			// borderInfoWhite is used only by Grid Table 5 Dark, for its table borders and the
			// outer edges of its header formats.
			BorderInfo borderInfoWhite = new BorderInfo();
			ColorHelper.SetBorderInfoColor(documentModel, borderInfoWhite, whiteColor);
			borderInfoWhite.Style = BorderLineStyle.Single;
			borderInfoWhite.Width = 10;

			// With an empty postfix this yields Grid Table 1 Light, and with Accent 3 it yields
			// Grid Table 1 Light Accent 3; the separating space is part of the postfix.
			string gridTable1LightStyleName = "Grid Table 1 Light" + styleNamePostfix;
			if (!existingTableStyles.Contains(gridTable1LightStyleName)) {
				TableStyle gridTable1LightStyle = new TableStyle(documentModel, tableNormalStyle, gridTable1LightStyleName);
				gridTable1LightStyle.Primary = true;
				gridTable1LightStyle.TableProperties.Borders.TopBorder.CopyFrom(borderInfoLight);
				gridTable1LightStyle.TableProperties.Borders.BottomBorder.CopyFrom(borderInfoLight);
				gridTable1LightStyle.TableProperties.Borders.LeftBorder.CopyFrom(borderInfoLight);
				gridTable1LightStyle.TableProperties.Borders.RightBorder.CopyFrom(borderInfoLight);
				gridTable1LightStyle.TableProperties.Borders.InsideHorizontalBorder.CopyFrom(borderInfoLight);
				gridTable1LightStyle.TableProperties.Borders.InsideVerticalBorder.CopyFrom(borderInfoLight);
				TableConditionalStyle lastColumnStyle = new TableConditionalStyle(gridTable1LightStyle, ConditionalTableStyleFormattingTypes.LastColumn);
				lastColumnStyle.CharacterProperties.FontBold = true;
				gridTable1LightStyle.ConditionalStyleProperties.AddStyle(lastColumnStyle);
				TableConditionalStyle firstColumnStyle = new TableConditionalStyle(gridTable1LightStyle, ConditionalTableStyleFormattingTypes.FirstColumn);
				firstColumnStyle.CharacterProperties.FontBold = true;
				gridTable1LightStyle.ConditionalStyleProperties.AddStyle(firstColumnStyle);
				TableConditionalStyle lastRowStyle = new TableConditionalStyle(gridTable1LightStyle, ConditionalTableStyleFormattingTypes.LastRow);
				lastRowStyle.CharacterProperties.FontBold = true;
				// Grid Table 1 Light separates the last row with the double medium border and the
				// first row with the same border widened.
				lastRowStyle.TableCellProperties.Borders.TopBorder.CopyFrom(borderInfoMedium);
				gridTable1LightStyle.ConditionalStyleProperties.AddStyle(lastRowStyle);
				TableConditionalStyle firstRowStyle = new TableConditionalStyle(gridTable1LightStyle, ConditionalTableStyleFormattingTypes.FirstRow);
				firstRowStyle.CharacterProperties.FontBold = true;
				firstRowStyle.TableCellProperties.Borders.BottomBorder.CopyFrom(borderInfoMedium);
				// This width applies to the conditional format's own bottom border and is set
				// after the copy, so it is the value left there; borderInfoMedium keeps width 5
				// for Grid Table 2. Grid Table 2 and Grid Table 6 repeat the same override.
				firstRowStyle.TableCellProperties.Borders.BottomBorder.Width = 30;
				gridTable1LightStyle.ConditionalStyleProperties.AddStyle(firstRowStyle);

				PresetTableStyles.Add(gridTable1LightStyle);
			}

			// Grid Table 2 uses the double medium border for top, bottom and inside lines but sets
			// no left or right table border.
			string gridTable2StyleName = "Grid Table 2" + styleNamePostfix;
			if (!existingTableStyles.Contains(gridTable2StyleName)) {
				TableStyle gridTable2Style = new TableStyle(documentModel, tableNormalStyle, gridTable2StyleName);
				gridTable2Style.Primary = true;
				gridTable2Style.TableProperties.Borders.TopBorder.CopyFrom(borderInfoMedium);
				gridTable2Style.TableProperties.Borders.BottomBorder.CopyFrom(borderInfoMedium);
				gridTable2Style.TableProperties.Borders.InsideHorizontalBorder.CopyFrom(borderInfoMedium);
				gridTable2Style.TableProperties.Borders.InsideVerticalBorder.CopyFrom(borderInfoMedium);

				TableConditionalStyle oddRowBandingStyle = new TableConditionalStyle(gridTable2Style, ConditionalTableStyleFormattingTypes.OddRowBanding);
				ColorHelper.SetCellBackgroundColor(oddRowBandingStyle.TableCellProperties, mediumBackgroundColor);
				gridTable2Style.ConditionalStyleProperties.AddStyle(oddRowBandingStyle);
				TableConditionalStyle oddColumnBanding = new TableConditionalStyle(gridTable2Style, ConditionalTableStyleFormattingTypes.OddColumnBanding);
				ColorHelper.SetCellBackgroundColor(oddColumnBanding.TableCellProperties, mediumBackgroundColor);
				gridTable2Style.ConditionalStyleProperties.AddStyle(oddColumnBanding);
				TableConditionalStyle lastColumnStyle = new TableConditionalStyle(gridTable2Style, ConditionalTableStyleFormattingTypes.LastColumn);
				lastColumnStyle.CharacterProperties.FontBold = true;
				gridTable2Style.ConditionalStyleProperties.AddStyle(lastColumnStyle);
				TableConditionalStyle firstColumnStyle = new TableConditionalStyle(gridTable2Style, ConditionalTableStyleFormattingTypes.FirstColumn);
				firstColumnStyle.CharacterProperties.FontBold = true;
				gridTable2Style.ConditionalStyleProperties.AddStyle(firstColumnStyle);
				// The header rows get a white background and clear their outer and inside borders,
				// keeping only the medium border facing the body; the first row's border is again
				// widened to 30.
				TableConditionalStyle lastRowStyle = new TableConditionalStyle(gridTable2Style, ConditionalTableStyleFormattingTypes.LastRow);
				lastRowStyle.CharacterProperties.FontBold = true;
				ColorHelper.SetCellBackgroundColor(lastRowStyle.TableCellProperties, whiteColor);
				lastRowStyle.TableCellProperties.Borders.BottomBorder.CopyFrom(EmptyTableBorder);
				lastRowStyle.TableCellProperties.Borders.InsideHorizontalBorder.CopyFrom(EmptyTableBorder);
				lastRowStyle.TableCellProperties.Borders.InsideVerticalBorder.CopyFrom(EmptyTableBorder);
				lastRowStyle.TableCellProperties.Borders.TopBorder.CopyFrom(borderInfoMedium);
				gridTable2Style.ConditionalStyleProperties.AddStyle(lastRowStyle);
				TableConditionalStyle firstRowStyle = new TableConditionalStyle(gridTable2Style, ConditionalTableStyleFormattingTypes.FirstRow);
				firstRowStyle.CharacterProperties.FontBold = true;
				ColorHelper.SetCellBackgroundColor(firstRowStyle.TableCellProperties, whiteColor);
				firstRowStyle.TableCellProperties.Borders.TopBorder.CopyFrom(EmptyTableBorder);
				firstRowStyle.TableCellProperties.Borders.InsideHorizontalBorder.CopyFrom(EmptyTableBorder);
				firstRowStyle.TableCellProperties.Borders.InsideVerticalBorder.CopyFrom(EmptyTableBorder);
				firstRowStyle.TableCellProperties.Borders.BottomBorder.CopyFrom(borderInfoMedium);
				firstRowStyle.TableCellProperties.Borders.BottomBorder.Width = 30;
				gridTable2Style.ConditionalStyleProperties.AddStyle(firstRowStyle);

				PresetTableStyles.Add(gridTable2Style);
			}

			// Grid Table 3 draws a full single-line grid and shades only odd row bands, with no
			// column bands.
			string gridTable3StyleName = "Grid Table 3" + styleNamePostfix;
			if (!existingTableStyles.Contains(gridTable3StyleName)) {
				TableStyle gridTable3Style = new TableStyle(documentModel, tableNormalStyle, gridTable3StyleName);
				gridTable3Style.Primary = true;
				gridTable3Style.TableProperties.Borders.TopBorder.CopyFrom(borderInfoPt);
				gridTable3Style.TableProperties.Borders.BottomBorder.CopyFrom(borderInfoPt);
				gridTable3Style.TableProperties.Borders.LeftBorder.CopyFrom(borderInfoPt);
				gridTable3Style.TableProperties.Borders.RightBorder.CopyFrom(borderInfoPt);
				gridTable3Style.TableProperties.Borders.InsideHorizontalBorder.CopyFrom(borderInfoPt);
				gridTable3Style.TableProperties.Borders.InsideVerticalBorder.CopyFrom(borderInfoPt);

				// The four corner cells set the border facing into the table: bottom corners a top
				// border, top corners a bottom border.
				TableConditionalStyle bottomLeftCellStyle = new TableConditionalStyle(gridTable3Style, ConditionalTableStyleFormattingTypes.BottomLeftCell);
				bottomLeftCellStyle.TableCellProperties.Borders.TopBorder.CopyFrom(borderInfoPt);
				gridTable3Style.ConditionalStyleProperties.AddStyle(bottomLeftCellStyle);
				TableConditionalStyle bottomRightCellStyle = new TableConditionalStyle(gridTable3Style, ConditionalTableStyleFormattingTypes.BottomRightCell);
				bottomRightCellStyle.TableCellProperties.Borders.TopBorder.CopyFrom(borderInfoPt);
				gridTable3Style.ConditionalStyleProperties.AddStyle(bottomRightCellStyle);
				TableConditionalStyle topLeftCellStyle = new TableConditionalStyle(gridTable3Style, ConditionalTableStyleFormattingTypes.TopLeftCell);
				topLeftCellStyle.TableCellProperties.Borders.BottomBorder.CopyFrom(borderInfoPt);
				gridTable3Style.ConditionalStyleProperties.AddStyle(topLeftCellStyle);
				TableConditionalStyle topRightCellStyle = new TableConditionalStyle(gridTable3Style, ConditionalTableStyleFormattingTypes.TopRightCell);
				topRightCellStyle.TableCellProperties.Borders.BottomBorder.CopyFrom(borderInfoPt);
				gridTable3Style.ConditionalStyleProperties.AddStyle(topRightCellStyle);
				TableConditionalStyle oddRowBandingStyle = new TableConditionalStyle(gridTable3Style, ConditionalTableStyleFormattingTypes.OddRowBanding);
				ColorHelper.SetCellBackgroundColor(oddRowBandingStyle.TableCellProperties, mediumBackgroundColor);
				gridTable3Style.ConditionalStyleProperties.AddStyle(oddRowBandingStyle);
				// The last and first columns are italic on white, with every border cleared except
				// the one facing the body; the first column is also right aligned.
				TableConditionalStyle lastColumnStyle = new TableConditionalStyle(gridTable3Style, ConditionalTableStyleFormattingTypes.LastColumn);
				lastColumnStyle.CharacterProperties.FontItalic = true;
				ColorHelper.SetCellBackgroundColor(lastColumnStyle.TableCellProperties, whiteColor);
				lastColumnStyle.TableCellProperties.Borders.InsideHorizontalBorder.CopyFrom(EmptyTableBorder);
				lastColumnStyle.TableCellProperties.Borders.InsideVerticalBorder.CopyFrom(EmptyTableBorder);
				lastColumnStyle.TableCellProperties.Borders.BottomBorder.CopyFrom(EmptyTableBorder);
				lastColumnStyle.TableCellProperties.Borders.RightBorder.CopyFrom(EmptyTableBorder);
				lastColumnStyle.TableCellProperties.Borders.TopBorder.CopyFrom(EmptyTableBorder);
				gridTable3Style.ConditionalStyleProperties.AddStyle(lastColumnStyle);
				TableConditionalStyle firstColumnStyle = new TableConditionalStyle(gridTable3Style, ConditionalTableStyleFormattingTypes.FirstColumn);
				firstColumnStyle.CharacterProperties.FontItalic = true;
				firstColumnStyle.ParagraphProperties.Alignment = ParagraphAlignment.Right;
				ColorHelper.SetCellBackgroundColor(firstColumnStyle.TableCellProperties, whiteColor);
				firstColumnStyle.TableCellProperties.Borders.InsideHorizontalBorder.CopyFrom(EmptyTableBorder);
				firstColumnStyle.TableCellProperties.Borders.InsideVerticalBorder.CopyFrom(EmptyTableBorder);
				firstColumnStyle.TableCellProperties.Borders.BottomBorder.CopyFrom(EmptyTableBorder);
				firstColumnStyle.TableCellProperties.Borders.LeftBorder.CopyFrom(EmptyTableBorder);
				firstColumnStyle.TableCellProperties.Borders.TopBorder.CopyFrom(EmptyTableBorder);
				gridTable3Style.ConditionalStyleProperties.AddStyle(firstColumnStyle);
				// The first and last rows are bold on white and clear every border except the one
				// facing the body: the bottom for the first row, the top for the last row.
				TableConditionalStyle lastRowStyle = new TableConditionalStyle(gridTable3Style, ConditionalTableStyleFormattingTypes.LastRow);
				lastRowStyle.CharacterProperties.FontBold = true;
				ColorHelper.SetCellBackgroundColor(lastRowStyle.TableCellProperties, whiteColor);
				lastRowStyle.TableCellProperties.Borders.BottomBorder.CopyFrom(EmptyTableBorder);
				lastRowStyle.TableCellProperties.Borders.InsideHorizontalBorder.CopyFrom(EmptyTableBorder);
				lastRowStyle.TableCellProperties.Borders.InsideVerticalBorder.CopyFrom(EmptyTableBorder);
				lastRowStyle.TableCellProperties.Borders.RightBorder.CopyFrom(EmptyTableBorder);
				lastRowStyle.TableCellProperties.Borders.LeftBorder.CopyFrom(EmptyTableBorder);
				gridTable3Style.ConditionalStyleProperties.AddStyle(lastRowStyle);
				TableConditionalStyle firstRowStyle = new TableConditionalStyle(gridTable3Style, ConditionalTableStyleFormattingTypes.FirstRow);
				firstRowStyle.CharacterProperties.FontBold = true;
				ColorHelper.SetCellBackgroundColor(firstRowStyle.TableCellProperties, whiteColor);
				firstRowStyle.TableCellProperties.Borders.TopBorder.CopyFrom(EmptyTableBorder);
				firstRowStyle.TableCellProperties.Borders.InsideHorizontalBorder.CopyFrom(EmptyTableBorder);
				firstRowStyle.TableCellProperties.Borders.InsideVerticalBorder.CopyFrom(EmptyTableBorder);
				firstRowStyle.TableCellProperties.Borders.RightBorder.CopyFrom(EmptyTableBorder);
				firstRowStyle.TableCellProperties.Borders.LeftBorder.CopyFrom(EmptyTableBorder);
				gridTable3Style.ConditionalStyleProperties.AddStyle(firstRowStyle);

				PresetTableStyles.Add(gridTable3Style);
			}

			// Grid Table 4 draws a full single-line grid and shades both band kinds; its headers
			// are bold.
			string gridTable4StyleName = "Grid Table 4" + styleNamePostfix;
			if (!existingTableStyles.Contains(gridTable4StyleName)) {
				TableStyle gridTable4Style = new TableStyle(documentModel, tableNormalStyle, gridTable4StyleName);
				gridTable4Style.Primary = true;
				gridTable4Style.TableProperties.Borders.LeftBorder.CopyFrom(borderInfoPt);
				gridTable4Style.TableProperties.Borders.RightBorder.CopyFrom(borderInfoPt);
				gridTable4Style.TableProperties.Borders.TopBorder.CopyFrom(borderInfoPt);
				gridTable4Style.TableProperties.Borders.BottomBorder.CopyFrom(borderInfoPt);
				gridTable4Style.TableProperties.Borders.InsideHorizontalBorder.CopyFrom(borderInfoPt);
				gridTable4Style.TableProperties.Borders.InsideVerticalBorder.CopyFrom(borderInfoPt);

				TableConditionalStyle oddRowBandingStyle = new TableConditionalStyle(gridTable4Style, ConditionalTableStyleFormattingTypes.OddRowBanding);
				ColorHelper.SetCellBackgroundColor(oddRowBandingStyle.TableCellProperties, mediumBackgroundColor);
				gridTable4Style.ConditionalStyleProperties.AddStyle(oddRowBandingStyle);
				TableConditionalStyle oddColumnBanding = new TableConditionalStyle(gridTable4Style, ConditionalTableStyleFormattingTypes.OddColumnBanding);
				ColorHelper.SetCellBackgroundColor(oddColumnBanding.TableCellProperties, mediumBackgroundColor);
				gridTable4Style.ConditionalStyleProperties.AddStyle(oddColumnBanding);
				TableConditionalStyle lastColumnStyle = new TableConditionalStyle(gridTable4Style, ConditionalTableStyleFormattingTypes.LastColumn);
				lastColumnStyle.CharacterProperties.FontBold = true;
				gridTable4Style.ConditionalStyleProperties.AddStyle(lastColumnStyle);
				TableConditionalStyle firstColumnStyle = new TableConditionalStyle(gridTable4Style, ConditionalTableStyleFormattingTypes.FirstColumn);
				firstColumnStyle.CharacterProperties.FontBold = true;
				gridTable4Style.ConditionalStyleProperties.AddStyle(firstColumnStyle);
				TableConditionalStyle lastRowStyle = new TableConditionalStyle(gridTable4Style, ConditionalTableStyleFormattingTypes.LastRow);
				lastRowStyle.CharacterProperties.FontBold = true;
				// The last row is marked only by a dark top border, while the first row gets the
				// full dark treatment below.
				lastRowStyle.TableCellProperties.Borders.TopBorder.CopyFrom(borderInfoDark);
				gridTable4Style.ConditionalStyleProperties.AddStyle(lastRowStyle);
				TableConditionalStyle firstRowStyle = new TableConditionalStyle(gridTable4Style, ConditionalTableStyleFormattingTypes.FirstRow);
				firstRowStyle.CharacterProperties.FontBold = true;
				// The first row combines white bold text, a darkColor fill and borderInfoDark on
				// all four sides, and clears its inside lines.
				ColorHelper.SetForeColor(firstRowStyle.CharacterProperties, whiteColor);
				ColorHelper.SetCellBackgroundColor(firstRowStyle.TableCellProperties, darkColor);
				firstRowStyle.TableCellProperties.Borders.TopBorder.CopyFrom(borderInfoDark);
				firstRowStyle.TableCellProperties.Borders.LeftBorder.CopyFrom(borderInfoDark);
				firstRowStyle.TableCellProperties.Borders.RightBorder.CopyFrom(borderInfoDark);
				firstRowStyle.TableCellProperties.Borders.BottomBorder.CopyFrom(borderInfoDark);
				firstRowStyle.TableCellProperties.Borders.InsideHorizontalBorder.CopyFrom(EmptyTableBorder);
				firstRowStyle.TableCellProperties.Borders.InsideVerticalBorder.CopyFrom(EmptyTableBorder);
				gridTable4Style.ConditionalStyleProperties.AddStyle(firstRowStyle);

				PresetTableStyles.Add(gridTable4Style);
			}

			// Grid Table 5 Dark draws every table border in white and shades bands with
			// lightColor.
			string gridTable5StyleName = "Grid Table 5 Dark" + styleNamePostfix;
			if (!existingTableStyles.Contains(gridTable5StyleName)) {
				TableStyle gridTable5Style = new TableStyle(documentModel, tableNormalStyle, gridTable5StyleName);
				gridTable5Style.Primary = true;
				gridTable5Style.TableProperties.Borders.TopBorder.CopyFrom(borderInfoWhite);
				gridTable5Style.TableProperties.Borders.LeftBorder.CopyFrom(borderInfoWhite);
				gridTable5Style.TableProperties.Borders.RightBorder.CopyFrom(borderInfoWhite);
				gridTable5Style.TableProperties.Borders.BottomBorder.CopyFrom(borderInfoWhite);
				gridTable5Style.TableProperties.Borders.InsideHorizontalBorder.CopyFrom(borderInfoWhite);
				gridTable5Style.TableProperties.Borders.InsideVerticalBorder.CopyFrom(borderInfoWhite);
				// Unlike the other grid styles, this one sets a cell background,
				// mediumBackgroundColor, on the table style itself rather than only in conditional
				// formats.
				ColorHelper.SetCellBackgroundColor(gridTable5Style.TableCellProperties, mediumBackgroundColor);
				TableConditionalStyle oddRowBandingStyle = new TableConditionalStyle(gridTable5Style, ConditionalTableStyleFormattingTypes.OddRowBanding);
				ColorHelper.SetCellBackgroundColor(oddRowBandingStyle.TableCellProperties, lightColor);
				gridTable5Style.ConditionalStyleProperties.AddStyle(oddRowBandingStyle);
				TableConditionalStyle oddColumnBandingStyle = new TableConditionalStyle(gridTable5Style, ConditionalTableStyleFormattingTypes.OddColumnBanding);
				ColorHelper.SetCellBackgroundColor(oddColumnBandingStyle.TableCellProperties, lightColor);
				gridTable5Style.ConditionalStyleProperties.AddStyle(oddColumnBandingStyle);
				// All four header formats use bold white text on a darkColor fill with white outer
				// edges; each clears the inside vertical border, and the two row formats also
				// clear the inside horizontal one.
				TableConditionalStyle lastColumnStyle = new TableConditionalStyle(gridTable5Style, ConditionalTableStyleFormattingTypes.LastColumn);
				lastColumnStyle.CharacterProperties.FontBold = true;
				ColorHelper.SetForeColor(lastColumnStyle.CharacterProperties, whiteColor);
				ColorHelper.SetCellBackgroundColor(lastColumnStyle.TableCellProperties, darkColor);
				lastColumnStyle.TableCellProperties.Borders.BottomBorder.CopyFrom(borderInfoWhite);
				lastColumnStyle.TableCellProperties.Borders.InsideVerticalBorder.CopyFrom(EmptyTableBorder);
				lastColumnStyle.TableCellProperties.Borders.RightBorder.CopyFrom(borderInfoWhite);
				lastColumnStyle.TableCellProperties.Borders.TopBorder.CopyFrom(borderInfoWhite);
				gridTable5Style.ConditionalStyleProperties.AddStyle(lastColumnStyle);
				TableConditionalStyle firstColumnStyle = new TableConditionalStyle(gridTable5Style, ConditionalTableStyleFormattingTypes.FirstColumn);
				firstColumnStyle.CharacterProperties.FontBold = true;
				ColorHelper.SetForeColor(firstColumnStyle.CharacterProperties, whiteColor);
				ColorHelper.SetCellBackgroundColor(firstColumnStyle.TableCellProperties, darkColor);
				firstColumnStyle.TableCellProperties.Borders.BottomBorder.CopyFrom(borderInfoWhite);
				firstColumnStyle.TableCellProperties.Borders.InsideVerticalBorder.CopyFrom(EmptyTableBorder);
				firstColumnStyle.TableCellProperties.Borders.LeftBorder.CopyFrom(borderInfoWhite);
				firstColumnStyle.TableCellProperties.Borders.TopBorder.CopyFrom(borderInfoWhite);
				gridTable5Style.ConditionalStyleProperties.AddStyle(firstColumnStyle);
				TableConditionalStyle lastRowStyle = new TableConditionalStyle(gridTable5Style, ConditionalTableStyleFormattingTypes.LastRow);
				lastRowStyle.CharacterProperties.FontBold = true;
				ColorHelper.SetForeColor(lastRowStyle.CharacterProperties, whiteColor);
				ColorHelper.SetCellBackgroundColor(lastRowStyle.TableCellProperties, darkColor);
				lastRowStyle.TableCellProperties.Borders.BottomBorder.CopyFrom(borderInfoWhite);
				lastRowStyle.TableCellProperties.Borders.InsideHorizontalBorder.CopyFrom(EmptyTableBorder);
				lastRowStyle.TableCellProperties.Borders.InsideVerticalBorder.CopyFrom(EmptyTableBorder);
				lastRowStyle.TableCellProperties.Borders.LeftBorder.CopyFrom(borderInfoWhite);
				lastRowStyle.TableCellProperties.Borders.RightBorder.CopyFrom(borderInfoWhite);
				gridTable5Style.ConditionalStyleProperties.AddStyle(lastRowStyle);
				TableConditionalStyle firstRowStyle = new TableConditionalStyle(gridTable5Style, ConditionalTableStyleFormattingTypes.FirstRow);
				firstRowStyle.CharacterProperties.FontBold = true;
				ColorHelper.SetForeColor(firstRowStyle.CharacterProperties, whiteColor);
				ColorHelper.SetCellBackgroundColor(firstRowStyle.TableCellProperties, darkColor);
				firstRowStyle.TableCellProperties.Borders.TopBorder.CopyFrom(borderInfoWhite);
				firstRowStyle.TableCellProperties.Borders.InsideHorizontalBorder.CopyFrom(EmptyTableBorder);
				firstRowStyle.TableCellProperties.Borders.InsideVerticalBorder.CopyFrom(EmptyTableBorder);
				firstRowStyle.TableCellProperties.Borders.LeftBorder.CopyFrom(borderInfoWhite);
				firstRowStyle.TableCellProperties.Borders.RightBorder.CopyFrom(borderInfoWhite);
				gridTable5Style.ConditionalStyleProperties.AddStyle(firstRowStyle);

				PresetTableStyles.Add(gridTable5Style);
			}

			// Grid Table 6 Colorful sets darkColor as the text color for the whole table, draws a
			// full single-line grid, shades both band kinds and bolds the headers; the first row
			// bottom border is widened to 30.
			string gridTable6StyleName = "Grid Table 6 Colorful" + styleNamePostfix;
			if (!existingTableStyles.Contains(gridTable6StyleName)) {
				TableStyle gridTable6Style = new TableStyle(documentModel, tableNormalStyle, gridTable6StyleName);
				gridTable6Style.Primary = true;
				ColorHelper.SetForeColor(gridTable6Style.CharacterProperties, darkColor);
				gridTable6Style.TableProperties.Borders.TopBorder.CopyFrom(borderInfoPt);
				gridTable6Style.TableProperties.Borders.LeftBorder.CopyFrom(borderInfoPt);
				gridTable6Style.TableProperties.Borders.RightBorder.CopyFrom(borderInfoPt);
				gridTable6Style.TableProperties.Borders.BottomBorder.CopyFrom(borderInfoPt);
				gridTable6Style.TableProperties.Borders.InsideHorizontalBorder.CopyFrom(borderInfoPt);
				gridTable6Style.TableProperties.Borders.InsideVerticalBorder.CopyFrom(borderInfoPt);
				TableConditionalStyle oddRowBandingStyle = new TableConditionalStyle(gridTable6Style, ConditionalTableStyleFormattingTypes.OddRowBanding);
				ColorHelper.SetCellBackgroundColor(oddRowBandingStyle.TableCellProperties, mediumBackgroundColor);
				gridTable6Style.ConditionalStyleProperties.AddStyle(oddRowBandingStyle);
				TableConditionalStyle oddColumnBanding = new TableConditionalStyle(gridTable6Style, ConditionalTableStyleFormattingTypes.OddColumnBanding);
				ColorHelper.SetCellBackgroundColor(oddColumnBanding.TableCellProperties, mediumBackgroundColor);
				gridTable6Style.ConditionalStyleProperties.AddStyle(oddColumnBanding);
				TableConditionalStyle lastColumnStyle = new TableConditionalStyle(gridTable6Style, ConditionalTableStyleFormattingTypes.LastColumn);
				lastColumnStyle.CharacterProperties.FontBold = true;
				gridTable6Style.ConditionalStyleProperties.AddStyle(lastColumnStyle);
				TableConditionalStyle firstColumnStyle = new TableConditionalStyle(gridTable6Style, ConditionalTableStyleFormattingTypes.FirstColumn);
				firstColumnStyle.CharacterProperties.FontBold = true;
				gridTable6Style.ConditionalStyleProperties.AddStyle(firstColumnStyle);
				TableConditionalStyle lastRowStyle = new TableConditionalStyle(gridTable6Style, ConditionalTableStyleFormattingTypes.LastRow);
				lastRowStyle.CharacterProperties.FontBold = true;
				lastRowStyle.TableCellProperties.Borders.TopBorder.CopyFrom(borderInfoPt);
				gridTable6Style.ConditionalStyleProperties.AddStyle(lastRowStyle);
				TableConditionalStyle firstRowStyle = new TableConditionalStyle(gridTable6Style, ConditionalTableStyleFormattingTypes.FirstRow);
				firstRowStyle.CharacterProperties.FontBold = true;
				firstRowStyle.TableCellProperties.Borders.BottomBorder.CopyFrom(borderInfoPt);
				firstRowStyle.TableCellProperties.Borders.BottomBorder.Width = 30;
				gridTable6Style.ConditionalStyleProperties.AddStyle(firstRowStyle);

				PresetTableStyles.Add(gridTable6Style);
			}

			// Grid Table 7 Colorful combines Grid Table 6's text color and full grid with Grid
			// Table 3's corner borders and white, border-cleared header formats, and shades both
			// band kinds where Grid Table 3 shades only rows.
			string gridTable7StyleName = "Grid Table 7 Colorful" + styleNamePostfix;
			if (!existingTableStyles.Contains(gridTable7StyleName)) {
				TableStyle gridTable7Style = new TableStyle(documentModel, tableNormalStyle, gridTable7StyleName);
				gridTable7Style.Primary = true;
				ColorHelper.SetForeColor(gridTable7Style.CharacterProperties, darkColor);
				gridTable7Style.TableProperties.Borders.TopBorder.CopyFrom(borderInfoPt);
				gridTable7Style.TableProperties.Borders.LeftBorder.CopyFrom(borderInfoPt);
				gridTable7Style.TableProperties.Borders.RightBorder.CopyFrom(borderInfoPt);
				gridTable7Style.TableProperties.Borders.BottomBorder.CopyFrom(borderInfoPt);
				gridTable7Style.TableProperties.Borders.InsideHorizontalBorder.CopyFrom(borderInfoPt);
				gridTable7Style.TableProperties.Borders.InsideVerticalBorder.CopyFrom(borderInfoPt);

				TableConditionalStyle bottomLeftCellStyle = new TableConditionalStyle(gridTable7Style, ConditionalTableStyleFormattingTypes.BottomLeftCell);
				bottomLeftCellStyle.TableCellProperties.Borders.TopBorder.CopyFrom(borderInfoPt);
				gridTable7Style.ConditionalStyleProperties.AddStyle(bottomLeftCellStyle);
				TableConditionalStyle bottomRightCellStyle = new TableConditionalStyle(gridTable7Style, ConditionalTableStyleFormattingTypes.BottomRightCell);
				bottomRightCellStyle.TableCellProperties.Borders.TopBorder.CopyFrom(borderInfoPt);
				gridTable7Style.ConditionalStyleProperties.AddStyle(bottomRightCellStyle);
				TableConditionalStyle topLeftCellStyle = new TableConditionalStyle(gridTable7Style, ConditionalTableStyleFormattingTypes.TopLeftCell);
				topLeftCellStyle.TableCellProperties.Borders.BottomBorder.CopyFrom(borderInfoPt);
				gridTable7Style.ConditionalStyleProperties.AddStyle(topLeftCellStyle);
				TableConditionalStyle topRightCellStyle = new TableConditionalStyle(gridTable7Style, ConditionalTableStyleFormattingTypes.TopRightCell);
				topRightCellStyle.TableCellProperties.Borders.BottomBorder.CopyFrom(borderInfoPt);
				gridTable7Style.ConditionalStyleProperties.AddStyle(topRightCellStyle);
				TableConditionalStyle oddRowBandingStyle = new TableConditionalStyle(gridTable7Style, ConditionalTableStyleFormattingTypes.OddRowBanding);
				ColorHelper.SetCellBackgroundColor(oddRowBandingStyle.TableCellProperties, mediumBackgroundColor);
				gridTable7Style.ConditionalStyleProperties.AddStyle(oddRowBandingStyle);
				TableConditionalStyle oddColumnBandingStyle = new TableConditionalStyle(gridTable7Style, ConditionalTableStyleFormattingTypes.OddColumnBanding);
				ColorHelper.SetCellBackgroundColor(oddColumnBandingStyle.TableCellProperties, mediumBackgroundColor);
				gridTable7Style.ConditionalStyleProperties.AddStyle(oddColumnBandingStyle);
				TableConditionalStyle lastColumnStyle = new TableConditionalStyle(gridTable7Style, ConditionalTableStyleFormattingTypes.LastColumn);
				lastColumnStyle.CharacterProperties.FontItalic = true;
				ColorHelper.SetCellBackgroundColor(lastColumnStyle.TableCellProperties, whiteColor);
				lastColumnStyle.TableCellProperties.Borders.BottomBorder.CopyFrom(EmptyTableBorder);
				lastColumnStyle.TableCellProperties.Borders.InsideHorizontalBorder.CopyFrom(EmptyTableBorder);
				lastColumnStyle.TableCellProperties.Borders.InsideVerticalBorder.CopyFrom(EmptyTableBorder);
				lastColumnStyle.TableCellProperties.Borders.RightBorder.CopyFrom(EmptyTableBorder);
				lastColumnStyle.TableCellProperties.Borders.TopBorder.CopyFrom(EmptyTableBorder);
				gridTable7Style.ConditionalStyleProperties.AddStyle(lastColumnStyle);
				TableConditionalStyle firstColumnStyle = new TableConditionalStyle(gridTable7Style, ConditionalTableStyleFormattingTypes.FirstColumn);
				firstColumnStyle.CharacterProperties.FontItalic = true;
				firstColumnStyle.ParagraphProperties.Alignment = ParagraphAlignment.Right;
				ColorHelper.SetCellBackgroundColor(firstColumnStyle.TableCellProperties, whiteColor);
				firstColumnStyle.TableCellProperties.Borders.BottomBorder.CopyFrom(EmptyTableBorder);
				firstColumnStyle.TableCellProperties.Borders.InsideHorizontalBorder.CopyFrom(EmptyTableBorder);
				firstColumnStyle.TableCellProperties.Borders.InsideVerticalBorder.CopyFrom(EmptyTableBorder);
				firstColumnStyle.TableCellProperties.Borders.LeftBorder.CopyFrom(EmptyTableBorder);
				firstColumnStyle.TableCellProperties.Borders.TopBorder.CopyFrom(EmptyTableBorder);
				gridTable7Style.ConditionalStyleProperties.AddStyle(firstColumnStyle);
				TableConditionalStyle lastRowStyle = new TableConditionalStyle(gridTable7Style, ConditionalTableStyleFormattingTypes.LastRow);
				lastRowStyle.CharacterProperties.FontBold = true;
				ColorHelper.SetCellBackgroundColor(lastRowStyle.TableCellProperties, whiteColor);
				lastRowStyle.TableCellProperties.Borders.BottomBorder.CopyFrom(EmptyTableBorder);
				lastRowStyle.TableCellProperties.Borders.InsideHorizontalBorder.CopyFrom(EmptyTableBorder);
				lastRowStyle.TableCellProperties.Borders.InsideVerticalBorder.CopyFrom(EmptyTableBorder);
				lastRowStyle.TableCellProperties.Borders.RightBorder.CopyFrom(EmptyTableBorder);
				lastRowStyle.TableCellProperties.Borders.LeftBorder.CopyFrom(EmptyTableBorder);
				gridTable7Style.ConditionalStyleProperties.AddStyle(lastRowStyle);
				TableConditionalStyle firstRowStyle = new TableConditionalStyle(gridTable7Style, ConditionalTableStyleFormattingTypes.FirstRow);
				firstRowStyle.CharacterProperties.FontBold = true;
				ColorHelper.SetCellBackgroundColor(firstRowStyle.TableCellProperties, whiteColor);
				firstRowStyle.TableCellProperties.Borders.InsideHorizontalBorder.CopyFrom(EmptyTableBorder);
				firstRowStyle.TableCellProperties.Borders.InsideVerticalBorder.CopyFrom(EmptyTableBorder);
				firstRowStyle.TableCellProperties.Borders.RightBorder.CopyFrom(EmptyTableBorder);
				firstRowStyle.TableCellProperties.Borders.LeftBorder.CopyFrom(EmptyTableBorder);
				firstRowStyle.TableCellProperties.Borders.TopBorder.CopyFrom(EmptyTableBorder);
				gridTable7Style.ConditionalStyleProperties.AddStyle(firstRowStyle);

				PresetTableStyles.Add(gridTable7Style);
			}
		}

		/// <summary>
		/// Renders a paragraph style preview into a new bitmap sized from the current width and
		/// height fields. The using block disposes the Graphics before the bitmap is wrapped, so
		/// drawing is finished when OfficeImage.CreateImage receives it. The bitmap itself is not
		/// disposed here.
		/// </summary>
		public static OfficeImage GetParagraphStyleImage(ParagraphStyle paragraphStyle) {
			Bitmap bitmap = new Bitmap(PresetStyleItemWidth, PresetStyleItemHeight);
			using (Graphics graphics = GetGraphicsForStyleWithText(bitmap))
				RichEditStylePainter.DrawParagraphStyle(paragraphStyle, graphics, new Rectangle(0, 0, PresetStyleItemWidth, PresetStyleItemHeight));
			return OfficeImage.CreateImage(bitmap);
		}
		/// <summary>
		/// Works like the paragraph preview, but RichEditStylePainter.DrawCharacterStyle does the
		/// drawing.
		/// </summary>
		public static OfficeImage GetCharacterStyleImage(CharacterStyle characterStyle) {
			Bitmap bitmap = new Bitmap(PresetStyleItemWidth, PresetStyleItemHeight);
			using (Graphics graphics = GetGraphicsForStyleWithText(bitmap))
				RichEditStylePainter.DrawCharacterStyle(characterStyle, graphics, new Rectangle(0, 0, PresetStyleItemWidth, PresetStyleItemHeight));
			return OfficeImage.CreateImage(bitmap);
		}
		/// <summary>
		/// Table previews use the taller PresetTableStyleItemHeight and a plain Graphics from
		/// Graphics.FromImage, without the anti-alias settings applied to the text previews.
		/// </summary>
		public static OfficeImage GetTableStyleImage(TableStyle tableStyle) {
			Bitmap bitmap = new Bitmap(PresetStyleItemWidth, PresetTableStyleItemHeight);
			using (Graphics graphics = Graphics.FromImage(bitmap))
				RichEditStylePainter.DrawTableStyle(tableStyle, graphics, new Rectangle(0, 0, PresetStyleItemWidth, PresetTableStyleItemHeight));
			return OfficeImage.CreateImage(bitmap);
		}
		/// <summary>
		/// Returns a Graphics on the bitmap with anti-aliased text and shapes. The caller owns it
		/// and must dispose it, as both text preview methods do with using.
		/// </summary>
		private static Graphics GetGraphicsForStyleWithText(Bitmap bmp) {
			Graphics graphics = Graphics.FromImage(bmp);
			graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
			graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			return graphics;
		}
	}
}
