/*
 * Runs a non-modal wizard that shows the planned test case variants of one test run one at a time,
 * loads each variant's result item into an embedded editor and holds an edit lock on the variant
 * while it is shown. Navigation state is a cached visible count and index plus the current
 * variant; content filter flags and a per-user result-status filter narrow the visible list, and
 * changing either one clears the cache and forces a recount. Every move follows the same order:
 * store the current result, release the lock, pick the new variant (creating and storing a result
 * item if it has none), then coreLoad. coreLoad locks the new variant, evaluates prerequisite
 * blockers and updates the buttons. Closing stores the current page and may mark the run finished.
 * The designer layout is rebuilt in code as a header, content and footer table, and its row
 * heights are re-measured asynchronously.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils.Layout;
using ExtendedControlsLibrary.Skinning.CustomButton;
using ExtendedControlsLibrary.Skinning.CustomDropDownButton;
using ExtendedControlsLibrary.Skinning.CustomLabelEdit;
using ExtendedControlsLibrary.Specialized;
using ExtendedControlsLibrary.Specialized.MessageBox;
using MoreLinq.Extensions;
using Newtonsoft.Json.Linq;
using DevExpress.XtraEditors;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedTree;
using SybeNix.Main.Helper.Layout;
using SybeNix.Main.Main;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestPlansAndRuns;
using SybeNix.Main.TestPlansAndRuns.PlannedTestCases.ForWizard;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.ThreadPooling;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using SybeNix.Main.TestPlansAndRuns.TestRuns.Wizard.MenuStates;
using SybeNix.DynamicScripting.Code.TemplateScripting;
using SybeNix.Runtime.Code.BusinessLogic.Filtering;
using Ralvenor.VoyagerLibrary.Core.Tools;
using DevExpress.XtraBars;
using PersistenceHelper=Ralvenor.VoyagerLibrary.Core.WinForms.Persistance.WinFormsPersistanceHelper;

namespace SybeNix.Main.TestPlansAndRuns.TestRuns.Wizard
{
 /// <summary>
 /// Implements IRenderScopeContextProvider so a render scope sees the current result's variant as
 /// the selected object. The protected virtual Read/Store/Acquire members wrap every data, lock and
 /// message box access, so a subclass can replace them without touching the navigation logic.
 /// </summary>
 public class PerformTestsWizardForm : ExtendedNonModalFormBase, IRenderScopeContextProvider
 {
        /// <summary>
        /// Caption of the placeholder child that a jump-menu submenu holds until it is filled.
        /// fillChilds treats a first link with exactly this caption as "not filled yet", so the
        /// text only has to differ from any real title.
        /// </summary>
        private const string Dummy = "fbd31fee-441f-4fd8-bb3e-bd29500922c4";
        
        /// <summary>
        /// One cache shared by every variant listing, neighbour search and menu image request. It
        /// is cleared whenever a filter changes, so filtered lists computed under the old filter
        /// are not reused.
        /// </summary>
        private readonly AdHocBusinessLogicCache _adHocCache = new();
        /// <summary>
        /// Number of variants visible under the current filters. Null means checkFillCountAndIndex
        /// must recount before the value is used.
        /// </summary>
        private int? _allPlannedTestCaseVariantsCount;
        private PlannedTestCaseVariant _currentTestedPlannedTestCaseVariant;
        /// <summary>
        /// Zero-based position of the current variant in the visible list. Setting it to null,
        /// alone or together with the count, makes checkFillCountAndIndex search for the current
        /// variant again; adjustIndexLimits clamps it into range.
        /// </summary>
        private int? _currentTestedPlannedTestCaseVariantIndex;
        /// <summary>
        /// Lock guard for the shown variant, set only when the lock manager grants editing.
        /// ReleaseWizardLock unlocks it and sets it back to null.
        /// </summary>
        private LockGuard _lg;
        /// <summary>
        /// Pairs jump-menu items with the variant or test unit they stand for, so their state icons
        /// can be refreshed after a store. Entries are dropped when ClearWizardMenuLinks removes
        /// their item.
        /// </summary>
        private readonly List<MenuMapItem> _menuMap = [];
        private TestRunTreeItemHolder _tih;
        /// <summary>
        /// Start variant requested by the caller. seekPlannedTestCaseVariant consumes it once and
        /// then sets it to null.
        /// </summary>
        private PlannedTestCaseVariant _wantStartAtPlannedTestCaseVariant;
        /// <summary>
        /// Flag combination of content filters; None shows every variant of the run.
        /// </summary>
        private TestRunContentFilter _contentFilter;
        /// <summary>
        /// The wizard's own copy of the user's result-status filter. It only narrows the list while
        /// it is active and the user is allowed to use it.
        /// </summary>
        private ResultStatusFilter _wizardResultStatusFilter = new();
        /// <summary>
        /// Read from project settings in the constructor; when true, menu items get result state
        /// icons and unit submenus get a coloured caption instead of the unit glyph.
        /// </summary>
        private readonly bool _allowStateIconsInTestRunWizardJumpSelectorMenu;
        private static readonly System.Drawing.Color _testRunMenuItemForeColor = System.Drawing.Color.DodgerBlue;
        /// <summary>
        /// Label that replaces the hidden editor when no variant matches the filters. It is created
        /// on first use and disposed again by RemoveNoFilterMatch.
        /// </summary>
        private ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl _lockedLabel;
        /// <summary>
        /// Read from settings in the constructor: true builds the jump menu as one flat list of
        /// variants, false as nested test unit submenus.
        /// </summary>
        private readonly bool _useFlatMenu;
        
        private System.ComponentModel.IContainer components;
        private MySimpleButton buttonNext;
        private MySimpleButton buttonPrevious;
        private MySimpleButton buttonOK;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel3;
        private PlannedTestCaseResultItemEditControl editControl;
        private System.Windows.Forms.ToolTip toolTipProvider;
        private MyDropDownButton buttonSelector;
        private MyLabelControl pathLabel;
        private MyLabelBoldControl testCaseLabel;
        private DevExpress.XtraBars.BarManager barManager;
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;
        private PopupMenu filterPopupMenu;
        private BarCheckItem buttonShowAllTestCases;
        private BarCheckItem buttonShowUnfilledTestCases;
        private BarCheckItem buttonShowSuccessfulTestCases;
        private BarCheckItem buttonShowErroneousTestCases;
        private BarCheckItem buttonShowFilledTestCases;
        private MyDropDownButton buttonFilter;
        private MyLabelControl filterStateLabel;
        private PopupMenu selectorPopupMenu;
        private FormBottomPanel formBottomPanel1;
        private TableLayoutPanel wizardRootTablePanel;
        private System.Windows.Forms.Panel wizardContentPanel;
        private TablePanel wizardHeaderTablePanel;
        private TablePanel wizardFooterTablePanel;
        /// <summary>
        /// Set once the code-built table layout exists; the font and DPI overrides do nothing
        /// before that.
        /// </summary>
        private bool _wizardLayoutReady;
        /// <summary>
        /// Guards MeasureWizardLayout against re-entry, because the size changes it makes raise
        /// events that queue another measure.
        /// </summary>
        private bool _measuringWizardLayout;
        /// <summary>
        /// True while a measure is waiting in the message queue, so a burst of change events posts
        /// only one callback.
        /// </summary>
        private bool _wizardMeasureQueued;
        /// <summary>
        /// Result of the last prerequisite evaluation for the shown variant, or null when no
        /// variant is shown.
        /// </summary>
        private TestPrerequisiteAssessment _prerequisiteAssessment;
        private System.Windows.Forms.Panel _prerequisitePanel;
        private DevExpress.XtraEditors.LabelControl _prerequisiteMessage;
        private System.Windows.Forms.Panel _prerequisiteLinks;
        private bool _refreshingPrerequisites;
        /// <summary>
        /// Reset on every page load and set once a refresh finds the variant not blocked. coreStore
        /// asks before discarding a blocked result only when this is true.
        /// </summary>
        private bool _prerequisiteEditorWasEditable;
        private DevExpress.XtraEditors.SimpleButton _confirmPrerequisiteRetest;
        private DevExpress.XtraEditors.SimpleButton _refreshPrerequisites;
        /// <summary>
        /// Joined description of the current blockers; the link buttons are rebuilt only when it
        /// changes, so the five-second refresh does not recreate them each time.
        /// </summary>
        private string _prerequisiteLinkSignature;
        private bool _layingOutPrerequisites;
        private BarButtonItem _resetResultStatusFilterItem;
        /// <summary>
        /// False until the first seek has chosen the start variant from the caller's request or the
        /// run's last position; Initialize resets it.
        /// </summary>
        private bool _initialWizardSelectionResolved;
        private IEnumerable<BarCheckItem> allFilterItems
        {
            // Reassigns each item's Tag to its filter flag on every read, so callers can cast Tag
            // back to TestRunContentFilter. The "all" item comes first and carries None.
            get
            {
                buttonShowAllTestCases.Tag = TestRunContentFilter.None;
                buttonShowFilledTestCases.Tag = TestRunContentFilter.FilledPlannedTestCases;
                buttonShowUnfilledTestCases.Tag = TestRunContentFilter.UnfilledPlannedTestCases;
                buttonShowSuccessfulTestCases.Tag = TestRunContentFilter.SuccessfulPlannedTestCases;
                buttonShowErroneousTestCases.Tag = TestRunContentFilter.ErroneousPlannedTestCases;
                
                return new[]
                {
                    buttonShowAllTestCases,
                    buttonShowFilledTestCases,
                    buttonShowUnfilledTestCases,
                    buttonShowSuccessfulTestCases,
                    buttonShowErroneousTestCases
                };
            }
        }
        /// <summary>
        /// Releases the lock before anything else, so the variant is free even when the finish
        /// prompt is declined. The run is marked finished only when the settings ask for it, all
        /// results are filled and the user answers Yes. The main tree is synchronised in every
        /// case.
        /// </summary>
        private void doPerformClose()
        {
            removeLockFromCurrentPlannedTestCaseVariant();

            if (ShouldAskWizardFinish() && ConfirmWizardFinish() == DialogResult.Yes)
            {
                TestRun.State = TestRunState.Finished;
                TestRun.DateFinished = DateTime.Now;
                StoreWizardTestRun();
            }

            syncMainWindow();
        }
        /// <summary>
        /// Takes effect only when the filter differs from the current one: the cache and index are
        /// reset, the list is recounted and the jump menu is emptied so it is rebuilt under the new
        /// filter. The check marks, icon and label are updated on every call. Example:
        /// Filled|Erroneous unchecks "all", checks Filled and Erroneous, unchecks the other two,
        /// shows chart_funnel and puts the enum description into the label.
        /// </summary>
        private void checkApplyFilter(TestRunContentFilter filter)
        {
            if (_contentFilter != filter)
            {
                // Neuer Filter: sofort anwenden (und Index etc. zurücksetzen)
                _contentFilter = filter;
                _adHocCache.Clear();
                _currentTestedPlannedTestCaseVariantIndex = null;
                checkFillCountAndIndex();
                // Wichtig: alten Selector‑Inhalt verwerfen, damit nicht der alte Filter angezeigt wird
                ClearWizardSelector();
                // The pattern covers both an unknown count (null) and an empty list, and either
                // one shows the no-match message instead of the editor.
                if (_allPlannedTestCaseVariantsCount is null or <= 0)
                    SetNoFilterMatch(SybeNix.Main.Properties.Resources.FilterHasNoMatches);
                else
                    RemoveNoFilterMatch();
            }
            
            // Checkbox‑Zustände spiegeln (keine Neu‑Zuweisung von _contentFilter)
            allFilterItems.ForEach(i =>
            {
                // This cast works only because allFilterItems has just set every Tag to a filter
                // flag.
                TestRunContentFilter itemFilter = (TestRunContentFilter)i.Tag;
                
                // None is the zero flag, so HasFlag(None) would be true for every filter; the
                // "all" item is therefore checked only when the filter is exactly None.
                if (itemFilter == TestRunContentFilter.None)
                    i.Checked = filter == TestRunContentFilter.None;
                else
                    i.Checked = filter.HasFlag(itemFilter);
            });

            // The funnel icon shows whether a content filter is active;
            // UpdateWizardResultStatusCaption may switch it to chart_funnel for an active status
            // filter as well.
            buttonFilter.ImageOptions.SvgImage = SybeNix.Main.Main.ModernActionIcons.Vector(_contentFilter == TestRunContentFilter.None ? "funnel" : "chart_funnel");
            filterStateLabel.Text = _contentFilter != TestRunContentFilter.None ? _contentFilter.GetEnumDescription() ?? string.Empty : string.Empty;
            // Runs last so an active result-status filter can replace the label text just set
            // above.
            UpdateWizardResultStatusCaption();
        }
        /// <summary>
        /// Stores, then releases the lock only if the store succeeded. A false result leaves the
        /// page, its lock and the filter unchanged, so the caller must abort.
        /// </summary>
        private bool storeCurrent()
        {
            if (!coreStore()) return false;

            removeLockFromCurrentPlannedTestCaseVariant();
            return true;
        }

        /// <summary>
        /// After a filter change the wizard restarts at the first visible variant. With zero
        /// matches adjustIndexLimits first turns 0 into -1 (0 &gt;= 0) and then back into 0, so
        /// index 0 is still passed on and seek returns no variant.
        /// </summary>
        private void handleAfterFilter()
        {
            checkFillCountAndIndex();
            _currentTestedPlannedTestCaseVariantIndex = 0;
            adjustIndexLimits();
            createNewPlannedTestCaseResultItemInMemory(_currentTestedPlannedTestCaseVariantIndex.GetValueOrDefault(0));
            coreLoad();
        }
        
        /// <summary>
        /// The "all" item sets None directly instead of reading the other items' check states,
        /// which then all become unchecked in checkApplyFilter.
        /// </summary>
        private void buttonShowAllTestCases_ItemClick(object sender, ItemClickEventArgs e)
        {
            using (new WaitCursor(this, WaitCursorOption.NoLockFormCursor))
            {
                if (!storeCurrent()) return;

                checkApplyFilter(TestRunContentFilter.None);
                handleAfterFilter();
            }
        }
        /// <summary>
        /// Like the other three flag items, this one combines the current check states of all four
        /// items through getCombinedFilter and applies the result.
        /// </summary>
        private void buttonShowFilledTestCases_ItemClick(object sender, ItemClickEventArgs e)
        {
            using (new WaitCursor(this, WaitCursorOption.NoLockFormCursor))
            {
                if (!storeCurrent()) return;

                checkApplyFilter(getCombinedFilter());
                handleAfterFilter();
            }
        }

        private void buttonShowUnfilledTestCases_ItemClick(object sender, ItemClickEventArgs e)
        {
            using (new WaitCursor(this, WaitCursorOption.NoLockFormCursor))
            {
                if (!storeCurrent()) return;

                checkApplyFilter(getCombinedFilter());
                handleAfterFilter();
            }
        }

        private void buttonShowSuccessfulTestCases_ItemClick(object sender, ItemClickEventArgs e)
        {
            using (new WaitCursor(this, WaitCursorOption.NoLockFormCursor))
            {
                if (!storeCurrent()) return;

                checkApplyFilter(getCombinedFilter());
                handleAfterFilter();
            }
        }

        private void buttonShowErroneousTestCases_ItemClick(object sender, ItemClickEventArgs e)
        {
            using (new WaitCursor(this, WaitCursorOption.NoLockFormCursor))
            {
                if (!storeCurrent()) return;
                
                checkApplyFilter(getCombinedFilter());
                handleAfterFilter();
            }
        }
        /// <summary>
        /// ORs the flag of each checked item. Checking all four collapses to None, because together
        /// they show everything; Filled plus Unfilled alone stays Filled|Unfilled.
        /// </summary>
        private TestRunContentFilter getCombinedFilter()
        {
            TestRunContentFilter result = TestRunContentFilter.None;

            if (buttonShowFilledTestCases.Checked)
                result |= TestRunContentFilter.FilledPlannedTestCases;

            if (buttonShowUnfilledTestCases.Checked)
                result |= TestRunContentFilter.UnfilledPlannedTestCases;

            if (buttonShowSuccessfulTestCases.Checked)
                result |= TestRunContentFilter.SuccessfulPlannedTestCases;
            
            if (buttonShowErroneousTestCases.Checked)
                result |= TestRunContentFilter.ErroneousPlannedTestCases;

            if (result.HasFlag(TestRunContentFilter.FilledPlannedTestCases) &&
                result.HasFlag(TestRunContentFilter.UnfilledPlannedTestCases) &&
                result.HasFlag(TestRunContentFilter.SuccessfulPlannedTestCases) &&
                result.HasFlag(TestRunContentFilter.ErroneousPlannedTestCases))
            {
                result = TestRunContentFilter.None;
            }
            
            return result;
        }
        /// <summary>
        /// Builds the jump menu lazily on first opening. In flat mode it then checks the item whose
        /// link position equals the current index, so only the shown variant is marked.
        /// </summary>
        private void selectorPopupMenu_BeforePopup(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ensureSelectorFilled();
            if (_useFlatMenu)
            {
                int i = 0;
                int indx = _currentTestedPlannedTestCaseVariantIndex.GetValueOrDefault();
                foreach (BarItemLink link in selectorPopupMenu.ItemLinks)
                {
                    var mi = (BarCheckItem)link.Item;
                    mi.Checked = indx == i;
                    i++;
                }
            }
        }
        
        /// <summary>
        /// Result item being edited, or null when no variant is shown; coreStore skips storing
        /// while it is null.
        /// </summary>
        private PlannedTestCaseResultItem PlannedTestCaseResultItem { get; set; }

        /// <summary>
        /// Lifted nullable comparisons are false when the count or index is null, so an uncounted
        /// state disables moving back.
        /// </summary>
        private bool canGoPrevious
        {
            get
            {
                return _allPlannedTestCaseVariantsCount > 0 && _currentTestedPlannedTestCaseVariantIndex > 0;
            }
        }

        /// <summary>
        /// Evaluates prerequisites as a side effect, so every check uses the current blocked state.
        /// Moving on requires a later position (count 5: index 3 passes, 4 does not) and a blocked
        /// variant, permitted empty results or a chosen result.
        /// </summary>
        private bool canGoNext
        {
            get
            {
                RefreshWizardPrerequisites();
                return _allPlannedTestCaseVariantsCount > 0 &&
                       _currentTestedPlannedTestCaseVariantIndex < (_allPlannedTestCaseVariantsCount - 1) &&
                       ((_prerequisiteAssessment?.IsBlocked == true) ||
                        ReadWizardSettings().TestRunAllowEmptyResults ||
                        editControl.HasTestResultSelected);
            }
        }

        /// <summary>
        /// Set by Initialize; Load, store and close all read it without null checks except where
        /// noted.
        /// </summary>
        public TestRun TestRun { get; private set; }

        DBObjectBaseCollection IRenderScopeContextProvider.SelectedObjects
        {
            // Returns a new collection holding just the current result's variant, or an empty
            // collection when nothing is shown.
            get
            {
                var ptcv = ReadWizardResultVariant(this.PlannedTestCaseResultItem);
                if (ptcv != null)
                {
                    var col = new DBObjectBaseCollection();
                    col.Add(ptcv);

                    return col;
                }
                else
                    return new DBObjectBaseCollection();
            }
        }
		/// <summary>
		/// InitializeComponent must run before InitializeWizardPrerequisites, because the latter
		/// adds its panel to the content panel built at the end of InitializeComponent. Settings
		/// are not read in design mode.
		/// </summary>
		protected internal PerformTestsWizardForm()
        {
            InitializeComponent();
            InitializeWizardPrerequisites();
            if (!ExtendedControlsLibrary.DesignModeHelper.IsDesignMode)
            {
                filterStateLabel.Text = string.Empty;
                var settings = ReadWizardSettings();
                buttonFilter.Visible = settings.AllowFilteringDuringTestRun;
                _useFlatMenu = settings.UseFlatTestRunJumpSelectorMenu;
                _allowStateIconsInTestRunWizardJumpSelectorMenu = settings.AllowStateIconsInTestRunWizardJumpSelectorMenu;
            }
        }
        protected override bool WantSetGlobalIcon
        {
            get { return false; }
        }
        /// <summary>
        /// Read on every call, so a change to the project settings takes effect at the next check.
        /// </summary>
        protected virtual ProjectSettings ReadWizardSettings() => SybeNix.Main.AppHost.MainHost.Current.CurrentProject.Settings;

        /// <summary>
        /// Called from InitializeComponent, so an override runs before the derived class's
        /// constructor body.
        /// </summary>
        protected virtual PlannedTestCaseResultItemEditControl CreateWizardResultEditor()
        {
            return new PlannedTestCaseResultItemEditControl();
        }

        /// <summary>
        /// Must be called before the form loads. It resets the start-selection flag and clears the
        /// result item, so the next load resolves the start variant again; a null start variant
        /// keeps any earlier request.
        /// </summary>
        internal void Initialize(TestRun testRun, TestRunTreeItemHolder tih, PlannedTestCaseVariant wantStartWithPlannedTestCaseVariant)
        {
            TestRun = testRun;
            InitializeWizardResultStatusFilter();
            _initialWizardSelectionResolved = false;
            _tih = tih;
            if (wantStartWithPlannedTestCaseVariant != null)
            {
                _wantStartAtPlannedTestCaseVariant = wantStartWithPlannedTestCaseVariant;
            }
            this.PlannedTestCaseResultItem = null;
        }
        public override void UpdateUI()
        {
            base.UpdateUI();
            editControl.UpdateUI();
        }
        /// <summary>
        /// Fills the header labels from the current result's planned test case; both are empty when
        /// nothing is shown.
        /// </summary>
        protected override void FillItemToControls()
        {
            base.FillItemToControls();
            var caption = ReadWizardCaption();
            pathLabel.Text = caption.Path;
            testCaseLabel.Text = caption.Title;
        }
        /// <summary>
        /// The placeholder in the title is replaced on the first call; later calls find no
        /// placeholder and leave the title unchanged.
        /// </summary>
        protected override void InitiallyFillLists()
        {
            base.InitiallyFillLists();
            Text = Text.Replace("{TestPlanName}", ReadWizardTestPlanTitle());
        }
        /// <summary>
        /// Result items are always editable in this form; every other type defers to the base rule.
        /// </summary>
        public override bool ControlsAreWritable(DBObjectBase obj)
        {
            return obj.GetType() == typeof (PlannedTestCaseResultItem) || base.ControlsAreWritable(obj);
        }

        /// <summary>
        /// Searches all planned test cases of the run, ignoring filters, for the first one with
        /// this test case ID and jumps to its primary variant. Prerequisite blocker links use it;
        /// false means no match was found.
        /// </summary>
        public bool JumpToTestCaseId(int id)
        {
            var ptcv = ReadWizardVariantForCaseId(id);
            if (ptcv == null) return false;

            gotoElement(ptcv);
            return true;
        }

        /// <summary>
        /// Clears the jump menu before disposing components so its handlers are detached and items
        /// the bar manager does not own are disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                ClearWizardSelector();
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PerformTestsWizardForm));
            this.buttonNext = new MySimpleButton();
            this.buttonPrevious = new MySimpleButton();
            this.buttonOK = new MySimpleButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.pathLabel = new MyLabelControl();
            this.testCaseLabel = new MyLabelBoldControl();
            this.buttonSelector = new MyDropDownButton();
            this.selectorPopupMenu = new DevExpress.XtraBars.PopupMenu(this.components);
            this.barManager = new DevExpress.XtraBars.BarManager(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.buttonShowAllTestCases = new DevExpress.XtraBars.BarCheckItem();
            this.buttonShowUnfilledTestCases = new DevExpress.XtraBars.BarCheckItem();
            this.buttonShowSuccessfulTestCases = new DevExpress.XtraBars.BarCheckItem();
            this.buttonShowErroneousTestCases = new DevExpress.XtraBars.BarCheckItem();
            this.buttonShowFilledTestCases = new DevExpress.XtraBars.BarCheckItem();
            this.editControl = this.CreateWizardResultEditor();
            this.toolTipProvider = new System.Windows.Forms.ToolTip(this.components);
            this.buttonFilter = new MyDropDownButton();
            this.filterPopupMenu = new DevExpress.XtraBars.PopupMenu(this.components);
            this.filterStateLabel = new MyLabelControl();
            this.formBottomPanel1 = new ExtendedControlsLibrary.Specialized.FormBottomPanel();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.selectorPopupMenu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.filterPopupMenu)).BeginInit();
            this.formBottomPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonNext
            // 
            resources.ApplyResources(this.buttonNext, "buttonNext");
            this.buttonNext.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonNext.Appearance.Font")));
            this.buttonNext.Appearance.Options.UseFont = true;
            this.buttonNext.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            this.buttonNext.ImageToTextIndent = 6;
            this.buttonNext.ImageOptions.Image = null;
            this.buttonNext.ImageOptions.SvgImage = SybeNix.Main.Main.ModernActionIcons.Vector("navigate_right");
            this.buttonNext.ImageOptions.SvgImageSize = new System.Drawing.Size(16, 16);
            this.buttonNext.ImageOptions.SvgImageColorizationMode = DevExpress.Utils.SvgImageColorizationMode.Default;
            this.buttonNext.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleRight;
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.WantDrawFocusRectangle = true;
            this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
            // 
            // buttonPrevious
            // 
            resources.ApplyResources(this.buttonPrevious, "buttonPrevious");
            this.buttonPrevious.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonPrevious.Appearance.Font")));
            this.buttonPrevious.Appearance.Options.UseFont = true;
            this.buttonPrevious.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            this.buttonPrevious.ImageToTextIndent = 6;
            this.buttonPrevious.ImageOptions.Image = null;
            this.buttonPrevious.ImageOptions.SvgImage = SybeNix.Main.Main.ModernActionIcons.Vector("navigate_left");
            this.buttonPrevious.ImageOptions.SvgImageSize = new System.Drawing.Size(16, 16);
            this.buttonPrevious.ImageOptions.SvgImageColorizationMode = DevExpress.Utils.SvgImageColorizationMode.Default;
            this.buttonPrevious.Name = "buttonPrevious";
            this.buttonPrevious.WantDrawFocusRectangle = true;
            this.buttonPrevious.Click += new System.EventHandler(this.buttonPrevious_Click);
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonOK.Appearance.Font")));
            this.buttonOK.Appearance.Options.UseFont = true;
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.WantDrawFocusRectangle = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panel1.Controls.Add(this.panel2);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.SystemColors.ControlDark;
            this.panel2.Controls.Add(this.panel3);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.Color.White;
            this.panel3.Controls.Add(this.pathLabel);
            this.panel3.Controls.Add(this.testCaseLabel);
            this.panel3.Controls.Add(this.buttonSelector);
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            // 
            // pathLabel
            // 
            resources.ApplyResources(this.pathLabel, "pathLabel");
            this.pathLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("pathLabel.Appearance.Font")));
            this.pathLabel.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("pathLabel.Appearance.ForeColor")));
            this.pathLabel.Appearance.Options.UseFont = true;
            this.pathLabel.Appearance.Options.UseForeColor = true;
            this.pathLabel.Appearance.Options.UseTextOptions = true;
            this.pathLabel.Appearance.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
            this.pathLabel.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.pathLabel.Name = "pathLabel";
            // 
            // testCaseLabel
            // 
            resources.ApplyResources(this.testCaseLabel, "testCaseLabel");
            this.testCaseLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("testCaseLabel.Appearance.Font")));
            this.testCaseLabel.Appearance.Options.UseFont = true;
            this.testCaseLabel.Appearance.Options.UseTextOptions = true;
            this.testCaseLabel.Appearance.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
            this.testCaseLabel.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.testCaseLabel.Name = "testCaseLabel";
            // 
            // buttonSelector
            // 
            resources.ApplyResources(this.buttonSelector, "buttonSelector");
            this.buttonSelector.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonSelector.Appearance.Font")));
            this.buttonSelector.Appearance.Options.UseFont = true;
            this.buttonSelector.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Default;
            this.buttonSelector.DropDownControl = this.selectorPopupMenu;
            this.buttonSelector.ImageOptions.Image = null;
            this.buttonSelector.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleRight;
            this.buttonSelector.Name = "buttonSelector";
            this.buttonSelector.TabStop = false;
            // 
            // selectorPopupMenu
            // 
            this.selectorPopupMenu.Manager = this.barManager;
            this.selectorPopupMenu.Name = "selectorPopupMenu";
            this.selectorPopupMenu.BeforePopup += new System.ComponentModel.CancelEventHandler(this.selectorPopupMenu_BeforePopup);
            // 
            // barManager
            // 
            this.barManager.DockControls.Add(this.barDockControlTop);
            this.barManager.DockControls.Add(this.barDockControlBottom);
            this.barManager.DockControls.Add(this.barDockControlLeft);
            this.barManager.DockControls.Add(this.barDockControlRight);
            this.barManager.Form = this;
            this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.buttonShowAllTestCases,
            this.buttonShowUnfilledTestCases,
            this.buttonShowSuccessfulTestCases,
            this.buttonShowErroneousTestCases,
            this.buttonShowFilledTestCases});
            this.barManager.MaxItemId = 10;
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            resources.ApplyResources(this.barDockControlTop, "barDockControlTop");
            this.barDockControlTop.Manager = this.barManager;
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            resources.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
            this.barDockControlBottom.Manager = this.barManager;
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            resources.ApplyResources(this.barDockControlLeft, "barDockControlLeft");
            this.barDockControlLeft.Manager = this.barManager;
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            resources.ApplyResources(this.barDockControlRight, "barDockControlRight");
            this.barDockControlRight.Manager = this.barManager;
            // 
            // buttonShowAllTestCases
            // 
            resources.ApplyResources(this.buttonShowAllTestCases, "buttonShowAllTestCases");
            this.buttonShowAllTestCases.Id = 2;
            this.buttonShowAllTestCases.Name = "buttonShowAllTestCases";
            this.buttonShowAllTestCases.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.buttonShowAllTestCases_ItemClick);
            // 
            // buttonShowUnfilledTestCases
            // 
            resources.ApplyResources(this.buttonShowUnfilledTestCases, "buttonShowUnfilledTestCases");
            this.buttonShowUnfilledTestCases.Id = 5;
            this.buttonShowUnfilledTestCases.Name = "buttonShowUnfilledTestCases";
            this.buttonShowUnfilledTestCases.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.buttonShowUnfilledTestCases_ItemClick);
            // 
            // buttonShowSuccessfulTestCases
            // 
            resources.ApplyResources(this.buttonShowSuccessfulTestCases, "buttonShowSuccessfulTestCases");
            this.buttonShowSuccessfulTestCases.Id = 7;
            this.buttonShowSuccessfulTestCases.Name = "buttonShowSuccessfulTestCases";
            this.buttonShowSuccessfulTestCases.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.buttonShowSuccessfulTestCases_ItemClick);
            // 
            // buttonShowErroneousTestCases
            // 
            resources.ApplyResources(this.buttonShowErroneousTestCases, "buttonShowErroneousTestCases");
            this.buttonShowErroneousTestCases.Id = 8;
            this.buttonShowErroneousTestCases.Name = "buttonShowErroneousTestCases";
            this.buttonShowErroneousTestCases.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.buttonShowErroneousTestCases_ItemClick);
            // 
            // buttonShowFilledTestCases
            // 
            resources.ApplyResources(this.buttonShowFilledTestCases, "buttonShowFilledTestCases");
            this.buttonShowFilledTestCases.Id = 9;
            this.buttonShowFilledTestCases.Name = "buttonShowFilledTestCases";
            this.buttonShowFilledTestCases.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.buttonShowFilledTestCases_ItemClick);
            // 
            // editControl
            // 
            this.editControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("editControl.Appearance.Font")));
            this.editControl.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.editControl, "editControl");
            this.editControl.Name = "editControl";
            // 
            // buttonFilter
            // 
            resources.ApplyResources(this.buttonFilter, "buttonFilter");
            this.buttonFilter.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("buttonFilter.Appearance.Font")));
            this.buttonFilter.Appearance.Options.UseFont = true;
            this.buttonFilter.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Hide;
            this.buttonFilter.DropDownControl = this.filterPopupMenu;
            this.buttonFilter.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            this.buttonFilter.ImageToTextIndent = 6;
            this.buttonFilter.ImageOptions.Image = null;
            this.buttonFilter.ImageOptions.SvgImage = SybeNix.Main.Main.ModernActionIcons.Vector("funnel");
            this.buttonFilter.ImageOptions.SvgImageSize = new System.Drawing.Size(16, 16);
            this.buttonFilter.ImageOptions.SvgImageColorizationMode = DevExpress.Utils.SvgImageColorizationMode.Default;
            this.buttonFilter.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
            this.buttonFilter.MenuManager = this.barManager;
            this.buttonFilter.Name = "buttonFilter";
            // 
            // filterPopupMenu
            // 
            this.filterPopupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.buttonShowAllTestCases),
            new DevExpress.XtraBars.LinkPersistInfo(this.buttonShowUnfilledTestCases, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.buttonShowFilledTestCases),
            new DevExpress.XtraBars.LinkPersistInfo(this.buttonShowSuccessfulTestCases, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.buttonShowErroneousTestCases)});
            this.filterPopupMenu.Manager = this.barManager;
            this.filterPopupMenu.Name = "filterPopupMenu";
            // 
            // filterStateLabel
            // 
            resources.ApplyResources(this.filterStateLabel, "filterStateLabel");
            this.filterStateLabel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("filterStateLabel.Appearance.Font")));
            this.filterStateLabel.Appearance.Options.UseFont = true;
            this.filterStateLabel.Name = "filterStateLabel";
            // 
            // formBottomPanel1
            // 
            this.formBottomPanel1.Controls.Add(this.filterStateLabel);
            this.formBottomPanel1.Controls.Add(this.buttonOK);
            this.formBottomPanel1.Controls.Add(this.buttonFilter);
            this.formBottomPanel1.Controls.Add(this.buttonNext);
            this.formBottomPanel1.Controls.Add(this.buttonPrevious);
            resources.ApplyResources(this.formBottomPanel1, "formBottomPanel1");
            this.formBottomPanel1.Name = "formBottomPanel1";
            // 
            // PerformTestsWizardForm
            // 
            this.AcceptButton = this.buttonNext;
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.editControl);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.formBottomPanel1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "PerformTestsWizardForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.performTestsWizardForm_FormClosing);
            this.Load += new System.EventHandler(this.performTestsWizardForm_Load);
            this.Shown += new System.EventHandler(this.performTestsWizardForm_Shown);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.selectorPopupMenu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.filterPopupMenu)).EndInit();
            this.formBottomPanel1.ResumeLayout(false);
            this.formBottomPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
            InitializeWizardLayout();
        }

        #endregion

        /// <summary>
        /// Replaces the designer arrangement with a one-column table: a header row, a filling
        /// content row and a footer row. Both outer rows start at 80 pixels and are resized later
        /// by MeasureWizardLayout.
        /// </summary>
        private void InitializeWizardLayout()
        {
            SuspendLayout();

            wizardRootTablePanel = new TableLayoutPanel
            {
                Name = "wizardRootTablePanel",
                Dock = DockStyle.Fill,
                ColumnCount = 1,
                RowCount = 3,
                Margin = Padding.Empty,
                Padding = Padding.Empty,
                TabIndex = 0
            };
            wizardRootTablePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            wizardRootTablePanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 80f));
            wizardRootTablePanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            wizardRootTablePanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 80f));

            // Cells are given as row then column: title in row 0, path in row 1, and the selector
            // in column 1 spanning both rows.
            wizardHeaderTablePanel = CreateWizardTable("wizardHeaderTablePanel");
            wizardHeaderTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100f));
            wizardHeaderTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1f));
            DialogTableLayout.AddCell(wizardHeaderTablePanel, testCaseLabel, 0, 0, Padding.Empty);
            DialogTableLayout.AddCell(wizardHeaderTablePanel, pathLabel, 1, 0, Padding.Empty);
            DialogTableLayout.AddCell(wizardHeaderTablePanel, buttonSelector, 0, 1, Padding.Empty);
            wizardHeaderTablePanel.SetRowSpan(buttonSelector, 2);

            // The header controls were already moved into the new table above, so disposing the
            // old panel no longer disposes them.
            Controls.Remove(panel1);
            panel1.Dispose();

            wizardContentPanel = new System.Windows.Forms.Panel
            {
                Name = "wizardContentPanel",
                Dock = DockStyle.Fill,
                Margin = Padding.Empty,
                Padding = new Padding(LogicalToDeviceUnits(12), 0, LogicalToDeviceUnits(12), 0),
                TabIndex = 1
            };
            // The editor fills the content panel; size limits are cleared so the old designer
            // bounds do not constrain it.
            wizardContentPanel.Controls.Add(editControl);
            editControl.Dock = DockStyle.Fill;
            editControl.Margin = editControl.Padding = Padding.Empty;
            editControl.MinimumSize = editControl.MaximumSize = Size.Empty;

            wizardFooterTablePanel = CreateWizardTable("wizardFooterTablePanel");
            wizardFooterTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1f));
            wizardFooterTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100f));
            // Three auto-sized columns hold Previous, Next and OK; the relative column 1 takes the
            // spare width and pushes them to the right, leaving the filter button on the left.
            for (int column = 0; column < 3; column++)
                wizardFooterTablePanel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 1f));
            DialogTableLayout.AddCell(wizardFooterTablePanel, filterStateLabel, 0, 0, Padding.Empty);
            // The filter state label spans all five columns of row 0, above the button row.
            wizardFooterTablePanel.SetColumnSpan(filterStateLabel, 5);
            DialogTableLayout.AddCell(wizardFooterTablePanel, buttonFilter, 1, 0, Padding.Empty);
            DialogTableLayout.AddCell(wizardFooterTablePanel, buttonPrevious, 1, 2, Padding.Empty);
            DialogTableLayout.AddCell(wizardFooterTablePanel, buttonNext, 1, 3, Padding.Empty);
            DialogTableLayout.AddCell(wizardFooterTablePanel, buttonOK, 1, 4, Padding.Empty);

            // The existing bottom panel becomes the host of the footer table and fills the third
            // row.
            formBottomPanel1.Dock = DockStyle.Fill;
            formBottomPanel1.Padding = formBottomPanel1.Margin = Padding.Empty;
            formBottomPanel1.Controls.Add(wizardFooterTablePanel);

            wizardRootTablePanel.Controls.Add(wizardHeaderTablePanel, 0, 0);
            wizardRootTablePanel.Controls.Add(wizardContentPanel, 0, 1);
            wizardRootTablePanel.Controls.Add(formBottomPanel1, 0, 2);
            Controls.Add(wizardRootTablePanel);
            // Docked controls are laid out in reverse z-order, so bringing the filling table to
            // the front places it in the space left by the bar dock controls.
            wizardRootTablePanel.BringToFront();

            // Trimming is switched off so GetPreferredSize measures the full text; any text, size
            // or appearance change queues a remeasure.
            foreach (var label in new DevExpress.XtraEditors.LabelControl[] { testCaseLabel, pathLabel, filterStateLabel })
            {
                label.Appearance.TextOptions.Trimming = DevExpress.Utils.Trimming.None;
                label.Appearance.Options.UseTextOptions = true;
                label.TextChanged += (_, _) => QueueWizardMeasure();
                label.SizeChanged += (_, _) => QueueWizardMeasure();
                label.Appearance.Changed += (_, _) => QueueWizardMeasure();
            }

            // Buttons size themselves to their text, and any size or visibility change queues a
            // remeasure.
            foreach (var button in WizardButtons())
            {
                button.AutoSize = true;
                button.Dock = DockStyle.Top;
                button.TabStop = true;
                button.SizeChanged += (_, _) => QueueWizardMeasure();
                button.VisibleChanged += (_, _) => QueueWizardMeasure();
            }

            buttonSelector.TextChanged += SelectorTextChanged;
            wizardRootTablePanel.SizeChanged += (_, _) => QueueWizardMeasure();
            HandleCreated += (_, _) => QueueWizardMeasure();

            // Set before ApplyWizardLayoutMetrics so that call and later font or DPI changes can
            // act on the new tables.
            _wizardLayoutReady = true;
            ApplyWizardLayoutMetrics();
            ResumeLayout(true);
        }

        /// <summary>
        /// Both rows auto-size, so row height follows the tallest control in it.
        /// </summary>
        private static TablePanel CreateWizardTable(string name)
        {
            var table = new TablePanel
            {
                Name = name,
                Dock = DockStyle.Fill,
                AutoSize = false,
                Margin = Padding.Empty,
                Padding = Padding.Empty
            };
            table.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
            table.Rows.Add(new TablePanelRow(TablePanelEntityStyle.AutoSize, 1f));
            return table;
        }

        /// <summary>
        /// Includes the selector button; footer measurement filters it out again because it sits in
        /// the header.
        /// </summary>
        private DevExpress.XtraEditors.SimpleButton[] WizardButtons()
        {
            return new DevExpress.XtraEditors.SimpleButton[] { buttonFilter, buttonPrevious, buttonNext, buttonOK, buttonSelector };
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            if (_wizardLayoutReady)
                ApplyWizardLayoutMetrics();
        }

        protected override void OnDpiChanged(DpiChangedEventArgs e)
        {
            base.OnDpiChanged(e);
            if (_wizardLayoutReady)
                ApplyWizardLayoutMetrics();
        }

        /// <summary>
        /// Scales gaps and padding to the current DPI, e.g. at 150 % the 8 px gap becomes 12 and
        /// the 12 px padding becomes 18. It also pushes the form font to the labels, buttons and
        /// editor, then lays out the prerequisite panel and queues a remeasure.
        /// </summary>
        private void ApplyWizardLayoutMetrics()
        {
            int gap = LogicalToDeviceUnits(8);
            int padding = LogicalToDeviceUnits(12);

            wizardHeaderTablePanel.Padding = wizardFooterTablePanel.Padding = new Padding(padding);
            wizardContentPanel.Padding = new Padding(padding, 0, padding, padding);

            foreach (var label in new DevExpress.XtraEditors.LabelControl[] { testCaseLabel, pathLabel, filterStateLabel })
                label.Font = Font;

            testCaseLabel.Appearance.FontStyleDelta = FontStyle.Bold;
            testCaseLabel.Margin = new Padding(0, 0, gap, gap);
            pathLabel.Margin = new Padding(0, 0, gap, 0);
            filterStateLabel.Margin = new Padding(0, 0, 0, gap);

            foreach (var button in WizardButtons())
            {
                button.Font = Font;
                button.Padding = new Padding(padding, LogicalToDeviceUnits(4), padding, LogicalToDeviceUnits(4));
                button.Margin = new Padding(gap, 0, 0, 0);
            }

            buttonSelector.MinimumSize = new Size(LogicalToDeviceUnits(80), 0);
            buttonFilter.Margin = Padding.Empty;
            editControl.Font = Font;
            if (_lockedLabel != null)
                _lockedLabel.Font = Font;

            LayoutWizardPrerequisites();
            QueueWizardMeasure();
        }

        private void SelectorTextChanged(object sender, EventArgs e)
        {
            QueueWizardMeasure();
        }

        /// <summary>
        /// Coalesces many change events into one posted measure; it needs a window handle for
        /// BeginInvoke. The flag is cleared inside the callback before measuring, so changes made
        /// during the measure can queue another one.
        /// </summary>
        private void QueueWizardMeasure()
        {
            if (!_wizardLayoutReady || _wizardMeasureQueued || !IsHandleCreated || IsDisposed)
                return;

            _wizardMeasureQueued = true;
            BeginInvoke(new Action(() =>
            {
                _wizardMeasureQueued = false;
                if (!IsDisposed)
                    MeasureWizardLayout();
            }));
        }

        /// <summary>
        /// Recounts only when the count or index is null, then searches the visible list for the
        /// current variant by ID. Example: IDs [10, 20, 30] with current 30 leave the index at 2; a
        /// current 99 that is not listed resets it to 0.
        /// </summary>
        private void checkFillCountAndIndex()
        {
            if (_allPlannedTestCaseVariantsCount == null ||
                _currentTestedPlannedTestCaseVariantIndex == null)
            {
                var plannedTestCaseVariants = GetVisibleWizardVariants();
                _allPlannedTestCaseVariantsCount = plannedTestCaseVariants.Count;
                _currentTestedPlannedTestCaseVariantIndex = 0;
                
                if (_currentTestedPlannedTestCaseVariant != null)
                {
                    var found = false;
                        
                    foreach (PlannedTestCaseVariant current in plannedTestCaseVariants)
                    {
                        if (current.ID == _currentTestedPlannedTestCaseVariant.ID)
                        {
                            found = true;
                            break;
                        }

                        _currentTestedPlannedTestCaseVariantIndex += 1;
                        adjustIndexLimits();
                    }
                    
                    if (!found)
                    {
                        _currentTestedPlannedTestCaseVariantIndex = 0;
                    }
                }
            }
        }
        /// <summary>
        /// Any held lock is released first, so at most one variant is locked at a time. When the
        /// lock is refused, the editor is told who or why.
        /// </summary>
        private void checkSetLockOnCurrentPlannedTestCaseVariant()
        {
            PlannedTestCaseVariant ptcv = _currentTestedPlannedTestCaseVariant;
            ReleaseWizardLock();
            
            if (ptcv == null) return;

            var result = AcquireWizardLock(ptcv);
            
            if (result.Locked)
            {
                editControl.SetUnlockedByOther();
            }
            else
            {
                editControl.SetLockedByOther(result.Reason);
            }
        }
        /// <summary>
        /// Creates the message label once, adds it to the editor's parent and hides the editor;
        /// later calls only replace the text.
        /// </summary>
        private void SetNoFilterMatch(string message)
        {
            if (_lockedLabel == null)
            {
                _lockedLabel = new ExtendedControlsLibrary.Skinning.CustomLabelEdit.MyLabelControl
                {
                    Text = message,
                    Dock = DockStyle.Fill,
                    Font = Font,
                    AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None,
                    Padding = new Padding(LogicalToDeviceUnits(20))
                };
                _lockedLabel.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
                _lockedLabel.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
                _lockedLabel.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
                _lockedLabel.Appearance.Options.UseTextOptions = true;

                editControl.Parent?.Controls.Add(_lockedLabel);
                editControl.Visible = false;
            }
            else
            {
                _lockedLabel.Text = message;
            }
        }

        /// <summary>
        /// Removes and disposes the message label and shows the editor again; does nothing while no
        /// message is shown.
        /// </summary>
        private void RemoveNoFilterMatch()
        {
            if (_lockedLabel != null)
            {
                editControl.Parent?.Controls.Remove(_lockedLabel);
                _lockedLabel.Dispose();
                _lockedLabel = null;
                editControl.Visible = true;
            }
        }

        private void removeLockFromCurrentPlannedTestCaseVariant()
        {
            ReleaseWizardLock();
        }
        private void ClearWizardSelector()
        {
            if (selectorPopupMenu != null)
                ClearWizardMenuLinks(selectorPopupMenu.ItemLinks);
        }

        /// <summary>
        /// Collects every item under these links, descending into submenus, with a set so each item
        /// is handled once. Their menu map entries are dropped, the links are cleared, click
        /// handlers are detached, and each item is removed from the bar manager. Items the manager
        /// will not dispose itself are disposed here.
        /// </summary>
        private void ClearWizardMenuLinks(BarItemLinkCollection links)
        {
            var items = new HashSet<BarItem>();
            void Collect(BarItemLinkCollection children)
            {
                foreach (BarItemLink link in children)
                {
                    if (items.Add(link.Item) && link.Item is BarSubItem submenu)
                        Collect(submenu.ItemLinks);
                }
            }

            Collect(links);
            _menuMap.RemoveAll(map =>
            {
                if (!items.Contains(map.MenuItem))
                    return false;
                map.MenuItem = null;
                return true;
            });
            foreach (var submenu in items.OfType<BarSubItem>())
                submenu.ItemLinks.Clear();
            links.Clear();
            foreach (var item in items)
            {
                item.ItemClick -= miClickByIndex;
                item.ItemClick -= miClickByElement;

                // Ownership must be read before Remove, because Remove changes the Contains
                // result.
                bool ownedByManager = barManager.AllowDisposeItems && barManager.Items.Contains(item);
                barManager.Items.Remove(item);
                if (!ownedByManager)
                    item.Dispose();
            }
        }

        /// <summary>
        /// Searches the current jump menu, including nested submenus, for this exact item. Click
        /// and fill handlers use it to ignore items from a menu that has since been cleared.
        /// </summary>
        private bool IsCurrentWizardSelectorItem(BarItem expected)
        {
            return Contains(selectorPopupMenu.ItemLinks);

            bool Contains(BarItemLinkCollection links)
            {
                foreach (BarItemLink link in links)
                {
                    if (!ReferenceEquals(link.Item, expected) &&
                        (link.Item is not BarSubItem submenu || !Contains(submenu.ItemLinks)))
                        continue;

                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Restores the saved window state and centres the form, then marks the run as ongoing and
        /// stamps its start time only if none is set yet. The page is loaded before the filter
        /// state is shown.
        /// </summary>
        private void performTestsWizardForm_Load(object sender, EventArgs e)
        {
            RestoreInformation restoreInformation = new RestoreInformation();
            restoreInformation.RespectWindowRatio = false;
            restoreInformation.SuggestZoomPercent = 90;
			PersistenceHelper.RestoreState(this, restoreInformation);
            CenterToParent();
            if (TestRun != null && TestRun.State != TestRunState.OnGoing)
            {
                TestRun.State = TestRunState.OnGoing;

                // Start recording: wenn DateStarted noch unbelegt (MinValue) → setzen.
                if (TestRun.DateStarted <= DateTime.MinValue)
                    TestRun.DateStarted = DateTime.Now;

                StoreWizardTestRun();
            }
            coreLoad();
            // The field is passed to itself, so the filter is not reapplied; only check marks,
            // icon and labels are brought up to date.
            checkApplyFilter(_contentFilter);
            ShowRetestProvenance();
        }

        private void performTestsWizardForm_Shown(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Window state is saved first, even if closing is cancelled later. A refused or failing
        /// store cancels the close and resets DialogResult, so the editor, its content and the lock
        /// stay as they were.
        /// </summary>
        private void performTestsWizardForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            PersistenceHelper.SaveState(this);

            try
            {
                if (!coreStore(true))
                {
                    e.Cancel = true;
                    DialogResult = DialogResult.None;
                    return;
                }
            }
            catch (Exception error)
            {
                e.Cancel = true;
                DialogResult = DialogResult.None;
                LogCentral.Current.LogError(
                    $"Saving test run {TestRun?.ID} before closing failed; the current editor and lock are retained.", error);
                ReportWizardCloseFailure(error);
                return;
            }

            doPerformClose();
        }

        /// <summary>
        /// Reads the run's provenance JSON: ReferenceRunID names the run that was compared, and
        /// Selection entries flagged TemplateDiffersFromLibrary are counted. The reference title is
        /// looked up among the runs the current user can access. A missing ID yields the
        /// "NoReferenceShort" text, and an ID without an accessible run yields
        /// "ReferenceInaccessible".
        /// </summary>
        internal void ShowRetestProvenance()
        {
            string provenance = RetestAnalysisService.GetRunProvenance(TestRun);
            if (string.IsNullOrWhiteSpace(provenance)) return;
            JObject json = JObject.Parse(provenance);
            int? referenceID = (int?)json["ReferenceRunID"];
            var reference = TestRun.TestPlan.GetTestRunsAC(SybeNix.Main.AppHost.MainHost.Current.CurrentUser)
                .FirstOrDefault(run => run.ID == referenceID);
            int olderTemplates = json["Selection"]?.Children()
                .Count(item => (bool?)item["TemplateDiffersFromLibrary"] == true) ?? 0;
            string text = string.Format(RetestSelectionForm.TextFor("Provenance"), reference?.TitleIntelligent ?? RetestSelectionForm.TextFor(referenceID is null ? "NoReferenceShort" : "ReferenceInaccessible"));
            if (olderTemplates > 0) text += " " + RetestSelectionForm.TextFor("OlderTemplate");
            var label = new DevExpress.XtraEditors.LabelControl
            {
                Name = "retestProvenance", Text = text, AccessibleName = text,
                AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical,
                Dock = DockStyle.Top, Padding = new Padding(0, 4, 0, 8)
            };
            label.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            wizardContentPanel.Controls.Add(label);
            // Sending the Top-docked label to the back makes it dock first, so it sits above the
            // prerequisite panel that was sent back earlier.
            label.SendToBack();
        }

        /// <summary>
        /// Clamps the index into 0..count-1: count 3 with index 5 gives 2, count 0 gives -1 then 0.
        /// A null count or index makes both comparisons false and leaves the index unchanged.
        /// </summary>
        private void adjustIndexLimits()
        {
            if (_currentTestedPlannedTestCaseVariantIndex >= _allPlannedTestCaseVariantsCount)
                _currentTestedPlannedTestCaseVariantIndex = _allPlannedTestCaseVariantsCount - 1;
            if (_currentTestedPlannedTestCaseVariantIndex < 0)
                _currentTestedPlannedTestCaseVariantIndex = 0;
        }

        /// <summary>
        /// With an active result-status filter the move goes to the previous visible variant in run
        /// order instead of decrementing the index. Otherwise the page is stored, the lock
        /// released, the index recounted if needed and stepped back by one.
        /// </summary>
        private void buttonPrevious_Click(object sender, EventArgs e)
        {
            if (canGoPrevious)
            {
                if (WizardResultStatusFilterIsActive)
                {
                    MoveWizardResultStatus(-1);
                    return;
                }
                if (!coreStore()) return;

                removeLockFromCurrentPlannedTestCaseVariant();
                checkFillCountAndIndex();
                _currentTestedPlannedTestCaseVariantIndex -= 1;
                adjustIndexLimits();

                createNewPlannedTestCaseResultItemInMemory(_currentTestedPlannedTestCaseVariantIndex.GetValueOrDefault(0));
                coreLoad();
            }
        }

        /// <summary>
        /// Mirrors buttonPrevious_Click, but also clears the result item before loading. When the
        /// move is refused because empty results are not allowed and no result is chosen, the user
        /// is warned instead.
        /// </summary>
        private void buttonNext_Click(object sender, EventArgs e)
        {
            if (canGoNext)
            {
                if (WizardResultStatusFilterIsActive)
                {
                    MoveWizardResultStatus(1);
                    return;
                }
                if (!coreStore()) return;

                removeLockFromCurrentPlannedTestCaseVariant();
                checkFillCountAndIndex();
                _currentTestedPlannedTestCaseVariantIndex += 1;
                adjustIndexLimits();
                PlannedTestCaseResultItem = null;

                createNewPlannedTestCaseResultItemInMemory(_currentTestedPlannedTestCaseVariantIndex.GetValueOrDefault(0));
                coreLoad();
            }
            else if (!ReadWizardSettings().TestRunAllowEmptyResults && !editControl.HasTestResultSelected)
            {
                ShowWizardMissingResultWarning();
            }
        }

        /// <summary>
        /// Skipped while re-entered or before the title label has a width. Header height is the
        /// larger of the two label heights and the selector height, plus padding: labels 24 and 20,
        /// selector 30 and padding 24 give max(44, 30) + 24 = 68. The footer adds the filter label
        /// to the tallest visible footer button, or 0 if none is visible.
        /// </summary>
        private void MeasureWizardLayout()
        {
            if (_measuringWizardLayout || testCaseLabel.Width <= 0)
                return;

            _measuringWizardLayout = true;
            try
            {
                // Footer row 0 collapses to height 0 while the filter label is hidden, so no empty
                // line is reserved.
                filterStateLabel.Visible = buttonFilter.Visible && filterStateLabel.Text.Length > 0;
                wizardFooterTablePanel.Rows[0].Style = filterStateLabel.Visible
                    ? TablePanelEntityStyle.AutoSize
                    : TablePanelEntityStyle.Absolute;
                wizardFooterTablePanel.Rows[0].Height = filterStateLabel.Visible ? 1 : 0;

                int LabelHeight(DevExpress.XtraEditors.LabelControl label) =>
                    label.Visible
                        ? label.GetPreferredSize(new Size(Math.Max(1, label.Width), 0)).Height + label.Margin.Vertical
                        : 0;

                int headerHeight = Math.Max(
                    LabelHeight(testCaseLabel) + LabelHeight(pathLabel),
                    buttonSelector.Visible ? buttonSelector.GetPreferredSize(Size.Empty).Height : 0) +
                    wizardHeaderTablePanel.Padding.Vertical;
                int footerHeight = LabelHeight(filterStateLabel) + WizardButtons()
                    .Where(button => !ReferenceEquals(button, buttonSelector) && button.Visible)
                    .Select(button => button.GetPreferredSize(Size.Empty).Height)
                    .DefaultIfEmpty()
                    .Max() + wizardFooterTablePanel.Padding.Vertical;

                if (wizardRootTablePanel.RowStyles[0].Height != headerHeight)
                    wizardRootTablePanel.RowStyles[0].Height = headerHeight;
                if (wizardRootTablePanel.RowStyles[2].Height != footerHeight)
                    wizardRootTablePanel.RowStyles[2].Height = footerHeight;
                // Shrinks a normal window to the screen's working area and moves it fully onto
                // that screen. Math.Max keeps the clamp range valid when the form is as wide or
                // tall as the screen.
                if (Visible && WindowState == FormWindowState.Normal)
                {
                    var screen = Screen.FromControl(this).WorkingArea;
                    var size = new Size(
                        Math.Min(Width, screen.Width),
                        Math.Min(Height, screen.Height));
                    if (Size != size) Size = size;

                    var location = new Point(
                        Math.Clamp(Left, screen.Left, Math.Max(screen.Left, screen.Right - Width)),
                        Math.Clamp(Top, screen.Top, Math.Max(screen.Top, screen.Bottom - Height)));
                    if (Location != location) Location = location;
                }
            }
            finally
            {
                _measuringWizardLayout = false;
            }
        }

        /// <summary>
        /// Pauses redraw and suspends the content layout so a whole page load causes a single
        /// layout pass.
        /// </summary>
        private void coreLoad()
        {
            using (new ControlRedrawPauser(this))
            {
                wizardContentPanel.SuspendLayout();
                try
                {
                    LoadWizardPageCore();
                }
                finally
                {
                    // Coalesce the form-level layout changes once per selected variant.
                    wizardContentPanel.ResumeLayout(performLayout: true);
                }
            }
        }

        /// <summary>
        /// An existing result is reloaded from the database before display. Without a result item,
        /// one is created for index 0, which on first load resolves the start variant. The lock is
        /// set after the controls are filled, and the editable flag is reset before prerequisites
        /// are evaluated.
        /// </summary>
        private void LoadWizardPageCore()
        {
            if (PlannedTestCaseResultItem != null)
            {
                // Einmaliger Reload der bereitgestellten Result-Instanz.
                ReloadWizardResult(PlannedTestCaseResultItem);
            }
            
            if (this.PlannedTestCaseResultItem == null)
            {
                createNewPlannedTestCaseResultItemInMemory(0);
                checkFillCountAndIndex();
            }

            InitiallyFillLists();
            this.FillItemToControls();
            checkSetLockOnCurrentPlannedTestCaseVariant();
            _prerequisiteEditorWasEditable = false;
            RefreshWizardPrerequisites();

            if (_currentTestedPlannedTestCaseVariant != null)
            {
                RemoveNoFilterMatch();
                editControl.CoreLoad(PlannedTestCaseResultItem);
                UpdateWizardAttachmentCount();
            }
            else
            {
                SetNoFilterMatch(SybeNix.Main.Properties.Resources.FilterHasNoMatches);
            }

            checkFillCountAndIndex();
            buttonSelector.Visible = (_currentTestedPlannedTestCaseVariant != null) && (ReadWizardSettings().ShowTestRunJumpSelectorMenu);
            // Shows the one-based position over the count, e.g. index 2 of 12 visible variants
            // gives "3/12".
            buttonSelector.Text = $"{(_currentTestedPlannedTestCaseVariantIndex + 1)}/{_allPlannedTestCaseVariantsCount}";

            var resultItem = PlannedTestCaseResultItem;

            // Buttons Next
            var nextPtcv = resultItem == null ? null : GetWizardNext(ReadWizardResultVariant(resultItem), false);
            // With no following visible variant, Next is disabled and Enter triggers OK; otherwise
            // the tooltip shows the next variant's title.
            if (nextPtcv == null || DBObjectBase.IsNullOrEmpty(nextPtcv))
            {
                buttonNext.Enabled = false;
                AcceptButton = buttonOK;
                toolTipProvider.SetToolTip(buttonNext, string.Empty);
            }
            else
            {
                buttonNext.Enabled = true;
                AcceptButton = buttonNext;
                toolTipProvider.SetToolTip(buttonNext, ReadWizardVariantTitle(nextPtcv));
            }
            
            // Buttons Previous
            var previousPtcv = resultItem == null ? null : GetWizardPrevious(ReadWizardResultVariant(resultItem));
            if (previousPtcv == null || DBObjectBase.IsNullOrEmpty(previousPtcv))
            {
                buttonPrevious.Enabled = false;
                toolTipProvider.SetToolTip(buttonPrevious, string.Empty);
            }
            else
            {
                buttonPrevious.Enabled = true;
                toolTipProvider.SetToolTip(buttonPrevious, ReadWizardVariantTitle(previousPtcv));
            }

            UpdateUI();
        }
        /// <summary>
        /// Used by the flat jump menu. With an active status filter the index is turned into a
        /// variant and handled by gotoElement. Otherwise the page is stored, the variant at that
        /// index is loaded, and the index is set directly.
        /// </summary>
        private void gotoIndex(int index)
        {
            if (WizardResultStatusFilterIsActive)
            {
                gotoElement(GetVisibleWizardVariants().ElementAtOrDefault(index));
                return;
            }
            if (!coreStore()) return;
            removeLockFromCurrentPlannedTestCaseVariant();

            createNewPlannedTestCaseResultItemInMemory(index);
            checkFillCountAndIndex();
            _currentTestedPlannedTestCaseVariantIndex = index;
            
            coreLoad();
        }
        /// <summary>
        /// A target hidden by the active status filter is replaced by the next visible variant in
        /// run order, wrapping around. lookupIndex then finds its position in the visible list.
        /// </summary>
        private void gotoElement(PlannedTestCaseVariant plannedTestCaseVariant)
        {
            if (!coreStore()) return;

            removeLockFromCurrentPlannedTestCaseVariant();

            if (WizardResultStatusFilterIsActive && plannedTestCaseVariant != null &&
                !GetVisibleWizardVariants().Any(item => item.ID == plannedTestCaseVariant.ID))
            {
                plannedTestCaseVariant = GetWizardNext(plannedTestCaseVariant, true);
            }
            _currentTestedPlannedTestCaseVariant = plannedTestCaseVariant;
            createNewPlannedTestCaseResultItemInMemory(plannedTestCaseVariant);
            lookupIndex();
            coreLoad();
        }

        /// <summary>
        /// Nulling the index forces checkFillCountAndIndex to search for the current variant
        /// instead of keeping the old position.
        /// </summary>
        private void lookupIndex()
        {
            _currentTestedPlannedTestCaseVariantIndex = null;
            checkFillCountAndIndex();
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Returns true when there is nothing to store. A blocked variant is not stored; leaving it
        /// needs confirmation only if it was editable earlier on this page. A result locked by
        /// someone else is skipped. Otherwise the result is stored, and the run remembers the next
        /// variant, wrapping, as the place to resume.
        /// </summary>
        private bool coreStore(bool isDuringClose = false)
        {
            if (this.PlannedTestCaseResultItem == null || _currentTestedPlannedTestCaseVariant == null)
                return true;

            RefreshWizardPrerequisites();
            if (_prerequisiteAssessment?.IsBlocked ?? false)
            {
                return !_prerequisiteEditorWasEditable || ConfirmDiscardBlockedWizardResult();
            }

            if (!editControl.IsLockedByOther)
            {
                this.FillControlsToItem();
                var options = editControl.CoreStore();

                // WICHTIG: nicht über Frische streiten
                ReloadWizardResult(PlannedTestCaseResultItem);

                StoreWizardResult(PlannedTestCaseResultItem, options);
                // A stored result may now match a different status, so the cached count, index and
                // jump menu are discarded.
                if (WizardResultStatusFilterIsActive)
                    InvalidateWizardResultStatusNavigation();
                TestRun.LastPerformedPlannedTestCaseVariant = (_currentTestedPlannedTestCaseVariant == null) ? null : GetWizardNext(_currentTestedPlannedTestCaseVariant, true);
                StoreWizardTestRun();
                UpdateWizardSelectedTreeImage();
                // Menu icons are not refreshed while the form is closing.
                if (!isDuringClose && _allowStateIconsInTestRunWizardJumpSelectorMenu)
                    UpdateWizardResultMenuImages();
            }

            return true;
        }

        protected virtual TestPrerequisiteAssessment ReadWizardPrerequisites(PlannedTestCaseVariant variant) =>
            TestPrerequisiteEvaluator.Evaluate(variant);

        /// <summary>
        /// Looks up the resource with the "SR_" prefix in the current resource culture;
        /// ResourceManager returns null for a missing key.
        /// </summary>
        private static string PrerequisiteText(string key) =>
            SybeNix.Main.Properties.Resources.ResourceManager.GetString("SR_" + key, SybeNix.Main.Properties.Resources.Culture);

        /// <summary>
        /// Builds the prerequisite panel, hidden and docked at the top of the content area, with a
        /// refresh button among the link buttons and a separate confirm button. A five-second timer
        /// re-evaluates only while this form is the active form, and activation re-evaluates when a
        /// variant is shown.
        /// </summary>
        private void InitializeWizardPrerequisites()
        {
            _prerequisitePanel = new System.Windows.Forms.Panel { Name = "prerequisitePanel", Dock = DockStyle.Top, Margin = Padding.Empty, Padding = Padding.Empty, Visible = false, AutoScroll = true };
            _prerequisiteMessage = new DevExpress.XtraEditors.LabelControl { Name = "prerequisiteMessage", AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical, Margin = Padding.Empty };
            _prerequisiteMessage.ImageOptions.SvgImage = SybeNix.Main.Main.ModernActionIcons.Vector("sign_warning");
            _prerequisiteMessage.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            _prerequisiteMessage.IndentBetweenImageAndText = 3;
            _prerequisiteMessage.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            _prerequisiteLinks = new System.Windows.Forms.Panel { Name = "prerequisiteLinks", AutoSize = false, Margin = Padding.Empty, Padding = Padding.Empty };
            _refreshPrerequisites = CreatePrerequisiteButton(string.Empty);
            _refreshPrerequisites.ImageOptions.SvgImage = SybeNix.Main.Main.ModernActionIcons.Vector("refresh");
            _refreshPrerequisites.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
            _refreshPrerequisites.ToolTip = _refreshPrerequisites.AccessibleName = PrerequisiteText("DependencyRefresh");
            _prerequisiteLinks.Controls.Add(_refreshPrerequisites);
            _refreshPrerequisites.Click += (_, _) => RefreshWizardPrerequisites();
            _confirmPrerequisiteRetest = CreatePrerequisiteButton(PrerequisiteText("DependencyConfirmRetest"));
            _confirmPrerequisiteRetest.Click += (_, _) => ConfirmWizardPrerequisiteRetest();
            _prerequisitePanel.Controls.AddRange(new Control[] { _prerequisiteMessage, _prerequisiteLinks, _confirmPrerequisiteRetest });
            wizardContentPanel.SizeChanged += (_, _) => LayoutWizardPrerequisites();
            wizardContentPanel.Controls.Add(_prerequisitePanel);
            _prerequisitePanel.SendToBack();
            // The timer is added to components, so it is disposed together with the form's
            // components.
            var timer = new System.Windows.Forms.Timer(components) { Interval = 5000 };
            timer.Tick += (_, _) =>
            {
                if (Visible && ReferenceEquals(ActiveForm, this))
                    RefreshWizardPrerequisites();
            };
            timer.Start();
            Activated += (_, _) =>
            {
                if (Visible && _currentTestedPlannedTestCaseVariant != null)
                    RefreshWizardPrerequisites();
            };
        }

        /// <summary>
        /// Re-evaluates first so the check uses the current state; nothing happens without a
        /// result, with a foreign lock or while blocked. The confirmation is recorded on the result
        /// and stored, then a second evaluation hides the confirm button.
        /// </summary>
        private void ConfirmWizardPrerequisiteRetest()
        {
            RefreshWizardPrerequisites();
            if (PlannedTestCaseResultItem == null || editControl.IsLockedByOther ||
                (_prerequisiteAssessment?.IsBlocked ?? false))
            {
                return;
            }

            TestPrerequisiteEvaluator.ConfirmRetest(PlannedTestCaseResultItem);
            editControl.BindRetestExecution();
            StoreWizardResult(PlannedTestCaseResultItem);
            RefreshWizardPrerequisites();
        }

        /// <summary>
        /// Cancel is the default button, so pressing Enter keeps the page instead of discarding the
        /// result.
        /// </summary>
        protected virtual bool ConfirmDiscardBlockedWizardResult()
        {
            return MyMessageBox.Show(new MyMessageBoxInformation
            {
                Caption = SybeNix.AppVersion.AppVersionInfo.AppName,
                Text = PrerequisiteText("DependencyDiscardBlocked"),
                Buttons = MessageBoxButtons.OKCancel,
                Icon = MessageBoxIcon.Warning,
                DefaultButton = MessageBoxDefaultButton.Button2
            }) == DialogResult.OK;
        }

        /// <summary>
        /// Guarded against re-entry, because canGoNext, the timer and layout events all call it.
        /// Clears the state when no variant is shown, otherwise evaluates the variant and shows the
        /// panel if it is blocked or needs a recheck. The editor is made read-only while blocked.
        /// </summary>
        private void RefreshWizardPrerequisites()
        {
            if (_refreshingPrerequisites || _prerequisitePanel == null)
                return;
            if (_currentTestedPlannedTestCaseVariant == null)
            {
                _prerequisiteAssessment = null;
                _prerequisitePanel.Visible = false;
                return;
            }

            _refreshingPrerequisites = true;
            try
            {
                _prerequisiteAssessment = ReadWizardPrerequisites(_currentTestedPlannedTestCaseVariant);
                bool blocked = _prerequisiteAssessment.IsBlocked;
                wizardContentPanel.SuspendLayout();
                _prerequisitePanel.SuspendLayout();
                _prerequisiteLinks.SuspendLayout();
                _prerequisiteMessage.Text = _prerequisiteAssessment.Message;
                _confirmPrerequisiteRetest.Visible = !blocked && _prerequisiteAssessment.NeedsRecheck;
                _confirmPrerequisiteRetest.Enabled = PlannedTestCaseResultItem != null && !editControl.IsLockedByOther;
                // Example signature: blockers (12, 34, "Login") and (15, 0, "Setup") give
                // "12:34:Login|15:0:Setup"; the links are rebuilt only when this string changes.
                string signature = string.Join("|",
                    _prerequisiteAssessment.Blockers.Select(item => $"{item.TestCaseID}:{item.PlannedTestCaseID}:{item.Title}"));
                if (signature != _prerequisiteLinkSignature)
                {
                    _prerequisiteLinkSignature = signature;
                    foreach (var control in _prerequisiteLinks.Controls.Cast<Control>()
                        .Where(link => !ReferenceEquals(link, _refreshPrerequisites)).ToArray())
                    {
                        control.Dispose();
                    }
                    foreach (var blocker in _prerequisiteAssessment.Blockers)
                    {
                        int testCaseId = blocker.TestCaseID;
                        var link = CreatePrerequisiteButton(PrerequisiteText("DependencyOpen"));
                        link.ToolTip = link.AccessibleDescription = blocker.Title;
                        // A blocker without a planned test case ID (0 or less) gets a disabled
                        // link, since there is nothing in the run to jump to.
                        link.Enabled = blocker.PlannedTestCaseID > 0;
                        link.Click += (_, _) => JumpToTestCaseId(testCaseId);
                        _prerequisiteLinks.Controls.Add(link);
                        // Moves each new link just before the last control, so the refresh button
                        // stays last: [refresh] becomes [link1, refresh], then [link1, link2,
                        // refresh].
                        _prerequisiteLinks.Controls.SetChildIndex(link, _prerequisiteLinks.Controls.Count - 2);
                    }
                }
                LayoutWizardPrerequisites();
                _prerequisitePanel.Visible = blocked || _prerequisiteAssessment.NeedsRecheck;
                editControl.IsReadOnly = blocked;
                if (!blocked)
                    _prerequisiteEditorWasEditable = true;
            }
            finally
            {
                _prerequisiteLinks.ResumeLayout(performLayout: false);
                _prerequisitePanel.ResumeLayout(performLayout: true);
                wizardContentPanel.ResumeLayout(performLayout: true);
                _refreshingPrerequisites = false;
            }
        }

        /// <summary>
        /// Buttons wrap their text and are sized manually by SizePrerequisiteButton, not by
        /// AutoSize.
        /// </summary>
        private DevExpress.XtraEditors.SimpleButton CreatePrerequisiteButton(string text)
        {
            var button = new DevExpress.XtraEditors.SimpleButton
            {
                Text = text,
                AutoSize = false,
                TabStop = true,
                Font = Font
            };
            button.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            button.Appearance.Options.UseTextOptions = true;
            return button;
        }

        /// <summary>
        /// Flows the message across the full width, then the link buttons in rows that wrap when
        /// the next one would pass the right edge. The confirm button goes at the end of the last
        /// row if it fits, else on a new line. The panel height is capped at 220 logical pixels and
        /// scrolls beyond that.
        /// </summary>
        private void LayoutWizardPrerequisites()
        {
            if (_layingOutPrerequisites || _prerequisitePanel == null || _refreshPrerequisites == null)
            {
                return;
            }
            _layingOutPrerequisites = true;
            try
            {
                int gap = LogicalToDeviceUnits(6);
                // AutoScrollPosition is negative while scrolled, so adding it keeps the controls
                // at their scrolled positions.
                var scrollOffset = _prerequisitePanel.AutoScrollPosition;
                int contentWidth = Math.Max(1, wizardContentPanel.ClientSize.Width -
                    wizardContentPanel.Padding.Horizontal - SystemInformation.VerticalScrollBarWidth);
                _prerequisiteMessage.Font = Font;
                // Converts the font's point size to pixels at 96 per inch, e.g. a 9 pt font gives
                // a 12 px warning icon.
                int iconSize = (int)Math.Ceiling(Font.SizeInPoints * 96f / 72f);
                _prerequisiteMessage.ImageOptions.SvgImageSize = new Size(iconSize, iconSize);
                _prerequisiteMessage.SetBounds(
                    scrollOffset.X,
                    scrollOffset.Y,
                    contentWidth,
                    _prerequisiteMessage.Height);
                int y = _prerequisiteMessage.Height + gap;
                int x = 0, rowHeight = 0, rowsHeight = 0;
                foreach (var link in _prerequisiteLinks.Controls.OfType<DevExpress.XtraEditors.SimpleButton>())
                {
                    SizePrerequisiteButton(link, contentWidth);
                    if (x > 0 && x + link.Width > contentWidth)
                    {
                        rowsHeight += rowHeight + gap;
                        x = rowHeight = 0;
                    }
                    link.Location = new Point(x, rowsHeight);
                    x += link.Width + gap;
                    rowHeight = Math.Max(rowHeight, link.Height);
                }
                rowsHeight += rowHeight;
                _prerequisiteLinks.SetBounds(
                    scrollOffset.X,
                    y + scrollOffset.Y,
                    contentWidth,
                    rowsHeight);
                int contentBottom = y + rowsHeight;
                if ((_prerequisiteAssessment?.NeedsRecheck ?? false) && !_prerequisiteAssessment.IsBlocked)
                {
                    SizePrerequisiteButton(_confirmPrerequisiteRetest, contentWidth);
                    int confirmX = x;
                    // Message 40 high with gap 6 gives y = 46; two link rows of 30 give rowsHeight
                    // 66, so the confirm button tries the top of the last row at y = 46 + 36 = 82.
                    y += rowsHeight - rowHeight;
                    if (confirmX + _confirmPrerequisiteRetest.Width > contentWidth)
                    {
                        confirmX = 0;
                        y = contentBottom + gap;
                    }
                    _confirmPrerequisiteRetest.Location = new Point(
                        confirmX + scrollOffset.X,
                        y + scrollOffset.Y);
                    contentBottom = Math.Max(contentBottom,
                        y + _confirmPrerequisiteRetest.Height);
                }
                _prerequisitePanel.AutoScrollMinSize = new Size(0, contentBottom + 2 * gap);
                _prerequisitePanel.Height = Math.Min(contentBottom + 2 * gap,
                    LogicalToDeviceUnits(220));
            }
            finally
            {
                _layingOutPrerequisites = false;
            }
        }

        /// <summary>
        /// Text buttons take their wrapped preferred size capped at the given width, with at least
        /// 30 logical pixels of height. The refresh button is square, with a side of the larger of
        /// 30 and the font height plus 10, e.g. 30 × 30 at 96 DPI with a 15 px font.
        /// </summary>
        private void SizePrerequisiteButton(DevExpress.XtraEditors.SimpleButton button, int width)
        {
            button.Font = Font;
            button.Padding = new Padding(LogicalToDeviceUnits(12), LogicalToDeviceUnits(4),
                LogicalToDeviceUnits(12), LogicalToDeviceUnits(4));
            button.Margin = new Padding(0, 0, LogicalToDeviceUnits(6), LogicalToDeviceUnits(6));
            button.MaximumSize = new Size(width, 0);
            var wrappedSize = button.GetPreferredSize(new Size(width, 0));
            int height = Math.Max(LogicalToDeviceUnits(30), wrappedSize.Height);
            if (ReferenceEquals(button, _refreshPrerequisites))
            {
                height = Math.Max(LogicalToDeviceUnits(30), Font.Height + LogicalToDeviceUnits(10));
                button.ImageOptions.SvgImageSize = new Size(16, 16);
            }
            button.Size = new Size(Math.Min(width, ReferenceEquals(button, _refreshPrerequisites) ? height : wrappedSize.Width), height);
        }

        /// <summary>
        /// Returns the current user's saved filter, or a new empty one when no user is signed in.
        /// </summary>
        protected virtual ResultStatusFilter ReadWizardResultStatusFilter() =>
            SybeNix.Main.AppHost.MainHost.Current.CurrentUser?.ProjectSettings.ResultStatusFilter ?? new ResultStatusFilter();

        protected virtual bool CanUseWizardResultStatusFilter()
        {
            var user = SybeNix.Main.AppHost.MainHost.Current.CurrentUser;
            return user is not null && ResultStatusFilterPermissions.CanUse(SybeNix.Main.AppHost.MainHost.Current.CurrentProject, user);
        }

        /// <summary>
        /// Both the filter's own IsActive and the user's permission must hold; losing permission
        /// switches the filter off without clearing it.
        /// </summary>
        private bool WizardResultStatusFilterIsActive => _wizardResultStatusFilter.IsActive && CanUseWizardResultStatusFilter();

        protected virtual IReadOnlyList<PlannedTestCaseVariant> ApplyWizardResultStatusFilter(
            IReadOnlyList<PlannedTestCaseVariant> variants, ResultStatusFilter filter)
        {
            // GetVisibleWizardVariants passes an empty filter here when the status filter is
            // inactive.
            var matcher = new ResultStatusTreeMatcher(SybeNix.Main.AppHost.MainHost.Current.CurrentProject, SybeNix.Main.AppHost.MainHost.Current.CurrentUser, filter);
            return variants.Where(matcher.Matches).ToArray();
        }

        protected virtual string ReadWizardResultStatusCaption(ResultStatusFilter filter) =>
            ResultStatusFilterText.Caption(filter, SybeNix.Main.AppHost.MainHost.Current.CurrentProject.TestResultManager.GetAllTestResults());

        /// <summary>
        /// Full run order without the content filter; neighbour searches walk this list and skip
        /// variants that are not visible.
        /// </summary>
        protected virtual IReadOnlyList<PlannedTestCaseVariant> ReadWizardNavigationOrder() =>
            TestRun.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation
                {
                    AdHocCache = _adHocCache,
                    IgnoreTestRunCumulationSettings = false,
                    ItemGetMethod = ItemGetMethod.AdHocFilter
                })
                .ToArray();

        /// <summary>
        /// Copies the persisted filter into a new instance, including a new ID array, so wizard
        /// changes do not alter the user's settings object. A new empty filter is used when
        /// filtering is disabled or not permitted. The reset menu item is created only once, in its
        /// own group.
        /// </summary>
        protected void InitializeWizardResultStatusFilter()
        {
            var persisted = ReadWizardSettings().AllowFilteringDuringTestRun && CanUseWizardResultStatusFilter()
                ? ReadWizardResultStatusFilter() : new ResultStatusFilter();
            _wizardResultStatusFilter = new ResultStatusFilter
            {
                ResultDefinitionIds = persisted.ResultDefinitionIds.ToArray(),
                IncludeNoResult = persisted.IncludeNoResult,
                HasInvalidSelection = persisted.HasInvalidSelection
            };
            if (_resetResultStatusFilterItem is null)
            {
                _resetResultStatusFilterItem = new BarButtonItem { Caption = ResultStatusFilterText.Get("WizardReset") };
                _resetResultStatusFilterItem.ItemClick += (_, _) => ResetWizardResultStatusFilter();
                filterPopupMenu.ItemLinks.Add(_resetResultStatusFilterItem).BeginGroup = true;
            }
            UpdateWizardResultStatusCaption();
        }

        /// <summary>
        /// Stores the current page first; only the wizard's copy of the filter is cleared, and the
        /// wizard restarts at the first visible variant.
        /// </summary>
        private void ResetWizardResultStatusFilter()
        {
            if (!storeCurrent()) return;
            _wizardResultStatusFilter = new ResultStatusFilter();
            InvalidateWizardResultStatusNavigation();
            checkApplyFilter(_contentFilter);
            handleAfterFilter();
        }

        /// <summary>
        /// An active status filter forces the filter button visible and joins the content filter
        /// description and the status caption with " · ". Otherwise button visibility follows the
        /// setting and the permission.
        /// </summary>
        private void UpdateWizardResultStatusCaption()
        {
            if (_resetResultStatusFilterItem is not null)
                _resetResultStatusFilterItem.Visibility = WizardResultStatusFilterIsActive ? DevExpress.XtraBars.BarItemVisibility.Always : DevExpress.XtraBars.BarItemVisibility.Never;
            if (WizardResultStatusFilterIsActive)
            {
                buttonFilter.Visible = true;
                string filterText = string.Format(ResultStatusFilterText.Get("Active"), ReadWizardResultStatusCaption(_wizardResultStatusFilter));
                filterStateLabel.Text = _contentFilter == TestRunContentFilter.None ? filterText : _contentFilter.GetEnumDescription() + " · " + filterText;
                buttonFilter.ImageOptions.SvgImage = SybeNix.Main.Main.ModernActionIcons.Vector("chart_funnel");
            }
            else
            {
                buttonFilter.Visible = ReadWizardSettings().AllowFilteringDuringTestRun && CanUseWizardResultStatusFilter();
            }
        }

        private IReadOnlyList<PlannedTestCaseVariant> GetVisibleWizardVariants() =>
            ApplyWizardResultStatusFilter(ReadWizardVariants(), WizardResultStatusFilterIsActive ? _wizardResultStatusFilter : new ResultStatusFilter());

        private PlannedTestCaseVariant GetWizardNext(PlannedTestCaseVariant variant, bool wrap) =>
            GetWizardStatusNeighbour(variant, 1, wrap);

        private PlannedTestCaseVariant GetWizardPrevious(PlannedTestCaseVariant variant) =>
            GetWizardStatusNeighbour(variant, -1, false);

        /// <summary>
        /// Steps from the variant's position in run order until a visible one is found. Example
        /// with order [A, B, C, D] and visible {A, D}: from B forward gives D; from D forward gives
        /// null without wrap and A with wrap. An empty run order skips the loop, so the modulo
        /// never divides by zero.
        /// </summary>
        private PlannedTestCaseVariant GetWizardStatusNeighbour(PlannedTestCaseVariant variant, int direction, bool wrap)
        {
            var all = ReadWizardNavigationOrder();
            var visible = GetVisibleWizardVariants().Select(item => item.ID).ToHashSet();
            int originalIndex = all.ToList().FindIndex(item => item.ID == variant.ID);
            for (int step = 1; step <= all.Count; step++)
            {
                int index = originalIndex + step * direction;
                if (!wrap && (index < 0 || index >= all.Count)) break;
                // The double modulo maps negative steps into range, e.g. -1 with 4 entries gives
                // ((-1 % 4) + 4) % 4 = 3.
                index = ((index % all.Count) + all.Count) % all.Count;
                if (visible.Contains(all[index].ID)) return all[index];
            }
            return null;
        }

        /// <summary>
        /// Without an active status filter the units are returned unchanged. Otherwise a unit is
        /// kept when any variant below it, at any depth, is visible.
        /// </summary>
        private IReadOnlyList<PlannedTestUnit> GetVisibleWizardUnits(IReadOnlyList<PlannedTestUnit> units)
        {
            if (!WizardResultStatusFilterIsActive) return units;
            var visible = GetVisibleWizardVariants().Select(item => item.ID).ToHashSet();
            bool Any(PlannedTestUnit unit) => ReadWizardChildVariants(unit).Any(item => visible.Contains(item.ID)) ||
                                              ReadWizardChildUnits(unit).Any(Any);
            return units.Where(Any).ToArray();
        }

        /// <summary>
        /// Discards everything derived from the visible list: cache, count, index and jump menu.
        /// </summary>
        private void InvalidateWizardResultStatusNavigation()
        {
            _adHocCache.Clear();
            _allPlannedTestCaseVariantsCount = null;
            _currentTestedPlannedTestCaseVariantIndex = null;
            ClearWizardSelector();
        }

        private void MoveWizardResultStatus(int direction)
        {
            var current = _currentTestedPlannedTestCaseVariant;
            if (current == null || !coreStore()) return;
            removeLockFromCurrentPlannedTestCaseVariant();
            // No neighbour yields null, so the page loader then finds no result item and seeks
            // index 0, which after the first selection means the first visible variant.
            var variant = GetWizardStatusNeighbour(current, direction, false);
            createNewPlannedTestCaseResultItemInMemory(variant);
            lookupIndex();
            coreLoad();
        }

        /// <summary>
        /// The first call with no current variant picks the caller's start variant, else the run's
        /// last position, and falls back to the first visible variant when that one is missing or
        /// hidden. Later calls take the visible variant at the index; an index out of range gives
        /// null.
        /// </summary>
        private void seekPlannedTestCaseVariant(int index)
        {
            if (DBObjectBase.IsNullOrEmpty(_currentTestedPlannedTestCaseVariant))
            {
                if (_initialWizardSelectionResolved)
                {
                    _currentTestedPlannedTestCaseVariant = GetVisibleWizardVariants().ElementAtOrDefault(index);
                }
                else
                {
                    _currentTestedPlannedTestCaseVariant = DBObjectBase.IsNullOrEmpty(_wantStartAtPlannedTestCaseVariant) ?
                        ReadWizardLastVariant() : _wantStartAtPlannedTestCaseVariant;
                    _wantStartAtPlannedTestCaseVariant = null;
                    _initialWizardSelectionResolved = true;
                    if (DBObjectBase.IsNullOrEmpty(_currentTestedPlannedTestCaseVariant) ||
                        !GetVisibleWizardVariants().Any(variant => variant.ID == _currentTestedPlannedTestCaseVariant.ID))
                        _currentTestedPlannedTestCaseVariant = GetVisibleWizardVariants().FirstOrDefault();
                }
            }
            else
            {
                _currentTestedPlannedTestCaseVariant = GetVisibleWizardVariants().ElementAtOrDefault(index);
            }
        }

        /// <summary>
        /// A variant without a result item gets one created, stored at once and chained to its
        /// planned test case, so the editor always has a persisted item to bind.
        /// </summary>
        private void createNewPlannedTestCaseResultItemInMemory(int index)
        {
            seekPlannedTestCaseVariant(index);

            if (_currentTestedPlannedTestCaseVariant == null)
            {
                PlannedTestCaseResultItem = null;
                editControl.ClearResult();
                return;
            }

            ReloadWizardVariant(_currentTestedPlannedTestCaseVariant);

            PlannedTestCaseResultItem = ReadWizardResult(_currentTestedPlannedTestCaseVariant);
            if (DBObjectBase.IsNullOrEmpty(PlannedTestCaseResultItem))
            {
                PlannedTestCaseResultItem = CreateWizardResult();
                PlannedTestCaseResultItem.PlannedTestCaseVariant = _currentTestedPlannedTestCaseVariant;
                StoreWizardResult(PlannedTestCaseResultItem, null);
                LinkWizardResult(PlannedTestCaseResultItem, _currentTestedPlannedTestCaseVariant);
            }
        }
        /// <summary>
        /// Same as the index overload, but with a given variant that may lie outside the visible
        /// list; null clears the editor.
        /// </summary>
        private void createNewPlannedTestCaseResultItemInMemory(PlannedTestCaseVariant ptcv)
        {
            _currentTestedPlannedTestCaseVariant = ptcv;

            if (ptcv == null)
            {
                PlannedTestCaseResultItem = null;
                editControl.ClearResult();
                return;
            }

            ReloadWizardVariant(_currentTestedPlannedTestCaseVariant);

            PlannedTestCaseResultItem = ReadWizardResult(_currentTestedPlannedTestCaseVariant);
            if (DBObjectBase.IsNullOrEmpty(PlannedTestCaseResultItem))
            {
                PlannedTestCaseResultItem = CreateWizardResult();
                PlannedTestCaseResultItem.PlannedTestCaseVariant = _currentTestedPlannedTestCaseVariant;
                StoreWizardResult(PlannedTestCaseResultItem, null);
                LinkWizardResult(PlannedTestCaseResultItem, ptcv);
            }
        }

        /// <summary>
        /// With a status filter active in the main tree, the whole tree is refilled. Otherwise the
        /// run's children are refreshed and the last shown planned test case is selected under the
        /// run's node.
        /// </summary>
        private void syncMainWindow()
        {
            if (_tih?.TestRunHolder != null)
            {
                var tree = SybeNix.Main.AppHost.MainHost.Current.MainForm.MainTree.TreeView;

                if (tree.ResultStatusFilter.IsActive)
                {
                    tree.Fill();
                    return;
                }

                _tih.TestRunHolder.CheckRefreshDynamicChildren();
                var ag = SybeNix.Main.AppHost.MainHost.Current.MainForm.MainTree.TreeView;
                ag.SelectOneObjectIntelligent(this.PlannedTestCaseResultItem?.PlannedTestCase, new SybeNix.Main.Helper.ExtendedTree.MyTreeListNodeList(ag) { _tih.ConnectedNode });

                _tih.TestRunHolder.UpdateToNode((VelbeLio.AsynchronousMode)2);
            }
        }

        /// <summary>
        /// Builds the jump menu only while it is empty and a variant is shown. The flat form adds
        /// one check item per visible variant and stores the position in the variant's Tag for
        /// miClickByIndex. The tree form adds one submenu per visible root unit holding only the
        /// placeholder, filled on demand through GetItemData.
        /// </summary>
        private void ensureSelectorFilled()
        {
            if (selectorPopupMenu?.ItemLinks?.Count <= 0 && _currentTestedPlannedTestCaseVariant != null)
            {
                if (ReadWizardSettings().ShowTestRunJumpSelectorMenu)
                {
                    using (new WaitCursor(this))
                    {
                        if (ReadWizardSettings().UseFlatTestRunJumpSelectorMenu)
                        {
                            var plannedTestCaseVariants = GetVisibleWizardVariants();
                            int i = 0;

                            if (plannedTestCaseVariants != null)
                                foreach (var ptcv in plannedTestCaseVariants)
                                {
                                    if (ptcv != null)
                                    {
                                        // Caption example: the third of twelve variants titled
                                        // Login reads "3/12 – Login".
                                        var mi = new BarCheckItem { Tag = ptcv, Caption = $"{(i + 1)}/{plannedTestCaseVariants.Count} – {ReadWizardVariantTitle(ptcv)}" };
                                        mi.ItemClick += miClickByIndex;
                                        ptcv.Tag = i;
                                        selectorPopupMenu.ItemLinks.Add(mi);
                                        if (_allowStateIconsInTestRunWizardJumpSelectorMenu)
                                        {
                                            var map = new MenuMapItem { MenuItem = mi, TestCaseVariant = ptcv };
                                            _menuMap.Add(map);
                                            RequestWizardMenuImage(map.MenuItem);
                                        }
                                    }
                                    i++;
                                }
                        }
                        else
                        {
                            var plannedTestUnits = GetVisibleWizardUnits(ReadWizardRootUnits());

                            if (plannedTestUnits != null)
                                foreach (var ptu in plannedTestUnits)
                                {
                                    var mi = new BarSubItem
                                    {
                                        Tag = ptu,
                                        Caption = ReadWizardUnitTitle(ptu),
                                        Glyph = _allowStateIconsInTestRunWizardJumpSelectorMenu ? null : TestRunResources.Img_TestUnit
                                    };
                                    if (_allowStateIconsInTestRunWizardJumpSelectorMenu)
                                    {
                                        mi.MenuAppearance.MenuCaption.ForeColor = _testRunMenuItemForeColor;
                                        mi.MenuAppearance.MenuCaption.Options.UseForeColor = true;
                                    }
                                    mi.ItemLinks.Add(new BarButtonItem { Caption = Dummy });
                                    mi.GetItemData += (a, b) => fillChilds(mi);
                                    selectorPopupMenu.ItemLinks.Add(mi);
                                    if (_allowStateIconsInTestRunWizardJumpSelectorMenu)
                                    {
                                        var map = new MenuMapItem { MenuItem = mi, TestUnit = ptu };
                                        _menuMap.Add(map);
                                        RequestWizardMenuImage(map.MenuItem);
                                    }
                                }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Ignores submenus from a menu that has been cleared. It fills only while the submenu is
        /// empty or still holds the placeholder, which is first disposed through
        /// ClearWizardMenuLinks. Visible child units get their own placeholder submenus, visible
        /// variants get check items, and an empty result gets a disabled "no items" entry.
        /// </summary>
        private void fillChilds(BarSubItem testUnitMenuItem)
        {
            if (!IsCurrentWizardSelectorItem(testUnitMenuItem)) return;
            if (testUnitMenuItem.ItemLinks.Count <= 0 || testUnitMenuItem.ItemLinks[0].Caption == Dummy)
            {
                ClearWizardMenuLinks(testUnitMenuItem.ItemLinks);

                var ptu = (PlannedTestUnit)testUnitMenuItem.Tag;
                var childPlannedTestUnits = GetVisibleWizardUnits(ReadWizardChildUnits(ptu));
                var visibleIds = new HashSet<int>(GetVisibleWizardVariants().Select(item => item.ID));
                var childPlannedTestVariants = ReadWizardChildVariants(ptu)
                    .Where(item => visibleIds.Contains(item.ID)).ToList();

                if (childPlannedTestUnits.Count <= 0 && childPlannedTestVariants.Count <= 0)
                {
                    testUnitMenuItem.ItemLinks.Add(new BarButtonItem { Caption = SybeNix.Main.Properties.Resources.NoItemsPresent, Enabled = false });
                }
                else
                {
                    foreach (var child in childPlannedTestUnits)
                    {
                        var mi = new BarSubItem
                        {
                            Tag = child,
                            Caption = ReadWizardUnitTitle(child),
                            Glyph = _allowStateIconsInTestRunWizardJumpSelectorMenu ? null : TestRunResources.Img_TestUnit
                        };
                        if (_allowStateIconsInTestRunWizardJumpSelectorMenu)
                        {
                            mi.MenuAppearance.MenuCaption.ForeColor = _testRunMenuItemForeColor;
                            mi.MenuAppearance.MenuCaption.Options.UseForeColor = true;
                        }
                        mi.ItemLinks.Add(new BarButtonItem { Caption = Dummy });
                        mi.GetItemData += (a, b) => fillChilds(mi);
                        testUnitMenuItem.ItemLinks.Add(mi);
                        if (_allowStateIconsInTestRunWizardJumpSelectorMenu)
                        {
                            var map = new MenuMapItem { MenuItem = mi, TestUnit = child };
                            _menuMap.Add(map);
                            RequestWizardMenuImage(map.MenuItem);
                        }
                    }

                    foreach (var child in childPlannedTestVariants)
                    {
                        var mi = new BarCheckItem
                        {
                            Caption = ReadWizardVariantTitle(child),
                            Tag = child
                        };
                        mi.ItemClick += miClickByElement;
                        testUnitMenuItem.ItemLinks.Add(mi);
                        if (_allowStateIconsInTestRunWizardJumpSelectorMenu)
                        {
                            var map = new MenuMapItem { MenuItem = mi, TestCaseVariant = child };
                            _menuMap.Add(map);
                            RequestWizardMenuImage(map.MenuItem);
                        }
                    }
                }
            }
        }
        private void miClickByIndex(object sender, ItemClickEventArgs e)
        {
            if (!IsCurrentWizardSelectorItem(e.Item)) return;
            // Position stored in the variant's Tag while filling the flat menu; a missing Tag
            // falls back to 0.
            int index = (int)(((PlannedTestCaseVariant)e.Item.Tag).Tag ?? 0);

            // Outside flat mode the clicked check item is unchecked again so the tree menu keeps
            // no stale check mark.
            if (!_useFlatMenu && e.Item is BarCheckItem mi)
            {
                mi.Checked = false;
            }
            gotoIndex(index);
        }

        private void miClickByElement(object sender, ItemClickEventArgs e)
        {
            // Ignores clicks on items from a menu that has been cleared in the meantime.
            if (!IsCurrentWizardSelectorItem(e.Item)) return;
            var ptcv = (PlannedTestCaseVariant)e.Item.Tag;

            if (!_useFlatMenu && e.Item is BarCheckItem mi)
            {
                mi.Checked = false;
            }
            gotoElement(ptcv);
        }

        /// <summary>
        /// Keeps the guard only when editing is granted, and returns the refusal reason otherwise.
        /// </summary>
        protected virtual (bool Locked, string Reason) AcquireWizardLock(PlannedTestCaseVariant variant)
        {
            var next = SybeNix.Main.AppHost.MainHost.Current.CurrentProject.LockManager.Lock(variant, false);

            if (next.CanEdit)
            {
                _lg = next;
            }

            return (next.CanEdit, next.ErrorMessage);
        }
        protected virtual void ReleaseWizardLock()
        {
            if (_lg == null)
            {
                return;
            }

            _lg.Unlock();
            _lg = null;
        }
        protected virtual void UpdateWizardAttachmentCount()
        {
            editControl.AttachmentsControl.UpdateAttachmentCount(true);
        }
        /// <summary>
        /// Refreshes the state image of the first holder selected in the main tree, if any.
        /// </summary>
        protected virtual void UpdateWizardSelectedTreeImage()
        {
            var tih = SybeNix.Main.AppHost.MainHost.Current.MainForm.MainTree.TreeView.CurrentSelectedItemHolders;

            if (tih.Count > 0)
            {
                tih[0].UpdateNodeStateImage(ThreadPoolManager.Instance, (VelbeLio.AsynchronousMode)2);
            }
        }
        protected virtual void RequestWizardMenuImage(DevExpress.XtraBars.BarItem menuItem)
        {
            // Called right after the item's map entry is added, so First finds it.
            MenuMapHelper.UpdateMenuResultImage(_menuMap.First(item => item.MenuItem == menuItem), _adHocCache, (VelbeLio.AsynchronousMode)1);
        }
        /// <summary>
        /// Refreshes the icon of the stored variant's item and, in tree mode, of each ancestor unit
        /// up to the root.
        /// </summary>
        protected virtual void UpdateWizardResultMenuImages()
        {
            MenuMapHelper.UpdateMenuResultImage(_menuMap, PlannedTestCaseResultItem, _adHocCache, (VelbeLio.AsynchronousMode)1);

            if (!_useFlatMenu)
            {
                var ptu = PlannedTestCaseResultItem?.PlannedTestCase?.PlannedTestUnit;

                while (ptu != null)
                {
                    MenuMapHelper.UpdateMenuResultImage(_menuMap, ptu, _adHocCache, (VelbeLio.AsynchronousMode)1);

                    ptu = ptu.Parent;
                }
            }
        }
        protected virtual bool ShouldAskWizardFinish()
        {
            // Asks only when the project setting requests it and every result of the run is
            // filled.
            return TestRun.Project.Settings.AskFullTestRunsToClose && TestRunCloseExtensions.AreAllPlannedTestCaseResultItemsFilledForClosing(TestRun, _adHocCache);
        }
        protected virtual DialogResult ConfirmWizardFinish()
        {
            // Yes is labelled Finish and No Keep active; doPerformClose finishes the run only on
            // Yes.
            return MyMessageBox.Show(new MyMessageBoxInformation
            {
                Caption = SybeNix.AppVersion.AppVersionInfo.AppName,
                Text = SybeNix.Main.Properties.Resources.SR_ConfirmFinish,
                Buttons = MessageBoxButtons.YesNo,
                Icon = MessageBoxIcon.Question
            }.SetButtonText(DialogResult.Yes, SybeNix.Main.Properties.Resources.SR_Finish)
                .SetButtonText(DialogResult.No, SybeNix.Main.Properties.Resources.SR_KeepActive));
        }
        protected virtual void ShowWizardMissingResultWarning()
        {
            MyMessageBox.Show(new MyMessageBoxInformation
            {
                Caption = SybeNix.AppVersion.AppVersionInfo.AppName,
                Text = SybeNix.Main.Properties.Resources.SelectTestResult,
                Buttons = MessageBoxButtons.OK,
                Icon = MessageBoxIcon.Warning
            });
        }
        protected virtual void ReportWizardCloseFailure(Exception error)
        {
            // Hands the error to the application's thread exception handler instead of throwing
            // from FormClosing.
            Application.OnThreadException(error);
        }
        /// <summary>
        /// Variants of the run in order, narrowed by the content filter but not by the status
        /// filter.
        /// </summary>
        protected virtual IReadOnlyList<PlannedTestCaseVariant> ReadWizardVariants()
        {
            return TestRun.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation
            {
                AdHocCache = _adHocCache,
                IgnoreTestRunCumulationSettings = false,
                ItemGetMethod = ItemGetMethod.AdHocFilter,
                Filter = _contentFilter
            }).ToArray();
        }
        /// <summary>
        /// Delegates to the controller under the current content filter, with or without wrapping
        /// at the end.
        /// </summary>
        protected virtual PlannedTestCaseVariant ReadWizardNext(PlannedTestCaseVariant variant, bool wrap)
        {
            return wrap
                ? PlannedTestCaseVariantController.GetNextWithWrap(variant, _adHocCache, _contentFilter)
                : PlannedTestCaseVariantController.GetNext(variant, _adHocCache, _contentFilter);
        }
        protected virtual PlannedTestCaseVariant ReadWizardPrevious(PlannedTestCaseVariant variant)
        {
            return PlannedTestCaseVariantController.GetPrevious(variant, _adHocCache, _contentFilter);
        }
        protected virtual PlannedTestCaseVariant ReadWizardVariantAtIndex(int index)
        {
            return PlannedTestCaseVariantController.GetAtIndex(_currentTestedPlannedTestCaseVariant, index, _adHocCache, _contentFilter);
        }
        protected virtual PlannedTestCaseVariant ReadWizardLastVariant()
        {
            return TestRun.LastPerformedPlannedTestCaseVariant;
        }
        protected virtual PlannedTestCaseVariant ReadWizardFirstVariant()
        {
            return TestRunManager.GetFirstPlannedTestCaseVariant(TestRun, _adHocCache, _contentFilter);
        }
        protected virtual PlannedTestCaseVariant ReadWizardVariantForCaseId(int id)
        {
            // Takes the primary variant of the first planned test case with this test case ID, or
            // null.
            return TestRunManager.GetAllPlannedTestCasesDeepFlat(TestRun).FirstOrDefault(item => item.TestCaseID == id)?.PrimaryVariant;
        }
        protected virtual PlannedTestCaseVariant ReadWizardResultVariant(PlannedTestCaseResultItem result)
        {
            return result?.PlannedTestCaseVariant;
        }
        protected virtual PlannedTestCaseResultItem ReadWizardResult(PlannedTestCaseVariant variant)
        {
            return variant?.ResultItem;
        }
        /// <summary>
        /// Related caches are cleared before reloading so related objects are read fresh as well.
        /// </summary>
        protected virtual void ReloadWizardResult(PlannedTestCaseResultItem result)
        {
            result.ClearRelatedDatabaseCaches();
            result.Reload();
        }
        protected virtual void ReloadWizardVariant(PlannedTestCaseVariant variant)
        {
            variant?.ClearRelatedDatabaseCaches();
            variant?.Reload();
        }
        protected virtual PlannedTestCaseResultItem CreateWizardResult()
        {
            return SybeNix.Main.AppHost.MainHost.Current.CurrentProject.TestRunManager.CreateNewPlannedTestCaseResultItem(SybeNix.Main.AppHost.MainHost.Current.CurrentUser);
        }
        protected virtual void LinkWizardResult(PlannedTestCaseResultItem result, PlannedTestCaseVariant variant)
        {
            var cm = new ChainingManager(SybeNix.Main.AppHost.MainHost.Current.CurrentProject);
            cm.LinkChainElementToOtherChainElement(result, variant?.PlannedTestCase);
        }
        protected virtual void StoreWizardResult(PlannedTestCaseResultItem result, DBObjectStoreOptions options = null)
        {
            result.Store(options);
        }
        protected virtual void StoreWizardTestRun()
        {
            TestRun.Store();
        }
        protected virtual (string Path, string Title) ReadWizardCaption()
        {
            // Both parts are empty strings when no result is shown.
            var ptc = PlannedTestCaseResultItem?.PlannedTestCase;
            return (ptc?.PlannedTestUnit?.VisualPathIntelli ?? string.Empty, ptc?.TitleIntelligent ?? string.Empty);
        }
        protected virtual string ReadWizardTestPlanTitle()
        {
            return TestRun?.TestPlan.TitleIntelligent;
        }
        protected virtual string ReadWizardVariantTitle(PlannedTestCaseVariant variant)
        {
            return variant.TitleIntelligent;
        }
        protected virtual string ReadWizardUnitTitle(PlannedTestUnit unit)
        {
            return unit.TitleIntelligent;
        }
        protected virtual IReadOnlyList<PlannedTestUnit> ReadWizardRootUnits()
        {
            // Root units of the shown variant's run, or an empty array if any link in that chain
            // is null.
            return _currentTestedPlannedTestCaseVariant?.PlannedTestCase?.TestRun?.GetRootPlannedTestUnits()?.ToArray() ?? Array.Empty<PlannedTestUnit>();
        }
        protected virtual IReadOnlyList<PlannedTestUnit> ReadWizardChildUnits(PlannedTestUnit unit)
        {
            return unit.GetChildPlannedTestUnits(false).ToArray();
        }
        protected virtual IReadOnlyList<PlannedTestCaseVariant> ReadWizardChildVariants(PlannedTestUnit unit)
        {
            return unit.GetChildPlannedTestVariants().ToArray();
        }
 }
}
