/*
 * Wraps one project's settings as flat public properties with component-model attributes, so a
 * property grid can list and edit them under localized category headings, labels and help texts.
 * Each getter reads through Project.Settings, or through one of its nested objects
 * (SettingsAttributeStyles, SettingsQuickStyles, ConfigurationSettings), on every call, and each
 * setter writes back to the same place. The class keeps no state of its own beyond the project
 * reference, so the grid always shows the settings object's current values. Most setters only
 * assign. Some then call Settings.Store() and others ConfigurationSettings.Store(), so those edits
 * are persisted when the grid commits them. The DefaultValue attributes only tell the grid which
 * value counts as the default and what its reset writes; they never initialize the settings.
 */
using System;
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Core.Tools;
using Ralvenor.VoyagerLibrary.Core.Data;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.SettingProperties
{
    /// <summary>
    /// A property grid reads these public properties and their attributes through reflection.
    /// Project is marked not browsable, so only the setting properties become rows. Adding a
    /// setting means adding one more wrapper property with the same attribute set and a getter and
    /// setter pointing at the matching settings member.
    /// </summary>
    public class ProjectSettingsPropertyGridProvider
    {

        /// <summary>
        /// Only stores the reference and does not check it for null. A null project therefore
        /// surfaces as a NullReferenceException on the first property read or write, not during
        /// construction.
        /// </summary>
        public ProjectSettingsPropertyGridProvider(Project project)
        {
            // Project is get-only and assigned only here, so a wrapper stays bound to one project
            // for its whole lifetime; editing another project's settings takes a new wrapper
            // instance.
            this.Project = project;
        }

        /// <summary>
        /// Every property follows the same pattern. The three Localizable attributes give keys that
        /// are looked up in Resources for the category heading, the label and the help text.
        /// DefaultValue sets what the grid treats as unchanged, and TypeConverter sets how the
        /// value becomes display text; booleans use BooleanLocalizedConverter instead of the
        /// standard boolean converter. Here the default is false, so a stored true shows as a
        /// changed value, and the grid's reset writes false back through the setter below.
        /// </summary>
        [LocalizableCategory("SR_EMail_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_EMailDefaultSenderEnforce_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_EMailDefaultSenderEnforce_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool EMailDefaultSenderEnforce
        {
            // Nothing is cached: each read goes to Project.Settings, so a change made to the
            // settings object elsewhere shows up the next time the grid refreshes its rows.
            get { return this.Project.Settings.EMailDefaultSenderEnforce; }
            // Assigns to the in-memory settings object and does nothing more here. Unlike the
            // setters further down that call a Store method, this one does no storing.
            set { this.Project.Settings.EMailDefaultSenderEnforce = value; }
        }

        /// <summary>
        /// The address text passes through exactly as typed, with no format check in this wrapper.
        /// An empty string equals the "" default and shows as unchanged, while a null stored value
        /// does not equal it and shows as changed.
        /// </summary>
        [LocalizableCategory("SR_EMail_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_EMailDefaultSenderAddress_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_EMailDefaultSenderAddress_Description", typeof(Resources))]
        [DefaultValue("")]
        public string EMailDefaultSenderAddress
        {
            get { return this.Project.Settings.EMailDefaultSenderAddress; }
            set { this.Project.Settings.EMailDefaultSenderAddress = value; }
        }

        /// <summary>
        /// Shares the e-mail category key with the two sender properties above, so the grid lists
        /// the three together under one heading.
        /// </summary>
        [LocalizableCategory("SR_EMail_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_EMailDefaultSenderDisplayName_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_EMailDefaultSenderDisplayName_Description", typeof(Resources))]
        [DefaultValue("")]
        public string EMailDefaultSenderDisplayName
        {
            get { return this.Project.Settings.EMailDefaultSenderDisplayName; }
            set { this.Project.Settings.EMailDefaultSenderDisplayName = value; }
        }

        /// <summary>
        /// The SMTP properties are declared in two separate runs in this class, here and again
        /// after the test-run settings. They share the SR_SMTP_Category key, so the grid still
        /// groups them under one heading; declaration order does not decide grouping.
        /// </summary>
        [LocalizableCategory("SR_SMTP_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_SmtpServer_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_SmtpServer_Description", typeof(Resources))]
        [DefaultValue("")]
        public string SmtpServer
        {
            get { return this.Project.Settings.SmtpServer; }
            set { this.Project.Settings.SmtpServer = value; }
        }

        /// <summary>
        /// No range check happens here: any integer the grid parses, including zero or a negative
        /// number, reaches Settings.SmtpPort unchanged. Text that is not an integer fails in the
        /// grid's int conversion before this setter runs. A stored 0 matches the default and shows
        /// as unchanged.
        /// </summary>
        [LocalizableCategory("SR_SMTP_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_SmtpPort_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_SmtpPort_Description", typeof(Resources))]
        [DefaultValue(0)]
        public int SmtpPort
        {
            get { return this.Project.Settings.SmtpPort; }
            set { this.Project.Settings.SmtpPort = value; }
        }

        /// <summary>
        /// Default false: only a stored true counts as a change. A reset in the grid assigns false
        /// through the setter, which only updates the settings object.
        /// </summary>
        [LocalizableCategory("SR_SMTP_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_SmtpEnableSsl_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_SmtpEnableSsl_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool SmtpEnableSsl
        {
            get { return this.Project.Settings.SmtpEnableSsl; }
            set { this.Project.Settings.SmtpEnableSsl = value; }
        }

        /// <summary>
        /// Default true, so a stored false is what the grid shows as changed, and resetting writes
        /// true back into Project.Settings.
        /// </summary>
        [LocalizableCategory("SR_WebAccess_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_WarnTooOldBrowsers_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_WarnTooOldBrowsers_Description", typeof(Resources))]
        [DefaultValue(true)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool WarnTooOldBrowsers
        {
            get { return this.Project.Settings.WarnTooOldBrowsers; }
            set { this.Project.Settings.WarnTooOldBrowsers = value; }
        }

        /// <summary>
        /// Grouped with WarnTooOldBrowsers by the shared web-access category key. The two flags are
        /// independent here: setting one does not touch the other.
        /// </summary>
        [LocalizableCategory("SR_WebAccess_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_WarnTooOldBrowsersUserCanHidePermanently_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_WarnTooOldBrowsersUserCanHidePermanently_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool WarnTooOldBrowsersUserCanHidePermanently
        {
            get { return this.Project.Settings.WarnTooOldBrowsersUserCanHidePermanently; }
            set { this.Project.Settings.WarnTooOldBrowsersUserCanHidePermanently = value; }
        }

        /// <summary>
        /// Default true. Like the other test-run flags, the setter only assigns, so persistence
        /// depends on the settings object itself, not on this wrapper.
        /// </summary>
        [LocalizableCategory("SR_TestRun_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_AllowFilteringDuringTestRun_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_AllowFilteringDuringTestRun_Description", typeof(Resources))]
        [DefaultValue(true)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool AllowFilteringDuringTestRun
        {
            get { return this.Project.Settings.AllowFilteringDuringTestRun; }
            set { this.Project.Settings.AllowFilteringDuringTestRun = value; }
        }

        /// <summary>
        /// Default true. Example: a stored false shows as changed, and a reset assigns true through
        /// the setter below.
        /// </summary>
        [LocalizableCategory("SR_TestRun_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_AskFullTestRunsToClose_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_AskFullTestRunsToClose_Description", typeof(Resources))]
        [DefaultValue(true)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool AskFullTestRunsToClose
        {
            get { return this.Project.Settings.AskFullTestRunsToClose; }
            set { this.Project.Settings.AskFullTestRunsToClose = value; }
        }

        /// <summary>
        /// Plain pass-through of the user name, with a "" default. Because the grid groups by
        /// category key, this row appears among the other SMTP rows even though it is declared
        /// after the test-run settings.
        /// </summary>
        [LocalizableCategory("SR_SMTP_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_SmtpUserName_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_SmtpUserName_Description", typeof(Resources))]
        [DefaultValue("")]
        public string SmtpUserName
        {
            get { return this.Project.Settings.SmtpUserName; }
            set { this.Project.Settings.SmtpUserName = value; }
        }

        /// <summary>
        /// PasswordPropertyText(true) makes the grid mask the text it displays for this row. The
        /// getter still returns the stored string as is, so code that reads the property directly
        /// gets the unmasked value.
        /// </summary>
        [LocalizableCategory("SR_SMTP_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_SmtpUserPassword_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_SmtpUserPassword_Description", typeof(Resources))]
        [DefaultValue("")]
        [PasswordPropertyText(true)]
        public string SmtpUserPassword
        {
            get { return this.Project.Settings.SmtpUserPassword; }
            set { this.Project.Settings.SmtpUserPassword = value; }
        }

        /// <summary>
        /// Same pass-through pattern as the SMTP user name, with a "" default; an empty domain
        /// shows as unchanged.
        /// </summary>
        [LocalizableCategory("SR_SMTP_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_SmtpUserDomain_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_SmtpUserDomain_Description", typeof(Resources))]
        [DefaultValue("")]
        public string SmtpUserDomain
        {
            get { return this.Project.Settings.SmtpUserDomain; }
            set { this.Project.Settings.SmtpUserDomain = value; }
        }

        /// <summary>
        /// Default true, unlike most flags in this class. A stored false is therefore the changed
        /// state. The wrapper does not clear or check the user name, password or domain when this
        /// flag changes.
        /// </summary>
        [LocalizableCategory("SR_SMTP_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_SmtpUseDefaultCredentials_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_SmtpUseDefaultCredentials_Description", typeof(Resources))]
        [DefaultValue(true)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool SmtpUseDefaultCredentials
        {
            get { return this.Project.Settings.SmtpUseDefaultCredentials; }
            set { this.Project.Settings.SmtpUseDefaultCredentials = value; }
        }

        /// <summary>
        /// This category key also groups IsSingleUserMode and AutoLoginUserName, which are declared
        /// far from here. The three rows appear together in the grid under that heading.
        /// </summary>
        [LocalizableCategory("SR_IsUserManagementDisabled_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_IsUserManagementDisabled_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_IsUserManagementDisabled_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool IsUserManagementDisabled
        {
            get { return this.Project.Settings.IsUserManagementDisabled; }
            set { this.Project.Settings.IsUserManagementDisabled = value; }
        }

        /// <summary>
        /// Default false. The setter only assigns to the settings object; it does not check any
        /// attachment, and changing the flag has no immediate effect on existing attachments in
        /// this wrapper.
        /// </summary>
        [LocalizableCategory("SR_Attachments_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_ShellExecuteAllAttachments_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_ShellExecuteAllAttachments_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool ShellExecuteAllAttachments
        {
            get { return this.Project.Settings.ShellExecuteAllAttachments; }
            set { this.Project.Settings.ShellExecuteAllAttachments = value; }
        }

        /// <summary>
        /// Default true, so a stored false shows as changed. Note that the attachment properties
        /// near the end of the class call ConfigurationSettings.Store(), but this UI flag does not.
        /// </summary>
        [LocalizableCategory("SR_UI_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_PrefixCopyText_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_PrefixCopyText_Description", typeof(Resources))]
        [DefaultValue(true)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool PrefixCopyText
        {
            get { return this.Project.Settings.PrefixCopyText; }
            set { this.Project.Settings.PrefixCopyText = value; }
        }

        /// <summary>
        /// Shares the user-management category key with IsUserManagementDisabled. The wrapper
        /// applies no coupling between the two flags; each setter writes only its own member.
        /// </summary>
        [LocalizableCategory("SR_IsUserManagementDisabled_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_IsSingleUserMode_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_IsSingleUserMode_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool IsSingleUserMode
        {
            get { return this.Project.Settings.IsSingleUserMode; }
            set { this.Project.Settings.IsSingleUserMode = value; }
        }

        /// <summary>
        /// Default true. This is one of three jump-selector flags in the test-run category, and
        /// each maps one-to-one onto its own settings member.
        /// </summary>
        [LocalizableCategory("SR_TestRun_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_UseFlatTestRunJumpSelectorMenu_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_UseFlatTestRunJumpSelectorMenu_Description", typeof(Resources))]
        [DefaultValue(true)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool UseFlatTestRunJumpSelectorMenu
        {
            get { return this.Project.Settings.UseFlatTestRunJumpSelectorMenu; }
            set { this.Project.Settings.UseFlatTestRunJumpSelectorMenu = value; }
        }

        /// <summary>
        /// Default true; a stored false shows as changed, and a reset assigns true. There is no
        /// interaction with ShowTestRunJumpSelectorMenu in this code.
        /// </summary>
        [LocalizableCategory("SR_TestRun_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_AllowStateIconsInTestRunWizardJumpSelectorMenu_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_AllowStateIconsInTestRunWizardJumpSelectorMenu_Description", typeof(Resources))]
        [DefaultValue(true)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool AllowStateIconsInTestRunWizardJumpSelectorMenu
        {
            get { return this.Project.Settings.AllowStateIconsInTestRunWizardJumpSelectorMenu; }
            set { this.Project.Settings.AllowStateIconsInTestRunWizardJumpSelectorMenu = value; }
        }

        /// <summary>
        /// Default true. The getter reads the settings member live on each call, so toggling it
        /// elsewhere is seen on the next grid refresh.
        /// </summary>
        [LocalizableCategory("SR_TestRun_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_ShowTestRunJumpSelectorMenu_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_ShowTestRunJumpSelectorMenu_Description", typeof(Resources))]
        [DefaultValue(true)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool ShowTestRunJumpSelectorMenu
        {
            get { return this.Project.Settings.ShowTestRunJumpSelectorMenu; }
            set { this.Project.Settings.ShowTestRunJumpSelectorMenu = value; }
        }

        /// <summary>
        /// Default true: a stored false shows as the changed value in the test-run category.
        /// </summary>
        [LocalizableCategory("SR_TestRun_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_TestRunAllowEmptyResults_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_TestRunAllowEmptyResults_Description", typeof(Resources))]
        [DefaultValue(true)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool TestRunAllowEmptyResults
        {
            get { return this.Project.Settings.TestRunAllowEmptyResults; }
            set { this.Project.Settings.TestRunAllowEmptyResults = value; }
        }

        /// <summary>
        /// Default false. The setter assigns only this member and leaves
        /// AllowHtmlEditorToolbarFontChange as it is.
        /// </summary>
        [LocalizableCategory("SR_UI_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_IsHtmlEditorToolbarVisible_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_IsHtmlEditorToolbarVisible_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool IsHtmlEditorToolbarVisible
        {
            get { return this.Project.Settings.IsHtmlEditorToolbarVisible; }
            set { this.Project.Settings.IsHtmlEditorToolbarVisible = value; }
        }

        /// <summary>
        /// Default false; independent of IsHtmlEditorToolbarVisible in this wrapper, since each
        /// setter writes its own member only.
        /// </summary>
        [LocalizableCategory("SR_UI_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_AllowHtmlEditorToolbarFontChange_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_AllowHtmlEditorToolbarFontChange_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool AllowHtmlEditorToolbarFontChange
        {
            get { return this.Project.Settings.AllowHtmlEditorToolbarFontChange; }
            set { this.Project.Settings.AllowHtmlEditorToolbarFontChange = value; }
        }

        /// <summary>
        /// DefaultValue(null), not "", so only a null name counts as unchanged; an empty string
        /// shows as a changed value. Conversion between text and value goes through
        /// AutoLoginUserNamesPropertyGridConverter instead of the plain string handling used by the
        /// other string rows.
        /// </summary>
        [LocalizableCategory("SR_IsUserManagementDisabled_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_AutoLoginUserName_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_AutoLoginUserName_Description", typeof(Resources))]
        [DefaultValue(null)]
        [TypeConverter(typeof(AutoLoginUserNamesPropertyGridConverter))]
        public string AutoLoginUserName
        {
            get { return this.Project.Settings.AutoLoginUserName; }
            set { this.Project.Settings.AutoLoginUserName = value; }
        }

        /// <summary>
        /// Default true, grouped under the main-tree category together with the root-node name
        /// properties further down.
        /// </summary>
        [LocalizableCategory("SR_MainTree_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_ShowNumbersInTree_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_ShowNumbersInTree_Description", typeof(Resources))]
        [DefaultValue(true)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool ShowNumbersInTree
        {
            get { return this.Project.Settings.ShowNumbersInTree; }
            set { this.Project.Settings.ShowNumbersInTree = value; }
        }

        /// <summary>
        /// Default false. The setter writes only to Settings, with no Store call, as for all the
        /// other test-run flags.
        /// </summary>
        [LocalizableCategory("SR_TestRun_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_AllowReopenTestRun_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_AllowReopenTestRun_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool AllowReopenTestRun
        {
            get { return this.Project.Settings.AllowReopenTestRun; }
            set { this.Project.Settings.AllowReopenTestRun = value; }
        }

        /// <summary>
        /// Default false. This row, PreventXss, AllowProjectManagerEditProjectSettings and the
        /// other Miscellaneous rows share one category key.
        /// </summary>
        [LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_EnableExperimentalPerformanceOptimizationFeatures_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_EnableExperimentalPerformanceOptimizationFeatures_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool EnableExperimentalPerformanceOptimizationFeatures
        {
            get { return this.Project.Settings.EnableExperimentalPerformanceOptimizationFeatures; }
            set { this.Project.Settings.EnableExperimentalPerformanceOptimizationFeatures = value; }
        }

        /// <summary>
        /// Default false. Like the others, the getter and setter are a direct pass-through; the
        /// wrapper itself does no filtering of any content.
        /// </summary>
        [LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_PreventXss_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_PreventXss_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool PreventXss
        {
            get { return this.Project.Settings.PreventXss; }
            set { this.Project.Settings.PreventXss = value; }
        }

        /// <summary>
        /// Default false. This wrapper does no permission check of its own: whoever holds the
        /// wrapper can set this flag through the setter.
        /// </summary>
        [LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_AllowProjectManagerEditProjectSettings_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_AllowProjectManagerEditProjectSettings_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool AllowProjectManagerEditProjectSettings
        {
            get { return this.Project.Settings.AllowProjectManagerEditProjectSettings; }
            set { this.Project.Settings.AllowProjectManagerEditProjectSettings = value; }
        }

        /// <summary>
        /// Default true, so a stored false shows as changed, and a reset writes true back to
        /// Settings.
        /// </summary>
        [LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_CopyQuickTestCaseVariantsFromPrimaryVariant_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_CopyQuickTestCaseVariantsFromPrimaryVariant_Description", typeof(Resources))]
        [DefaultValue(true)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool CopyQuickTestCaseVariantsFromPrimaryVariant
        {
            get { return this.Project.Settings.CopyQuickTestCaseVariantsFromPrimaryVariant; }
            set { this.Project.Settings.CopyQuickTestCaseVariantsFromPrimaryVariant = value; }
        }

        /// <summary>
        /// The default is "", so an empty name shows as unchanged. The text is passed through
        /// without trimming or validation, which applies equally to the next three node-name
        /// properties.
        /// </summary>
        [LocalizableCategory("SR_MainTree_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_TestPlanRootNodeName_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_TestPlanRootNodeName_Description", typeof(Resources))]
        [DefaultValue("")]
        public string TestPlanRootNodeName
        {
            get { return this.Project.Settings.TestPlanRootNodeName; }
            set { this.Project.Settings.TestPlanRootNodeName = value; }
        }

        /// <summary>
        /// Same pattern as TestPlanRootNodeName: plain pass-through with an empty-string default in
        /// the main-tree category.
        /// </summary>
        [LocalizableCategory("SR_MainTree_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_TestUnitRootNodeName_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_TestUnitRootNodeName_Description", typeof(Resources))]
        [DefaultValue("")]
        public string TestUnitRootNodeName
        {
            get { return this.Project.Settings.TestUnitRootNodeName; }
            set { this.Project.Settings.TestUnitRootNodeName = value; }
        }

        /// <summary>
        /// Pass-through with a "" default; an empty name shows as unchanged.
        /// </summary>
        [LocalizableCategory("SR_MainTree_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_ReqRootNodeName_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_ReqRootNodeName_Description", typeof(Resources))]
        [DefaultValue("")]
        public string ReqRootNodeName
        {
            get { return this.Project.Settings.ReqRootNodeName; }
            set { this.Project.Settings.ReqRootNodeName = value; }
        }

        /// <summary>
        /// Last of the four node-name strings. Each node-name string maps to its own settings
        /// member, with no Store call.
        /// </summary>
        [LocalizableCategory("SR_MainTree_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_WorkbookNodeName_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_WorkbookNodeName_Description", typeof(Resources))]
        [DefaultValue("")]
        public string WorkbookNodeName
        {
            get { return this.Project.Settings.WorkbookNodeName; }
            set { this.Project.Settings.WorkbookNodeName = value; }
        }

        /// <summary>
        /// Default true; a stored false is the changed state in the UI category.
        /// </summary>
        [LocalizableCategory("SR_UI_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_ShowDashboard_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_ShowDashboard_Description", typeof(Resources))]
        [DefaultValue(true)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool ShowDashboard
        {
            get { return this.Project.Settings.ShowDashboard; }
            set { this.Project.Settings.ShowDashboard = value; }
        }

        /// <summary>
        /// Default false; only a stored true shows as changed.
        /// </summary>
        [LocalizableCategory("SR_UI_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_ShowDetailTabs_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_ShowDetailTabs_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool ShowDetailTabs
        {
            get { return this.Project.Settings.ShowDetailTabs; }
            set { this.Project.Settings.ShowDetailTabs = value; }
        }

        /// <summary>
        /// Default false. The setter assigns the flag only; it does not refresh any view from here.
        /// </summary>
        [LocalizableCategory("SR_UI_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_ShowTestCaseIDs_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_ShowTestCaseIDs_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool ShowTestCaseIDs
        {
            get { return this.Project.Settings.ShowTestCaseIDs; }
            set { this.Project.Settings.ShowTestCaseIDs = value; }
        }

        /// <summary>
        /// Default true, grouped under Miscellaneous with AllowDescriptionInheritance, which is
        /// declared much later.
        /// </summary>
        [LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_AllowAttachmentInheritance_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_AllowAttachmentInheritance_Description", typeof(Resources))]
        [DefaultValue(true)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool AllowAttachmentInheritance
        {
            get { return this.Project.Settings.AllowAttachmentInheritance; }
            set { this.Project.Settings.AllowAttachmentInheritance = value; }
        }

        /// <summary>
        /// Default true; a stored false shows as changed, and a reset assigns true.
        /// </summary>
        [LocalizableCategory("SR_TestRun_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_UseTestingTimer_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_UseTestingTimer_Description", typeof(Resources))]
        [DefaultValue(true)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool UseTestingTimer
        {
            get { return this.Project.Settings.UseTestingTimer; }
            set { this.Project.Settings.UseTestingTimer = value; }
        }

        /// <summary>
        /// Default false; direct pass-through to Settings.ShowTestCaseAdvancedFields.
        /// </summary>
        [LocalizableCategory("SR_UI_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_ShowTestCaseAdvancedFields_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_ShowTestCaseAdvancedFields_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool ShowTestCaseAdvancedFields
        {
            get { return this.Project.Settings.ShowTestCaseAdvancedFields; }
            set { this.Project.Settings.ShowTestCaseAdvancedFields = value; }
        }

        /// <summary>
        /// Default false. Enabling the flag here only changes the setting value; the wrapper does
        /// no check on existing test cases.
        /// </summary>
        [LocalizableCategory("SR_UI_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_EnableTestCaseDependencies_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_EnableTestCaseDependencies_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool EnableTestCaseDependencies
        {
            get { return this.Project.Settings.EnableTestCaseDependencies; }
            set { this.Project.Settings.EnableTestCaseDependencies = value; }
        }

        /// <summary>
        /// Default false; pass-through in the test-run category.
        /// </summary>
        [LocalizableCategory("SR_TestRun_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_CreateTestRunsWithWizard_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_CreateTestRunsWithWizard_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool CreateTestRunsWithWizard
        {
            get { return this.Project.Settings.CreateTestRunsWithWizard; }
            set { this.Project.Settings.CreateTestRunsWithWizard = value; }
        }

        /// <summary>
        /// Default false. Pairs with TestRunPromotedAttributesSeparateTabName below by topic, but
        /// each setter writes only its own member.
        /// </summary>
        [LocalizableCategory("SR_TestRun_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_ShowTestRunPromotedAttributesOnSeparateTab_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_ShowTestRunPromotedAttributesOnSeparateTab_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool ShowTestRunPromotedAttributesOnSeparateTab
        {
            get { return this.Project.Settings.ShowTestRunPromotedAttributesOnSeparateTab; }
            set { this.Project.Settings.ShowTestRunPromotedAttributesOnSeparateTab = value; }
        }

        /// <summary>
        /// Unlike its neighbours, this property has no DefaultValue attribute. The grid therefore
        /// has no default to compare against, treats whatever is stored as a set value, and offers
        /// no reset to a default for this row.
        /// </summary>
        [LocalizableCategory("SR_TestRun_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_TestRunPromotedAttributesSeparateTabName_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_TestRunPromotedAttributesSeparateTabName_Description", typeof(Resources))]
        public string TestRunPromotedAttributesSeparateTabName
        {
            get { return this.Project.Settings.TestRunPromotedAttributesSeparateTabName; }
            set { this.Project.Settings.TestRunPromotedAttributesSeparateTabName = value; }
        }

        /// <summary>
        /// Default false; a stored true is the changed state.
        /// </summary>
        [LocalizableCategory("SR_TestRun_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_CanEditFinishedTestRuns_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_CanEditFinishedTestRuns_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool CanEditFinishedTestRuns
        {
            get { return this.Project.Settings.CanEditFinishedTestRuns; }
            set { this.Project.Settings.CanEditFinishedTestRuns = value; }
        }

        /// <summary>
        /// Default true, grouped with AllowAttachmentInheritance under the Miscellaneous key.
        /// </summary>
        [LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_AllowDescriptionInheritance_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_AllowDescriptionInheritance_Description", typeof(Resources))]
        [DefaultValue(true)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool AllowDescriptionInheritance
        {
            get { return this.Project.Settings.AllowDescriptionInheritance; }
            set { this.Project.Settings.AllowDescriptionInheritance = value; }
        }

        /// <summary>
        /// Default false. The setter only records the flag; nothing in this wrapper starts or stops
        /// any tool.
        /// </summary>
        [LocalizableCategory("SR_TestRun_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_EnableExternalToolCallingDuringTestRuns_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_EnableExternalToolCallingDuringTestRuns_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool EnableExternalToolCallingDuringTestRuns
        {
            get { return this.Project.Settings.EnableExternalToolCallingDuringTestRuns; }
            set { this.Project.Settings.EnableExternalToolCallingDuringTestRuns = value; }
        }

        /// <summary>
        /// Default false; plain pass-through in the test-run category.
        /// </summary>
        [LocalizableCategory("SR_TestRun_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_TestRunStoreOnlyWhenTestResultChanged_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_TestRunStoreOnlyWhenTestResultChanged_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool TestRunStoreOnlyWhenTestResultChanged
        {
            get { return this.Project.Settings.TestRunStoreOnlyWhenTestResultChanged; }
            set { this.Project.Settings.TestRunStoreOnlyWhenTestResultChanged = value; }
        }

        /// <summary>
        /// Default false. Shown in the test-run category because of its category key, whatever its
        /// name suggests.
        /// </summary>
        [LocalizableCategory("SR_TestRun_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_AllowLateAddRemoveTestSuitsAndTestCasesToTestPlans_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_AllowLateAddRemoveTestSuitsAndTestCasesToTestPlans_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool AllowLateAddRemoveTestSuitsAndTestCasesToTestPlans
        {
            get { return this.Project.Settings.AllowLateAddRemoveTestSuitsAndTestCasesToTestPlans; }
            set { this.Project.Settings.AllowLateAddRemoveTestSuitsAndTestCasesToTestPlans = value; }
        }

        /// <summary>
        /// Default false; pass-through with no Store call.
        /// </summary>
        [LocalizableCategory("SR_UI_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_TestContainersEnabled_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_TestContainersEnabled_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool TestContainersEnabled
        {
            get { return this.Project.Settings.TestContainersEnabled; }
            set { this.Project.Settings.TestContainersEnabled = value; }
        }

        /// <summary>
        /// Default true; a stored false shows as changed.
        /// </summary>
        [LocalizableCategory("SR_UI_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_RequirementsEnabled_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_RequirementsEnabled_Description", typeof(Resources))]
        [DefaultValue(true)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool RequirementsEnabled
        {
            get { return this.Project.Settings.RequirementsEnabled; }
            set { this.Project.Settings.RequirementsEnabled = value; }
        }

        /// <summary>
        /// Default false; direct pass-through to Settings.ShowAdditionalColumns.
        /// </summary>
        [LocalizableCategory("SR_UI_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_ShowAdditionalColumns_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_ShowAdditionalColumns_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool ShowAdditionalColumns
        {
            get { return this.Project.Settings.ShowAdditionalColumns; }
            set { this.Project.Settings.ShowAdditionalColumns = value; }
        }

        /// <summary>
        /// Default false. No coupling to RequirementsEnabled is applied here: each setter writes
        /// only its own member.
        /// </summary>
        [LocalizableCategory("SR_UI_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_ReqFoldersEnabled_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_ReqFoldersEnabled_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool ReqFoldersEnabled
        {
            get { return this.Project.Settings.ReqFoldersEnabled; }
            set { this.Project.Settings.ReqFoldersEnabled = value; }
        }

        /// <summary>
        /// Default false. Listed under the test-run category key; the setter only assigns the flag.
        /// </summary>
        [LocalizableCategory("SR_TestRun_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_CanDeletePoolElementsThatHaveTestPlanReferences_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_CanDeletePoolElementsThatHaveTestPlanReferences_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool CanDeletePoolElementsThatHaveTestPlanReferences
        {
            get { return this.Project.Settings.CanDeletePoolElementsThatHaveTestPlanReferences; }
            set { this.Project.Settings.CanDeletePoolElementsThatHaveTestPlanReferences = value; }
        }

        /// <summary>
        /// Enum-valued row: the default is TextEditorMode.Rich, so any other member shows as
        /// changed and a reset assigns Rich. Text conversion goes through EnumDescriptionConverter
        /// instead of the grid's standard enum handling.
        /// </summary>
        [LocalizableCategory("SR_UI_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_UseMarkdownEditors_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_UseMarkdownEditors_Description", typeof(Resources))]
        [DefaultValue(TextEditorMode.Rich)]
        [TypeConverter(typeof(EnumDescriptionConverter))]
        public TextEditorMode TextEditorMode
        {
            get { return this.Project.Settings.TextEditorMode; }
            set { this.Project.Settings.TextEditorMode = value; }
        }

        /// <summary>
        /// Reads through the nested SettingsAttributeStyles object instead of a direct Settings
        /// member. That nested object must exist, or both the getter and the setter throw when the
        /// grid touches this row.
        /// </summary>
        [LocalizableCategory("SR_UI_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_AttributesEnabled_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_AttributesEnabled_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool AttributesEnabled
        {
            get { return this.Project.Settings.SettingsAttributeStyles.AttributesEnabled; }
            set { this.Project.Settings.SettingsAttributeStyles.AttributesEnabled = value; }
        }

        /// <summary>
        /// Same nested path as AttributesEnabled. The two flags are written independently, and
        /// neither setter stores.
        /// </summary>
        [LocalizableCategory("SR_UI_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_AttributeTabsEnabled_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_AttributeTabsEnabled_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool AttributeTabsEnabled
        {
            get { return this.Project.Settings.SettingsAttributeStyles.AttributeTabsEnabled; }
            set { this.Project.Settings.SettingsAttributeStyles.AttributeTabsEnabled = value; }
        }

        /// <summary>
        /// The value is bound to RawUseTestVariants, not a same-named member. The setter assigns
        /// first and then calls Settings.Store(), so this change is persisted as soon as the grid
        /// commits it. A reset to the false default also stores immediately.
        /// </summary>
        [LocalizableCategory("SR_UI_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_UseTestVariants_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_UseTestVariants_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool UseTestVariants
        {
            get { return this.Project.Settings.RawUseTestVariants; }
            set
            {
                // The assignment must come before Store(); in the reverse order the stored state
                // would still hold the previous value.
                this.Project.Settings.RawUseTestVariants = value;
                this.Project.Settings.Store();
            }
        }

        [LocalizableCategory("SR_UI_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_ApplyingPresetRemovesOtherVariants_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_ApplyingPresetRemovesOtherVariants_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool ApplyingPresetRemovesOtherVariants
        {
            // Same assign-then-Store pairing as UseTestVariants: each committed edit or reset
            // triggers Settings.Store() right away.
            get { return this.Project.Settings.ApplyingPresetRemovesOtherVariants; }
            set
            {
                this.Project.Settings.ApplyingPresetRemovesOtherVariants = value;
                this.Project.Settings.Store();
            }
        }

        /// <summary>
        /// Goes through the nested SettingsQuickStyles object, which must not be null. The setter
        /// does not call any Store, unlike the variant settings just above.
        /// </summary>
        [LocalizableCategory("SR_UI_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_AllowQuickTestCases_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_AllowQuickTestCases_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool AllowQuickTestCases
        {
            get { return this.Project.Settings.SettingsQuickStyles.AllowQuickTestCases; }
            set { this.Project.Settings.SettingsQuickStyles.AllowQuickTestCases = value; }
        }

        /// <summary>
        /// This row lives on ConfigurationSettings. Its setter calls that object's own Store(), not
        /// Settings.Store(), so only the configuration part is persisted by this edit. An empty
        /// string matches the "" default.
        /// </summary>
        [LocalizableCategory("SR_ConfigurationFile_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_Version_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_Version_Description", typeof(Resources))]
        [DefaultValue("")]
        public string Version
        {
            get { return this.Project.Settings.ConfigurationSettings.Version; }
            set
            {
                this.Project.Settings.ConfigurationSettings.Version = value;
                this.Project.Settings.ConfigurationSettings.Store();
            }
        }

        /// <summary>
        /// Bound to RawNewTestRunDefaultName. The default is the literal text "{CurrentDate}", so
        /// the grid compares the raw stored text with it, and a reset writes exactly that text,
        /// braces included, back through the setter.
        /// </summary>
        [LocalizableCategory("SR_TestRun_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_NewTestRunDefaultName_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_NewTestRunDefaultName_Description", typeof(Resources))]
        [DefaultValue("{CurrentDate}")]
        public string NewTestRunDefaultName
        {
            get { return this.Project.Settings.RawNewTestRunDefaultName; }
            set { this.Project.Settings.RawNewTestRunDefaultName = value; }
        }

        /// <summary>
        /// Bound to the Raw member, with the literal default "{RunningNumber}. {TitleLong}". A
        /// stored value with any difference, even an extra space, shows as changed.
        /// </summary>
        [LocalizableCategory("SR_MainTree_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_TestVariantTreeEntryDisplayName_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_TestVariantTreeEntryDisplayName_Description", typeof(Resources))]
        [DefaultValue("{RunningNumber}. {TitleLong}")]
        public string TestVariantTreeEntryDisplayName
        {
            get { return this.Project.Settings.RawTestVariantTreeEntryDisplayName; }
            set { this.Project.Settings.RawTestVariantTreeEntryDisplayName = value; }
        }

        /// <summary>
        /// Same literal default as the display-name property above and the same raw pass-through,
        /// with no Store call.
        /// </summary>
        [LocalizableCategory("SR_MainTree_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_TestVariantTreeEntryToolTipName_ToolTipName", typeof(Resources))]
        [LocalizableDescription("SR_TestVariantTreeEntryToolTipName_Description", typeof(Resources))]
        [DefaultValue("{RunningNumber}. {TitleLong}")]
        public string TestVariantTreeEntryToolTipName
        {
            get { return this.Project.Settings.RawTestVariantTreeEntryToolTipName; }
            set { this.Project.Settings.RawTestVariantTreeEntryToolTipName = value; }
        }

        /// <summary>
        /// In the UI category rather than main-tree, but with the same literal default text and raw
        /// binding as the two tree-entry properties.
        /// </summary>
        [LocalizableCategory("SR_UI_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_TestVariantListEntryDisplayName_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_TestVariantListEntryDisplayName_Description", typeof(Resources))]
        [DefaultValue("{RunningNumber}. {TitleLong}")]
        public string TestVariantListEntryDisplayName
        {
            get { return this.Project.Settings.RawTestVariantListEntryDisplayName; }
            set { this.Project.Settings.RawTestVariantListEntryDisplayName = value; }
        }

        /// <summary>
        /// Lives on ConfigurationSettings and is stored through ConfigurationSettings.Store() right
        /// after assignment, so clearing it to "" is persisted immediately as well.
        /// </summary>
        [LocalizableCategory("SR_ConfigurationFile_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_AlternativeTitle_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_AlternativeTitle_Description", typeof(Resources))]
        [DefaultValue("")]
        public string AlternativeTitle
        {
            get { return this.Project.Settings.ConfigurationSettings.AlternativeTitle; }
            set
            {
                this.Project.Settings.ConfigurationSettings.AlternativeTitle = value;
                this.Project.Settings.ConfigurationSettings.Store();
            }
        }

        /// <summary>
        /// Bound to the Raw connection-string member of ConfigurationSettings. It is assigned and
        /// then stored immediately, with no parsing or validation of the text in this wrapper.
        /// </summary>
        [LocalizableCategory("SR_ConfigurationFile_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_AlternativeConnectionString_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_AlternativeConnectionString_Description", typeof(Resources))]
        [DefaultValue("")]
        public string AlternativeConnectionString
        {
            get { return this.Project.Settings.ConfigurationSettings.RawAlternativeConnectionString; }
            set
            {
                this.Project.Settings.ConfigurationSettings.RawAlternativeConnectionString = value;
                this.Project.Settings.ConfigurationSettings.Store();
            }
        }

        /// <summary>
        /// Enum row with default LatestFinished; any other member shows as changed. It uses
        /// EnumDescriptionConverter like TextEditorMode, and the setter only assigns.
        /// </summary>
        [LocalizableCategory("SR_TestRun_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_TestRunCumulationMode_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_TestRunCumulationMode_Description", typeof(Resources))]
        [DefaultValue(TestRunCumulationMode.LatestFinished)]
        [TypeConverter(typeof(EnumDescriptionConverter))]
        public TestRunCumulationMode TestRunCumulationMode
        {
            get { return this.Project.Settings.TestRunCumulationMode; }
            set { this.Project.Settings.TestRunCumulationMode = value; }
        }

        /// <summary>
        /// Bound to RawAlternativeResourcesFolderPath directly on Settings. The setter has a block
        /// body but only assigns, with no Store call, unlike the configuration-file rows around it;
        /// the path is not checked here.
        /// </summary>
        [LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_AlternativeResourcesFolderPath_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_AlternativeResourcesFolderPath_Description", typeof(Resources))]
        [DefaultValue("")]
        public string AlternativeResourcesFolderPath
        {
            get { return this.Project.Settings.RawAlternativeResourcesFolderPath; }
            set
            {
                this.Project.Settings.RawAlternativeResourcesFolderPath = value;
            }
        }

        /// <summary>
        /// Assigned on ConfigurationSettings and then stored at once, in the same assign-then-Store
        /// order as the other configuration-file rows.
        /// </summary>
        [LocalizableCategory("SR_ConfigurationFile_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_AlternativeConnectionStringProviderName_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_AlternativeConnectionStringProviderName_Description", typeof(Resources))]
        [DefaultValue("")]
        public string AlternativeConnectionStringProviderName
        {
            get { return this.Project.Settings.ConfigurationSettings.AlternativeConnectionStringProviderName; }
            set
            {
                this.Project.Settings.ConfigurationSettings.AlternativeConnectionStringProviderName = value;
                this.Project.Settings.ConfigurationSettings.Store();
            }
        }

        /// <summary>
        /// Default true; a stored false shows as changed. Each change, including a reset to true,
        /// is persisted through ConfigurationSettings.Store().
        /// </summary>
        [LocalizableCategory("SR_ConfigurationFile_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_EnableStateImageBackgroundQueuing_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_EnableStateImageBackgroundQueuing_Description", typeof(Resources))]
        [DefaultValue(true)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool EnableStateImageBackgroundQueuing
        {
            get { return this.Project.Settings.ConfigurationSettings.EnableStateImageBackgroundQueuing; }
            set
            {
                this.Project.Settings.ConfigurationSettings.EnableStateImageBackgroundQueuing = value;
                this.Project.Settings.ConfigurationSettings.Store();
            }
        }

        /// <summary>
        /// Default true. The three input-box flags that start here are independent pass-throughs
        /// with no Store call.
        /// </summary>
        [LocalizableCategory("SR_UI_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_ShowTestCasePrerequisitesInputBox_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_ShowTestCasePrerequisitesInputBox_Description", typeof(Resources))]
        [DefaultValue(true)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool ShowTestCasePrerequisitesInputBox
        {
            get { return this.Project.Settings.ShowTestCasePrerequisitesInputBox; }
            set { this.Project.Settings.ShowTestCasePrerequisitesInputBox = value; }
        }

        /// <summary>
        /// Default true; writes only Settings.ShowTestCaseStepsInputBox.
        /// </summary>
        [LocalizableCategory("SR_UI_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_ShowTestCaseStepsInputBox_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_ShowTestCaseStepsInputBox_Description", typeof(Resources))]
        [DefaultValue(true)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool ShowTestCaseStepsInputBox
        {
            get { return this.Project.Settings.ShowTestCaseStepsInputBox; }
            set { this.Project.Settings.ShowTestCaseStepsInputBox = value; }
        }

        /// <summary>
        /// Default true; a stored false is the changed state.
        /// </summary>
        [LocalizableCategory("SR_UI_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_ShowTestCaseExpectedResultsInputBox_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_ShowTestCaseExpectedResultsInputBox_Description", typeof(Resources))]
        [DefaultValue(true)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool ShowTestCaseExpectedResultsInputBox
        {
            get { return this.Project.Settings.ShowTestCaseExpectedResultsInputBox; }
            set { this.Project.Settings.ShowTestCaseExpectedResultsInputBox = value; }
        }

        /// <summary>
        /// The value is written to Settings.MaxAttachmentSizeMB, and the Store call that follows is
        /// ConfigurationSettings.Store(). This pairing is repeated for each row down to
        /// ShowChainedItems. No range check is applied: 0 matches the default, and negative numbers
        /// pass through.
        /// </summary>
        [LocalizableCategory("SR_Attachments_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_MaxAttachmentSizeMB_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_MaxAttachmentSizeMB_Description", typeof(Resources))]
        [DefaultValue(0)]
        public int MaxAttachmentSizeMB
        {
            get { return this.Project.Settings.MaxAttachmentSizeMB; }
            set
            {
                this.Project.Settings.MaxAttachmentSizeMB = value;
                this.Project.Settings.ConfigurationSettings.Store();
            }
        }

        /// <summary>
        /// An array-valued row with DefaultValue(null), so only a null array counts as unchanged
        /// and an empty array shows as changed. The setter runs when the grid commits a new array,
        /// then calls ConfigurationSettings.Store().
        /// </summary>
        [LocalizableCategory("SR_Attachments_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_AllowedAttachmentExtensions_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_AllowedAttachmentExtensions_Description", typeof(Resources))]
        [DefaultValue(null)]
        public string[] AllowedAttachmentExtensions
        {
            get { return this.Project.Settings.AllowedAttachmentExtensions; }
            set
            {
                this.Project.Settings.AllowedAttachmentExtensions = value;
                this.Project.Settings.ConfigurationSettings.Store();
            }
        }

        /// <summary>
        /// Default false. Written to Settings.AllowAttachmentLinking and then followed by
        /// ConfigurationSettings.Store(), like the other attachment rows.
        /// </summary>
        [LocalizableCategory("SR_Attachments_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_AllowAttachmentLinking_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_AllowAttachmentLinking_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool AllowAttachmentLinking
        {
            get
            {
                return this.Project.Settings.AllowAttachmentLinking;
            }
            set
            {
                this.Project.Settings.AllowAttachmentLinking = value;
                this.Project.Settings.ConfigurationSettings.Store();
            }
        }

        /// <summary>
        /// Default true. It is in the UI category, but the setter still ends with
        /// ConfigurationSettings.Store(), so each edit is persisted immediately.
        /// </summary>
        [LocalizableCategory("SR_UI_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_ShowChainedItems_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_ShowChainedItems_Description", typeof(Resources))]
        [DefaultValue(true)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool ShowChainedItems
        {
            get { return this.Project.Settings.ShowChainedItems; }
            set
            {
                this.Project.Settings.ShowChainedItems = value;
                this.Project.Settings.ConfigurationSettings.Store();
            }
        }

        /// <summary>
        /// Browsable(false) keeps this reference out of the grid's rows, EditorBrowsable(Never)
        /// hides it from code completion, and DesignerSerializationVisibility.Hidden stops
        /// designers from serializing it. Every other property reads and writes through this
        /// reference.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Project Project { get; }

        /// <summary>
        /// Default 30: a stored 30 shows as unchanged, and a reset writes 30. No range check is
        /// applied, so 0 or a negative number passes to Settings, and nothing is stored here.
        /// </summary>
        [LocalizableCategory("SR_UI_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_TrashRetentionDays_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_TrashRetentionDays_Description", typeof(Resources))]
        [DefaultValue(30)]
        public int TrashRetentionDays
        {
            get { return this.Project.Settings.TrashRetentionDays; }
            set { this.Project.Settings.TrashRetentionDays = value; }
        }

        /// <summary>
        /// Pass-through of the URL text with a "" default. Nothing here checks the format or
        /// appends a trailing slash.
        /// </summary>
        [LocalizableCategory("SR_WebAccess_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_WebAccessBaseUrl_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_WebAccessBaseUrl_Description", typeof(Resources))]
        [DefaultValue("")]
        public string WebAccessBaseUrl
        {
            get { return this.Project.Settings.WebAccessBaseUrl; }
            set { this.Project.Settings.WebAccessBaseUrl = value; }
        }

        /// <summary>
        /// Default true; a stored false shows as changed. Like most rows, the setter only assigns
        /// and does not call any Store method.
        /// </summary>
        [LocalizableCategory("SR_WebAccess_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_ShowWindowsWebLinks_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_ShowWindowsWebLinks_Description", typeof(Resources))]
        [DefaultValue(true)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool ShowWindowsWebLinks
        {
            get { return this.Project.Settings.ShowWindowsWebLinks; }
            set { this.Project.Settings.ShowWindowsWebLinks = value; }
        }

    }

}
