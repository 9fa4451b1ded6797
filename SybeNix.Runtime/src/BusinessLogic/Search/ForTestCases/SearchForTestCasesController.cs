/*
 * Pages through the project's library test case search, keeps candidates that pass the tree's
 * visibility check up to a result limit, and returns them as a DataTable. The table has fixed
 * columns plus one column per list-displayable attribute field. doSearchSubString collects the
 * cases first, then createTableStructure builds the columns from all of them, then addToTable
 * fills one row per case, so the columns must exist before any row is added. Per-unit field arrays
 * and paths are cached in dictionaries that are cleared at the start of each search. Cancellation
 * is checked between pages, for each candidate, and every tenth row.
 */
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Data;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.ThreadPooling;

namespace SybeNix.Runtime.Code.BusinessLogic.Search.ForTestCases;

public sealed class SearchForTestCasesController
{
    /// <summary>
    /// These caches are valid only for one search execution.
    /// </summary>
    private readonly Dictionary<int, AttributeStyleField[]> _fieldsByUnit = new();
    /// <summary>
    /// Path per TestUnitID: cases in the same unit reuse the first case's VisualParentPath.
    /// </summary>
    private readonly Dictionary<int, string> _pathsByUnit = new();

    private DataTable _table;

    /// <summary>
    /// Attribute columns actually added to the table; addToTable writes only these, so a field
    /// named like a fixed column never overwrites it.
    /// </summary>
    private HashSet<string> _searchAttributeColumnNames = new(StringComparer.Ordinal);

    public DataTable PerformSearch(
        BackgroundWorker backgroundWorker,
        SearchForTestCasesInfo searchForTestCasesInfo,
        Project currentProject,
        User user,
        int maxResultCount)
    {
        return PerformSearch(
            backgroundWorker.ToCancelable(),
            searchForTestCasesInfo,
            currentProject,
            user,
            maxResultCount);
    }

    public DataTable PerformSearch(
        Cancelable? cancelable,
        SearchForTestCasesInfo searchForTestCasesInfo,
        Project currentProject,
        User user,
        int maxResultCount)
    {
        doSearchSubString(
            cancelable,
            searchForTestCasesInfo,
            currentProject,
            user,
            maxResultCount);

        // Each search builds a new DataTable, so a table returned by an earlier call is not
        // altered by later searches.
        return _table;
    }

    private void doSearchSubString(
        Cancelable? cancelable,
        SearchForTestCasesInfo searchForTestCasesInfo,
        Project currentProject,
        User user,
        int maxResultCount)
    {
        _fieldsByUnit.Clear();
        _pathsByUnit.Clear();

        // A null filter becomes a default instance, so SearchFor and ReviewState are both passed
        // as null.
        if (searchForTestCasesInfo is null)
        {
            searchForTestCasesInfo = new SearchForTestCasesInfo();
        }

        cancelable.CheckThrowCancel();

        // The visibility check is captured once and reused for every candidate of this search.
        Func<TestCase, bool> visibilityCheck =
            new TestCaseTreeController(currentProject, user).CaptureVisibilityCheck();

        var searchedTestCases = new List<TestCase>();
        // Zero or negative means no limit.
        var requestedResultCount = maxResultCount > 0 ? maxResultCount : int.MaxValue;
        // The first page is clamped to 128..512 rows, so hidden candidates can be skipped without
        // an extra round trip. For example, a limit of 50 reads 128, 300 reads 300, and no limit
        // reads 512.
        var pageSize = Math.Clamp(requestedResultCount, 128, 512);
        var lastLoadedTestCaseId = 0;
        while (searchedTestCases.Count < requestedResultCount)
        {
            cancelable.CheckThrowCancel();
            var testCasePage = currentProject.TestCaseManager.ReadLibrarySearchPage(
                searchForTestCasesInfo.SearchFor,
                searchForTestCasesInfo.ReviewState,
                pageSize,
                lastLoadedTestCaseId);
            foreach (var candidate in testCasePage)
            {
                cancelable.CheckThrowCancel();
                // Set for every candidate read, visible or not, and passed as the cursor to the
                // next page request.
                lastLoadedTestCaseId = candidate.ID;
                if (visibilityCheck(candidate))
                {
                    searchedTestCases.Add(candidate);
                    if (searchedTestCases.Count == requestedResultCount)
                    {
                        // This leaves only the foreach; the while condition then sees the limit
                        // reached and stops.
                        break;
                    }
                }
            }

            // A short page means the search has no further rows, so the loop ends even below the
            // limit.
            if (testCasePage.Count < pageSize)
            {
                break;
            }

            // Pages after the first always use the largest size.
            pageSize = 512;
        }

        createTableStructure(searchedTestCases);
        var resultIndex = 0;
        foreach (var testCase in searchedTestCases)
        {
            addToTable(testCase);
            // Cancellation is checked on rows 0, 10, 20 and so on, keeping the check off most
            // rows.
            if (resultIndex % 10 == 0)
            {
                cancelable.CheckThrowCancel();
            }
            resultIndex++;
        }
    }

