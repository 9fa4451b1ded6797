using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

/// <summary>
/// Encapsulates a collection of test case quick cell objects
/// </summary>
public class TestCaseQuickCellCollection : DBObjectCollectionBase<TestCaseQuickCell>
{
    #region TestCaseCollection members

    /// <summary>
    /// Calculates the hash string for all test case quick cell objects in the collection
    /// </summary>
    /// <returns>The IDs of all cells, each followed by a dash.</returns>
    public string CalculateHash()
    {
        // The result depends on the order of the collection, so the same cells in another order
        // give another hash; an empty collection gives an empty string.
        StringBuilder hash = new ();

        foreach (TestCaseQuickCell testCaseQuickCell in this)
        {
            // Example: cells with IDs 5 and 12 give "5-12-".
            hash.Append(testCaseQuickCell.ID);
            hash.Append('-');
        }

        return hash.ToString();
    }

    /// <summary>
    /// Tries to get the cell whose style field is equal to <paramref name="styleField"/>.
    /// </summary>
    public TestCaseQuickCell GetCellForStyleField(QuickStyleField styleField)
    {
        // An empty field counts as missing and is rejected like null.
        if(styleField == null || styleField.IsEmpty)
            throw new ArgumentNullException();

        // When several cells share the field, the first one in collection order is returned; null
        // when none match.
        return this.FirstOrDefault(c => c.QuickStyleFieldID == styleField.ID);
    }
    #endregion //TestCaseCollection members

    #region Constructors
    /// <summary>
    /// Initializes a new instance of the TestCaseQuickCellCollection class.
    /// </summary>
    public TestCaseQuickCellCollection() {}

    /// <summary>
    /// Initializes a new instance of the TestCaseQuickCellCollection class.
    /// </summary>
    public TestCaseQuickCellCollection(IEnumerable<TestCaseQuickCell> collection) : base(collection, true)
    {
        // Cells are sorted by order position and then by ID, so CalculateHash and
        // GetCellForStyleField see them in that order.
        Sort();
    }
    #endregion //Constructors
}
