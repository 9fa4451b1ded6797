/*
 * Moves a table's start in response to a client request, allowed only when tables are enabled.
 * Parameter "1" is a document log position. The paragraph that contains it becomes the start
 * paragraph of the table's first cell, through PieceTable.FindParagraphIndex.
 */
using System;
using System.Collections;
using DevExpress.Web.ASPxRichEdit.Internal;
using DevExpress.Web.ASPxRichEdit.Export;
namespace DevExpress.Web.ASPxRichEdit.Internal {
	public class ShiftTableStartPositionCommand : WebRichEditUpdateModelCommandBase {
		public ShiftTableStartPositionCommand(CommandManager commandManager, Hashtable parameters) : base(commandManager, parameters) {
		}
		public override CommandType Type { get { return CommandType.ShiftTableStartPosition; } }
		protected override bool IsEnabled() {
			return Client.DocumentCapabilitiesOptions.TablesAllowed;
		}
		protected override void PerformModifyModel() {
			DevExpress.XtraRichEdit.Model.Table table = TableExporter.GetTableByPositionInfo((Hashtable)ServerParameters[0.ToString()], PieceTable); ;
			DevExpress.XtraRichEdit.Model.TableCell firstCell = table.FirstRow.FirstCell;
			DevExpress.XtraRichEdit.Model.DocumentLogPosition position = new DevExpress.XtraRichEdit.Model.DocumentLogPosition((int)ServerParameters[1.ToString()]);
			DevExpress.XtraRichEdit.Model.ParagraphIndex firstCellStartParagraphIndex = firstCell.StartParagraphIndex;
			PieceTable.ChangeCellStartParagraphIndex(firstCell, PieceTable.FindParagraphIndex(position));
		}
	}
}
