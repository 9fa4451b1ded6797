/*
 * Groups test case models under one element's ID and name, as a list for a view.
 */
using System;
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.ViewModels.TestCase
{
    public class TestCaseListModel
    {
        public IEnumerable<TestCaseModel> TestCases { get; set; }

        public int ElementId { get; set; }
        public String Name { get; set; }
    }
}
