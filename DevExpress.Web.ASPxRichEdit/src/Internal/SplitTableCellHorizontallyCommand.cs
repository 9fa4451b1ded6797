/*
 * Splits one table cell into two along its paragraphs, allowed only when tables are enabled. It
 * finds the row and cell from nested request parameters and narrows the existing cell by one
 * paragraph at one end. It then creates a new cell over that one-position range and applies the
 * formatting the client sent for it.
 */
using System;
using System.Collections;
using DevExpress.Web.ASPxRichEdit.Export;
using DevExpress.XtraRichEdit.Model;
namespace DevExpress.Web.ASPxRichEdit.Internal {
	public class SplitTableCellHorizontallyCommand : WebRichEditUpdateModelCommandBase {
		public SplitTableCellHorizontallyCommand(CommandManager commandManager, Hashtable parameters) : base(commandManager, parameters) { }
		public override CommandType Type { get { return CommandType.SplitTableCellHorizontally; } }
		protected override bool IsEnabled() {
			return Client.DocumentCapabilitiesOptions.TablesAllowed;
		}
		protected override void PerformModifyModel() {
			Hashtable positionData = (Hashtable)ServerParameters[0.ToString()];
			Table table = TableExporter.GetTableByPositionInfo(positionData, PieceTable);
			Hashtable cellPositionData = (Hashtable)ServerParameters[2.ToString()];
			int rowIndex = (int)cellPositionData[0.ToString()];
			TableRow tableRow = table.Rows[rowIndex];
			Hashtable newCellData = (Hashtable)cellPositionData[1.ToString()];
			int index = (int)newCellData[2.ToString()];
			TableCell tableCell = tableRow.Cells[index];
			bool createBefore = (bool)newCellData[4.ToString()];
			int cellStartLogPosition = PieceTable.Paragraphs[tableCell.StartParagraphIndex].LogPosition.ToInt();
			// Adding one gives the position just past the cell's last paragraph. For example, a
			// cell from 20 to an EndLogPosition of 34 gives a start of 20 and an end of 35.
			int cellEndLogPosition = PieceTable.Paragraphs[tableCell.EndParagraphIndex].EndLogPosition.ToInt() + 1;
			TableCell newTableCell;
			// When the flag is true, the cell loses its last paragraph and the new cell is placed
			// at index + 1 over the range from 34 to 35. Otherwise the cell loses its first
			// paragraph and the new cell takes its index over the range from 20 to 21.
			if (createBefore) {
				PieceTable.ChangeCellEndParagraphIndex(tableCell, tableCell.EndParagraphIndex - 1);
				newTableCell = TableCellExporter.CreateTableCell(tableRow, index + 1, cellEndLogPosition - 1, cellEndLogPosition, false, PieceTable);
			} else {
				PieceTable.ChangeCellStartParagraphIndex(tableCell, tableCell.StartParagraphIndex + 1);
				newTableCell = TableCellExporter.CreateTableCell(tableRow, index, cellStartLogPosition, cellStartLogPosition + 1, true, PieceTable);
			}
			TableCellExporter.ApplyTableCellFormatting(newTableCell, (Hashtable)newCellData[3.ToString()]);
		}
	}
}
