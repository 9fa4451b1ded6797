/*
 * Applies a test variant preset to the test cases of a test unit and, if deep, to those of all
 * nested units, after the user confirms. Apply runs coreApplyPreset on a background worker under a
 * cancelable progress dialog and then reports how many test cases changed and how many were
 * skipped. For each test case, coreApplyPresetToSingleTestCase adds one new variant for every
 * preset value group that no existing variant already matches. A test case that already matches
 * every group counts as not modified.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using SybeNix.Main.Helper.Progress;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;
using SybeNix.Runtime.Code.ThreadPooling;
using ExtendedControlsLibrary.Specialized.MessageBox;
using SybeNix.AppVersion;
using Ralvenor.VoyagerLibrary.Core.Common.IO;

namespace SybeNix.Main.TestUnitsAndCases.TestUnits
{
    internal static class TestVariantPresetApplier
    {
        #region Public interface

        public static void Apply(IWin32Window owner, TestUnit testUnit, TestVariantPreset presetToApply, bool deep)
        {
            // No is the default button, so pressing Enter on the confirmation does not apply the
            // preset.
            var res = ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBox.Show(
                new ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBoxInformation
                {
                    Owner = owner,
                    Text = Resources.ConfirmApplyPreset,
                    Caption = AppVersionInfo.AppName,
                    Buttons = MessageBoxButtons.YesNo,
                    Icon = MessageBoxIcon.Question,
                    DefaultButton = MessageBoxDefaultButton.Button2,
                }.SetButtonText(DialogResult.Yes, Resources.ApplyPreset)
                 .SetButtonText(DialogResult.No, Resources.SR_Cancel));

            if (res == DialogResult.Yes)
            {
                // Assigned only inside the worker. If the worker never assigns it, no summary is
                // shown.
                ApplyResult applyResult = null;

                var prm = new BackgroundWorkerLongProgressGuiParameters();
                prm.OwnerForm = owner;
                prm.Text = Resources.ApplyingPreset;
                prm.CallAsynchronWithGui = true;
                prm.Worker = (sender, e) =>
                {
                    var bgw = (BackgroundWorker)sender;

                    applyResult = coreApplyPreset(bgw.ToCancelable(), testUnit, presetToApply, deep);
                };

                prm.CancellationMode = ProgressCancellationMode.Cancelable;

                using (new BackgroundWorkerLongProgressGui(prm))
                { }


                // The summary message is chosen by count. For example, 3 modified and 1 skipped
                // gives AppliedNPresetsSkipped1 formatted with 3, while 0 modified falls into the
                // plural branch and gives AppliedNPresets with 0.
                if (applyResult != null)
                {
                    string s;

                    if (applyResult.ModifiedTestCaseCount == 1)
                    {
                        if (applyResult.NotModifiedTestCaseCount > 0)
                        {
                            if (applyResult.NotModifiedTestCaseCount == 1)
                                s = Resources.Applied1PresetSkipped1;
                            else
                                s = string.Format(Resources.Applied1PresetSkippedN, applyResult.NotModifiedTestCaseCount);
                        }
                        else
                            s = Resources.Applied1Preset;
                    }
                    else
                    {
                        if (applyResult.NotModifiedTestCaseCount > 0)
                        {
                            if (applyResult.NotModifiedTestCaseCount == 1)
                                s = string.Format(Resources.AppliedNPresetsSkipped1, applyResult.ModifiedTestCaseCount);
                            else
                                s = string.Format(Resources.AppliedNPresetsSkippedN, applyResult.ModifiedTestCaseCount, applyResult.NotModifiedTestCaseCount);
                        }
                        else
                            s = string.Format(Resources.AppliedNPresets, applyResult.ModifiedTestCaseCount);
                    }

                    ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBox.Show(
                    new ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBoxInformation
                    {
                        Owner = owner,
                        Text = s,
                        Caption = AppVersionInfo.AppName,
                        Buttons = MessageBoxButtons.OK,
                        Icon = MessageBoxIcon.Information,
                    });
                }
            }
        }

        #endregion Public interface

        #region Private helper

        private sealed class ApplyResult
        {
            public int ModifiedTestCaseCount { get; set; }
            public int NotModifiedTestCaseCount { get; set; }
        }

        /// <summary>
        /// The cancel check runs before each test case and on entry to each recursive call. With a
        /// null testUnit and deep false, the result is 0 and 0. With a null testUnit and deep true,
        /// the walk starts at the project's root test units.
        /// </summary>
        private static ApplyResult coreApplyPreset(Cancelable cancelable, TestUnit testUnit, TestVariantPreset presetToApply, bool deep)
        {
            CancelHelper.CheckThrowCancel(cancelable);

            var result = new ApplyResult();

            if (testUnit != null)
            {
                foreach (var tc in testUnit.ChildTestCases)
                {
                    CancelHelper.CheckThrowCancel(cancelable);

                    if (coreApplyPresetToSingleTestCase(tc, presetToApply))
                        result.ModifiedTestCaseCount++;
                    else
                        result.NotModifiedTestCaseCount++;
                }
            }

            if (deep)
            {
                // The recursion always passes true, so the whole subtree below each unit is
                // visited, and its counts are added into this result.
                foreach (var tu in testUnit == null ? presetToApply.Project.TestUnitManager.GetRootTestUnits() : testUnit.ChildTestUnits)
                {
                    var subResult = coreApplyPreset(cancelable, tu, presetToApply, true);
                    result.ModifiedTestCaseCount += subResult.ModifiedTestCaseCount;
                    result.NotModifiedTestCaseCount += subResult.NotModifiedTestCaseCount;
                }
            }

            return result;
        }

        /// <summary>
        /// A preset group matches a variant when HasSameContent reports that the group's values
        /// equal the variant's values. For example, with groups {A1,B1} and {A2,B1} and an existing
        /// variant {A1,B1}, only {A2,B1} is added and the method returns true. A second run then
        /// finds every group matched and returns false.
        /// </summary>
        private static bool coreApplyPresetToSingleTestCase(TestCase testCase, TestVariantPreset presetToApply)
        {
            var project = presetToApply.Project;

            var presetValueGroups = presetToApply.PresetValueGroups;

            var unmatchedPresetValueGroups = new List<TestVariantPresetValueGroup>();

            var combis = testCase.Variants;

            foreach (var presetValueGroup in presetValueGroups)
            {
                bool match = false;

                foreach (var combi in combis)
                {
                    if (presetValueGroup.PresetValues.HasSameContent(combi.TestVariantValues))
                    {
                        match = true;
                        break;
                    }
                }

                if (!match)
                {
                    unmatchedPresetValueGroups.Add(presetValueGroup);
                }
            }

            if (unmatchedPresetValueGroups.Count > 0)
            {
                foreach (var presetValueGroup in unmatchedPresetValueGroups)
                {
                    // The variant is stored before its values are created, so each new value can
                    // refer to a stored variant.
                    var newVariant = project.TestCaseManager.CreateNewTestCaseVariant();
                    newVariant.TestCase = testCase;
                    newVariant.Store();

                    foreach (var legacyPresetValue in presetValueGroup.PresetValues)
                    {
                        var newVariantValue = project.TestCaseManager.CreateNewTestCaseVariantValue();
                        newVariantValue.TestCaseVariant = newVariant;
                        // Each new variant value points at the same TestVariantValue as the preset
                        // value.
                        newVariantValue.TestVariantValue = legacyPresetValue.TestVariantValue;
                        newVariantValue.Store();
                    }
                }

                return true;
            }

            return false;
        }

        #endregion Private helper
    }
}
