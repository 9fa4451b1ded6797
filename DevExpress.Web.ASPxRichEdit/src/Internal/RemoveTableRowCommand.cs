/*
 * Handles a client request to delete one table row, and is allowed only when tables are enabled.
 * It finds the table and row from the request parameters, removes each cell and then the row, and
 * moves the next row's first cell to start at the removed row's first paragraph.
 */
using System;
using System.Collections;
using DevExpress.Web.ASPxRichEdit.Internal;
using DevExpress.Web.ASPxRichEdit.Export;
namespace DevExpress.Web.ASPxRichEdit.Internal {
	public class RemoveTableRowCommand : WebRichEditUpdateModelCommandBase {
		public RemoveTableRowCommand(CommandManager commandManager, Hashtable parameters) : base(commandManager, parameters) {
		}
		public override CommandType Type { get { return CommandType.RemoveTableRow; } }
		protected override bool IsEnabled() {
			return Client.DocumentCapabilitiesOptions.TablesAllowed;
		}
		protected override void PerformModifyModel() {
			DevExpress.XtraRichEdit.Model.Table table = TableExporter.GetTableByPositionInfo((Hashtable)ServerParameters[0.ToString()], PieceTable);
			int rowIndex = (int)((Hashtable)ServerParameters[2.ToString()])[0.ToString()];
			DevExpress.XtraRichEdit.Model.TableRow removableRow = table.Rows[rowIndex];
			// The next row and the removed row's first paragraph index are read before anything is
			// removed, because the row and its cells are gone afterwards.
			DevExpress.XtraRichEdit.Model.TableRow nextRow = removableRow.Next;
			DevExpress.XtraRichEdit.Model.ParagraphIndex paragraphIndex = removableRow.FirstCell.StartParagraphIndex;
			// The loop ends only once RemoveTableCell takes the cell out of the row's Cells.
			while (removableRow.Cells.Count > 0)
				TableCellExporter.RemoveTableCell(removableRow.Cells[0], PieceTable);
			table.Rows.RemoveInternal(removableRow);
			if (nextRow != null) {
				PieceTable.ChangeCellStartParagraphIndex(nextRow.FirstCell, paragraphIndex);
			}
		}
	}
}
