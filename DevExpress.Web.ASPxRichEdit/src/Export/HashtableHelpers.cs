/*
 * Converts rich-edit model values (sizes, character formatting, style data) to and from Hashtables
 * keyed by small integers, giving each field a fixed slot. Most methods build a table for the
 * client; the FromHashtable methods read one back. FromHashtable looks keys up as strings such as
 * "0", while the exporters write integer keys, so incoming tables must use string keys. Style
 * exporters layer their data: StyleBaseExporter fills keys 0 to 5, and each style-specific
 * exporter adds its own fields from key 6 on. Character and paragraph properties are sent as
 * indexes registered with shared exporters instead of being copied into each style.
 */
using DevExpress.XtraRichEdit.Utils;
using DevExpress.XtraRichEdit.Model;
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
namespace DevExpress.Web.ASPxRichEdit.Export {
	/// <summary>
	/// Every overload puts width under key 0 and height under key 1, so the client reads a size the
	/// same way whatever numeric type it came from.
	/// </summary>
	public static class SizeExporter {
		public static Hashtable ToHashtable(Size size) {
			return new Hashtable {
				{ 0, size.Width },
				{ 1, size.Height }
			};
		}
		public static Hashtable ToHashtable(int width, int height) {
			return new Hashtable {
				{ 0, width },
				{ 1, height }
			};
		}
		public static Hashtable ToHashtable(float width, float height) {
			return new Hashtable {
				{ 0, width},
				{ 1, height }
			};
		}
	}
	public static class ExportHelper {
		public static int BoolToInt(bool val) {
			return val ? 1 : 0;
		}
		/// <summary>
		/// A value equal to Empty's or Transparent's ARGB returns that named color, because
		/// Color.FromArgb would give an unnamed color that does not compare equal to Color.Empty or
		/// Color.Transparent; an exported Empty color therefore comes back as Empty.
		/// </summary>
		public static Color GetColorFromArgb(int argb) {
			if (argb == Color.Empty.ToArgb()) return Color.Empty;
			if (argb == Color.Transparent.ToArgb()) return Color.Transparent;
			return Color.FromArgb(argb);
		}
		public delegate Hashtable ItemHandler<T>(T element);
		/// <summary>
		/// Calls the handler once per item, in enumeration order, and collects the Hashtables it
		/// returns; the list is empty when the collection is empty.
		/// </summary>
		public static ArrayList ToArrayList<T>(IEnumerable<T> collection, ItemHandler<T> handler) {
			ArrayList list = new ArrayList();
			foreach (T item in collection)
				list.Add(handler(item));
			return list;
		}
		public static ArrayList ToArrayList<T>(IVectorReadOnly<T> collection, ItemHandler<T> handler) {
			ArrayList list = new ArrayList();
			// Count is read once before the loop, and items are taken by index rather than
			// enumerated.
			int count = collection.Count;
			for (int i = 0; i < count; ++i)
				list.Add(handler(collection[i]));
			return list;
		}
		/// <summary>
		/// Decodes only these four entities; numeric references and any other entities are left as
		/// written.
		/// </summary>
		public static string RestoreTextFromRequest(string text) {
			// "&amp;" is replaced last so text like "&amp;lt;" becomes "&lt;" and is not decoded
			// twice into "<".
			return text.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"").Replace("&amp;", "&");
		}
		/// <summary>
		/// The checks run in order: header, footer, text box, main, and the first true flag wins.
		/// Any other content type throws NotImplementedException.
		/// </summary>
		public static SubDocumentInfoType GetDocumentInfoType(XtraRichEdit.Model.PieceTable pieceTable) {
			if (pieceTable.ContentType.IsHeader)
				return SubDocumentInfoType.Header;
			if (pieceTable.ContentType.IsFooter)
				return SubDocumentInfoType.Footer;
			if (pieceTable.ContentType.IsTextBox)
				return SubDocumentInfoType.TextBox;
			if (pieceTable.ContentType.IsMain)
				return SubDocumentInfoType.Main;
			throw new NotImplementedException();
		}
	}
	public static class CharacterFormattingInfoExporter {
		public static Hashtable ToHashtable(CharacterFormattingBase item, WebFontInfoCache fontInfoCache) {
			DevExpress.XtraRichEdit.Model.CharacterFormattingInfo cache = item.Info;
			DevExpress.XtraRichEdit.Model.IColorProvider colorProvider = item.DocumentModel;
			// The font name goes into the shared font cache, and only the cache index is sent;
			// FromHashtable resolves that index back to a name through GetItem.
			int fontCacheIndex = fontInfoCache.AddItem(new WebFontInfo(cache.FontName, false));
			return new Hashtable {
				{ 0, fontCacheIndex },
				{ 1, cache.DoubleFontSize / 2f },
				{ 2, ExportHelper.BoolToInt(cache.FontBold) },
				{ 3, ExportHelper.BoolToInt(cache.FontItalic) },
				{ 4, (int)cache.FontStrikeoutType },
				{ 5, (int)cache.FontUnderlineType },
				{ 6, ExportHelper.BoolToInt(cache.AllCaps) },
				{ 7, ExportHelper.BoolToInt(cache.StrikeoutWordsOnly) },
				{ 8, ExportHelper.BoolToInt(cache.UnderlineWordsOnly) },
				{ 9, XtraRichEdit.Model.ColorHelper.GetForeColor(colorProvider, cache).ToArgb() },
				{ 10, XtraRichEdit.Model.ColorHelper.GetBackColor(colorProvider, cache).ToArgb() },
				{ 11, XtraRichEdit.Model.ColorHelper.GetUnderlineColor(colorProvider, cache).ToArgb() },
				{ 12, XtraRichEdit.Model.ColorHelper.GetStrikeoutColor(colorProvider, cache).ToArgb() },
				{ 13, (int)cache.Script },
				{ 14, ExportHelper.BoolToInt(cache.Hidden) },
				{ 16, ExportHelper.BoolToInt(cache.NoProof) },
				{ 17, (int)item.UseValue }
			};
		}
		public static void FromHashtable(Hashtable source, WebFontInfoCache fontInfoCache, XtraRichEdit.Model.CharacterFormattingInfo info, XtraRichEdit.Model.IColorProvider colorProvider) {
			info.FontName = fontInfoCache.GetItem((int)source[0.ToString()]).Name;
			// The client sends the size in points and the model stores double points. For example,
			// a value of 11.5 becomes 23; the cast truncates, so 11.7 gives 23 as well.
			info.DoubleFontSize = (int)(Convert.ToDouble(source[1.ToString()]) * 2d);
			info.FontBold = Convert.ToBoolean(source[2.ToString()]);
			info.FontItalic = Convert.ToBoolean(source[3.ToString()]);
			info.FontStrikeoutType = (XtraRichEdit.Model.StrikeoutType)source[4.ToString()];
			info.FontUnderlineType = (XtraRichEdit.Model.UnderlineType)source[5.ToString()];
			info.AllCaps = Convert.ToBoolean(source[6.ToString()]);
			info.StrikeoutWordsOnly = Convert.ToBoolean(source[7.ToString()]);
			info.UnderlineWordsOnly = Convert.ToBoolean(source[8.ToString()]);
			// Colors are read as ARGB ints and passed through GetColorFromArgb, so Empty and
			// Transparent keep their named identity when they are set on the model.
			XtraRichEdit.Model.ColorHelper.SetForeColor(colorProvider, info, ExportHelper.GetColorFromArgb((int)source[9.ToString()]));
			XtraRichEdit.Model.ColorHelper.SetBackColor(colorProvider, info, ExportHelper.GetColorFromArgb((int)source[10.ToString()]));
			XtraRichEdit.Model.ColorHelper.SetUnderlineColor(colorProvider, info, ExportHelper.GetColorFromArgb((int)source[11.ToString()]));
			XtraRichEdit.Model.ColorHelper.SetStrikeoutColor(colorProvider, info, ExportHelper.GetColorFromArgb((int)source[12.ToString()]));
			info.Script = (DevExpress.Office.CharacterFormattingScript)source[13.ToString()];
			info.Hidden = Convert.ToBoolean(source[14.ToString()]);
			info.NoProof = Convert.ToBoolean(source[16.ToString()]);
		}
	}
	public static class NumberingListStyleExporter {
		public static Hashtable ToHashtable(NumberingListStyle style) {
			Hashtable result = StyleBaseExporter.ToHashtable(style);
			// Key 6 is true only when this style is the model's default numbering list style; key
			// 7 holds the list index as an int.
			result.Add(6, style.DocumentModel.NumberingListStyles.DefaultItem == style);
			result.Add(7, ((DevExpress.Utils.IConvertToInt<NumberingListIndex>)style.NumberingListIndex).ToInt());
			return result;
		}
	}
	public static class ParagraphStyleExporter {
		public static Hashtable ToHashtable(ParagraphStyle style, CharacterFormattingExporter charPropsExporter, ParagraphFormattingExporter parPropsExporter) {
			Hashtable hash = StyleBaseExporter.ToHashtable(style);
			hash.Add(6, style.DocumentModel.ParagraphStyles.DefaultItem == style);
			// Each properties object is registered with its exporter under its own Index, and the
			// hashtable stores only that index. The client has to resolve it through the
			// registered formatting.
			int charPropsIndex = style.CharacterProperties.Index;
			charPropsExporter.RegisterItem(charPropsIndex, style.CharacterProperties.Info);
			hash.Add(7, charPropsIndex);
			int parPropsIndex = style.ParagraphProperties.Index;
			parPropsExporter.RegisterItem(parPropsIndex, style.ParagraphProperties.Info);
			hash.Add(8, parPropsIndex);
			// Keys 9 and 10 are added only when a linked or next style exists, so the client must
			// treat both as optional.
			if (style.HasLinkedStyle)
				hash.Add(9, style.LinkedStyle.StyleName);
			if (style.NextParagraphStyle != null)
				hash.Add(10, style.NextParagraphStyle.StyleName);
			hash.Add(11, style.AutoUpdate);
			hash.Add(12, TabPropertiesExporter.ToHashtableList(style.Tabs));
			hash.Add(13, style.GetOwnNumberingListIndex().ToInt());
			hash.Add(14, style.GetOwnListLevelIndex());
			return hash;
		}
	}
	public static class StyleBaseExporter {
		public static Hashtable ToHashtable<Style>(Style style) where Style : StyleBase<Style> {
			Hashtable result = new Hashtable();
			result.Add(0, style.StyleName);
			result.Add(1, style.Deleted);
			result.Add(2, style.Hidden);
			// Key 3 is left out when the style has no parent, not stored as null.
			if (style.Parent != null)
				result.Add(3, style.Parent.StyleName);
			result.Add(4, style.Semihidden);
			result.Add(5, style.LocalizedStyleName);
			return result;
		}
	}
}
