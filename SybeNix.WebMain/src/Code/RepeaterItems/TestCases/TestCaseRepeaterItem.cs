/*
 * Wraps a test case for lists. It exposes the ID, the plain and formatted titles, the visual
 * parent path and a details link built from the ~/testcase/{id} route template.
 */
using System.Collections.Generic;
using SybeNix.WebMain.Code.RepeaterItems.Base;
using SybeNix.WebMain.Code.UI;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

namespace SybeNix.WebMain.Code.RepeaterItems.TestCases
{
    public class TestCaseRepeaterItem : RepeaterItemBase<TestCaseRepeaterItem, TestCase>
    {
        public int TestCaseID
        {
            // Returns the same value as the inherited ID property.
            get { return Item.ID; }
        }

        public string Name
        {
            get { return Item.Title; }
        }

        public string NameIntelligent
        {
            get { return Item.TitleIntelligent; }
        }

        public string Path
        {
            get { return Item.VisualParentPath; }
        }

        public string DetailsPageLink
        {
            get
            {
                // The ID fills the friendly id parameter of the route template, formatted with
                // invariant culture.
                return new Ralvenor.VoyagerLibrary.WebForms.QueryString
                {
                    BeforeUrl = @"~/testcase/{id}",
                }
                .SetFriendlyParameter("id", Item.ID.ToString(System.Globalization.CultureInfo.InvariantCulture))
                .AllUrl;
            }
        }
    }

    /// <summary>
    /// Typed list of test case items; its IEnumerable constructor passes the items to the base
    /// class, which may sort them.
    /// </summary>
    public class TestCaseRepeaterItemCollection : RepeaterItemCollectionBase<TestCaseRepeaterItem, TestCase>
    {
        public TestCaseRepeaterItemCollection() { }


        public TestCaseRepeaterItemCollection(IEnumerable<TestCaseRepeaterItem> items)
            : base(items)
        { }
    }
}
