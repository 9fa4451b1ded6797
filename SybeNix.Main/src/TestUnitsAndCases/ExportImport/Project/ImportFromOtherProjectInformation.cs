/*
 * Holds the options for an import from another project: the destination parent unit, the selected
 * source tree, and name prefixes and suffixes for imported test units and test cases.
 */
using System;
using SybeNix.RuntimeBase.Code.Collections;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases;

namespace SybeNix.Main.TestUnitsAndCases.ExportImport.Project {
    internal class ImportFromOtherProjectInformation {
        public TestUnit ParentTestUnit {
            get;
            set;
        }

        public ITree<TestUnitOrCaseOrVariantHolder> SourceItems {
            get;
            set;
        }

        /// <summary>
        /// The getter is private, so callers set the affixes but read them only through the
        /// MustAdjust and Adjust members.
        /// </summary>
        public string TestSuitsNamePrefix {
            private get;
            set;
        }

        public string TestSuitsNameSuffix {
            private get;
            set;
        }

        public string TestCasesNamePrefix {
            private get;
            set;
        }

        public string TestCasesNameSuffix {
            private get;
            set;
        }

        /// <summary>
        /// True when either affix is non-empty. Whitespace-only text also counts, even though the
        /// Adjust methods trim it away.
        /// </summary>
        public bool MustAdjustTestCaseName {
            get {
                return !string.IsNullOrEmpty(TestCasesNamePrefix)
                    || !string.IsNullOrEmpty(TestCasesNameSuffix);
            }
        }

        public bool MustAdjustTestSuitName {
            get {
                return !string.IsNullOrEmpty(TestSuitsNamePrefix)
                    || !string.IsNullOrEmpty(TestSuitsNameSuffix);
            }
        }

        /// <summary>
        /// Joins the trimmed prefix, name and suffix with no separator, and a null part becomes
        /// empty. For example, prefix " Copy ", name "Login" and no suffix give "CopyLogin".
        /// </summary>
        public string AdjustTestSuitName(string name) {
            return makeAddable(TestSuitsNamePrefix).Trim()
                + makeAddable(name).Trim()
                + makeAddable(TestSuitsNameSuffix).Trim();
        }

        public string AdjustTestCaseName(string name) {
            return makeAddable(TestCasesNamePrefix).Trim()
                + makeAddable(name).Trim()
                + makeAddable(TestCasesNameSuffix).Trim();
        }

        private static string makeAddable(string text) {
            if (!string.IsNullOrEmpty(text)) {
                return text;
            } else {
                return string.Empty;
            }
        }
    }
}
