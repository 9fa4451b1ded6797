/*
 * Turns a section of the main piece table into a Hashtable that holds its start position, its
 * length, its page, margin and column settings, and the header and footer object indexes for each
 * header/footer type. SectionPropertiesExporter and ColumnInfoExporter also read those settings
 * back from a string-keyed table into a Section. Column widths and spaces travel as a list of
 * two-key tables, and this list is rebuilt in the same order.
 */
using System;
using System.Collections;
using DevExpress.XtraRichEdit.Model;
namespace DevExpress.Web.ASPxRichEdit.Export {
	public static class SectionExporter {
		public static Hashtable ToHashtable(Section section) {
			Hashtable hash = new Hashtable();
			// The start is the log position of the first paragraph and the end is the last
			// paragraph's EndLogPosition. For example, a start of 10 and an end of 49 give a
			// length of 40, because the end is inclusive.
			DocumentLogPosition startPos = section.DocumentModel.MainPieceTable.Paragraphs[section.FirstParagraphIndex].LogPosition;
			DocumentLogPosition endPos = section.DocumentModel.MainPieceTable.Paragraphs[section.LastParagraphIndex].EndLogPosition;
			hash.Add(0, startPos.ToInt());
			hash.Add(1, endPos - startPos + 1);
			hash.Add(2, SectionPropertiesExporter.ToHashtable(section));
			hash.Add(3, GetHeaders(section.Headers));
			hash.Add(4, GetFooters(section.Footers));
			return hash;
		}
		static Hashtable GetHeaders(SectionHeaders headers) {
			Hashtable result = new Hashtable();
			// One entry is written for every HeaderFooterType value, keyed by its int value, so
			// the client gets a fixed set of slots whether or not a header exists for each one.
			foreach(HeaderFooterType hft in Enum.GetValues(typeof(HeaderFooterType)))
				result[ (int)hft ] = headers.GetObjectIndex(hft).ToInt();
			return result;
		}
		static Hashtable GetFooters(SectionFooters footers) {
			Hashtable result = new Hashtable();
			foreach(HeaderFooterType hft in Enum.GetValues(typeof(HeaderFooterType)))
				result[(int)hft] = footers.GetObjectIndex(hft).ToInt();
			return result;
		}
	}
	public static class SectionPropertiesExporter {
		public static Hashtable ToHashtable(Section section) {
			// Keys are not in numeric order: 11, equal-width columns, sits beside the other column
			// settings. Key 6 holds the per-column list.
			return new Hashtable {
				{ 0, section.Margins.Left },
				{ 1, section.Margins.Top },
				{ 2, section.Margins.Right },
				{ 3, section.Margins.Bottom },
				{ 4, section.Columns.ColumnCount },
				{ 5, section.Columns.Space },
				{ 11, section.Columns.EqualWidthColumns },
				{ 6, ColumnInfoExporter.ToHashtable(section) },
				{ 7, section.Page.Width},
				{ 8, section.Page.Height },
				{ 9, (int)section.GeneralSettings.StartType },
				{ 10, section.Page.Landscape },
				{ 12, section.GeneralSettings.DifferentFirstPage },
				{ 13, section.Margins.HeaderOffset },
				{ 14, section.Margins.FooterOffset }
			};
		}
		/// <summary>
		/// The direct (int) and (bool) casts need boxed values of exactly those types, or the
		/// unboxing throws InvalidCastException.
		/// </summary>
		public static void FromHashtable(Hashtable source, DevExpress.XtraRichEdit.Model.Section section) {
			section.Margins.Left = (int)source[0.ToString()];
			section.Margins.Top = (int)source[1.ToString()];
			section.Margins.Right = (int)source[2.ToString()];
			section.Margins.Bottom = (int)source[3.ToString()];
			section.Columns.ColumnCount = (int)source[4.ToString()];
			section.Columns.Space = (int)source[5.ToString()];
			section.Columns.SetColumns(ColumnInfoExporter.FromHashtable((ArrayList)source[6.ToString()]));
			section.Page.Width = (int)source[7.ToString()];
			section.Page.Height = (int)source[8.ToString()];
			section.GeneralSettings.StartType = (DevExpress.XtraRichEdit.Model.SectionStartType)source[9.ToString()];
			section.Page.Landscape = (bool)source[10.ToString()];
			section.GeneralSettings.DifferentFirstPage = (bool)source[12.ToString()];
			section.Columns.EqualWidthColumns = (bool)source[11.ToString()];
			section.Margins.HeaderOffset = (int)source[13.ToString()];
			section.Margins.FooterOffset = (int)source[14.ToString()];
		}
	}
	public static class ColumnInfoExporter {
		/// <summary>
		/// Returns an ArrayList with one table per column, in collection order: width under key 0
		/// and space under key 1.
		/// </summary>
		public static ArrayList ToHashtable(Section section) {
			ArrayList result = new ArrayList();
			ColumnInfoCollection columnsCollection = section.Columns.GetColumns();
			foreach (ColumnInfo columnInfo in columnsCollection)
				result.Add(new Hashtable {
					{ 0, columnInfo.Width },
					{ 1, columnInfo.Space }
				});
			return result;
		}
		/// <summary>
		/// Builds a new collection in list order, so column i of the input becomes column i of the
		/// result.
		/// </summary>
		public static ColumnInfoCollection FromHashtable(ArrayList columnsInfo) {
			ColumnInfoCollection newColumnsInfo = new ColumnInfoCollection();
			for (int i = 0; i < columnsInfo.Count; i++) {
				Hashtable columnInfo = (Hashtable)columnsInfo[i];
				DevExpress.XtraRichEdit.Model.ColumnInfo newColumnInfo = new ColumnInfo();
				newColumnInfo.Space = (int)columnInfo[1.ToString()];
				newColumnInfo.Width = (int)columnInfo[0.ToString()];
				newColumnsInfo.Add(newColumnInfo);
			}
			return newColumnsInfo;
		}
	}
}
