/*
 * Keeps the association step of the issue import wizard in step with the user's edits. Each
 * association pairs a source with a destination: the source is an issue field, a macro or literal
 * text, and the destination is a test case field kind, an attribute or a quick style field. Adding
 * an association takes its issue field out of the source field list and takes its destination out
 * of its pick list, and removing it puts them back, so those lists show only what is still free.
 * Four option check boxes mirror the selected associations and write changes back to them. A
 * shared flag keeps the two copying directions from triggering each other.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using BugTrackerApi.Common.Params;
using DevExpress.Utils.Layout;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraWizard;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomCheckEdit;
using ExtendedControlsLibrary.Skinning.CustomComboBoxEdit;
using ExtendedControlsLibrary.Skinning.CustomDropDownButton;
using ExtendedControlsLibrary.Skinning.CustomGroup;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Skinning.CustomMemoEdit;
using ExtendedControlsLibrary.Skinning.CustomPanel;
using ExtendedControlsLibrary.Skinning.CustomTabControl;
using ExtendedControlsLibrary.Skinning.CustomTextEdit;
using ExtendedControlsLibrary.Skinning.CustomWizard;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Helper.ExtendedTree;
using SybeNix.Runtime;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;

namespace SybeNix.Main.TestUnitsAndCases.ExportImport.BugTracker
{
	public partial class ImportIssuesAsTestCasesFromBugTrackerWizardForm : ExtendedFormBase
	{
		TestUnit _parentTestUnit;
		Exception _exception;
		BugTrackerImportIntoTestCasesResult _importerResult;
		bool _everRefilledBindingsLists;
		/// <summary>
		/// Set while fillAssociationOptionsFromList copies values into the option check boxes, so
		/// their CheckedChanged handlers return at once instead of writing those same values back
		/// into the selected associations.
		/// </summary>
		bool _isInsideFillAssociationOptionsFromList;
		bool _isInsideRefillBindingListSources;
		CapabilitiesResult _capabilities;
		bool _isDuringFill;
		bool _bugImportMetricsQueued;
		bool _hasInitializedProjectSelection;
		bool _hasInitializedQuerySelection;

		private IContainer components;
		private NoHeaderWizardControl wizardControl;
		private WelcomeWizardPage welcomeWizardPage;
		private WizardPage errorOccurredWizardPage;
		private CompletionWizardPage successWizardPage;
		private MySimpleButton buttonConfigureBugTracker;
		private MyMemoEdit serverInfoTextBox;
		private MyLabelControl labelControl14;
		private WizardPage progressWizardPage;
		private MarqueeProgressBarControl progressBarMarquee;
		private MyLabelControl statusLabel;
		private MyDropDownButton optionsButton;
		private PopupMenu optionsPopupMenu;
		private BarButtonItem detailedErrorsButton;
		private BarManager barManager;
		private BarDockControl barDockControlTop;
		private BarDockControl barDockControlBottom;
		private BarDockControl barDockControlLeft;
		private BarDockControl barDockControlRight;
		private MyMemoEdit errorTextMemoEdit;
		private BackgroundWorker progressBackgroundWorker;
		private WizardPage projectWizardPage;
		private MyComboBoxEdit projectComboBox;
		private MyLabelControl labelControl13;
		private WizardPage fieldAssociationsWizardPage;
		private WizardPage selectIssuesWizardPage;
		private MyLabelControl labelControl15;
		private ExtendedTreeListControl issuesTreeView;
		private TreeListColumn treeListColumnID;
		private TreeListColumn treeListColumnType;
		private TreeListColumn treeListColumnTitle;
		private TreeListColumn treeListColumnState;
		private MySimpleButton buttonInvertSelection;
		private MySimpleButton buttonSelectNone;
		private MySimpleButton buttonSelectAll;
		private TableLayoutPanel tableLayoutPanel1;
		private TableLayoutPanel tableLayoutPanel2;
		private MyGroupControl groupControl1;
		private ExtendedTreeListControl associationsTreeView;
		private TreeListColumn treeListColumnSource;
		private TreeListColumn treeListColumnDestination;
		private MyGroupControl groupControl2;
		private MyPanelControl associationOptionsPanel;
		private MyCheckEdit associationsFormatHtmlMultiLineCheckBox;
		private MyCheckEdit associationsTrimWhiteSpacesCheckBox;
		private TableLayoutPanel tableLayoutPanel3;
		private MyXtraTabControl sourceTabControl;
		private MyXtraTabPage sourceFieldsTabPage;
		private ExtendedTreeListControl sourceFieldsTreeView;
		private TreeListColumn treeListColumn5;
		private MyXtraTabPage sourceMacrosTabPage;
		private ExtendedTreeListControl sourceMacrosTreeView;
		private TreeListColumn treeListColumn6;
		private MyXtraTabPage sourceTextTabPage;
		private MyMemoEdit sourceTextTextEdit;
		private MyXtraTabControl destinationTabControl;
		private MyXtraTabPage destinationFieldsTabPage;
		private ExtendedTreeListControl destinationFieldsTreeView;
		private TreeListColumn treeListColumn4;
		private MyXtraTabPage destinationAttributesTabPage;
		private MyComboBoxEdit attributeTypeComboBox;
		private MyComboBoxEdit attributeNameComboBox;
		private MyLabelControl labelControl12;
		private MyLabelControl labelControl11;
		private MyPanelControl panelControl1;
		private MySimpleButton buttonSetStandardAssociations;
		private MySimpleButton buttonRemove;
		private MySimpleButton buttonConnect;
		private MyPanelControl panelControl2;
		private MyLabelControl labelSuccessCount;
		private PictureBox pictureBox1;
		private MyXtraTabPage destinationQuickRowsTabPage;
		private MyComboBoxEdit quickGroupFieldComboBox;
		private MyLabelControl myLabelControl8;
		private ExtendedTreeListControl quickStyleFieldTreeListControl;
		private TreeListColumn treeListColumn1;
		private MyCheckEdit htmlEncodeTextCheckBox;
		private MyCheckEdit detectUrlsCheckBox;
		private WizardPage destinationWizardPage;
		private MyTextEdit testCasesNameSuffixTextBox;
		private MyTextEdit testCasesNamePrefixTextBox;
		private MyTextEdit parentTestSuitTextBox;
		private MyLabelControl labelControl9;
		private MyLabelControl labelControl8;
		private MyLabelControl labelControl7;
		private MyLabelControl labelControl5;
		private MySimpleButton buttonIssueDetails;
		private MyCheckEdit importAttachmentsCheckEdit;
		private WizardPage queryWizardPage;
		private MyComboBoxEdit filterKindTypeComboBox;
		private HistoryComboBox filterKindManualQueryComboBox;
		private MyCheckEdit filterKindTitleCheckEdit;
		private MyCheckEdit filterKindIDsCheckEdit;
		private MyCheckEdit filterKindManualQueryCheckEdit;
		private MyLabelControl labelControl2;
		private MyLabelControl labelControl3;
		private HistoryComboBox filterKindTitleTextEdit;
		private HistoryComboBox filterKindStoredQueryComboBox;
		private MyCheckEdit filterKindStoredQueryCheckEdit;
		private HistoryComboBox filterKindIDsTextEdit;
		private TablePanel bugImportIssuesTablePanel;

		/// <summary>
		/// Writes the current option check boxes into every selected association. An indeterminate
		/// box is skipped, so the differing per-row values it stands for are kept.
		/// </summary>
		private void fillAssociationOptionsToList()
		{
			foreach (TreeListNode item in associationsTreeView.Selection)
			{
				// Each association row carries its information object as the node Tag, set when
				// addAssociationToAssociationsTreeList appended it.
				var assocInfo = (BugTrackerImportIntoTestCasesAssociationInformation)item.Tag;
				if (associationsTrimWhiteSpacesCheckBox.CheckState != CheckState.Indeterminate)
					assocInfo.WantTrim = associationsTrimWhiteSpacesCheckBox.Checked;
				if (associationsFormatHtmlMultiLineCheckBox.CheckState != CheckState.Indeterminate)
					assocInfo.WantConvertLineBreaksToHtml = associationsFormatHtmlMultiLineCheckBox.Checked;
				if (detectUrlsCheckBox.CheckState != CheckState.Indeterminate)
					assocInfo.WantDetectUrls = detectUrlsCheckBox.Checked;
				if (htmlEncodeTextCheckBox.CheckState != CheckState.Indeterminate)
					assocInfo.WantHtmlEncode = htmlEncodeTextCheckBox.Checked;
			}
		}

		/// <summary>
		/// Loads the option check boxes from the selected associations. The first selected row sets
		/// every box, and any later row that disagrees turns that box indeterminate, which
		/// fillAssociationOptionsToList then leaves alone. With no selection only the trim and
		/// line-break boxes are cleared, and the URL and HTML-encode boxes keep their last state.
		/// </summary>
		private void fillAssociationOptionsFromList()
		{
			// Raised before any box is touched and lowered in the finally block, so an exception
			// during the copy cannot leave the option handlers muted for good.
			_isInsideFillAssociationOptionsFromList = true;
			try
			{
				if (associationsTreeView.Selection.Count <= 0)
				{
					this.associationsTrimWhiteSpacesCheckBox.Checked = false;
					this.associationsFormatHtmlMultiLineCheckBox.Checked = false;
				}
				else
				{
					if (associationsTreeView.Selection.Count >= 1)
					{
						var info = (BugTrackerImportIntoTestCasesAssociationInformation)associationsTreeView.Selection[0].Tag;
						this.associationsTrimWhiteSpacesCheckBox.Checked = info.WantTrim;
						this.associationsFormatHtmlMultiLineCheckBox.Checked = info.WantConvertLineBreaksToHtml;
						detectUrlsCheckBox.Checked = info.WantDetectUrls;
						htmlEncodeTextCheckBox.Checked = info.WantHtmlEncode;
						if (associationsTreeView.Selection.Count > 1)
						{
							// Example: three selected rows with WantTrim true, true and false
							// leave the trim box checked after rows one and two, and row three
							// turns it indeterminate.
							for (int i = 1; i < associationsTreeView.Selection.Count; i++)
							{
								info = (BugTrackerImportIntoTestCasesAssociationInformation)associationsTreeView.Selection[i].Tag;
								// Once a box is indeterminate it is not compared again, because a
								// mixed selection cannot become uniform by checking more rows.
								if ((associationsTrimWhiteSpacesCheckBox.CheckState != CheckState.Indeterminate) &&
								    (associationsTrimWhiteSpacesCheckBox.Checked != info.WantTrim))
								{
									associationsTrimWhiteSpacesCheckBox.CheckState = CheckState.Indeterminate;
								}
								if ((associationsFormatHtmlMultiLineCheckBox.CheckState != CheckState.Indeterminate) &&
								    (associationsFormatHtmlMultiLineCheckBox.Checked != info.WantConvertLineBreaksToHtml))
								{
									associationsFormatHtmlMultiLineCheckBox.CheckState = CheckState.Indeterminate;
								}
								if ((detectUrlsCheckBox.CheckState != CheckState.Indeterminate) &&
								    (detectUrlsCheckBox.Checked != info.WantDetectUrls))
								{
									detectUrlsCheckBox.CheckState = CheckState.Indeterminate;
								}
								if ((htmlEncodeTextCheckBox.CheckState != CheckState.Indeterminate) &&
								    (htmlEncodeTextCheckBox.Checked != info.WantHtmlEncode))
								{
									htmlEncodeTextCheckBox.CheckState = CheckState.Indeterminate;
								}
							}
						}
					}
				}
			}
			finally
			{
				_isInsideFillAssociationOptionsFromList = false;
			}
		}

		/// <summary>
		/// The four option handlers share one pattern: they ignore changes made by
		/// fillAssociationOptionsFromList, refresh the UI, and then push the new box states into
		/// every selected association.
		/// </summary>
		private void associationsTrimWhiteSpacesCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (_isInsideFillAssociationOptionsFromList)
			{
				return;
			}
			UpdateUI();
			fillAssociationOptionsToList();
		}

		private void associationsFormatHtmlMultiLineCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (_isInsideFillAssociationOptionsFromList)
			{
				return;
			}
			UpdateUI();
			fillAssociationOptionsToList();
		}

		private void detectUrlsCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (_isInsideFillAssociationOptionsFromList)
			{
				return;
			}
			UpdateUI();
			fillAssociationOptionsToList();
		}

		private void htmlEncodeTextCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (_isInsideFillAssociationOptionsFromList)
			{
				return;
			}
			UpdateUI();
			fillAssociationOptionsToList();
		}

		/// <summary>
		/// Returns the association unchanged when its source can still be used, or null when a
		/// field source is no longer in the source field list. Macro and text sources pass without
		/// a check, and any other source type throws. canAddAssociationToAssociationsTreeList
		/// returns false for null.
		/// </summary>
		private BugTrackerImportIntoTestCasesAssociationInformation checkAssociationValid(BugTrackerImportIntoTestCasesAssociationInformation information)
		{
			switch (information.SourceFieldType)
			{
				case BugTrackerImportIntoTestCasesSourceFieldType.Macro:
					return information;
				case BugTrackerImportIntoTestCasesSourceFieldType.Field:
					foreach (TreeListNode node in sourceFieldsTreeView.Nodes)
					{
						// Field names are matched against the first column of the source list,
						// ignoring case, so "Title" and "title" count as the same field.
						if (String.Compare(node.GetValue(0) as string, information.SourceFieldName, StringComparison.OrdinalIgnoreCase) == 0)
						{
							return information;
						}
					}
					return null;
				case BugTrackerImportIntoTestCasesSourceFieldType.Text:
					return information;
				default:
					// non possible
					throw new Exception();
			}
		}

		/// <summary>
		/// Walks only the top-level association rows and counts those whose destination is a quick
		/// style field.
		/// </summary>
		private int countQuickAssociations()
		{
			int r = 0;
			foreach (TreeListNode node in this.associationsTreeView.Nodes)
			{
				var information = (BugTrackerImportIntoTestCasesAssociationInformation)node.Tag;
				if (information.DestinationFieldType == BugTrackerImportIntoTestCasesDestinationFieldType.Quick)
				{
					r++;
				}
			}
			return r;
		}

		/// <summary>
		/// Appends an association if canAddAssociationToAssociationsTreeList allows it, then
		/// removes the destination and issue field it used from their pick lists so they cannot be
		/// picked twice. Rejected associations are dropped without notice.
		/// </summary>
		private void addAssociationToAssociationsTreeList(BugTrackerImportIntoTestCasesAssociationInformation information)
		{
			if (!canAddAssociationToAssociationsTreeList(information))
			{
				return;
			}
			string renderDestinationText;
			switch (information.DestinationFieldType)
			{
				case BugTrackerImportIntoTestCasesDestinationFieldType.Attribute:
					renderDestinationText = information.DestinationAttributeName;
					break;
				case BugTrackerImportIntoTestCasesDestinationFieldType.Quick:
					// The association stores only the quick style field ID, so
					// ReadImportQuickField resolves it to get the name shown in the destination
					// column.
					renderDestinationText = ReadImportQuickField(information.DestinationQuickStyleFieldID).Name;
					break;
				default:
					renderDestinationText = StringHelper.GetEnumDescription(information.DestinationFieldType, true);
					break;
			}
			// The information object becomes the node Tag, and the removal, option and counting
			// code later casts it back from there.
			associationsTreeView.AppendNode(new object[]
				{
					information.SourceFieldName,
					renderDestinationText
				}, null, information);
			// Name destinations stay in the list so several sources can feed the name. Quick
			// destinations live in their own list, which is handled below.
			if ((information.DestinationFieldType != BugTrackerImportIntoTestCasesDestinationFieldType.Name) &&
			    (information.DestinationFieldType != BugTrackerImportIntoTestCasesDestinationFieldType.Quick))
			{
				foreach (TreeListNode node in destinationFieldsTreeView.Nodes)
				{
					// Destination list nodes are tagged with their enum value, as
					// buttonRemove_Click does when it puts them back, so the cast here matches.
					if ((BugTrackerImportIntoTestCasesDestinationFieldType)node.Tag == information.DestinationFieldType)
					{
						destinationFieldsTreeView.Nodes.Remove(node);
						// Leaving the loop right after Remove keeps the enumerator from advancing
						// over a collection that has just changed. Only the first matching node is
						// removed.
						break;
					}
				}
			}
			if (information.DestinationFieldType == BugTrackerImportIntoTestCasesDestinationFieldType.Quick)
			{
				foreach (TreeListNode node in quickStyleFieldTreeListControl.Nodes)
				{
					// Quick style fields are matched by ID, not by name, because the association
					// stores only the ID.
					if (((QuickStyleField)node.Tag).ID == information.DestinationQuickStyleFieldID)
					{
						quickStyleFieldTreeListControl.Nodes.Remove(node);
						break;
					}
				}
			}
			// Only issue fields are used up. Macros and literal text stay available and can feed
			// several destinations.
			if (information.SourceFieldType == BugTrackerImportIntoTestCasesSourceFieldType.Field)
			{
				foreach (TreeListNode node in sourceFieldsTreeView.Nodes)
				{
					if (String.Compare(node.GetValue(0) as string, information.SourceFieldName, StringComparison.OrdinalIgnoreCase) == 0)
					{
						sourceFieldsTreeView.Nodes.Remove(node);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Decides whether an association may be added. A field source must still be in the source
		/// field list, a macro must be one of the names from ReadImportMacroNames, and text must
		/// contain at least one non-space character. The destination must then pass
		/// checkDestinationCanAddAssociationToAssociationsTreeList. Null returns false, and an
		/// unknown source type throws.
		/// </summary>
		private bool canAddAssociationToAssociationsTreeList(BugTrackerImportIntoTestCasesAssociationInformation information)
		{
			if (information == null)
			{
				return false;
			}
			switch (information.SourceFieldType)
			{
				case BugTrackerImportIntoTestCasesSourceFieldType.Field:
					foreach (TreeListNode node in sourceFieldsTreeView.Nodes)
					{
						if (String.Compare(node.GetValue(0) as string, information.SourceFieldName, StringComparison.OrdinalIgnoreCase) == 0)
						{
							return checkDestinationCanAddAssociationToAssociationsTreeList(information);
						}
					}
					return false;
				case BugTrackerImportIntoTestCasesSourceFieldType.Macro:
					return (ReadImportMacroNames().Contains(information.SourceFieldName) &&
							checkDestinationCanAddAssociationToAssociationsTreeList(information));
				case BugTrackerImportIntoTestCasesSourceFieldType.Text:
					// Example: a source text of "   " trims to length 0 and is rejected, while " x
					// " is accepted.
					return (!String.IsNullOrEmpty(information.SourceFieldName) && (information.SourceFieldName.Trim().Length > 0) &&
							checkDestinationCanAddAssociationToAssociationsTreeList(information));
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Accepts each of the eight destination kinds it lists and throws
		/// ArgumentOutOfRangeException for any other value. A new destination kind must therefore
		/// get a case here, or adding it will throw.
		/// </summary>
		private static bool checkDestinationCanAddAssociationToAssociationsTreeList(BugTrackerImportIntoTestCasesAssociationInformation information)
		{
			bool ret;
			switch (information.DestinationFieldType)
			{
				case BugTrackerImportIntoTestCasesDestinationFieldType.Name:
					ret = true;
					break;
				case BugTrackerImportIntoTestCasesDestinationFieldType.Description:
					ret = true;
					break;
				case BugTrackerImportIntoTestCasesDestinationFieldType.ExpectedResult:
					ret = true;
					break;
				case BugTrackerImportIntoTestCasesDestinationFieldType.Preconditions:
					ret = true;
					break;
				case BugTrackerImportIntoTestCasesDestinationFieldType.ExecutionSteps:
					ret = true;
					break;
				case BugTrackerImportIntoTestCasesDestinationFieldType.Remarks:
					ret = true;
					break;
				case BugTrackerImportIntoTestCasesDestinationFieldType.Attribute:
					ret = true;
					break;
				case BugTrackerImportIntoTestCasesDestinationFieldType.Quick:
					ret = true;
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
			return ret;
		}

		private void buttonRemove_Click(object sender, EventArgs e)
		{
			// The selection is copied to an array first because removing nodes from the tree
			// changes the live Selection collection during the loop.
			foreach (TreeListNode node in associationsTreeView.Selection.ToArray())
			{
				var information = (BugTrackerImportIntoTestCasesAssociationInformation)node.Tag;
				if ((information.DestinationFieldType != BugTrackerImportIntoTestCasesDestinationFieldType.Name) && (information.DestinationFieldType != BugTrackerImportIntoTestCasesDestinationFieldType.Quick))
				{
					// Freed destinations are appended at the end of the list with the enum value
					// as Tag, so addAssociationToAssociationsTreeList can find them again. The
					// original order is not restored.
					destinationFieldsTreeView.AppendNode(new object[]
						{
							StringHelper.GetEnumDescription(information.DestinationFieldType, true)
						}, null, information.DestinationFieldType);
				}
				if (information.DestinationFieldType == BugTrackerImportIntoTestCasesDestinationFieldType.Quick)
				{
					QuickStyleField quickStyleField = ReadImportQuickField(information.DestinationQuickStyleFieldID);
					// The quick style field is looked up again by ID, and the QuickStyleField
					// object becomes the Tag, which matches the ID comparison made when it is
					// removed.
					quickStyleFieldTreeListControl.AppendNode(new object[]
						{
							quickStyleField.Name
						}, null, quickStyleField);
				}
				if (information.SourceFieldType == BugTrackerImportIntoTestCasesSourceFieldType.Field)
				{
					// The returned field keeps its name as Tag, but lookups elsewhere compare the
					// first column value and not the Tag.
					sourceFieldsTreeView.AppendNode(new object[]
						{
							information.SourceFieldName
						}, null, information.SourceFieldName);
				}
				// The association row is removed only after its source and destination have been
				// restored, because their data comes from this row's Tag.
				associationsTreeView.Nodes.Remove(node);
			}
			UpdateUI();
		}

		private void buttonSetStandardAssociations_Click(object sender, EventArgs e)
		{
			// Clears every existing association before the source lists are refilled and the
			// standard set is applied, so the result does not depend on what the user had
			// connected.
			associationsTreeView.Nodes.Clear();
			refillBindingListSources();
			// Each standard association goes through the same checks as a manual add, so an entry
			// whose source field or macro is not available is skipped without notice.
			foreach (var information in BugTrackerImportIntoTestCasesImportController.GetStandardAssociations())
			{
				addAssociationToAssociationsTreeList(information);
			}
		}
	}
}