    private void createTableStructure(IReadOnlyCollection<TestCase> testCases)
    {
        _table = new DataTable("test-cases");
        _searchAttributeColumnNames = new HashSet<string>(StringComparer.Ordinal);
        _table.Columns.Add("Title", typeof(string));
        _table.Columns.Add("Path", typeof(string));
        _table.Columns.Add("DateCreated", typeof(DateTime));
        _table.Columns.Add("UserCreated", typeof(string));
        _table.Columns.Add("DateModified", typeof(DateTime));
        _table.Columns.Add("UserModified", typeof(string));
        _table.Columns.Add("TestCase", typeof(object));

        // A field whose name matches a fixed column such as "Title" is skipped here and left out
        // of _searchAttributeColumnNames.
        foreach (var searchAttributeColumn in createListDisplayableAttributeColumns(testCases))
        {
            if (!_table.Columns.Contains(searchAttributeColumn.Name))
            {
                _table.Columns.Add(searchAttributeColumn.Name, searchAttributeColumn.ValueType);
                _searchAttributeColumnNames.Add(searchAttributeColumn.Name);
            }
        }
    }

    private List<SearchAttributeColumn> createListDisplayableAttributeColumns(
        IEnumerable<TestCase> testCases)
    {
        var searchAttributeColumns = new List<SearchAttributeColumn>();
        // Maps a name to its list index, so columns keep first-seen order and a record can be
        // replaced in place.
        var searchAttributeColumnIndexesByName = new Dictionary<string, int>(StringComparer.Ordinal);
        foreach (var testCase in testCases)
        {
            foreach (var attributeStyleField in getEffectiveListDisplayableFields(testCase))
            {
                if (string.IsNullOrWhiteSpace(attributeStyleField.Name))
                {
                    continue;
                }

                // A field without a .NET type gets an object column.
                var fieldType = attributeStyleField.FieldInfo.NetType ?? typeof(object);
                if (searchAttributeColumnIndexesByName.TryGetValue(attributeStyleField.Name, out var searchAttributeColumnIndex))
                {
                    // The same name with different types in different units widens the column to
                    // object. For example, an int in one unit and a string in another gives
                    // object.
                    if (searchAttributeColumns[searchAttributeColumnIndex].ValueType != fieldType)
                    {
                        searchAttributeColumns[searchAttributeColumnIndex] =
                            searchAttributeColumns[searchAttributeColumnIndex] with { ValueType = typeof(object) };
                    }
                    continue;
                }

                searchAttributeColumnIndexesByName.Add(attributeStyleField.Name, searchAttributeColumns.Count);
                searchAttributeColumns.Add(new SearchAttributeColumn(attributeStyleField.Name, fieldType));
            }
        }

        return searchAttributeColumns;
    }

    private sealed record SearchAttributeColumn(
        string Name,
        Type ValueType);

    private void addToTable(TestCase testCase)
    {
        // With no table built, the case is dropped silently.
        var row = _table?.NewRow();
        if (row is null)
        {
            return;
        }

        row["Title"] = testCase.TitleIntelligent;
        if (!_pathsByUnit.TryGetValue(testCase.TestUnitID, out var path))
        {
            _pathsByUnit[testCase.TestUnitID] = path = testCase.VisualParentPath;
        }
        row["Path"] = path;
        row["DateCreated"] = testCase.DateCreated;
        row["UserCreated"] = testCase.UserCreated.NameIntelli;
        row["DateModified"] = testCase.DateModified;
        row["UserModified"] = testCase.UserModified.NameIntelli;
        row["TestCase"] = testCase;

        IAttributeAware testCaseWithAttributes = testCase;
        foreach (var acceptedAttribute in getEffectiveListDisplayableFields(testCase))
        {
            // Skips blank names and names that clashed with fixed columns.
            if (!_searchAttributeColumnNames.Contains(acceptedAttribute.Name))
            {
                continue;
            }

            var attribute = testCaseWithAttributes.GetAttribute(acceptedAttribute);
            // Null or empty attributes are stored as DBNull so the cell reads as empty.
            if (attribute is null || DBObjectBase.IsNullOrEmpty(attribute))
            {
                row[acceptedAttribute.Name] = DBNull.Value;
            }
            else
            {
                row[acceptedAttribute.Name] = attribute.Value;
            }
        }

        _table?.Rows.Add(row);
    }

    private AttributeStyleField[] getEffectiveListDisplayableFields(TestCase testCase)
    {
        if (_fieldsByUnit.TryGetValue(testCase.TestUnitID, out var cachedFields))
        {
            return cachedFields;
        }

        var attributeStyle = ((IAttributeAware)testCase).EffectiveDefaultAttributeStyleForThisElement;
        // A missing style caches an empty array, so the unit is not queried again; all cases of a
        // unit share the first case's fields.
        return _fieldsByUnit[testCase.TestUnitID] =
            attributeStyle?.ListDisplayableFields.ToArray() ?? [];
    }
}
