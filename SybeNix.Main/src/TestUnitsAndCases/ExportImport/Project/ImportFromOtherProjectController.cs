/*
 * Copies a selected tree of test units and test cases from another project into a destination
 * project, beneath a chosen parent test unit. Import first copies the source project's test
 * variants when that project uses them. It then walks each top-level node recursively: a test unit
 * node is cloned, and its children are imported under that clone. A test case node is cloned under
 * the current parent. Every node checks the cancel object first, reports its title through the
 * progress delegate, and gets the configured prefix and suffix added to its title when the
 * information object asks for it.
 */
using System;
using System.Linq;

namespace SybeNix.Main.TestUnitsAndCases.ExportImport.Project {
    using Runtime.Code.BusinessLogic.Projects;
    using Runtime.Code.BusinessLogic.TestUnitsAndCases;
    using Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
    using Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
    using RuntimeBase.Code.Collections;
    using Runtime.Code.ThreadPooling;
    using Properties;
    using Runtime.Code.BusinessLogic.Variants;

    internal sealed class ImportFromOtherProjectController {
        private Project _destinationProject;
        private Ralvenor.VoyagerLibrary.Core.Common.IO.Cancelable _cancelable;
        private ReportProgressDelegate _notifyProgress;

        public ImportFromOtherProjectController(Project destinationProject
            , Ralvenor.VoyagerLibrary.Core.Common.IO.Cancelable cancelable
            , ReportProgressDelegate notifyProgress) {

            _destinationProject = destinationProject;
            _cancelable = cancelable;
            _notifyProgress = notifyProgress;
        }

        /// <summary>
        /// The returned result object is created empty and is not filled by any step here.
        /// </summary>
        public ImportFromOtherProjectResult Import(ImportFromOtherProjectInformation infos) {
            ImportFromOtherProjectResult result = new ImportFromOtherProjectResult();
            // Variants are copied before any node is cloned, so they already exist in the
            // destination when test cases are copied.
            checkEnsureVariants(infos);
            foreach (var node in infos.SourceItems.DirectChildren.Nodes) {
                doFillWithTestSuitsAndTestCases(infos, infos.ParentTestUnit, node);
            }

            return result;
        }

        private void checkEnsureVariants(ImportFromOtherProjectInformation infos) {
            // Only the first top-level node is used to find the source project. An empty
            // selection, or a first node whose Data.Value is null, skips variant copying.
            if (infos.SourceItems.DirectChildren.Nodes.Any()) {
                var sourceObj = infos.SourceItems.DirectChildren.Nodes.First().Data.Value;
                if (sourceObj != null) {
                    var sourceProject = sourceObj.Project;
                    if (sourceProject.Settings.RawUseTestVariants) {
                        _destinationProject.Settings.RawUseTestVariants = true;
                        _destinationProject.Settings.Store();
                        foreach (var variant in sourceProject.TestVariantManager.GetAllTestVariants()) {
                            TestVariantCloneController.Clone(variant, _destinationProject);
                        }
                    }
                }
            }
        }

        private void doFillWithTestSuitsAndTestCases(ImportFromOtherProjectInformation infos
            , TestUnit parent
            , INode<TestUnitOrCaseOrVariantHolder> sourceNode) {

            // This is checked once per node, so cancelling stops the walk before the next unit or
            // case is cloned.
            CancelHelper.CheckThrowCancel(_cancelable, null);

            if (sourceNode.Data.TestUnit != null) {
                var sourceTestUnit = sourceNode.Data.TestUnit;
                _notifyProgress(string.Format(Resources.SR_ImportTestCasesFromOtherProjectWizardForm_doFillWithTestSuitsAndTestCases_ImportingTestSuit
                    , sourceTestUnit.Title));
                TestUnit newTestUnit = TestUnitCloneController.ShallowClone(sourceTestUnit, _destinationProject, parent);
                // The clone is stored a second time only when its title was changed.
                if (infos.MustAdjustTestSuitName) {
                    newTestUnit.Title = infos.AdjustTestSuitName(newTestUnit.Title);
                    newTestUnit.Store(null);
                }
                foreach (var node in sourceNode.DirectChildren.Nodes) {
                    doFillWithTestSuitsAndTestCases(infos, newTestUnit, node);
                }
            } else if (sourceNode.Data.TestCase != null) {
                // A test case needs a parent unit, so a top-level case with a null ParentTestUnit
                // throws here.
                if (parent == null) {
                    throw new ArgumentNullException("parent");
                }
                var sourceTestCase = sourceNode.Data.TestCase;
                _notifyProgress(string.Format(Resources.ImportingTestCase
                    , sourceTestCase.Title));
                TestCase newTestCase = TestCaseCloneController.DeepClone(sourceTestCase, _destinationProject, parent);
                if (infos.MustAdjustTestCaseName) {
                    newTestCase.Title = infos.AdjustTestCaseName(newTestCase.Title);
                    newTestCase.Store(null);
                }
            }
        }
    }
}
