/*
 * Server-side commands that apply edits from the rich edit client to the document model. They
 * build abstract and concrete numbering lists from nested hashtables, apply character styles,
 * paragraph styles and numbering to a position and length, and switch character formatting mask
 * bits. Each command reads its input from ServerParameters, keyed by numeric strings, or from an
 * IntervalCommandState, and then changes DocumentModel or PieceTable. Each IsValidOperation
 * override checks the client's document capabilities. A numbering list refers to an abstract list
 * by index, and paragraphs refer to a numbering list by index.
 */
namespace DevExpress.Web.ASPxRichEdit.Internal {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using DevExpress.Web;
	using DevExpress.XtraRichEdit;
	using DevExpress.XtraRichEdit.Export;
	using DevExpress.XtraRichEdit.Import;
	using DevExpress.XtraRichEdit.Model;
	using DevExpress.Web.ASPxRichEdit.Export;

	/// <summary>
	/// Builds an AbstractNumberingList from ServerParameters and appends it to
	/// DocumentModel.AbstractNumberingLists. Key "0" is its id, "1" its Deleted flag and "2" an
	/// ArrayList of level hashtables.
	/// </summary>
	public class AddAbstractNumberingListCommand : WebRichEditUpdateModelCommandBase {
		public AddAbstractNumberingListCommand(CommandManager commandManager, System.Collections.Hashtable parameters)
			: base(commandManager, parameters) {
		}
		public override CommandType Type { get { return CommandType.AddAbstractNumberingList; } }
		protected override bool IsEnabled() {
			return true;
		}
		protected override void PerformModifyModel() {
			AbstractNumberingList abstractList = new AbstractNumberingList(DocumentModel);
			// The (int) and (bool) casts unbox directly, so each parameter must arrive as a boxed
			// int or bool. A boxed long or double here throws InvalidCastException.
			abstractList.SetId((int)ServerParameters["0"]);
			abstractList.Deleted = (bool)ServerParameters["1"];
			System.Collections.ArrayList levels = (System.Collections.ArrayList)ServerParameters["2"];
			// The array position becomes the level index: the first hashtable defines level 0, the
			// second level 1, and so on. An empty array adds the list without setting any level.
			for(int i = 0; i < levels.Count; i++) {
				System.Collections.Hashtable currentLevel = (System.Collections.Hashtable)levels[i];
				ListLevel level = new ListLevel(DocumentModel);
				// Keys "3", "4" and "5" hold the paragraph, list-level and character properties,
				// and each is copied onto the new level by its exporter helper.
				System.Collections.Hashtable pph = (System.Collections.Hashtable)currentLevel["3"];
				System.Collections.Hashtable lsph = (System.Collections.Hashtable)currentLevel["4"];
				System.Collections.Hashtable chph = (System.Collections.Hashtable)currentLevel["5"];
				CharacterFormattingExporter.ApplyHashtableToCharacterProperties(level.CharacterProperties, chph, WorkSession.FontInfoCache, DocumentModel);
				ListLevelPropertiesExporter.FromHashtable(lsph, level.ListLevelProperties);
				ParagraphFormattingExporter.ApplyHashtableToParagraphProperties(level.ParagraphProperties, pph);
				abstractList.SetLevel(i, level);
			}
			// The list is added only after every level is set, so a cast failure inside any level
			// leaves DocumentModel.AbstractNumberingLists unchanged.
			DocumentModel.AbstractNumberingLists.Add(abstractList);
		}
		/// <summary>
		/// Returns false only when bulleted, multilevel and simple numbering are all disabled for
		/// the client; any one of them is enough.
		/// </summary>
		protected override bool IsValidOperation() {
			return Manager.Client.DocumentCapabilitiesOptions.Numbering.BulletedAllowed ||
					Manager.Client.DocumentCapabilitiesOptions.Numbering.MultiLevelAllowed ||
					Manager.Client.DocumentCapabilitiesOptions.Numbering.SimpleAllowed;
		}
	}
	/// <summary>
	/// Creates a NumberingList bound to the abstract list whose index is in key "8", takes its id
	/// from "0" and its level entries from the ArrayList in "2", then appends it to
	/// DocumentModel.NumberingLists.
	/// </summary>
	public class AddNumberingListCommand : WebRichEditUpdateModelCommandBase {
		public AddNumberingListCommand(CommandManager commandManager, System.Collections.Hashtable parameters)
			: base(commandManager, parameters) {
		}
		public override CommandType Type { get { return CommandType.AddNumberingList; } }
		protected override bool IsEnabled() {
			return true;
		}
		protected override void PerformModifyModel() {
			NumberingList list = new NumberingList(DocumentModel, new AbstractNumberingListIndex((int)ServerParameters["8"]));
			list.SetId((int)ServerParameters["0"]);
			System.Collections.ArrayList levels = (System.Collections.ArrayList)ServerParameters["2"];
			for(int i = 0; i < levels.Count; i++) {
				System.Collections.Hashtable currentLevel = (System.Collections.Hashtable)levels[i];
				// A non-null key "0" marks a level that carries its own formatting. Otherwise a
				// NumberingListReferenceLevel for this list and index i is created, holding only
				// the start-number settings.
				if(currentLevel["0"] != null) {
					OverrideListLevel level = new OverrideListLevel(DocumentModel);
					System.Collections.Hashtable pph = (System.Collections.Hashtable)currentLevel["3"];
					System.Collections.Hashtable lsph = (System.Collections.Hashtable)currentLevel["4"];
					// As in the abstract list, character properties come from key "5", not from
					// the key that selects this branch.
					System.Collections.Hashtable chph = (System.Collections.Hashtable)currentLevel["5"];
					CharacterFormattingExporter.ApplyHashtableToCharacterProperties(level.CharacterProperties, chph, WorkSession.FontInfoCache, DocumentModel);
					ListLevelPropertiesExporter.FromHashtable(lsph, level.ListLevelProperties);
					ParagraphFormattingExporter.ApplyHashtableToParagraphProperties(level.ParagraphProperties, pph);
					list.SetLevel(i, level);
				} else {
					NumberingListReferenceLevel referenceLevel = new NumberingListReferenceLevel(list, i);
					// Key "6" is the override-start flag and "7" the start value. For example,
					// true and 5 turn overriding on with NewStart 5.
					referenceLevel.SetOverrideStart((bool)currentLevel["6"]);
					referenceLevel.NewStart = (int)currentLevel["7"];
					list.SetLevel(i, referenceLevel);
				}
			}
			DocumentModel.NumberingLists.Add(list);
		}
	}
	/// <summary>
	/// Applies a named character style to an interval, taking the style from the document or, when
	/// it is absent there, from the preset character styles.
	/// </summary>
	public class ApplyCharacterStyleCommand : WebRichEditStateBasedCommand<IntervalCommandState> {
		public ApplyCharacterStyleCommand(CommandManager commandManager, System.Collections.Hashtable parameters)
			: base(commandManager, parameters) {
		}
		public override CommandType Type { get { return CommandType.ApplyCharacterStyle; } }
		protected override bool IsEnabled() {
			return true;
		}
		protected override void PerformModifyModelCore(IntervalCommandState stateObject) {
			// A zero-length interval leaves the document untouched, and so does a negative one;
			// the style is applied only to a non-empty range.
			if(stateObject.Length > 0) {
				string styleName = (string)stateObject.Value;
				int styleIndex = DocumentModel.CharacterStyles.GetStyleIndexByName(styleName);
				// A negative index means the name is not in the document. The preset list is
				// searched by exact, case-sensitive name, and a match is added so the index refers
				// to DocumentModel.CharacterStyles.
				if(styleIndex < 0 && RichEditPresetStylesHelper.PresetCharacterStyles != null) {
					CharacterStyle newStyle = RichEditPresetStylesHelper.PresetCharacterStyles.FirstOrDefault(s => s.StyleName == styleName);
					if(newStyle != null) {
						styleIndex = DocumentModel.CharacterStyles.Add(newStyle);
						// A preset that has a linked style also brings that linked style into the
						// paragraph style collection.
						if(newStyle.HasLinkedStyle)
							DocumentModel.ParagraphStyles.Add(newStyle.LinkedStyle);
					}
				}
				PieceTable.ApplyCharacterStyle(stateObject.Position, stateObject.Length, styleIndex, false);
			}
		}
		protected override bool IsValidOperation() {
			return Manager.Client.DocumentCapabilitiesOptions.CharacterStyleAllowed;
		}
	}
	/// <summary>
	/// Assigns a numbering list index and level index to every paragraph the interval touches.
	/// stateObject.Value is an ArrayList whose item 0 is the numbering list index and item 1 the
	/// level index.
	/// </summary>
	public class ApplyNumberingListCommand : WebRichEditStateBasedCommand<IntervalCommandState> {
		public ApplyNumberingListCommand(CommandManager commandManager, System.Collections.Hashtable parameters)
			: base(commandManager, parameters) {
		}
		public override CommandType Type { get { return CommandType.ApplyNumberingList; } }
		protected override bool IsEnabled() {
			return true;
		}
		protected override void PerformModifyModelCore(IntervalCommandState stateObject) {
			System.Collections.ArrayList list = (System.Collections.ArrayList)stateObject.Value;
			// Convert.ToInt32 accepts any convertible boxed number here, unlike the direct (int)
			// unboxing used by the add-list commands.
			NumberingListIndex numberingListIndex = new NumberingListIndex(Convert.ToInt32(list[0]));
			int listLevelIndex = Convert.ToInt32(list[1]);
			ParagraphIndex current = PieceTable.FindParagraphIndex(stateObject.Position);
			DocumentLogPosition end = stateObject.Position + stateObject.Length;
			// Starts at the paragraph containing Position and stops after the first paragraph that
			// ends at or beyond Position plus Length. With Position 10 and Length 15 (end 25) over
			// paragraphs [0,12), [12,20) and [20,30), all three are updated. A zero length updates
			// only the starting paragraph.
			while(true) {
				Paragraph p = PieceTable.Paragraphs[current];
				p.SetNumberingListIndex(numberingListIndex);
				p.SetListLevelIndex(listLevelIndex);
				if(p.LogPosition + p.Length >= end) break;
				current++;
			}
		}
		protected override bool IsValidOperation() {
			return Manager.Client.DocumentCapabilitiesOptions.Numbering.BulletedAllowed ||
					Manager.Client.DocumentCapabilitiesOptions.Numbering.MultiLevelAllowed ||
					Manager.Client.DocumentCapabilitiesOptions.Numbering.SimpleAllowed;
		}
	}
	/// <summary>
	/// Sets ParagraphStyleIndex on each paragraph the interval spans. If the name is not yet in the
	/// document, a matching preset paragraph style is added first.
	/// </summary>
	public class ApplyParagraphStyleCommand : WebRichEditStateBasedCommand<IntervalCommandState> {
		public ApplyParagraphStyleCommand(CommandManager commandManager, System.Collections.Hashtable parameters)
			: base(commandManager, parameters) {
		}
		public override CommandType Type { get { return CommandType.ApplyParagraphStyle; } }
		protected override bool IsEnabled() {
			return true;
		}
		protected override void PerformModifyModelCore(IntervalCommandState stateObject) {
			int styleIndex;
			{
				string styleName = (string)stateObject.Value;
				styleIndex = DocumentModel.ParagraphStyles.GetStyleIndexByName(styleName);
				if(styleIndex < 0 && RichEditPresetStylesHelper.PresetParagraphStyles != null) {
					ParagraphStyle newStyle = RichEditPresetStylesHelper.PresetParagraphStyles.FirstOrDefault(s => s.StyleName == styleName);
					if(newStyle != null) {
						styleIndex = DocumentModel.ParagraphStyles.Add(newStyle);
						// This mirrors the character style command: the preset's linked style is
						// added to the character style collection.
						if(newStyle.HasLinkedStyle)
							DocumentModel.CharacterStyles.Add(newStyle.LinkedStyle as CharacterStyle);
					}
				}
			}
			// FindRunInfo maps the position and length to a start and end paragraph. The loop
			// includes both ends, so a range inside one paragraph still restyles that paragraph.
			RunInfo info = PieceTable.FindRunInfo(stateObject.Position, stateObject.Length);
			for(ParagraphIndex i = info.Start.ParagraphIndex; i <= info.End.ParagraphIndex; i++) {
				PieceTable.Paragraphs[i].ParagraphStyleIndex = styleIndex;
			}
		}
		protected override bool IsValidOperation() {
			return Manager.Client.DocumentCapabilitiesOptions.ParagraphStyleAllowed;
		}
	}
	/// <summary>
	/// Casts stateObject.Value to CharacterFormattingOptions.Mask and passes it to
	/// ApplyCharacterFormatting over the interval through a
	/// RunCharacterPropertiesUseValueBaseModifier.
	/// </summary>
	public class ChangeCharacterFormattingUseValueCommand : WebRichEditStateBasedCommand<IntervalCommandState> {
		public ChangeCharacterFormattingUseValueCommand(CommandManager commandManager, System.Collections.Hashtable parameters)
			: base(commandManager, parameters) {
		}
		public override CommandType Type { get { return CommandType.ChangeCharacterPropertiesUseValue; } }
		protected override bool IsEnabled() {
			return true;
		}
		protected override void PerformModifyModelCore(IntervalCommandState stateObject) {
			RunPropertyModifierBase modifier = new RunCharacterPropertiesUseValueBaseModifier((CharacterFormattingOptions.Mask)stateObject.Value);
			PieceTable.ApplyCharacterFormatting(stateObject.Position, stateObject.Length, modifier);
		}
		protected override bool IsValidOperation() {
			return Manager.Client.DocumentCapabilitiesOptions.CharacterFormattingAllowed;
		}
	}
	/// <summary>
	/// Base for modifiers driven by an IntervalWithUseCommandState. Modify unpacks the position,
	/// length, value and UseValue flag and passes them to ModifyCore, which subclasses implement
	/// against PieceTable.
	/// </summary>
	public abstract class IntervalWithUseModelModifier : IModelModifier<IntervalWithUseCommandState> {
		public IntervalWithUseModelModifier(PieceTable pieceTable) {
			PieceTable = pieceTable;
		}
		protected PieceTable PieceTable { get; private set; }
		protected abstract void ModifyCore(DocumentLogPosition position, int length, object value, bool useValue);
		public void Modify(IntervalWithUseCommandState stateObject) {
			ModifyCore(stateObject.Position, stateObject.Length, stateObject.Value, stateObject.UseValue);
		}
	}
	/// <summary>
	/// Use-value modifier whose flag decides whether the bits in NewValue are added to or removed
	/// from each existing mask.
	/// </summary>
	class RunCharacterPropertiesUseValueModifier : RunCharacterPropertiesUseValueBaseModifier {
		bool useValue;
		public RunCharacterPropertiesUseValueModifier(CharacterFormattingOptions.Mask mask, bool useValue)
			: base(mask) {
			this.useValue = useValue;
		}
		protected override CharacterFormattingOptions.Mask GetNewMask(CharacterFormattingOptions.Mask oldMask) {
			// With oldMask 0110 and NewValue 0011 in binary, useValue true gives 0111 and false
			// gives 0100; bits outside NewValue keep their old state.
			return useValue ? oldMask | NewValue : oldMask & (CharacterFormattingOptions.Mask)~NewValue;
		}
	}
	/// <summary>
	/// Named dictionary type that maps each JSONInlineObjectProperty to the piece table modifier
	/// that handles it.
	/// </summary>
	public class JSONInlineObjectModifiersTable : Dictionary<JSONInlineObjectProperty, JSONPieceTableModifier<IntervalCommandState>> { }
}
