/*
 * Presents a project's settings as typed properties over three lazily created, memory-cached
 * PersistentDynamicSettings stores scoped to the project: one project-wide, one for the current
 * user, and one for the current user on this machine. There is also an optional XML configuration
 * file beside the project. Every getter reads a named key and converts it with a default for unset
 * keys. Every setter only changes the cache and marks it dirty. Store writes a changed LDAP
 * collection into the cache and then flushes whichever stores exist. Nested SettingsGroup classes
 * share the project-wide store under prefixed keys. ClearCache stores first and then drops every
 * store, so the next access reloads from the database.
 */
using System.Globalization;
using Newtonsoft.Json;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using ZetaLongPaths;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Projects.SettingProperties;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.Gui;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.Review;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement.Import;
using SybeNix.Runtime.Code.Caching;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Sys.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Settings
{
    /// <summary>
    /// The settings of a project. They are kept in the project database's Settings table (project scope, cached in
    /// memory until Store), except the few that the configuration file in the project folder holds.
    /// </summary>
    public partial class ProjectSettings : IActivatableCache
    {
        /// <summary>
        /// Created on first access to DynamicSettings and reset to null by ClearCache. Store
        /// flushes a store only if it was created, so a settings object that never touched a store
        /// causes no database load for it.
        /// </summary>
        private PersistentDynamicSettings _dynamicSettings;
        /// <summary>
        /// User mode matches rows whose UserName is Environment.UserDomainName\UserName and whose
        /// ComputerName is empty.
        /// </summary>
        private PersistentDynamicSettings _dynamicSettingsUser;
        /// <summary>
        /// User plus Machine matches rows for this user on this machine. Both names are captured
        /// when the store is created.
        /// </summary>
        private PersistentDynamicSettings _dynamicSettingsUserMachine;
        /// <summary>
        /// Stays null until ConfigurationSettings is read while the project has a config file path.
        /// </summary>
        private ConfigurationFileSettings _configurationSettings;
        /// <summary>
        /// Parsed only when LdapImportConfigurations is read. Store relies on it staying null
        /// otherwise, so an unread collection is never written back.
        /// </summary>
        private UserLdapImportConfigurationCollection _ldapImportConfigurations;

        /// <summary>
        /// The groups keep only a reference to this object. Nothing here touches the database, so
        /// the first query happens when a property first reads DynamicSettings.
        /// </summary>
        public ProjectSettings(Project project)
        {
            Project = project;
            SettingsAttributeStyles = new AttributeStylesSettings(this);
            SettingsQuickStyles = new ProjectSettingsQuickStyles(this);
            ReportSettings = new ReportingSettings(this);
            ReviewSettings = new ProjectReviewSettings(this);
            UserManagementSettings = new PasswordSettings(this);
        }

        public Project Project { get; }

        /// <summary>
        /// The project is both owner and scope element, and caching is on, so creating the store
        /// loads every global row whose ScopeElementID is the project's ID and whose Scope is the
        /// project's type name or 'RuntimeType'.
        /// </summary>
        public PersistentDynamicSettings DynamicSettings =>
            _dynamicSettings ??= new PersistentDynamicSettings(Project, Project, true, PersistentDynamicSettings.SettingsModes.Global);

        public PersistentDynamicSettings DynamicSettingsUser =>
            _dynamicSettingsUser ??= new PersistentDynamicSettings(Project, Project, true, PersistentDynamicSettings.SettingsModes.User);

        public PersistentDynamicSettings DynamicSettingsUserMachine =>
            _dynamicSettingsUserMachine ??= new PersistentDynamicSettings(Project, Project, true,
                PersistentDynamicSettings.SettingsModes.User | PersistentDynamicSettings.SettingsModes.Machine);

        /// <summary>
        /// Null while the project folder has no configuration file.
        /// </summary>
        public ConfigurationFileSettings ConfigurationSettings
        {
            get
            {
                // The null check repeats on every read until a path exists, so a config file path
                // that appears later is picked up. Once created, the instance is kept until
                // ClearCache even if the path changes.
                if (_configurationSettings == null && Project.ConfigFilePath != null)
                {
                    _configurationSettings = new ConfigurationFileSettings(Project.ConfigFilePath.FullName);
                }
                return _configurationSettings;
            }
        }

        public AttributeStylesSettings SettingsAttributeStyles { get; }
        public ProjectSettingsQuickStyles SettingsQuickStyles { get; }
        public ReportingSettings ReportSettings { get; }
        public ProjectReviewSettings ReviewSettings { get; }
        public PasswordSettings UserManagementSettings { get; }

        /// <summary>
        /// Created and stored on first read, so that a new project gets its own ID.
        /// </summary>
        public Guid UniqueID
        {
            get
            {
                // Loaded rows come back as strings, so the stored value is parsed. A missing
                // value, an unparsable value or Guid.Empty all count as no ID and lead to a new
                // one.
                if (Guid.TryParse(ConvertHelper.ToString(DynamicSettings[nameof(UniqueID)]), out var id) && id != Guid.Empty)
                {
                    return id;
                }
                ResetUniqueID();
                // The cast works because ResetUniqueID has just put a Guid object, not a string,
                // into the cache, and the indexer returns that cached object.
                return (Guid)DynamicSettings[nameof(UniqueID)];
            }
        }

        public void ResetUniqueID()
        {
            // Flushed at once instead of waiting for Store, so the new ID reaches the database
            // right away. The flush writes every dirty key of the project-wide store, not only
            // this one.
            DynamicSettings[nameof(UniqueID)] = Guid.NewGuid();
            DynamicSettings.Flush();
        }

        public void Store()
        {
            // Written only when changed, as the other settings are: an instance that only read the collection leaves the
            // row as it is (a project not loaded yet would write it unscoped, and a stale copy would undo another's save).
            var ldapImportConfigurations = _ldapImportConfigurations?.Store();
            // The serialized text is compared with the string currently cached, so a collection
            // that was read and stored unchanged leaves the key clean. A changed collection is set
            // through the indexer and is therefore marked dirty.
            if (_ldapImportConfigurations != null && ldapImportConfigurations != ConvertHelper.ToString(DynamicSettings[UserLdapRoleRuleService.ConfigurationKey], null))
            {
                DynamicSettings[UserLdapRoleRuleService.ConfigurationKey] = ldapImportConfigurations;
            }
            // This comes after the LDAP assignment so that value goes out in this flush. If the
            // order were reversed, the value would wait for the next Store.
            _dynamicSettings?.Flush();
            _dynamicSettingsUser?.Flush();
            _dynamicSettingsUserMachine?.Flush();
        }

        public void AddToPropertyGrid(ExtendedPropertyTable grid)
        {
            // The names come from the project-wide cache, including prefixed group keys such as
            // Reports.CompanyLogoBase64. The values are the raw cached objects: strings for rows
            // loaded from the database, and typed objects for values set since then.
            foreach (var name in DynamicSettings.GetAllNames())
            {
                grid[name] = DynamicSettings[name];
            }
        }

        /// <summary>
        /// This property and those below follow one pattern: the key is the property name, and the
        /// ConvertHelper call's second argument is the value for a key with no row.
        /// AllowAttachmentInheritance therefore reads true until something stores a value. A stored
        /// bool comes back as a string after a reload, and the same conversion handles it.
        /// </summary>
        public bool AllowAttachmentInheritance
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(AllowAttachmentInheritance)], true);
            set => DynamicSettings[nameof(AllowAttachmentInheritance)] = value;
        }

        public bool AllowAttachmentLinking
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(AllowAttachmentLinking)], false);
            set => DynamicSettings[nameof(AllowAttachmentLinking)] = value;
        }

        public bool AllowDescriptionInheritance
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(AllowDescriptionInheritance)], true);
            set => DynamicSettings[nameof(AllowDescriptionInheritance)] = value;
        }

        public bool AllowFilteringDuringTestRun
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(AllowFilteringDuringTestRun)], true);
            set => DynamicSettings[nameof(AllowFilteringDuringTestRun)] = value;
        }

        public bool AllowHtmlEditorToolbarFontChange
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(AllowHtmlEditorToolbarFontChange)], false);
            set => DynamicSettings[nameof(AllowHtmlEditorToolbarFontChange)] = value;
        }

        public bool AllowLateAddRemoveTestSuitsAndTestCasesToTestPlans
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(AllowLateAddRemoveTestSuitsAndTestCasesToTestPlans)], false);
            set => DynamicSettings[nameof(AllowLateAddRemoveTestSuitsAndTestCasesToTestPlans)] = value;
        }

        public bool AllowProjectManagerEditProjectSettings
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(AllowProjectManagerEditProjectSettings)], false);
            set => DynamicSettings[nameof(AllowProjectManagerEditProjectSettings)] = value;
        }

        public bool AllowReopenTestRun
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(AllowReopenTestRun)], false);
            set => DynamicSettings[nameof(AllowReopenTestRun)] = value;
        }

        public bool AllowStateIconsInTestRunWizardJumpSelectorMenu
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(AllowStateIconsInTestRunWizardJumpSelectorMenu)], true);
            set => DynamicSettings[nameof(AllowStateIconsInTestRunWizardJumpSelectorMenu)] = value;
        }


        public bool ApplyingPresetRemovesOtherVariants
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(ApplyingPresetRemovesOtherVariants)], false);
            set => DynamicSettings[nameof(ApplyingPresetRemovesOtherVariants)] = value;
        }

        public bool AskFullTestRunsToClose
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(AskFullTestRunsToClose)], true);
            set => DynamicSettings[nameof(AskFullTestRunsToClose)] = value;
        }

        public string AutoLoginUserName
        {
            // Unlike most string settings here, an unset user name gives null rather than an empty
            // string.
            get => ConvertHelper.ToString(DynamicSettings[nameof(AutoLoginUserName)], null);
            set => DynamicSettings[nameof(AutoLoginUserName)] = value;
        }

        public bool CanDeletePoolElementsThatHaveTestPlanReferences
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(CanDeletePoolElementsThatHaveTestPlanReferences)], false);
            set => DynamicSettings[nameof(CanDeletePoolElementsThatHaveTestPlanReferences)] = value;
        }

        public bool CanEditFinishedTestRuns
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(CanEditFinishedTestRuns)], false);
            set => DynamicSettings[nameof(CanEditFinishedTestRuns)] = value;
        }

        public bool CopyQuickTestCaseVariantsFromPrimaryVariant
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(CopyQuickTestCaseVariantsFromPrimaryVariant)], true);
            set => DynamicSettings[nameof(CopyQuickTestCaseVariantsFromPrimaryVariant)] = value;
        }

        public bool CreateTestRunsWithWizard
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(CreateTestRunsWithWizard)], false);
            set => DynamicSettings[nameof(CreateTestRunsWithWizard)] = value;
        }

        public string EMailDefaultSenderAddress
        {
            get => ConvertHelper.ToString(DynamicSettings[nameof(EMailDefaultSenderAddress)], "");
            set => DynamicSettings[nameof(EMailDefaultSenderAddress)] = value;
        }

        public string EMailDefaultSenderDisplayName
        {
            get => ConvertHelper.ToString(DynamicSettings[nameof(EMailDefaultSenderDisplayName)], "");
            set => DynamicSettings[nameof(EMailDefaultSenderDisplayName)] = value;
        }

        public bool EMailDefaultSenderEnforce
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(EMailDefaultSenderEnforce)], false);
            set => DynamicSettings[nameof(EMailDefaultSenderEnforce)] = value;
        }

        public bool EnableExperimentalPerformanceOptimizationFeatures
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(EnableExperimentalPerformanceOptimizationFeatures)], false);
            set => DynamicSettings[nameof(EnableExperimentalPerformanceOptimizationFeatures)] = value;
        }

        public bool EnableExternalToolCallingDuringTestRuns
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(EnableExternalToolCallingDuringTestRuns)], false);
            set => DynamicSettings[nameof(EnableExternalToolCallingDuringTestRuns)] = value;
        }

        public bool EnableTestCaseDependencies
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(EnableTestCaseDependencies)], false);
            set => DynamicSettings[nameof(EnableTestCaseDependencies)] = value;
        }

        public bool IsHtmlEditorToolbarVisible
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(IsHtmlEditorToolbarVisible)], false);
            set => DynamicSettings[nameof(IsHtmlEditorToolbarVisible)] = value;
        }

        public bool IsSingleUserMode
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(IsSingleUserMode)], false);
            set => DynamicSettings[nameof(IsSingleUserMode)] = value;
        }

        public bool IsUserManagementDisabled
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(IsUserManagementDisabled)], false);
            set => DynamicSettings[nameof(IsUserManagementDisabled)] = value;
        }

        public int MaxAttachmentSizeMB
        {
            get => ConvertHelper.ToInt32(DynamicSettings[nameof(MaxAttachmentSizeMB)], 0);
            set => DynamicSettings[nameof(MaxAttachmentSizeMB)] = value;
        }

        public bool PrefixCopyText
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(PrefixCopyText)], true);
            set => DynamicSettings[nameof(PrefixCopyText)] = value;
        }

        public bool PreventXss
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(PreventXss)], false);
            set => DynamicSettings[nameof(PreventXss)] = value;
        }

        public string RawAlternativeResourcesFolderPath
        {
            get => ConvertHelper.ToString(DynamicSettings[nameof(RawAlternativeResourcesFolderPath)], "");
            set => DynamicSettings[nameof(RawAlternativeResourcesFolderPath)] = value;
        }

        public string RawNewTestRunDefaultName
        {
            // The default template "{CurrentDate}" is expanded by GetNewTestRunDefaultName, so a
            // new test run is named by today's short date in the current culture unless the
            // project stores another template.
            get => ConvertHelper.ToString(DynamicSettings[nameof(RawNewTestRunDefaultName)], "{CurrentDate}");
            set => DynamicSettings[nameof(RawNewTestRunDefaultName)] = value;
        }

        public string RawTestVariantListEntryDisplayName
        {
            get => ConvertHelper.ToString(DynamicSettings[nameof(RawTestVariantListEntryDisplayName)], "{RunningNumber}. {TitleLong}");
            set => DynamicSettings[nameof(RawTestVariantListEntryDisplayName)] = value;
        }

        public string RawTestVariantTreeEntryDisplayName
        {
            get => ConvertHelper.ToString(DynamicSettings[nameof(RawTestVariantTreeEntryDisplayName)], "{RunningNumber}. {TitleLong}");
            set => DynamicSettings[nameof(RawTestVariantTreeEntryDisplayName)] = value;
        }

        public string RawTestVariantTreeEntryToolTipName
        {
            get => ConvertHelper.ToString(DynamicSettings[nameof(RawTestVariantTreeEntryToolTipName)], "{RunningNumber}. {TitleLong}");
            set => DynamicSettings[nameof(RawTestVariantTreeEntryToolTipName)] = value;
        }

        /// <summary>
        /// UseTestVariants further down simply returns this value.
        /// </summary>
        public bool RawUseTestVariants
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(RawUseTestVariants)], false);
            set => DynamicSettings[nameof(RawUseTestVariants)] = value;
        }

        public bool ReqFoldersEnabled
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(ReqFoldersEnabled)], false);
            set => DynamicSettings[nameof(ReqFoldersEnabled)] = value;
        }

        public string ReqRootNodeName
        {
            get => ConvertHelper.ToString(DynamicSettings[nameof(ReqRootNodeName)], "");
            set => DynamicSettings[nameof(ReqRootNodeName)] = value;
        }

        public bool RequirementsEnabled
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(RequirementsEnabled)], true);
            set => DynamicSettings[nameof(RequirementsEnabled)] = value;
        }

        public bool ShellExecuteAllAttachments
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(ShellExecuteAllAttachments)], false);
            set => DynamicSettings[nameof(ShellExecuteAllAttachments)] = value;
        }

        public bool ShowAdditionalColumns
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(ShowAdditionalColumns)], false);
            set => DynamicSettings[nameof(ShowAdditionalColumns)] = value;
        }

        public bool ShowChainedItems
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(ShowChainedItems)], true);
            set => DynamicSettings[nameof(ShowChainedItems)] = value;
        }

        public bool ShowDashboard
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(ShowDashboard)], true);
            set => DynamicSettings[nameof(ShowDashboard)] = value;
        }

        public bool ShowDetailTabs
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(ShowDetailTabs)], false);
            set => DynamicSettings[nameof(ShowDetailTabs)] = value;
        }

        public bool ShowNumbersInTree
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(ShowNumbersInTree)], true);
            set => DynamicSettings[nameof(ShowNumbersInTree)] = value;
        }

        public bool ShowTestCaseAdvancedFields
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(ShowTestCaseAdvancedFields)], false);
            set => DynamicSettings[nameof(ShowTestCaseAdvancedFields)] = value;
        }

        public bool ShowTestCaseExpectedResultsInputBox
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(ShowTestCaseExpectedResultsInputBox)], true);
            set => DynamicSettings[nameof(ShowTestCaseExpectedResultsInputBox)] = value;
        }

        public bool ShowTestCaseIDs
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(ShowTestCaseIDs)], false);
            set => DynamicSettings[nameof(ShowTestCaseIDs)] = value;
        }

        public bool ShowTestCasePrerequisitesInputBox
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(ShowTestCasePrerequisitesInputBox)], true);
            set => DynamicSettings[nameof(ShowTestCasePrerequisitesInputBox)] = value;
        }

        public bool ShowTestCaseStepsInputBox
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(ShowTestCaseStepsInputBox)], true);
            set => DynamicSettings[nameof(ShowTestCaseStepsInputBox)] = value;
        }

        public bool ShowTestRunJumpSelectorMenu
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(ShowTestRunJumpSelectorMenu)], true);
            set => DynamicSettings[nameof(ShowTestRunJumpSelectorMenu)] = value;
        }

        public bool ShowTestRunPromotedAttributesOnSeparateTab
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(ShowTestRunPromotedAttributesOnSeparateTab)], false);
            set => DynamicSettings[nameof(ShowTestRunPromotedAttributesOnSeparateTab)] = value;
        }

        public bool ShowWindowsWebLinks
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(ShowWindowsWebLinks)], true);
            set => DynamicSettings[nameof(ShowWindowsWebLinks)] = value;
        }

        public bool SmtpEnableSsl
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(SmtpEnableSsl)], false);
            set => DynamicSettings[nameof(SmtpEnableSsl)] = value;
        }

        public int SmtpPort
        {
            get => ConvertHelper.ToInt32(DynamicSettings[nameof(SmtpPort)], 0);
            set => DynamicSettings[nameof(SmtpPort)] = value;
        }

        public string SmtpServer
        {
            get => ConvertHelper.ToString(DynamicSettings[nameof(SmtpServer)], "");
            set => DynamicSettings[nameof(SmtpServer)] = value;
        }

        public bool SmtpUseDefaultCredentials
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(SmtpUseDefaultCredentials)], true);
            set => DynamicSettings[nameof(SmtpUseDefaultCredentials)] = value;
        }

        public string SmtpUserDomain
        {
            get => ConvertHelper.ToString(DynamicSettings[nameof(SmtpUserDomain)], "");
            set => DynamicSettings[nameof(SmtpUserDomain)] = value;
        }

        public string SmtpUserName
        {
            get => ConvertHelper.ToString(DynamicSettings[nameof(SmtpUserName)], "");
            set => DynamicSettings[nameof(SmtpUserName)] = value;
        }

        public string SmtpUserPassword
        {
            get => ConvertHelper.ToString(DynamicSettings[nameof(SmtpUserPassword)], "");
            set => DynamicSettings[nameof(SmtpUserPassword)] = value;
        }

        public bool TestContainersEnabled
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(TestContainersEnabled)], false);
            set => DynamicSettings[nameof(TestContainersEnabled)] = value;
        }

        public string TestPlanRootNodeName
        {
            get => ConvertHelper.ToString(DynamicSettings[nameof(TestPlanRootNodeName)], "");
            set => DynamicSettings[nameof(TestPlanRootNodeName)] = value;
        }

        public bool TestRunAllowEmptyResults
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(TestRunAllowEmptyResults)], true);
            set => DynamicSettings[nameof(TestRunAllowEmptyResults)] = value;
        }


        public string TestRunPromotedAttributesSeparateTabName
        {
            get => ConvertHelper.ToString(DynamicSettings[nameof(TestRunPromotedAttributesSeparateTabName)], null);
            set => DynamicSettings[nameof(TestRunPromotedAttributesSeparateTabName)] = value;
        }

        public bool TestRunStoreOnlyWhenTestResultChanged
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(TestRunStoreOnlyWhenTestResultChanged)], false);
            set => DynamicSettings[nameof(TestRunStoreOnlyWhenTestResultChanged)] = value;
        }

        public string TestUnitRootNodeName
        {
            get => ConvertHelper.ToString(DynamicSettings[nameof(TestUnitRootNodeName)], "");
            set => DynamicSettings[nameof(TestUnitRootNodeName)] = value;
        }



        public bool UseFlatTestRunJumpSelectorMenu
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(UseFlatTestRunJumpSelectorMenu)], true);
            set => DynamicSettings[nameof(UseFlatTestRunJumpSelectorMenu)] = value;
        }

        public bool UseTestingTimer
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(UseTestingTimer)], true);
            set => DynamicSettings[nameof(UseTestingTimer)] = value;
        }

        public bool WarnTooOldBrowsers
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(WarnTooOldBrowsers)], true);
            set => DynamicSettings[nameof(WarnTooOldBrowsers)] = value;
        }

        public bool WarnTooOldBrowsersUserCanHidePermanently
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(WarnTooOldBrowsersUserCanHidePermanently)], false);
            set => DynamicSettings[nameof(WarnTooOldBrowsersUserCanHidePermanently)] = value;
        }

        public string WebAccessBaseUrl
        {
            get => ConvertHelper.ToString(DynamicSettings[nameof(WebAccessBaseUrl)], "");
            set => DynamicSettings[nameof(WebAccessBaseUrl)] = value;
        }

        public string WorkbookNodeName
        {
            get => ConvertHelper.ToString(DynamicSettings[nameof(WorkbookNodeName)], "");
            set => DynamicSettings[nameof(WorkbookNodeName)] = value;
        }

        public string[] AllowedAttachmentExtensions
        {
            // Both ';' and ',' separate entries, and empty entries are dropped, but entries are
            // not trimmed. For example, "pdf, docx;;png" gives "pdf", " docx" and "png". An unset
            // key gives an empty array.
            get => ConvertHelper.ToString(DynamicSettings[nameof(AllowedAttachmentExtensions)], "").Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
            // Entries are joined with ';'. Null stores a null value, which reads back as an empty
            // array.
            set => DynamicSettings[nameof(AllowedAttachmentExtensions)] = value == null ? null : string.Join(";", value);
        }

        public TestRunCumulationMode TestRunCumulationMode
        {
            // Stored as the member name given by DeclaredName and read back through getEnum. A
            // missing or unknown name gives LatestFinished.
            get => getEnum(nameof(TestRunCumulationMode), TestRunCumulationMode.LatestFinished);
            set => DynamicSettings[nameof(TestRunCumulationMode)] = value.DeclaredName();
        }

        public TextEditorMode TextEditorMode
        {
            get => getEnum(nameof(TextEditorMode), TextEditorMode.Rich);
            set => DynamicSettings[nameof(TextEditorMode)] = value.DeclaredName();
        }

        public int TrashRetentionDays
        {
            // The setter stores any int. Callers must check the range with
            // IsValidTrashRetentionDays themselves. The default of 30 lies inside that range.
            get => ConvertHelper.ToInt32(DynamicSettings[nameof(TrashRetentionDays)], 30);
            set => DynamicSettings[nameof(TrashRetentionDays)] = value;
        }

        /// <summary>
        /// Most variants a test case may have after adding combinations (unset: 1000, the settings page's default); the web
        /// pages take zero or less as no limit.
        /// </summary>
        public int TestVariantCombinationsAddMaximumAmount
        {
            get => ConvertHelper.ToInt32(DynamicSettings[nameof(TestVariantCombinationsAddMaximumAmount)], 1000);
            set => DynamicSettings[nameof(TestVariantCombinationsAddMaximumAmount)] = value;
        }

        /// <summary>
        /// From how many variants added at once the variant editors ask before adding them (20 unless set).
        /// </summary>
        public int TestVariantCombinationsAddWarningThreshold
        {
            get => ConvertHelper.ToInt32(DynamicSettings[nameof(TestVariantCombinationsAddWarningThreshold)], 20);
            set => DynamicSettings[nameof(TestVariantCombinationsAddWarningThreshold)] = value;
        }

        public bool AllowDisablingTestEnvironments
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(AllowDisablingTestEnvironments)], false);
            set => DynamicSettings[nameof(AllowDisablingTestEnvironments)] = value;
        }

        public bool CommentsEnabled
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(CommentsEnabled)], true);
            set => DynamicSettings[nameof(CommentsEnabled)] = value;
        }

        public bool EnableChangeLog
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(EnableChangeLog)], false);
            set => DynamicSettings[nameof(EnableChangeLog)] = value;
        }

        /// <summary>
        /// Seconds between two keep-alive signals of a lock or a session.
        /// </summary>
        public int KeepAliveSeconds
        {
            get => ConvertHelper.ToInt32(DynamicSettings[nameof(KeepAliveSeconds)], 60);
            set => DynamicSettings[nameof(KeepAliveSeconds)] = value;
        }

        /// <summary>
        /// A read-only alias of RawUseTestVariants with no conversion of its own.
        /// </summary>
        public bool UseTestVariants => RawUseTestVariants;

        public bool ExploratoryTestingEnabled
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(ExploratoryTestingEnabled)], false);
            set => DynamicSettings[nameof(ExploratoryTestingEnabled)] = value;
        }

        public bool ReferenceBaselinesEnabled
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(ReferenceBaselinesEnabled)], false);
            set => DynamicSettings[nameof(ReferenceBaselinesEnabled)] = value;
        }

        public bool ReusableTestStepsEnabled
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(ReusableTestStepsEnabled)], false);
            set => DynamicSettings[nameof(ReusableTestStepsEnabled)] = value;
        }

        public bool LibraryHealthEnabled
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(LibraryHealthEnabled)], false);
            set => DynamicSettings[nameof(LibraryHealthEnabled)] = value;
        }

        public bool AllowOnlyOneActiveTestRunPerTestEnvironment
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(AllowOnlyOneActiveTestRunPerTestEnvironment)], false);
            set => DynamicSettings[nameof(AllowOnlyOneActiveTestRunPerTestEnvironment)] = value;
        }

        public bool UseSpellcheckingInRichEditor
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(UseSpellcheckingInRichEditor)], false);
            set => DynamicSettings[nameof(UseSpellcheckingInRichEditor)] = value;
        }

        /// <summary>
        /// The web editors show their toolbar unless the project has stored IsHtmlEditorToolbarVisible as false.
        /// </summary>
        public bool IsHtmlEditorToolbarVisibleInWeb => ConvertHelper.ToBoolean(DynamicSettings[nameof(IsHtmlEditorToolbarVisible)], true);

        public DashboardUsage DefaultDashboardUsageForProject
        {
            get => getEnum(nameof(DefaultDashboardUsageForProject), DashboardUsage.Default);
            set => DynamicSettings[nameof(DefaultDashboardUsageForProject)] = value.DeclaredName();
        }

        public DashboardUsage DefaultDashboardUsageForTestContainers
        {
            get => getEnum(nameof(DefaultDashboardUsageForTestContainers), DashboardUsage.Default);
            set => DynamicSettings[nameof(DefaultDashboardUsageForTestContainers)] = value.DeclaredName();
        }

        public DashboardUsage DefaultDashboardUsageForTestEnvironments
        {
            get => getEnum(nameof(DefaultDashboardUsageForTestEnvironments), DashboardUsage.Default);
            set => DynamicSettings[nameof(DefaultDashboardUsageForTestEnvironments)] = value.DeclaredName();
        }

        public DashboardUsage DefaultDashboardUsageForTestPlans
        {
            get => getEnum(nameof(DefaultDashboardUsageForTestPlans), DashboardUsage.Default);
            set => DynamicSettings[nameof(DefaultDashboardUsageForTestPlans)] = value.DeclaredName();
        }

        public DashboardUsage DefaultDashboardUsageForTestRuns
        {
            get => getEnum(nameof(DefaultDashboardUsageForTestRuns), DashboardUsage.Default);
            set => DynamicSettings[nameof(DefaultDashboardUsageForTestRuns)] = value.DeclaredName();
        }

        /// <summary>
        /// The bug tracker states that count as resolved for retests, one per line.
        /// </summary>
        public string[] TrackerResolvedStatuses
        {
            // splitLines trims each line and drops blank lines and lines starting with '#'. For
            // example, "Done\n# note\n\n Closed " gives "Done" and "Closed".
            get => splitLines(ConvertHelper.ToString(DynamicSettings[nameof(TrackerResolvedStatuses)], ""));
            // Lines are joined with '\n', and null is stored as an empty string, which reads back
            // as an empty array.
            set => DynamicSettings[nameof(TrackerResolvedStatuses)] = string.Join("\n", value ?? []);
        }

        /// <summary>
        /// Test results write notes to their tracker issues (not used for GitHub, see GitHubRetestNotesTarget).
        /// </summary>
        public bool TestResultTrackerNotesEnabled
        {
            get => ConvertHelper.ToBoolean(DynamicSettings[nameof(TestResultTrackerNotesEnabled)], false);
            set => DynamicSettings[nameof(TestResultTrackerNotesEnabled)] = value;
        }

        /// <summary>
        /// The GitHub repository that receives retest notes; empty turns the notes off.
        /// </summary>
        public string GitHubRetestNotesTarget
        {
            get => ConvertHelper.ToString(DynamicSettings[nameof(GitHubRetestNotesTarget)], "");
            // Null is stored as an empty string, so the key never holds null after a set.
            set => DynamicSettings[nameof(GitHubRetestNotesTarget)] = value ?? "";
        }

        /// <summary>
        /// The trash keeps deleted items for one week up to one year.
        /// </summary>
        public static bool IsValidTrashRetentionDays(int days) => days is >= 7 and <= 365;

        /// <summary>
        /// "disabled", "optional" or "required": whether the project's users sign in through the company sign-in.
        /// </summary>
        public string CompanySignInMode
        {
            // The setter stores any string as given. Nothing here checks it against the three
            // modes, and an unset key gives "disabled".
            get => ConvertHelper.ToString(DynamicSettings[nameof(CompanySignInMode)], "disabled");
            set => DynamicSettings[nameof(CompanySignInMode)] = value;
        }

        /// <summary>
        /// The project description as the editor writes it; in Markdown mode Description holds its HTML.
        /// </summary>
        public string DescriptionRaw
        {
            // A project with a Description but no stored raw text returns that Description, so the
            // editor opens with the HTML.
            get => ConvertHelper.ToString(DynamicSettings[nameof(DescriptionRaw)], null) ?? Description;
            set
            {
                DynamicSettings[nameof(DescriptionRaw)] = value;
                // The Markdown conversion depends on TextEditorMode at the moment of setting.
                // Switching the mode later does not rewrite the stored Description.
                DynamicSettings[nameof(Description)] = TextEditorMode == TextEditorMode.Markdown ? MarkdownToHtmlConverter.Convert(value) : value;
            }
        }

        /// <summary>
        /// Written in this class only by the DescriptionRaw setter, which keeps it in step with the
        /// raw text.
        /// </summary>
        public string Description => ConvertHelper.ToString(DynamicSettings[nameof(Description)], string.Empty);

        public string GetDescription(ZetaHtmlEditControl.Code.Html.ImageExpandMode expandImagePaths) => Project.ExpandImageFolderPathPlaceHolders(Description, expandImagePaths);

        public string GetDescriptionRaw(ZetaHtmlEditControl.Code.Html.ImageExpandMode expandImagePaths) => Project.ExpandImageFolderPathPlaceHolders(DescriptionRaw, expandImagePaths);

        public string PlainTextDescription => SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(Description));

        public bool IsDescriptionEmpty => SybeNixHtmlHelper.IsHtmlEmpty(Description);

        /// <summary>
        /// Each read creates a new provider over the same project. The provider holds no values of
        /// its own.
        /// </summary>
        public ProjectSettingsPropertyGridProvider PropertyGridProvider => new(Project);

        /// <summary>
        /// False when the project has no configuration file.
        /// </summary>
        public bool EnableStateImageBackgroundQueuing => ConfigurationSettings?.EnableStateImageBackgroundQueuing ?? false;

        /// <summary>
        /// Checks only the server. CheckIsSmtpClientConfigured below also requires a sender
        /// address.
        /// </summary>
        public bool IsSmtpClientConfigured => !string.IsNullOrWhiteSpace(SmtpServer);

        /// <summary>Whether the SMTP settings being entered name both a sender address and a server.</summary>
        public static bool CheckIsSmtpClientConfigured(string defaultEMailAddress, string smtpServer) =>
            !string.IsNullOrWhiteSpace(defaultEMailAddress) && !string.IsNullOrWhiteSpace(smtpServer);

        /// <summary>
        /// Decided by the connection string. IsSqlServerDatabase below is simply its negation, so
        /// any non-VistaDB connection counts as SQL Server.
        /// </summary>
        public bool IsVistaDBDatabase => Project.ConnectionString.IsVistaDB();

        /// <summary>
        /// The name shown for a primary variant, which has no variant values to name it by.
        /// </summary>
        public string GetPrimaryTestCaseVariantName() =>
            ConvertHelper.ToString(DynamicSettings["PrimaryTestCaseVariantName"], SybeNix.Runtime.Properties.Resources.SR_ProjectSettings_PrimaryTestCaseVariantName);

        public enum TestVariantNameGetMode
        {
            Default
        }

        /// <summary>
        /// A variant is named by its values. One without values gets the primary variant's name,
        /// numbered by its running index after the first.
        /// </summary>
        public string GetTestCaseVariantName(TestUnitsAndCases.TestCases.TestCaseVariant variant, TestVariantNameGetMode mode, int runningIndex)
        {
            var title = variant.Title;
            // A variant with a title is named by it, whatever the index.
            if (!string.IsNullOrEmpty(title)) return title;
            // For a variant without a title, index 0 gives the plain primary name, index 1 gives
            // the name followed by " 2", and index 4 gives it followed by " 5". A negative index
            // also gives the plain name.
            return runningIndex > 0 ? $"{GetPrimaryTestCaseVariantName()} {runningIndex + 1}" : GetPrimaryTestCaseVariantName();
        }

        /// <summary>A planned variant is named as the variant it was planned from: its title, else the numbered primary name.</summary>
        public string GetTestCaseVariantName(TestPlansAndRuns.PlannedTestCases.PlannedTestCaseVariant variant, TestVariantNameGetMode mode, int runningIndex)
        {
            var title = variant.Title;
            if (!string.IsNullOrEmpty(title)) return title;
            return runningIndex > 0 ? $"{GetPrimaryTestCaseVariantName()} {runningIndex + 1}" : GetPrimaryTestCaseVariantName();
        }

        public bool IsSqlServerDatabase => !IsVistaDBDatabase;

        /// <summary>
        /// The folder of alternative resources; a relative path counts from the project folder. Null when none is set.
        /// </summary>
        public ZlpDirectoryInfo AlternativeResourcesFolderPath
        {
            get
            {
                var raw = RawAlternativeResourcesFolderPath;
                // A blank or whitespace-only setting means no folder.
                if (string.IsNullOrWhiteSpace(raw))
                {
                    return null;
                }
                // A rooted path is used as is. A relative path such as "Resources" is combined
                // with the project's base folder.
                return new ZlpDirectoryInfo(System.IO.Path.IsPathRooted(raw) ? raw : System.IO.Path.Combine(Project.BaseFolderPath.FullName, raw));
            }
        }

        public UserLdapImportConfigurationCollection LdapImportConfigurations =>
            _ldapImportConfigurations ??= new UserLdapImportConfigurationCollection(ConvertHelper.ToString(DynamicSettings[UserLdapRoleRuleService.ConfigurationKey], null));

        /// <summary>
        /// Takes over a configuration that another settings instance has just written to the database.
        /// </summary>
        public void RefreshLdapRoleConfigurations(string saved)
        {
            // The cache is updated first and marked clean, so this instance's next Store does not
            // write the text again. Dropping the collection afterwards makes the next read parse
            // the saved text.
            DynamicSettings.RefreshPersistedValue(UserLdapRoleRuleService.ConfigurationKey, saved);
            _ldapImportConfigurations = null;
        }

        /// <summary>
        /// The lines of the desktop tools menu, "Title:=CommandLine" each.
        /// </summary>
        public string[] RawUserToolCommandLines
        {
            // Round-tripping through the setter loses any '#' lines and blank lines, because the
            // getter filters them out before they could be written back.
            get => splitLines(ConvertHelper.ToString(DynamicSettings[nameof(RawUserToolCommandLines)], ""));
            set => DynamicSettings[nameof(RawUserToolCommandLines)] = string.Join("\n", value ?? []);
        }

        public UserTool[] UserTools =>
            RawUserToolCommandLines.Select(splitToolLine).Select(p => new UserTool { Title = p.Title, CommandLine = p.Target }).ToArray();

        /// <summary>
        /// The lines of the web client's tools menu, "Title:=Url" each.
        /// </summary>
        public string[] RawWebUserToolCommandLines
        {
            get => splitLines(ConvertHelper.ToString(DynamicSettings[nameof(RawWebUserToolCommandLines)], ""));
            set => DynamicSettings[nameof(RawWebUserToolCommandLines)] = string.Join("\n", value ?? []);
        }

        public WebUserTool[] WebUserTools =>
            RawWebUserToolCommandLines.Select(splitToolLine).Select(p => new WebUserTool { Title = p.Title, Url = p.Target }).ToArray();

        private static string[] splitLines(string text) =>
            text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#", StringComparison.Ordinal)).ToArray();

        private static (string Title, string Target) splitToolLine(string line)
        {
            // Splits on every ":=", dropping empty parts.
            var parts = line.Split(new[] { ":=" }, StringSplitOptions.RemoveEmptyEntries);
            // Only the first two parts are used, so "A:=b:=c" gives ("A", "b"). A line with no
            // ":=", or one like ":=x" that leaves a single part, uses the whole trimmed line as
            // both title and target.
            return parts.Length > 1 ? (parts[0].Trim(), parts[1].Trim()) : (line.Trim(), line.Trim());
        }

        /// <summary>
        /// The per-element role settings of the GUI; elements without an entry use their default role.
        /// </summary>
        public ProjectGuiSettingItem[] GuiSettings
        {
            get
            {
                var json = ConvertHelper.ToString(DynamicSettings[nameof(GuiSettings)], null);
                // An unset or empty key gives no stored items, so every element falls back to its
                // default role below.
                ProjectGuiSettingItem[] stored = string.IsNullOrEmpty(json) ? [] : JsonConvert.DeserializeObject<ProjectGuiSettingItem[]>(json);
                // Stored items come first, in their stored order. Each element without a stored
                // item is then added with the role from its GuiElementDefaultRole attribute, or
                // All without one. For example, storing only Search with Tester gives Search as
                // Tester followed by every other element with its default role.
                return stored.Concat(GuiSettingsHelper.DefaultSettings.Where(item => stored.All(s => s.Element != item.Element))).ToArray();
            }
            // Null is stored as "[]", which reads back as all default roles.
            set => DynamicSettings[nameof(GuiSettings)] = JsonConvert.SerializeObject(value ?? []);
        }

        /// <summary>
        /// Replaces {CurrentDate}, {CurrentTime} and {CurrentUser} in the text.
        /// </summary>
        public string ExpandTinyPlaceholders(string text, User user = null)
        {
            if (string.IsNullOrEmpty(text))
            {
                // Null and empty text are returned unchanged.
                return text;
            }
            // DateTime.Now is read once, so the date and time inserted into the same text always
            // agree.
            var now = DateTime.Now;
            // Replace is ordinal and case-sensitive, so "{currentdate}" stays as it is. Without a
            // user, {CurrentUser} becomes an empty string.
            return text
                .Replace("{CurrentDate}", now.ToString("d", CultureInfo.CurrentCulture))
                .Replace("{CurrentTime}", now.ToString("t", CultureInfo.CurrentCulture))
                .Replace("{CurrentUser}", user?.NameIntelli ?? string.Empty);
        }

        public string GetNewTestRunDefaultName(TestPlan testPlan, User user)
        {
            // Expands the project's stored template, "{CurrentDate}" unless set otherwise, for the
            // given user.
            return ExpandTinyPlaceholders(RawNewTestRunDefaultName, user);
        }

        /// <summary>
        /// Always reports zero counts, since these settings keep no statistics of their own.
        /// </summary>
        DataCacheManagerStatusInformation IActivatableCache.StatusInformation => new(0, 0, 0, 0, 0, 0, DateTime.MinValue);

        bool IActivatableCache.IsCacheActive
        {
            // Always active. The setter ignores its value, so the cache cannot be switched off
            // through this interface.
            get => true;
            set { }
        }

        /// <summary>
        /// Drops the cached values, so that the next read comes from the database.
        /// </summary>
        void IActivatableCache.ClearCache()
        {
            // Stored first so that dirty values are handed to their flushes before the stores are
            // dropped. Each queued flush works on its own store object, so clearing the fields
            // does not cancel it.
            Store();
            // With the fields null, the next property access creates a new store, and that store
            // reloads from the database.
            _dynamicSettings = null;
            _dynamicSettingsUser = null;
            _dynamicSettingsUserMachine = null;
            _configurationSettings = null;
            _ldapImportConfigurations = null;
        }

        private T getEnum<T>(string name, T fallBack) where T : struct
        {
            // Enum.TryParse is case-sensitive and also accepts numeric strings, so "1" parses even
            // if no member has that value. Null, unset or unknown names give the fallback.
            return Enum.TryParse(ConvertHelper.ToString(DynamicSettings[name], null), out T value) ? value : fallBack;
        }

        /// <summary>
        /// The settings in the project's configuration file (the .ztproj file in the project folder).
        /// </summary>
        public class ConfigurationFileSettings
        {
            private readonly PersistentXmlFilePairStorage _storage;

            public ConfigurationFileSettings(string filePath)
            {
                // Values set through the properties stay in this storage until Store flushes it to
                // the file.
                _storage = new PersistentXmlFilePairStorage { FilePath = filePath };
            }

            public static SmartConnectionString GetAlternativeConnectionString(string filePath)
            {
                // Builds a throwaway instance to read the file, so each call reads it again.
                return new ConfigurationFileSettings(filePath).AlternativeConnectionString;
            }

            public static void SetAlternativeConnectionString(string filePath, SmartConnectionString connectionString)
            {
                var settings = new ConfigurationFileSettings(filePath);
                settings.AlternativeConnectionString = connectionString;
                // Stored at once, so the file holds the new connection string as soon as the call
                // returns.
                settings.Store();
            }

            public string Version
            {
                get => ConvertHelper.ToString(_storage.RetrieveValue(nameof(Version)), null);
                set => _storage.PersistValue(nameof(Version), value);
            }

            public string AlternativeTitle
            {
                get => ConvertHelper.ToString(_storage.RetrieveValue(nameof(AlternativeTitle)), null);
                set => _storage.PersistValue(nameof(AlternativeTitle), value);
            }

            public string RawAlternativeConnectionString
            {
                // The key is "AlternativeConnectionString", not the property name. It is shared
                // with the typed AlternativeConnectionString property below.
                get => ConvertHelper.ToString(_storage.RetrieveValue("AlternativeConnectionString"), null);
                set => _storage.PersistValue("AlternativeConnectionString", value);
            }

            public string AlternativeConnectionStringProviderName
            {
                get => ConvertHelper.ToString(_storage.RetrieveValue(nameof(AlternativeConnectionStringProviderName)), null);
                set => _storage.PersistValue(nameof(AlternativeConnectionStringProviderName), value);
            }

            /// <summary>
            /// Null when the project uses its own database file.
            /// </summary>
            public SmartConnectionString AlternativeConnectionString
            {
                // Blank or whitespace-only text counts as no alternative connection string.
                // Setting null stores a null value, which reads back as null.
                get => string.IsNullOrWhiteSpace(RawAlternativeConnectionString) ? null : new SmartConnectionString(RawAlternativeConnectionString);
                set => RawAlternativeConnectionString = value?.ToString();
            }

            public bool EnableStateImageBackgroundQueuing
            {
                get => ConvertHelper.ToBoolean(_storage.RetrieveValue(nameof(EnableStateImageBackgroundQueuing)), false);
                set => _storage.PersistValue(nameof(EnableStateImageBackgroundQueuing), value);
            }

            public int CommandTimeoutSeconds
            {
                // Gives 0 when the file holds no value.
                get => ConvertHelper.ToInt32(_storage.RetrieveValue(nameof(CommandTimeoutSeconds)), 0);
                set => _storage.PersistValue(nameof(CommandTimeoutSeconds), value);
            }

            public void Store()
            {
                _storage.Flush();
            }
        }

        /// <summary>
        /// Base of the groups of settings that are kept beside the others, their names prefixed with the group name.
        /// </summary>
        public abstract class SettingsGroup
        {
            private readonly ProjectSettings _owner;
            private readonly string _prefix;

            protected SettingsGroup(ProjectSettings owner, string prefix)
            {
                _owner = owner;
                // The dot is added here, so the group "AttributeStyles" and the name
                // "AttributesEnabled" become the key "AttributeStyles.AttributesEnabled".
                _prefix = prefix + ".";
            }

            public Project Project => _owner.Project;

            protected object this[string name]
            {
                // Goes through the owner's DynamicSettings property on each access, not a saved
                // store. Groups created in the constructor therefore keep working after ClearCache
                // replaces the store.
                get => _owner.DynamicSettings[_prefix + name];
                set => _owner.DynamicSettings[_prefix + name] = value;
            }

            public void Store()
            {
                // Flushes the whole project-wide store, including dirty keys of other groups and
                // of the main properties. It does not flush the user stores or write back the LDAP
                // collection, as ProjectSettings.Store does.
                _owner.DynamicSettings.Flush();
            }
        }

        public class AttributeStylesSettings(ProjectSettings owner) : SettingsGroup(owner, "AttributeStyles")
        {
            public bool AttributesEnabled
            {
                get => ConvertHelper.ToBoolean(this[nameof(AttributesEnabled)], false);
                set => this[nameof(AttributesEnabled)] = value;
            }

            public bool AttributeTabsEnabled
            {
                get => ConvertHelper.ToBoolean(this[nameof(AttributeTabsEnabled)], false);
                set => this[nameof(AttributeTabsEnabled)] = value;
            }

            /// <summary>
            /// Null when no default style is set for the kind of object.
            /// </summary>
            public AttributeStyle GetDefaultAttributeStyleFor(AttributeStyleFor styleFor)
            {
                // The key is "DefaultFor" followed by the enum name, so each kind of object has
                // its own row under the AttributeStyles prefix.
                var id = ConvertHelper.ToInt32(this["DefaultFor" + styleFor], 0);
                // A missing, zero or negative ID means no default style, and no lookup is made.
                return id > 0 ? Project.AttributeManager.GetAttributeStyleByID(id) : null;
            }

            /// <summary>
            /// One entry per kind of object with its default style (null for none).
            /// </summary>
            public IEnumerable<ProjectSettingsAttributeStyle> All
            {
                // Enum.GetValues lists an aliased value once per name. Distinct reduces this to
                // one entry per value.
                get => Enum.GetValues(typeof(AttributeStyleFor)).Cast<AttributeStyleFor>().Distinct()
                    .Select(f => new ProjectSettingsAttributeStyle { StyleFor = f, StyleValue = GetDefaultAttributeStyleFor(f) })
                    .ToArray();
                set
                {
                    foreach (var item in value)
                    {
                        // A null style is stored as 0, which the getter turns back into null.
                        // Kinds missing from the given list keep their stored style.
                        this["DefaultFor" + item.StyleFor] = item.StyleValue?.ID ?? 0;
                    }
                }
            }
        }

        public class ReportingSettings(ProjectSettings owner) : SettingsGroup(owner, "Reports")
        {
            public string CompanyLogoBase64
            {
                // Gives an empty string when unset, where StandardReportFooterName below gives
                // null.
                get => ConvertHelper.ToString(this[nameof(CompanyLogoBase64)], string.Empty);
                set => this[nameof(CompanyLogoBase64)] = value;
            }

            public string StandardReportFooterName
            {
                get => ConvertHelper.ToString(this[nameof(StandardReportFooterName)], null);
                set => this[nameof(StandardReportFooterName)] = value;
            }
        }

        /// <summary>
        /// Its keys are prefixed with "UserManagement.".
        /// ProjectUserManagementSettingsPropertyGridProvider reads and writes the same four rules
        /// through this group.
        /// </summary>
        public class PasswordSettings(ProjectSettings owner) : SettingsGroup(owner, "UserManagement")
        {
            public bool EnforcePasswordComplexity
            {
                get => ConvertHelper.ToBoolean(this[nameof(EnforcePasswordComplexity)], false);
                set => this[nameof(EnforcePasswordComplexity)] = value;
            }

            public int MinNumberOfDigits
            {
                get => ConvertHelper.ToInt32(this[nameof(MinNumberOfDigits)], 0);
                set => this[nameof(MinNumberOfDigits)] = value;
            }

            public string PasswordCriteriaRegex
            {
                get => ConvertHelper.ToString(this[nameof(PasswordCriteriaRegex)], null);
                set => this[nameof(PasswordCriteriaRegex)] = value;
            }

            public string ErrorMessageForNonMatchingPasswordCriteriaRegex
            {
                get => ConvertHelper.ToString(this[nameof(ErrorMessageForNonMatchingPasswordCriteriaRegex)], null);
                set => this[nameof(ErrorMessageForNonMatchingPasswordCriteriaRegex)] = value;
            }
        }
    }
}
