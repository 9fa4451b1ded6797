/*
 * Turns bug tracker issues into test units, test cases and quick rows of a project, and later
 * refreshes those test cases from the tracker. Import walks the issues once. Each issue not yet
 * taken gets a parent unit, chosen or created from a Hierarchy mapping. It then becomes a test
 * case whose fields and attributes are filled from the association list, and when Quick mappings
 * exist it absorbs every other issue sharing a group field value as a quick row. Every source
 * value passes through getRawValue, which reads an issue field or expands a macro or text
 * template, then applies the mapping's trim, encode, URL and line break options. Import appends
 * mandatory mappings that store the issue ID, running indices and the whole import settings as XML
 * on each test case, and SynchronizeTestCases reads these back to refetch issues and rerun the
 * same mapping.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using BugTrackerApi.Common.Objects;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using ZetaShortPaths;
using SybeNix.Main.Attachments;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Main.AppHost;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using Attribute = SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute;
using TestCase = SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase;

namespace SybeNix.Main.TestUnitsAndCases.ExportImport.BugTracker {
	// The program's own Project namespaces would hide the project class here.
	using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

	/// <summary>
	/// Holds only the target project between calls; Import and checkGetParentTestUnit do change the
	/// settings and association objects they are handed.
	/// </summary>
	internal sealed class BugTrackerImportIntoTestCasesImportController {
		
		/// <summary>
		/// Project that Import creates units, test cases, attributes and style fields in;
		/// synchronization looks its project up from the host, but attribute style fields are still
		/// created through this one.
		/// </summary>
		private Project anp;

		/// <summary>
		/// Source field names with this prefix read a property of the issue object by reflection,
		/// e.g. "Issue-Summary" reads Summary; names without it are looked up among the issue's
		/// custom fields.
		/// </summary>
		public const string ArtificialPrefix = "Issue-";

		public BugTrackerImportIntoTestCasesImportController(Project project) {
			anp = project;
		}

		/// <summary>
		/// Returns a result counting created test cases; issues absorbed as quick rows of an
		/// earlier test case are not counted. Cancellation is checked per issue and per mapping and
		/// surfaces as an exception, so a result is returned only once every issue was handled.
		/// </summary>
		public BugTrackerImportIntoTestCasesResult Import(BugTrackerImportIntoTestCasesInformation importInformation, Cancelable cancelable) {
			var result = new BugTrackerImportIntoTestCasesResult();
			// parent?
			if (DBObjectBase.IsNullOrEmpty(importInformation.ParentTestUnit)) {
				// Without a chosen parent, a fresh unit is created and titled with the current
				// time in short general format. It is ordered after existing units and stored, and
				// the settings object keeps it for the steps below.
				importInformation.ParentTestUnit = anp.TestUnitManager.CreateNewTestUnit();
				importInformation.ParentTestUnit.Title = string.Format(Resources.SR_ImportedFromBugTracker, DateTime.Now.ToString("g"));
				importInformation.ParentTestUnit.Description = string.Format(Resources.SR_ImportedFromBugTrackerAt, DateTime.Now.ToString("g"));
				importInformation.ParentTestUnit.OrderPosition = DBObjectBase.GetOrderPositionForNewItem(typeof(TestUnit));
				importInformation.ParentTestUnit.Store();
			}

			// Mutates the caller's association list. The mandatory mappings follow the user's
			// ones, so their running column positions start after the user's count. The extended
			// list is what the ImportInformation macro later serializes for synchronization, and
			// calling Import again with the same object appends them again.
			importInformation.Associations.AddRange(getMandatoryAssociations());

			var processedIssues = new List<DorbevanIssue>();  // we need to remove quick rows, etc...
			// Advances only per created test case: with issues A, B, C where B is grouped under A,
			// A gets row index 0 and C gets 1.
			int rowIndex = 0;
			// Import main TestCase
			foreach (var issue in importInformation.Issues) {
				cancelable.CheckThrowCancel();
				// skip
				if (processedIssues.Contains(issue)) {
					// Issues already taken as quick rows of an earlier test case do not become
					// test cases of their own.
					continue;
				}
				// get right TestUnit for new TestCase
				var parentTestUnit = checkGetParentTestUnit(anp, issue, rowIndex, importInformation.ParentTestUnit, importInformation.Associations, importInformation);
				// create TestCase
				var newTestCase = anp.TestCaseManager.CreateNewTestCase();
				newTestCase.OrderPosition = DBObjectBase.GetOrderPositionForNewItem(newTestCase.GetType());
				newTestCase.TestUnit = parentTestUnit;
				// Field, quick row and attachment writes run inside a version change scope; an
				// exception, a cancellation included, leaves before Complete, while earlier issues
				// already completed their own scopes.
				using (var scope = TestCaseVersionService.BeginChange(newTestCase, SybeNix.Main.AppHost.MainHost.Current.CurrentUser)) {
					// Default variants follow the preset of the top parent from the settings, even
					// when a Hierarchy mapping placed the test case in a deeper unit.
					TestCaseController.CreateDefaultVariants(newTestCase, importInformation.ParentTestUnit.EffectiveDefaultTestVariantPreset);
					var primaryVariant = newTestCase.PrimaryVariant;
					int columnIndex;
					bool needStorePrimaryVariant;
					// columnIndex comes back as the total number of mappings and is passed
					// unchanged to every quick row of this test case.
					doImportTestCase(importInformation, issue, rowIndex, newTestCase, primaryVariant, out columnIndex, out needStorePrimaryVariant, cancelable);
					newTestCase.Store();
					// The variant is stored separately and only when a prerequisites, steps or
					// expected results mapping changed it.
					if (needStorePrimaryVariant)
						primaryVariant.Store();
					// quick rows?
					var importQuicklyIntoCellAssociations = importInformation.Associations?.Where(a => a.DestinationFieldType == BugTrackerImportIntoTestCasesDestinationFieldType.Quick).ToArray();
					if ((importQuicklyIntoCellAssociations ?? Enumerable.Empty<BugTrackerImportIntoTestCasesAssociationInformation>()).Any()) {
						// The group keys are the distinct source field names of the quick
						// mappings; an issue joins the group when it matches the current one on
						// any of them.
						var referenceFields = new HashSet<string>();
						foreach (var item in importQuicklyIntoCellAssociations) {
							referenceFields.Add(item.SourceQuickGroupFieldName);
						}
						// The snapshot of processed issues keeps rows taken by earlier test cases
						// out of this group; the current issue is always the first row.
						var rows = getGroupRows(processedIssues.ToArray(), importInformation.Issues, issue, referenceFields.ToArray());
						// A group of one stays a plain test case. With at least one matching peer,
						// the test case switches to quick mode, taking the style of the first
						// quick mapping's destination field.
						if (rows.Length > 1) {
							var quickStyleField = anp.QuickManager.GetQuickStyleFieldByID(importQuicklyIntoCellAssociations[0].DestinationQuickStyleFieldID);
							newTestCase.QuickStyle = quickStyleField.QuickStyle;
							newTestCase.IsQuick = true;
							newTestCase.Store();
							foreach (var groupRow in rows) {
								// Each grouped issue, the current one included, gets its own row
								// in the primary variant; the row is stored before EnsureCells
								// creates the cells that doImportQuickRow looks up by style field.
								var row = anp.TestCaseManager.CreateNewTestCaseQuickRow();
								row.Variant = primaryVariant;
								row.Store();
								row.EnsureCells();
								// The group row is passed both as cell source and as attribute
								// source, and every row shares this issue's row and column index.
								doImportQuickRow(importInformation, importQuicklyIntoCellAssociations, groupRow, rowIndex, columnIndex, row, groupRow, newTestCase, cancelable);
							}
							newTestCase.Store();
						}
						// All rows are marked processed, even a lone current issue, so later
						// iterations skip them.
						processedIssues.AddRange(rows);
					}
					// attachments?
					if (importInformation.ImportAttachments) {
						doImportAttachments(issue, newTestCase, cancelable);
					}

					scope.Complete();

					result.ImportedIssuesCount++;
					rowIndex++;
				}
			}
			return result;
		}

		/// <summary>
		/// Fills one quick row in two passes. Quick mappings write the value read from groupRow
		/// into the cell of their destination style field, setting both the displayed and the raw
		/// value. Then every Attribute mapping writes an attribute on the row itself, read from
		/// issue. Both callers pass the same issue for groupRow and issue.
		/// </summary>
		private void doImportQuickRow(BugTrackerImportIntoTestCasesInformation importInformation, IEnumerable<BugTrackerImportIntoTestCasesAssociationInformation> quickAssos, DorbevanIssue groupRow, int rowIndex, int columnIndex, TestCaseQuickRow destinationRow, DorbevanIssue issue, TestCase testCase, Cancelable cancelable) {
			foreach (var asso in quickAssos) {
				cancelable.CheckThrowCancel();
				// cell contents...
				var value = getRawValue(anp, asso, groupRow, rowIndex, columnIndex, importInformation);
				// store
				var quickStyleField = anp.QuickManager.GetQuickStyleFieldByID(asso.DestinationQuickStyleFieldID);
				var destinationCell = destinationRow.Cells.GetCellForStyleField(quickStyleField);
				destinationCell.Value = value;
				destinationCell.ValueRaw = value;
				destinationCell.Store();
			}
			foreach (var asso in importInformation.Associations) {
				cancelable.CheckThrowCancel();
				// cell contents...
				var value = getRawValue(anp, asso, issue, rowIndex, columnIndex, importInformation);
				// store
				if (asso.DestinationFieldType == BugTrackerImportIntoTestCasesDestinationFieldType.Attribute) {
					testCase.StoreIfEmpty();
					// The quick row owns these attributes, so each row carries its own
					// BugTracker.IssueID, which doSynchronizeTestCase reads per row.
					var attribute = checkCreateAttribute(destinationRow, asso.DestinationAttributeName, asso.DestinationAttributeStyleFieldType);
					attribute.Entail = false;
					attribute.Name = asso.DestinationAttributeName;
					attribute.Value = value;
					attribute.Store();
				}
			}
		}

		/// <summary>
		/// Applies every mapping to the test case in list order, for both Import and ReimportIssue.
		/// Values are computed for every mapping, Quick and Hierarchy ones included, and
		/// columnIndex advances for each. So with three mappings the running column macro sees 0, 1
		/// and 2, and the out value is 3. needStorePrimaryVariant tells the caller whether the
		/// variant needs storing.
		/// </summary>
		private void doImportTestCase(BugTrackerImportIntoTestCasesInformation importInformation, DorbevanIssue issue, int rowIndex, TestCase testCase, TestCaseVariant primaryVariant, out int columnIndex, out bool needStorePrimaryVariant, Cancelable cancelable) {
			needStorePrimaryVariant = false;
			columnIndex = 0;
			// lines
			foreach (var asso in importInformation.Associations) {
				cancelable.CheckThrowCancel();
				// cell contents...
				var value = getRawValue(anp, asso, issue, rowIndex, columnIndex, importInformation);
				// store
				if (asso.DestinationFieldType == BugTrackerImportIntoTestCasesDestinationFieldType.Attribute) {
					testCase.StoreIfEmpty();
					// Attribute mappings find or create a style field of the requested type and
					// write a named attribute on the test case.
					var attribute = checkCreateAttribute(testCase, asso.DestinationAttributeName, asso.DestinationAttributeStyleFieldType);
					attribute.Entail = false;
					attribute.Name = asso.DestinationAttributeName;
					attribute.Value = value;
					attribute.Store();
				} else if (asso.DestinationFieldType != BugTrackerImportIntoTestCasesDestinationFieldType.Quick) {
					switch (asso.DestinationFieldType) {
						case BugTrackerImportIntoTestCasesDestinationFieldType.TestCaseName:
							testCase.Title = value;
							break;
						case BugTrackerImportIntoTestCasesDestinationFieldType.TestCaseEstimatedDuration:
							testCase.EstimatedDuration = ConvertHelper.ToTimeSpan(value);
							break;
						case BugTrackerImportIntoTestCasesDestinationFieldType.TestCasePrerequisites:
							primaryVariant.PrerequisitesDescription = value;
							needStorePrimaryVariant = true;
							break;
						case BugTrackerImportIntoTestCasesDestinationFieldType.TestCaseTestSteps:
							primaryVariant.TestStepsDescription = value;
							needStorePrimaryVariant = true;
							break;
						case BugTrackerImportIntoTestCasesDestinationFieldType.TestCaseExpectedResults:
							primaryVariant.ExpectedResultsDescription = value;
							needStorePrimaryVariant = true;
							break;
						case BugTrackerImportIntoTestCasesDestinationFieldType.TestCaseDescription:
							testCase.Description = value;
							break;
						case BugTrackerImportIntoTestCasesDestinationFieldType.Hierarchy:
							// Hierarchy mappings were already applied when the parent unit
							// was chosen.
							break;
						// A destination type without a branch here throws, so a new enum member
						// must be handled in this switch.
						default:
							throw new ArgumentOutOfRangeException();
					}
				}
				columnIndex++;
			}
			// Prefix and suffix wrap whatever title the mappings left, e.g. prefix "BT " and title
			// "Crash" give "BT Crash", with a null side read as empty; this runs on every call,
			// reimports included.
			if (!string.IsNullOrEmpty(importInformation.TestCaseNamePrefix) || !string.IsNullOrEmpty(importInformation.TestCaseNameSuffix)) {
				testCase.Title = (importInformation.TestCaseNamePrefix ?? string.Empty) + testCase.Title + (importInformation.TestCaseNameSuffix ?? string.Empty);
			}
		}

		/// <summary>
		/// Returns the reference issue first, then every other unprocessed issue from allIssues, in
		/// their order, that matches it on any reference field.
		/// </summary>
		private static DorbevanIssue[] getGroupRows(IEnumerable<DorbevanIssue> processedIssues, IEnumerable<DorbevanIssue> allIssues, DorbevanIssue referenceIssue, IEnumerable<string> referenceFields) {
			var rows = new List<DorbevanIssue> { referenceIssue };
			rows.AddRange(allIssues.Where(row => !processedIssues.Contains(row) && referenceIssue != row && isRowMatch(referenceIssue, row, referenceFields)));
			return rows.ToArray();
		}

		/// <summary>
		/// Compares values as strings with null read as empty, so one equal key is enough: with
		/// keys Component and Owner, two issues match when only Component agrees. Two issues that
		/// both lack a field also match, as both sides become empty. With no keys, Any gives false.
		/// </summary>
		private static bool isRowMatch(DorbevanIssue referenceRow, DorbevanIssue row, IEnumerable<string> referenceFields) {
			return referenceFields.Any(referenceField => {
				return (ConvertHelper.ToString(getFieldFromIssue(row, referenceField)) ?? string.Empty) == (ConvertHelper.ToString(getFieldFromIssue(referenceRow, referenceField)) ?? string.Empty);
			});
		}

		/// <summary>
		/// Macro mappings wrap their name as $(name) while Text mappings use it as written. Either
		/// template has the importer's own placeholders replaced with invariant-culture indices and
		/// project names, then the host expands the rest. Field mappings read the issue value
		/// instead. A null value skips all post-processing and is returned as null.
		/// </summary>
		private static string getRawValue(Project project, BugTrackerImportIntoTestCasesAssociationInformation asso, DorbevanIssue row, int rowIndex, int columnIndex, BugTrackerImportIntoTestCasesInformation importInformation) {
			string value;
			// Macro or Text
			if (asso.SourceFieldType == BugTrackerImportIntoTestCasesSourceFieldType.Macro || asso.SourceFieldType == BugTrackerImportIntoTestCasesSourceFieldType.Text) {
				value = (asso.SourceFieldType == BugTrackerImportIntoTestCasesSourceFieldType.Macro ? "$(" + asso.SourceFieldName + ")" : asso.SourceFieldName)
					.Replace("$(BugTrackerImporter.RunningRowIndex)", rowIndex.ToString(CultureInfo.InvariantCulture))
					.Replace("$(BugTrackerImporter.RunningColumnIndex)", columnIndex.ToString(CultureInfo.InvariantCulture))
					.Replace("$(BugTrackerImporter.SybeNixProjectName)", project.Name)
					.Replace("$(BugTrackerImporter.BugTrackerProjectName)", importInformation.BugTrackerProjectName)
					.Replace("$(BugTrackerImporter.BugTrackerProjectID)", importInformation.BugTrackerProjectID);
				// The settings are serialized to XML only when the template asks for them.
				if (value.Contains("$(BugTrackerImporter.ImportInformation)")) {
					value = value.Replace("$(BugTrackerImporter.ImportInformation)", importInformation.ToXml());
				}
				value = ((IPlaceholdersExpander)MainHost.Current).ExpandPlaceHolders(value);
			} else {
				value = ConvertHelper.ToString(getFieldFromIssue(row, asso.SourceFieldName));
			}
			// Options apply in fixed order: trim, HTML encode, URL detection, line breaks;
			// encoding first keeps the markup added by the later two steps from being escaped.
			if (value != null) {
				if (asso.WantTrim)
					value = value.Trim();
				if (asso.WantHtmlEncode)
					value = WebUtility.HtmlEncode(value);
				if (asso.WantDetectUrls)
					value = SybeNixStringHelper.DetectAndFormatUrlsInString(value);
				if (asso.WantConvertLineBreaksToHtml)
					value = HtmlHelper.FormatMultiLine(value);
			}
			return value;
		}

		private static object getFieldFromIssue(DorbevanIssue issue, string fieldName) {
			if (fieldName.StartsWith(ArtificialPrefix)) {
				// "Issue-IssueID" becomes IssueID, read through ReflectionHelper from the issue
				// object.
				fieldName = fieldName.Substring(ArtificialPrefix.Length);
				return ReflectionHelper.GetPropertyValue(issue, fieldName);
			}
			// Takes the first custom field whose name matches by EqualsNoCase; gives null when
			// none does.
			return issue.Fields.FirstOrDefault(f => f.Name.EqualsNoCase(fieldName))?.Value;
		}

		/// <summary>
		/// Picks the unit for a new test case. The first Hierarchy mapping with a non-blank value
		/// decides, otherwise the given parent is returned. columnIndex counts every mapping
		/// exactly as doImportTestCase does, so the running column macro yields the same number in
		/// both.
		/// </summary>
		private static TestUnit checkGetParentTestUnit(Project project, DorbevanIssue issue, int rowIndex, TestUnit parentTestUnit, IEnumerable<BugTrackerImportIntoTestCasesAssociationInformation> importAssociations, BugTrackerImportIntoTestCasesInformation importInformation) {
			int columnIndex = 0;
			foreach (var asso in importAssociations) {
				if (asso.DestinationFieldType == BugTrackerImportIntoTestCasesDestinationFieldType.Hierarchy) {
					asso.WantHtmlEncode = false;  // false cause we can't display HTML in TreeView/TestUnits
					asso.WantConvertLineBreaksToHtml = false;  // false cause we can't display HTML in TreeView/TestUnits
					// The two cleared flags stay cleared on the shared association object, for
					// later issues and in the settings XML written afterwards.
					var value = getRawValue(project, asso, issue, rowIndex, columnIndex, importInformation);
					if (!string.IsNullOrEmpty(value) && value.Trim().Length > 0) {
						// The trimmed value is split on any of the four separators with empty
						// parts dropped, e.g. "Web;Login\Errors" gives Web, Login, Errors; parts
						// are not trimmed, and the unit CheckCreateTestUnitsByName returns becomes
						// the parent.
						var names = value.Trim().Split(new[] { ";", "»", @"\", " - " }, StringSplitOptions.RemoveEmptyEntries);
						return new TestUnitController(parentTestUnit.Project).CheckCreateTestUnitsByName(parentTestUnit, names);
					}
				}
				columnIndex++;
			}
			return parentTestUnit;
		}

		/// <summary>
		/// Gets the named attribute on the owner for a style field of the wanted type and files it
		/// under the imported UI category; the caller sets its value and stores it.
		/// </summary>
		private Attribute checkCreateAttribute(IAttributeAware aaw, string attributeName, AttributeStyleFieldType attributeStyleFieldType) {
			var attributeStyleField = checkCreateAttributeStyleField(attributeStyleFieldType);
			var attribute = aaw.GetAttribute(attributeName, attributeStyleField);
			attribute.UICategoryName = Resources.BugTrackerImported;
			return attribute;
		}

		private AttributeStyleField checkCreateAttributeStyleField(AttributeStyleFieldType attributeStyleFieldType) {
			// Reuses the first field of the wanted type in any attribute style of the project, not
			// only the imported style; only when none exists is a field added to the style named
			// after the imported resource, which is created on first use.
			foreach (var attributeStyle in anp.AttributeManager.GetAllAttributeStyles()) {
				foreach (var field in anp.AttributeManager.GetAttributeStyleFields(attributeStyle).Where(field => field.FieldType == attributeStyleFieldType)) {
					return field;  // GOOD existing one
				}
			}
			var attributeStyleMustHave = anp.AttributeManager.GetAttributeStyleByName(Resources.BugTrackerImported);
			if (DBObjectBase.IsNullOrEmpty(attributeStyleMustHave)) {
				attributeStyleMustHave = anp.AttributeManager.CreateNewAttributeStyle();
				attributeStyleMustHave.Name = Resources.BugTrackerImported;
				attributeStyleMustHave.Store();
			}
			var attributeStyleFieldNew = anp.AttributeManager.CreateNewAttributeStyleField();
			attributeStyleFieldNew.AttributeStyle = attributeStyleMustHave;
			attributeStyleFieldNew.FieldType = attributeStyleFieldType;
			attributeStyleFieldNew.Name = string.Format(Resources.BugTrackerImported2, attributeStyleFieldType.GetEnumDescription(true));
			attributeStyleFieldNew.Store();
			return attributeStyleFieldNew;
		}

		/// <summary>
		/// Lists macro names as a Macro mapping stores them, without the $( ) wrapper getRawValue
		/// adds; the host's file path macros come first.
		/// </summary>
		public static List<string> GetSourceMacroNames() {
			var list = new List<string>();
			list.AddRange(MainHost.Current.FilePathMacroNames);
			list.Add("BugTrackerImporter.RunningRowIndex");
			list.Add("BugTrackerImporter.RunningColumnIndex");
			list.Add("BugTrackerImporter.SybeNixProjectName");
			list.Add("BugTrackerImporter.BugTrackerProjectName");
			list.Add("BugTrackerImporter.BugTrackerProjectID");
			return list;
		}

		/// <summary>
		/// Attribute names offered as destinations; BugTracker.IssueID is also what synchronization
		/// searches for and reads.
		/// </summary>
		public static IEnumerable<string> GetDestinationAttributeNames() {
			return new List<string> { "BugTracker.IssueID", "BugTracker.SybeNixProjectName", "BugTracker.BugTrackerProjectName", "BugTracker.BugTrackerProjectID", "BugTracker.RowIndex", "BugTracker.ColumnIndex" };
		}

		/// <summary>
		/// Default mapping set: issue ID and tracker project ID and name into attributes, summary
		/// into the title, description into the test steps.
		/// </summary>
		public static IEnumerable<BugTrackerImportIntoTestCasesAssociationInformation> GetStandardAssociations() {
			return new BugTrackerImportIntoTestCasesAssociationInformationCollection {
					new BugTrackerImportIntoTestCasesAssociationInformation {
						SourceFieldName = "Issue-IssueID", SourceFieldType = BugTrackerImportIntoTestCasesSourceFieldType.Field,
						DestinationFieldType = BugTrackerImportIntoTestCasesDestinationFieldType.Attribute, DestinationAttributeStyleFieldType = AttributeStyleFieldType.String,
						DestinationAttributeName = "BugTracker.IssueID"
					},new BugTrackerImportIntoTestCasesAssociationInformation {
						SourceFieldName = "Issue-Summary", SourceFieldType = BugTrackerImportIntoTestCasesSourceFieldType.Field,
						DestinationFieldType = BugTrackerImportIntoTestCasesDestinationFieldType.TestCaseName, DestinationAttributeStyleFieldType = AttributeStyleFieldType.String
					},new BugTrackerImportIntoTestCasesAssociationInformation {
						SourceFieldName = "BugTrackerImporter.BugTrackerProjectID", SourceFieldType = BugTrackerImportIntoTestCasesSourceFieldType.Macro,
						DestinationFieldType = BugTrackerImportIntoTestCasesDestinationFieldType.Attribute, DestinationAttributeStyleFieldType = AttributeStyleFieldType.String,
						DestinationAttributeName = "BugTracker.BugTrackerProjectID"
					},new BugTrackerImportIntoTestCasesAssociationInformation {
						SourceFieldName = "BugTrackerImporter.BugTrackerProjectName", SourceFieldType = BugTrackerImportIntoTestCasesSourceFieldType.Macro,
						DestinationFieldType = BugTrackerImportIntoTestCasesDestinationFieldType.Attribute, DestinationAttributeStyleFieldType = AttributeStyleFieldType.String,
						DestinationAttributeName = "BugTracker.BugTrackerProjectName"
					},new BugTrackerImportIntoTestCasesAssociationInformation {
						SourceFieldName = "Issue-Description", SourceFieldType = BugTrackerImportIntoTestCasesSourceFieldType.Field,
						DestinationFieldType = BugTrackerImportIntoTestCasesDestinationFieldType.TestCaseTestSteps
					}
				};
		}

		/// <summary>
		/// Mappings Import appends to every run, on which synchronization depends. The issue ID
		/// locates the issue, and the settings XML, stored with trim, encode, URL and line break
		/// options off so FromXml can read it back, restores the mappings. The row and column index
		/// feed the running-index macros on reimport.
		/// </summary>
		private static IEnumerable<BugTrackerImportIntoTestCasesAssociationInformation> getMandatoryAssociations() {
			return new BugTrackerImportIntoTestCasesAssociationInformationCollection {
					new BugTrackerImportIntoTestCasesAssociationInformation {
						SourceFieldName = "Issue-IssueID", SourceFieldType = BugTrackerImportIntoTestCasesSourceFieldType.Field,
						DestinationFieldType = BugTrackerImportIntoTestCasesDestinationFieldType.Attribute, DestinationAttributeStyleFieldType = AttributeStyleFieldType.String,
						DestinationAttributeName = "BugTracker.IssueID"
					}, new BugTrackerImportIntoTestCasesAssociationInformation {
						SourceFieldName = "BugTrackerImporter.BugTrackerProjectID", SourceFieldType = BugTrackerImportIntoTestCasesSourceFieldType.Macro,
						DestinationFieldType = BugTrackerImportIntoTestCasesDestinationFieldType.Attribute, DestinationAttributeStyleFieldType = AttributeStyleFieldType.String,
						DestinationAttributeName = "BugTracker.BugTrackerProjectID"
					}, new BugTrackerImportIntoTestCasesAssociationInformation {
						SourceFieldName = "BugTrackerImporter.BugTrackerProjectName", SourceFieldType = BugTrackerImportIntoTestCasesSourceFieldType.Macro,
						DestinationFieldType = BugTrackerImportIntoTestCasesDestinationFieldType.Attribute, DestinationAttributeStyleFieldType = AttributeStyleFieldType.String,
						DestinationAttributeName = "BugTracker.BugTrackerProjectName"
					}, new BugTrackerImportIntoTestCasesAssociationInformation {
						SourceFieldName = "BugTrackerImporter.ImportInformation", SourceFieldType = BugTrackerImportIntoTestCasesSourceFieldType.Macro,
						DestinationFieldType = BugTrackerImportIntoTestCasesDestinationFieldType.Attribute, DestinationAttributeStyleFieldType = AttributeStyleFieldType.Xml,
						DestinationAttributeName = "BugTracker.ImportInformation", WantConvertLineBreaksToHtml = false, WantDetectUrls = false, WantHtmlEncode = false, WantTrim = false
					}, new BugTrackerImportIntoTestCasesAssociationInformation {
						SourceFieldName = "Assigned To", SourceFieldType = BugTrackerImportIntoTestCasesSourceFieldType.Macro,
						DestinationFieldType = BugTrackerImportIntoTestCasesDestinationFieldType.Attribute, DestinationAttributeStyleFieldType = AttributeStyleFieldType.String,
						DestinationAttributeName = "BugTracker.AssignedTo"
					}, new BugTrackerImportIntoTestCasesAssociationInformation {
						SourceFieldName = "BugTrackerImporter.RunningRowIndex", SourceFieldType = BugTrackerImportIntoTestCasesSourceFieldType.Macro,
						DestinationFieldType = BugTrackerImportIntoTestCasesDestinationFieldType.Attribute, DestinationAttributeStyleFieldType = AttributeStyleFieldType.String,
						DestinationAttributeName = "BugTracker.RowIndex"
					}, new BugTrackerImportIntoTestCasesAssociationInformation {
						SourceFieldName = "BugTrackerImporter.RunningColumnIndex", SourceFieldType = BugTrackerImportIntoTestCasesSourceFieldType.Macro,
						DestinationFieldType = BugTrackerImportIntoTestCasesDestinationFieldType.Attribute, DestinationAttributeStyleFieldType = AttributeStyleFieldType.String,
						DestinationAttributeName = "BugTracker.ColumnIndex"
					}
				};
		}

		/// <summary>
		/// Returns how many test cases were updated, or 0 when the bug tracker provider is missing
		/// or unusable. It works on the host's current project, not the constructor's.
		/// parentElement must be a TestCase, synced alone, or a TestUnit whose test cases at any
		/// depth carrying BugTracker.IssueID are synced; any other type makes the cast throw.
		/// </summary>
		public int SynchronizeTestCases(Cancelable cancelable, DBObjectBase parentElement) {
			var project = MainHost.Current.CurrentProject;
			var pgp = (ProjectPropertyGridProvider)MainHost.Current.BugTrackerModule.GetPropertyGridProvider(project);
			if (pgp == null || !pgp.IsUsable)
				return 0;

			TestCaseCollection testCases;
			var parent = parentElement as TestCase;
			if (parent == null) {
				var parentTestUnit = (TestUnit)parentElement;
				testCases = project.TestCaseManager.GetTestCasesDeepFlatWithAttributeName(parentTestUnit, "BugTracker.IssueID");
			} else {
				testCases = new TestCaseCollection(new[] { parent }, true);
			}

			return doSynchronizeTestCases(pgp, project, cancelable, testCases);
		}

		/// <summary>
		/// Counts the test cases for which doSynchronizeTestCase reports a reimport; cancellation
		/// is checked between test cases.
		/// </summary>
		private int doSynchronizeTestCases(ProjectPropertyGridProvider pgp, Project project, Cancelable cancelable, IEnumerable<TestCase> testCases) {
			var updatedCount = 0;
			foreach (var testCase in testCases) {
				cancelable.CheckThrowCancel();
				if (doSynchronizeTestCase(pgp, project, testCase, cancelable)) {
					updatedCount++;
				}
			}
			return updatedCount;
		}

		/// <summary>
		/// Returns true when the test case or any of its quick rows was rewritten. Each step needs
		/// a stored issue ID, settings XML that parses as valid, a tracker project whose ID matches
		/// case-insensitively, and an issue the tracker returns; a missing piece skips that step
		/// without error.
		/// </summary>
		private bool doSynchronizeTestCase(ProjectPropertyGridProvider pgp, Project project, TestCase testCase, Cancelable cancelable) {
			// main test case
			var issueID = ConvertHelper.ToString(project.AttributeManager.GetCumulatedAttributeValue(testCase, "BugTracker.IssueID"));
			var wasReimported = false;
			if (!string.IsNullOrEmpty(issueID)) {
				var importInfoXml = project.AttributeManager.GetCumulatedAttributeValue(testCase, "BugTracker.ImportInformation");
				if (!string.IsNullOrEmpty(importInfoXml)) {
					var importInformation = new BugTrackerImportIntoTestCasesInformation();
					importInformation.FromXml(importInfoXml);
					if (importInformation.IsValid) {
						// good one issue id...
						var bugTrackerProject = string.IsNullOrEmpty(importInformation.BugTrackerProjectID) ? null : pgp.BugTrackerApi.GetProjects(new BugTrackerApi.Common.Params.ProjectsInformation()).Infos.FirstOrDefault(p => p.Value != null && p.Value.EqualsNoCase(importInformation.BugTrackerProjectID));
						if (bugTrackerProject != null) {
							var response = pgp.BugTrackerApi.GetIssue(new BugTrackerApi.Common.Params.IssueInformation { ProjectID = bugTrackerProject.Value, IssueID = issueID });
							if (response?.Issue != null) {
								var issue = response.Issue;
								// reimport
								ReimportIssue(importInformation, issue, testCase, cancelable);
								wasReimported = true;
							}
						}
					}
				}
			}
			// quick rows...
			foreach (var testCaseQuickRow in testCase.Variants.SelectMany(v => v.QuickRows)) {
				cancelable.CheckThrowCancel(testCase);
				// good one issue id...
				issueID = ConvertHelper.ToString(project.AttributeManager.GetCumulatedAttributeValue(testCaseQuickRow, "BugTracker.IssueID"));
				if (!string.IsNullOrEmpty(issueID)) {
					var importInfoXml = project.AttributeManager.GetCumulatedAttributeValue(testCase, "BugTracker.ImportInformation");
					if (!string.IsNullOrEmpty(importInfoXml)) {
						var importInformation = new BugTrackerImportIntoTestCasesInformation();
						importInformation.FromXml(importInfoXml);
						if (importInformation.IsValid) {
							var bugTrackerProject = string.IsNullOrEmpty(importInformation.BugTrackerProjectID) ? null : pgp.BugTrackerApi.GetProjects(new BugTrackerApi.Common.Params.ProjectsInformation()).Infos.FirstOrDefault(p => p.Value != null && p.Value.EqualsNoCase(importInformation.BugTrackerProjectID));
							if (bugTrackerProject != null) {
								var response = pgp.BugTrackerApi.GetIssue(new BugTrackerApi.Common.Params.IssueInformation { ProjectID = bugTrackerProject.Value, IssueID = issueID });
								if (response?.Issue != null) {
									var issue = response.Issue;
									var importQuickAssos = importInformation.Associations?.Where(a => a.DestinationFieldType == BugTrackerImportIntoTestCasesDestinationFieldType.Quick).ToArray();
									if (importQuickAssos != null && importQuickAssos.Any()) {
										// Rows are refreshed only when the stored settings contain
										// Quick mappings; row and column index come from the test
										// case's attributes, 0 when absent.
										var rowIndex = ConvertHelper.ToInt32(testCase.GetAttributeValueOrDefault("BugTracker.RowIndex"), 0);
										var columnIndex = ConvertHelper.ToInt32(testCase.GetAttributeValueOrDefault("BugTracker.ColumnIndex"), 0);
										doImportQuickRow(importInformation, importQuickAssos, issue, rowIndex, columnIndex, testCaseQuickRow, issue, testCase, cancelable);
										wasReimported = true;
									}
								}
							}
						}
					}
				}
			}
			return wasReimported;
		}

		/// <summary>
		/// Replaces the test case's attachments with the issue's. When the issue has any, all
		/// existing ones are deleted first and each entry with content is imported from its bytes
		/// by file name; entries with null or empty content are dropped. An issue without
		/// attachments leaves existing ones untouched.
		/// </summary>
		private static void doImportAttachments(DorbevanIssue sourceIssue, TestCase destinationTestCase, Cancelable cancelable) {
			if (sourceIssue.Attachments != null && sourceIssue.Attachments.Length > 0) {
				destinationTestCase.StoreIfEmpty();
				var atsParent = (IAttachmentAware)destinationTestCase;
				atsParent.DeleteAllAttachments();
				foreach (var attach in sourceIssue.Attachments) {
					cancelable.CheckThrowCancel();
					var fileContentBytes = attach.FileContent;
					if (fileContentBytes != null && fileContentBytes.Length > 0) {
						AttachmentMainController.ImportFileFromByteArray(atsParent, attach.FileContent, attach.FileName);
					}
				}
			}
		}

		/// <summary>
		/// Reruns the field mapping on an existing test case inside a version scope, reusing its
		/// stored row index (0 when absent) for the running-index macro; the returned column count
		/// is not needed here, and attachments are replaced only when the stored settings ask for
		/// them.
		/// </summary>
		private void ReimportIssue(BugTrackerImportIntoTestCasesInformation importInformation, DorbevanIssue issue, TestCase testCase, Cancelable cancelable) {
			using (var scope = TestCaseVersionService.BeginChange(testCase, MainHost.Current.CurrentUser)) {
				var primaryVariant = testCase.PrimaryVariant;
				bool needStorePrimaryVariant;
				int columnIndex;
				doImportTestCase(importInformation, issue, ConvertHelper.ToInt32(testCase.GetAttributeValueOrDefault("BugTracker.RowIndex"), 0), testCase, primaryVariant, out columnIndex, out needStorePrimaryVariant, cancelable);
				testCase.Store();
				if (needStorePrimaryVariant)
					primaryVariant.Store();
				if (importInformation.ImportAttachments) {
					doImportAttachments(issue, testCase, cancelable);
				}
				scope.Complete();
			}
		}
	}

}
