/*
 * Gathers every style kind of a document model into one Hashtable for the client, with character,
 * paragraph and table styles each followed by preset styles from RichEditPresetStylesHelper.
 * Character and paragraph styles register their formatting with the shared exporters in WebCaches.
 * Tab stops become a list of per-tab tables.
 */
using System;
using System.Collections;
using System.Linq;
using DevExpress.Web.ASPxRichEdit.Internal;
using DevExpress.XtraRichEdit.Model;
namespace DevExpress.Web.ASPxRichEdit.Export {
	public static class CharacterStyleExporter {
		public static Hashtable ToHashtable(CharacterStyle style, CharacterFormattingExporter charPropsExporter) {
			Hashtable hash = StyleBaseExporter.ToHashtable(style);
			hash.Add(6, style.DocumentModel.CharacterStyles.DefaultItem == style);
			// Key 7 is present only when the style has a linked style.
			if (style.HasLinkedStyle)
				hash.Add(7, style.LinkedStyle.StyleName);
			int charPropsIndex = style.CharacterProperties.Index;
			charPropsExporter.RegisterItem(charPropsIndex, style.CharacterProperties.Info);
			hash.Add(8, charPropsIndex);
			return hash;
		}
	}
	public static class StylesExporter {
		public static Hashtable ToHashtable(DocumentModel documentModel, WebCaches webCaches) {
			// Presets are appended after the model's own styles in each list, so every document
			// style comes before any preset. Numbering list styles get no presets. The slots are 0
			// for character, 1 for paragraph, 2 for table and 4 for numbering list styles.
			RichEditPresetStylesHelper.PopulatePresetStyles(documentModel);
			return new Hashtable { 
				{ 0, ExportHelper.ToArrayList(documentModel.CharacterStyles.Concat((System.Collections.Generic.IEnumerable<CharacterStyle>)RichEditPresetStylesHelper.PresetCharacterStyles),
						style => CharacterStyleExporter.ToHashtable(style, webCaches.CharacterFormattingExporter)) },
				{ 1, ExportHelper.ToArrayList(documentModel.ParagraphStyles.Concat((System.Collections.Generic.IEnumerable<ParagraphStyle>)RichEditPresetStylesHelper.PresetParagraphStyles), 
						style => ParagraphStyleExporter.ToHashtable(style, webCaches.CharacterFormattingExporter, webCaches.ParagraphFormattingExporter)) },
				{ 4, ExportHelper.ToArrayList(documentModel.NumberingListStyles, style => NumberingListStyleExporter.ToHashtable(style)) },
				{ 2, ExportHelper.ToArrayList(documentModel.TableStyles.Concat((System.Collections.Generic.IEnumerable<TableStyle>)RichEditPresetStylesHelper.PresetTableStyles), 
						style => TableStyleExporter.ToHashtable(style, webCaches))}
			};
		}
	}
	public static class TabPropertiesExporter {
		public static System.Collections.Generic.List<Hashtable> ToHashtableList(TabProperties from) {
			// The count comes from Info while the tabs are read through the indexer; the list is
			// pre-sized to that count.
			int count = from.Info.Count;
			System.Collections.Generic.List<Hashtable> result = new System.Collections.Generic.List<Hashtable>(count);
			for (int i = 0; i < count; i++)
				result.Add(TabInfoExporter.ToHashtable(from[i]));
			return result;
		}
	}
}
