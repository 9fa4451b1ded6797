#pragma warning disable 1591

namespace SybeNix.WebMvcApplication.Localization {
    using System.Resources;

    public partial class WorkflowText {
        /// <summary>
        /// Each key string repeats its property name character for character. ResourceManager
        /// matches keys case-sensitively unless its IgnoreCase is set, so a literal that drifts
        /// from the stored key yields null at run time rather than a compile error.
        /// </summary>
        public static string ProjectAiChat_PlannedContentDestination {
            get {
                // GetString searches the resources for Culture first, then each parent culture,
                // then the neutral resources. With Culture set to de-AT, for example, it tries
                // de-AT, then de, then the neutral set. A key absent from all of them returns
                // null. If no resources exist for the neutral culture,
                // MissingManifestResourceException is raised. If the value stored under the key is
                // not a string, InvalidOperationException is raised.
                return ResourceManager.GetString("ProjectAiChat_PlannedContentDestination", Culture);
            }
        }

        /// <summary>
        /// Like every getter here, this one looks the text up again on each read and keeps no copy.
        /// Two reads separated by a change to Culture can therefore return text in two different
        /// languages.
        /// </summary>
        public static string ProjectAiChat_PlannedContentRunContext {
            get {
                return ResourceManager.GetString("ProjectAiChat_PlannedContentRunContext", Culture);
            }
        }

        /// <summary>
        /// When Culture is null, GetString uses the calling thread's CurrentUICulture, so the
        /// language then follows that thread rather than a value stored on the class.
        /// </summary>
        public static string ProjectAiChat_PlannedContentTemplateContext {
            get {
                return ResourceManager.GetString("ProjectAiChat_PlannedContentTemplateContext", Culture);
            }
        }

        public static string ProjectAiChat_PlannedLibraryKeepTreeStructure {
            get {
                return ResourceManager.GetString("ProjectAiChat_PlannedLibraryKeepTreeStructure", Culture);
            }
        }

        public static string ProjectAiChat_PlannedLibraryListMode {
            get {
                return ResourceManager.GetString("ProjectAiChat_PlannedLibraryListMode", Culture);
            }
        }

        /// <summary>
        /// LoadFailed and Loading are two unrelated lookups, and neither getter knows whether any
        /// load is running, so the caller decides which text applies. The same pair recurs for
        /// PlannedSynchronization, ProjectImport, ProjectPresentationSettings, ProjectUserGroup and
        /// ProjectUser.
        /// </summary>
        public static string ProjectAiChat_PlannedLibraryLoadFailed {
            get {
                return ResourceManager.GetString("ProjectAiChat_PlannedLibraryLoadFailed", Culture);
            }
        }

        public static string ProjectAiChat_PlannedLibraryLoading {
            get {
                return ResourceManager.GetString("ProjectAiChat_PlannedLibraryLoading", Culture);
            }
        }

        /// <summary>
        /// ManySourcesSelected, OneSourceSelected and NoSourceSelected are three independent keys.
        /// Nothing here counts a selection, so with two sources chosen the caller must pick
        /// ManySourcesSelected itself. Any placeholder in the stored text stays unfilled, because
        /// the getter returns the raw value without formatting.
        /// </summary>
        public static string ProjectAiChat_PlannedLibraryManySourcesSelected {
            get {
                return ResourceManager.GetString("ProjectAiChat_PlannedLibraryManySourcesSelected", Culture);
            }
        }

        /// <summary>
        /// The text comes back exactly as stored; if a count or list belongs with it, the caller
        /// adds that.
        /// </summary>
        public static string ProjectAiChat_PlannedLibraryMoreSources {
            get {
                return ResourceManager.GetString("ProjectAiChat_PlannedLibraryMoreSources", Culture);
            }
        }

        public static string ProjectAiChat_PlannedLibraryNoSourceSelected {
            get {
                return ResourceManager.GetString("ProjectAiChat_PlannedLibraryNoSourceSelected", Culture);
            }
        }

        /// <summary>
        /// NoSources and NoSourceSelected are separate entries even though their names are close.
        /// Fallback runs per key, so a culture that lacks only one of them falls back for that key
        /// alone while the other still resolves in that culture.
        /// </summary>
        public static string ProjectAiChat_PlannedLibraryNoSources {
            get {
                return ResourceManager.GetString("ProjectAiChat_PlannedLibraryNoSources", Culture);
            }
        }

        public static string ProjectAiChat_PlannedLibraryOneSourceSelected {
            get {
                return ResourceManager.GetString("ProjectAiChat_PlannedLibraryOneSourceSelected", Culture);
            }
        }

        public static string ProjectAiChat_PlannedLibrarySearch {
            get {
                return ResourceManager.GetString("ProjectAiChat_PlannedLibrarySearch", Culture);
            }
        }

        public static string ProjectAiChat_PlannedLibrarySelectSource {
            get {
                return ResourceManager.GetString("ProjectAiChat_PlannedLibrarySelectSource", Culture);
            }
        }

        public static string ProjectAiChat_PlannedLibrarySelectVariant {
            get {
                return ResourceManager.GetString("ProjectAiChat_PlannedLibrarySelectVariant", Culture);
            }
        }

        public static string ProjectAiChat_PlannedLibrarySelection {
            get {
                return ResourceManager.GetString("ProjectAiChat_PlannedLibrarySelection", Culture);
            }
        }

        /// <summary>
        /// A Hint-suffixed key such as PlannedLibrarySelectionHint stands beside its base key,
        /// PlannedLibrarySelection, as a second, independent lookup. Removing the base entry from
        /// the resources does not affect the Hint getter, and the reverse holds too.
        /// </summary>
        public static string ProjectAiChat_PlannedLibrarySelectionHint {
            get {
                return ResourceManager.GetString("ProjectAiChat_PlannedLibrarySelectionHint", Culture);
            }
        }

        public static string ProjectAiChat_PlannedLibrarySelectionMode {
            get {
                return ResourceManager.GetString("ProjectAiChat_PlannedLibrarySelectionMode", Culture);
            }
        }

        public static string ProjectAiChat_PlannedLibraryTarget {
            get {
                return ResourceManager.GetString("ProjectAiChat_PlannedLibraryTarget", Culture);
            }
        }

        public static string ProjectAiChat_PlannedLibraryTreeMode {
            get {
                return ResourceManager.GetString("ProjectAiChat_PlannedLibraryTreeMode", Culture);
            }
        }

        /// <summary>
        /// PlannedLibraryVariants and PlannedLibraryVariantsHint follow the same base-plus-Hint
        /// pattern. A culture that translates only the base text still shows the hint from a parent
        /// culture or the neutral resources.
        /// </summary>
        public static string ProjectAiChat_PlannedLibraryVariants {
            get {
                return ResourceManager.GetString("ProjectAiChat_PlannedLibraryVariants", Culture);
            }
        }

        public static string ProjectAiChat_PlannedLibraryVariantsHint {
            get {
                return ResourceManager.GetString("ProjectAiChat_PlannedLibraryVariantsHint", Culture);
            }
        }

        /// <summary>
        /// The PlannedSynchronization keys share several suffixes with the PlannedLibrary ones:
        /// LoadFailed, Loading, Search, Selection, SelectionHint and Target. They still point at
        /// distinct resource entries, so editing one group's text leaves the other untouched.
        /// </summary>
        public static string ProjectAiChat_PlannedSynchronizationLoadFailed {
            get {
                return ResourceManager.GetString("ProjectAiChat_PlannedSynchronizationLoadFailed", Culture);
            }
        }

        public static string ProjectAiChat_PlannedSynchronizationLoading {
            get {
                return ResourceManager.GetString("ProjectAiChat_PlannedSynchronizationLoading", Culture);
            }
        }

        /// <summary>
        /// ManySelections, OneSelection and NoSelection form the same three-way set as in
        /// PlannedLibrary, again with no count logic in the getters.
        /// </summary>
        public static string ProjectAiChat_PlannedSynchronizationManySelections {
            get {
                return ResourceManager.GetString("ProjectAiChat_PlannedSynchronizationManySelections", Culture);
            }
        }

        public static string ProjectAiChat_PlannedSynchronizationMode {
            get {
                return ResourceManager.GetString("ProjectAiChat_PlannedSynchronizationMode", Culture);
            }
        }

        /// <summary>
        /// NoCandidates is its own key, separate from NoSelection, so the two texts can differ in
        /// each culture and each falls back on its own.
        /// </summary>
        public static string ProjectAiChat_PlannedSynchronizationNoCandidates {
            get {
                return ResourceManager.GetString("ProjectAiChat_PlannedSynchronizationNoCandidates", Culture);
            }
        }

        public static string ProjectAiChat_PlannedSynchronizationNoSelection {
            get {
                return ResourceManager.GetString("ProjectAiChat_PlannedSynchronizationNoSelection", Culture);
            }
        }

        public static string ProjectAiChat_PlannedSynchronizationOneSelection {
            get {
                return ResourceManager.GetString("ProjectAiChat_PlannedSynchronizationOneSelection", Culture);
            }
        }

        public static string ProjectAiChat_PlannedSynchronizationSearch {
            get {
                return ResourceManager.GetString("ProjectAiChat_PlannedSynchronizationSearch", Culture);
            }
        }

        public static string ProjectAiChat_PlannedSynchronizationSelectCase {
            get {
                return ResourceManager.GetString("ProjectAiChat_PlannedSynchronizationSelectCase", Culture);
            }
        }

        public static string ProjectAiChat_PlannedSynchronizationSelection {
            get {
                return ResourceManager.GetString("ProjectAiChat_PlannedSynchronizationSelection", Culture);
            }
        }

        public static string ProjectAiChat_PlannedSynchronizationSelectionHint {
            get {
                return ResourceManager.GetString("ProjectAiChat_PlannedSynchronizationSelectionHint", Culture);
            }
        }

        public static string ProjectAiChat_PlannedSynchronizationTarget {
            get {
                return ResourceManager.GetString("ProjectAiChat_PlannedSynchronizationTarget", Culture);
            }
        }

        /// <summary>
        /// Warning is the last PlannedSynchronization key in ordinal order. A new key in this group
        /// that sorts after it belongs between here and PlanningAttachmentOwner.
        /// </summary>
        public static string ProjectAiChat_PlannedSynchronizationWarning {
            get {
                return ResourceManager.GetString("ProjectAiChat_PlannedSynchronizationWarning", Culture);
            }
        }

        /// <summary>
        /// PlanningAttachmentOwner sorts after every Planned key because, ordinally, "Planni" comes
        /// after "Planne".
        /// </summary>
        public static string ProjectAiChat_PlanningAttachmentOwner {
            get {
                return ResourceManager.GetString("ProjectAiChat_PlanningAttachmentOwner", Culture);
            }
        }

        /// <summary>
        /// Prerequisites is looked up separately from PresentationShowPrerequisites; the shorter
        /// key does not serve as a fallback for the longer one.
        /// </summary>
        public static string ProjectAiChat_Prerequisites {
            get {
                return ResourceManager.GetString("ProjectAiChat_Prerequisites", Culture);
            }
        }

        /// <summary>
        /// The Presentation properties, from AllowFontChange through UseSpellchecking, are plain
        /// text lookups. None of them reads or changes any setting, so only Culture and the stored
        /// resources decide what they return.
        /// </summary>
        public static string ProjectAiChat_PresentationAllowFontChange {
            get {
                return ResourceManager.GetString("ProjectAiChat_PresentationAllowFontChange", Culture);
            }
        }

        public static string ProjectAiChat_PresentationEnableDependencies {
            get {
                return ResourceManager.GetString("ProjectAiChat_PresentationEnableDependencies", Culture);
            }
        }

        public static string ProjectAiChat_PresentationPrefixCopyText {
            get {
                return ResourceManager.GetString("ProjectAiChat_PresentationPrefixCopyText", Culture);
            }
        }

        public static string ProjectAiChat_PresentationRequirementFoldersEnabled {
            get {
                return ResourceManager.GetString("ProjectAiChat_PresentationRequirementFoldersEnabled", Culture);
            }
        }

        public static string ProjectAiChat_PresentationRequirementsEnabled {
            get {
                return ResourceManager.GetString("ProjectAiChat_PresentationRequirementsEnabled", Culture);
            }
        }

        public static string ProjectAiChat_PresentationShowAdditionalColumns {
            get {
                return ResourceManager.GetString("ProjectAiChat_PresentationShowAdditionalColumns", Culture);
            }
        }

        public static string ProjectAiChat_PresentationShowAdvancedFields {
            get {
                return ResourceManager.GetString("ProjectAiChat_PresentationShowAdvancedFields", Culture);
            }
        }

        public static string ProjectAiChat_PresentationShowChainedItems {
            get {
                return ResourceManager.GetString("ProjectAiChat_PresentationShowChainedItems", Culture);
            }
        }

        public static string ProjectAiChat_PresentationShowDashboard {
            get {
                return ResourceManager.GetString("ProjectAiChat_PresentationShowDashboard", Culture);
            }
        }

        public static string ProjectAiChat_PresentationShowDetailTabs {
            get {
                return ResourceManager.GetString("ProjectAiChat_PresentationShowDetailTabs", Culture);
            }
        }

        public static string ProjectAiChat_PresentationShowExpectedResults {
            get {
                return ResourceManager.GetString("ProjectAiChat_PresentationShowExpectedResults", Culture);
            }
        }

        public static string ProjectAiChat_PresentationShowNumbersInTree {
            get {
                return ResourceManager.GetString("ProjectAiChat_PresentationShowNumbersInTree", Culture);
            }
        }

        public static string ProjectAiChat_PresentationShowPrerequisites {
            get {
                return ResourceManager.GetString("ProjectAiChat_PresentationShowPrerequisites", Culture);
            }
        }

        public static string ProjectAiChat_PresentationShowSteps {
            get {
                return ResourceManager.GetString("ProjectAiChat_PresentationShowSteps", Culture);
            }
        }

        public static string ProjectAiChat_PresentationShowTestCaseIds {
            get {
                return ResourceManager.GetString("ProjectAiChat_PresentationShowTestCaseIds", Culture);
            }
        }

        public static string ProjectAiChat_PresentationTestContainersEnabled {
            get {
                return ResourceManager.GetString("ProjectAiChat_PresentationTestContainersEnabled", Culture);
            }
        }

        public static string ProjectAiChat_PresentationToolbarVisible {
            get {
                return ResourceManager.GetString("ProjectAiChat_PresentationToolbarVisible", Culture);
            }
        }

        public static string ProjectAiChat_PresentationUseSpellchecking {
            get {
                return ResourceManager.GetString("ProjectAiChat_PresentationUseSpellchecking", Culture);
            }
        }

        /// <summary>
        /// The getter returns the stored text unchanged and shortens nothing itself.
        /// </summary>
        public static string ProjectAiChat_PreviewField {
            get {
                return ResourceManager.GetString("ProjectAiChat_PreviewField", Culture);
            }
        }

        public static string ProjectAiChat_PreviewTruncated {
            get {
                return ResourceManager.GetString("ProjectAiChat_PreviewTruncated", Culture);
            }
        }

        /// <summary>
        /// PreviousChats and RecentChats are distinct keys resolved independently, even if their
        /// translations happen to read alike.
        /// </summary>
        public static string ProjectAiChat_PreviousChats {
            get {
                return ResourceManager.GetString("ProjectAiChat_PreviousChats", Culture);
            }
        }

        public static string ProjectAiChat_PrimaryVariant {
            get {
                return ResourceManager.GetString("ProjectAiChat_PrimaryVariant", Culture);
            }
        }

        /// <summary>
        /// ProjectActions and ProjectActionsDescription pair a base key with a longer companion.
        /// Each is fetched by its own call, so a missing description does not affect the base text.
        /// </summary>
        public static string ProjectAiChat_ProjectActions {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectActions", Culture);
            }
        }

        public static string ProjectAiChat_ProjectActionsDescription {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectActionsDescription", Culture);
            }
        }

        public static string ProjectAiChat_ProjectAssistant {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectAssistant", Culture);
            }
        }

        public static string ProjectAiChat_ProjectChat {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectChat", Culture);
            }
        }

        public static string ProjectAiChat_ProjectData {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectData", Culture);
            }
        }

        /// <summary>
        /// CasePrefix, CaseSuffix, UnitPrefix and UnitSuffix are four separate keys, and each
        /// getter returns its piece on its own. Joining a prefix and suffix around a name is left
        /// to the caller. If the caller joins with + or string.Concat, a null from a missing key
        /// becomes empty text.
        /// </summary>
        public static string ProjectAiChat_ProjectImportCasePrefix {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectImportCasePrefix", Culture);
            }
        }

        public static string ProjectAiChat_ProjectImportCaseSuffix {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectImportCaseSuffix", Culture);
            }
        }

        /// <summary>
        /// ConflictHandling heads three option keys: ConflictImport, ConflictRename and
        /// ConflictSkip. Adding a fourth option means adding both a resource entry and a getter
        /// whose literal matches that entry.
        /// </summary>
        public static string ProjectAiChat_ProjectImportConflictHandling {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectImportConflictHandling", Culture);
            }
        }

        public static string ProjectAiChat_ProjectImportConflictImport {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectImportConflictImport", Culture);
            }
        }

        public static string ProjectAiChat_ProjectImportConflictRename {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectImportConflictRename", Culture);
            }
        }

        public static string ProjectAiChat_ProjectImportConflictSkip {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectImportConflictSkip", Culture);
            }
        }

        public static string ProjectAiChat_ProjectImportDestination {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectImportDestination", Culture);
            }
        }

        public static string ProjectAiChat_ProjectImportLoadFailed {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectImportLoadFailed", Culture);
            }
        }

        public static string ProjectAiChat_ProjectImportLoading {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectImportLoading", Culture);
            }
        }

        public static string ProjectAiChat_ProjectImportManySelections {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectImportManySelections", Culture);
            }
        }

        public static string ProjectAiChat_ProjectImportNameConflicts {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectImportNameConflicts", Culture);
            }
        }

        public static string ProjectAiChat_ProjectImportNoItems {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectImportNoItems", Culture);
            }
        }

        public static string ProjectAiChat_ProjectImportNoSelection {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectImportNoSelection", Culture);
            }
        }

        public static string ProjectAiChat_ProjectImportOneSelection {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectImportOneSelection", Culture);
            }
        }

        /// <summary>
        /// No limit value exists in this class. If the stored text has a placeholder for the limit,
        /// the caller supplies the number when formatting.
        /// </summary>
        public static string ProjectAiChat_ProjectImportSelectionLimit {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectImportSelectionLimit", Culture);
            }
        }

        public static string ProjectAiChat_ProjectImportSourceItems {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectImportSourceItems", Culture);
            }
        }

        public static string ProjectAiChat_ProjectImportSourceItemsHint {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectImportSourceItemsHint", Culture);
            }
        }

        public static string ProjectAiChat_ProjectImportSourceProject {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectImportSourceProject", Culture);
            }
        }

        /// <summary>
        /// The getter only returns the message text; it inspects no target and decides nothing
        /// about compatibility.
        /// </summary>
        public static string ProjectAiChat_ProjectImportTargetIncompatible {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectImportTargetIncompatible", Culture);
            }
        }

        public static string ProjectAiChat_ProjectImportTestCases {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectImportTestCases", Culture);
            }
        }

        public static string ProjectAiChat_ProjectImportTestUnits {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectImportTestUnits", Culture);
            }
        }

        public static string ProjectAiChat_ProjectImportTopLevel {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectImportTopLevel", Culture);
            }
        }

        public static string ProjectAiChat_ProjectImportUnitPrefix {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectImportUnitPrefix", Culture);
            }
        }

        public static string ProjectAiChat_ProjectImportUnitSuffix {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectImportUnitSuffix", Culture);
            }
        }

        /// <summary>
        /// VariantValues comes before Variants because ordinal comparison ranks 'V' below 's'. A
        /// case-insensitive sort would reverse the two.
        /// </summary>
        public static string ProjectAiChat_ProjectImportVariantValues {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectImportVariantValues", Culture);
            }
        }

        public static string ProjectAiChat_ProjectImportVariants {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectImportVariants", Culture);
            }
        }

        /// <summary>
        /// Workbench and WorkbenchHint are another base-plus-Hint pair, resolved separately.
        /// </summary>
        public static string ProjectAiChat_ProjectImportWorkbench {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectImportWorkbench", Culture);
            }
        }

        public static string ProjectAiChat_ProjectImportWorkbenchHint {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectImportWorkbenchHint", Culture);
            }
        }

        /// <summary>
        /// ProjectPresentationDashboard heads four choice keys, Default, Full, None and Simple,
        /// plus DashboardUsage. The getters only return labels and hold no notion of which choice
        /// is current.
        /// </summary>
        public static string ProjectAiChat_ProjectPresentationDashboard {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectPresentationDashboard", Culture);
            }
        }

        public static string ProjectAiChat_ProjectPresentationDashboardDefault {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectPresentationDashboardDefault", Culture);
            }
        }

        public static string ProjectAiChat_ProjectPresentationDashboardFull {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectPresentationDashboardFull", Culture);
            }
        }

        public static string ProjectAiChat_ProjectPresentationDashboardNone {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectPresentationDashboardNone", Culture);
            }
        }

        public static string ProjectAiChat_ProjectPresentationDashboardSimple {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectPresentationDashboardSimple", Culture);
            }
        }

        public static string ProjectAiChat_ProjectPresentationDashboardUsage {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectPresentationDashboardUsage", Culture);
            }
        }

        /// <summary>
        /// Editor, with EditorMarkdown and EditorRich, repeats the heading-plus-choices layout, and
        /// so does Experience, with ExperienceFocused and ExperienceFull. Every choice is a
        /// separate resource entry with its own fallback.
        /// </summary>
        public static string ProjectAiChat_ProjectPresentationEditor {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectPresentationEditor", Culture);
            }
        }

        public static string ProjectAiChat_ProjectPresentationEditorMarkdown {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectPresentationEditorMarkdown", Culture);
            }
        }

        public static string ProjectAiChat_ProjectPresentationEditorRich {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectPresentationEditorRich", Culture);
            }
        }

        public static string ProjectAiChat_ProjectPresentationExperience {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectPresentationExperience", Culture);
            }
        }

        public static string ProjectAiChat_ProjectPresentationExperienceFocused {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectPresentationExperienceFocused", Culture);
            }
        }

        public static string ProjectAiChat_ProjectPresentationExperienceFull {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectPresentationExperienceFull", Culture);
            }
        }

        public static string ProjectAiChat_ProjectPresentationProject {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectPresentationProject", Culture);
            }
        }

        public static string ProjectAiChat_ProjectPresentationRequirementRoot {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectPresentationRequirementRoot", Culture);
            }
        }

        /// <summary>
        /// The four Settings keys sort as Hint, LoadFailed, Loading, Title. A reader looking for
        /// the title finds it last in this group, not first.
        /// </summary>
        public static string ProjectAiChat_ProjectPresentationSettingsHint {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectPresentationSettingsHint", Culture);
            }
        }

        public static string ProjectAiChat_ProjectPresentationSettingsLoadFailed {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectPresentationSettingsLoadFailed", Culture);
            }
        }

        public static string ProjectAiChat_ProjectPresentationSettingsLoading {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectPresentationSettingsLoading", Culture);
            }
        }

        public static string ProjectAiChat_ProjectPresentationSettingsTitle {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectPresentationSettingsTitle", Culture);
            }
        }

        public static string ProjectAiChat_ProjectPresentationStructure {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectPresentationStructure", Culture);
            }
        }

        public static string ProjectAiChat_ProjectPresentationTestContainers {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectPresentationTestContainers", Culture);
            }
        }

        public static string ProjectAiChat_ProjectPresentationTestEnvironments {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectPresentationTestEnvironments", Culture);
            }
        }

        public static string ProjectAiChat_ProjectPresentationTestPlanRoot {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectPresentationTestPlanRoot", Culture);
            }
        }

        public static string ProjectAiChat_ProjectPresentationTestPlans {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectPresentationTestPlans", Culture);
            }
        }

        public static string ProjectAiChat_ProjectPresentationTestRuns {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectPresentationTestRuns", Culture);
            }
        }

        public static string ProjectAiChat_ProjectPresentationTestUnitRoot {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectPresentationTestUnitRoot", Culture);
            }
        }

        public static string ProjectAiChat_ProjectPresentationTreeLabels {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectPresentationTreeLabels", Culture);
            }
        }

        public static string ProjectAiChat_ProjectPresentationWorkbook {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectPresentationWorkbook", Culture);
            }
        }

        /// <summary>
        /// ProjectUser keys cover a user, and ProjectUserGroup keys cover a group. Names with the
        /// same suffix, such as Active, Category, LoadFailed and Loading, still resolve different
        /// keys in each group, so a translation set for one does not carry over to the other.
        /// </summary>
        public static string ProjectAiChat_ProjectUser {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectUser", Culture);
            }
        }

        public static string ProjectAiChat_ProjectUserActive {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectUserActive", Culture);
            }
        }

        public static string ProjectAiChat_ProjectUserCategory {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectUserCategory", Culture);
            }
        }

        /// <summary>
        /// Only the hint text comes back; this getter enforces nothing when a user is created.
        /// </summary>
        public static string ProjectAiChat_ProjectUserCreateSafetyHint {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectUserCreateSafetyHint", Culture);
            }
        }

        public static string ProjectAiChat_ProjectUserDisplayName {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectUserDisplayName", Culture);
            }
        }

        public static string ProjectAiChat_ProjectUserEmail {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectUserEmail", Culture);
            }
        }

        public static string ProjectAiChat_ProjectUserGroup {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectUserGroup", Culture);
            }
        }

        public static string ProjectAiChat_ProjectUserGroupActive {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectUserGroupActive", Culture);
            }
        }

        public static string ProjectAiChat_ProjectUserGroupCategory {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectUserGroupCategory", Culture);
            }
        }

        public static string ProjectAiChat_ProjectUserGroupLoadFailed {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectUserGroupLoadFailed", Culture);
            }
        }

        public static string ProjectAiChat_ProjectUserGroupLoading {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectUserGroupLoading", Culture);
            }
        }

        public static string ProjectAiChat_ProjectUserGroupMembers {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectUserGroupMembers", Culture);
            }
        }

        public static string ProjectAiChat_ProjectUserGroupMembersHint {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectUserGroupMembersHint", Culture);
            }
        }

        /// <summary>
        /// MembersRequired and NameRequired return message text only. The getters check no input,
        /// so whether a name or any member is present is decided by the caller.
        /// </summary>
        public static string ProjectAiChat_ProjectUserGroupMembersRequired {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectUserGroupMembersRequired", Culture);
            }
        }

        public static string ProjectAiChat_ProjectUserGroupName {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectUserGroupName", Culture);
            }
        }

        public static string ProjectAiChat_ProjectUserGroupNameRequired {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectUserGroupNameRequired", Culture);
            }
        }

        public static string ProjectAiChat_ProjectUserGroupRole {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectUserGroupRole", Culture);
            }
        }

        /// <summary>
        /// TargetPath and TargetPath_2 are two unrelated keys despite the shared stem. The _2 is
        /// part of the key string, so dropping it from the literal would read the first entry
        /// instead.
        /// </summary>
        public static string ProjectAiChat_ProjectUserGroupTargetPath {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectUserGroupTargetPath", Culture);
            }
        }

        public static string ProjectAiChat_ProjectUserGroupTargetPath_2 {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectUserGroupTargetPath_2", Culture);
            }
        }

        public static string ProjectAiChat_ProjectUserImplicitWindowsLogin {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectUserImplicitWindowsLogin", Culture);
            }
        }

        public static string ProjectAiChat_ProjectUserLoadFailed {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectUserLoadFailed", Culture);
            }
        }

        public static string ProjectAiChat_ProjectUserLoading {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectUserLoading", Culture);
            }
        }

        public static string ProjectAiChat_ProjectUserLoginName {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectUserLoginName", Culture);
            }
        }

        /// <summary>
        /// Like the group version, this returns the message and validates nothing.
        /// </summary>
        public static string ProjectAiChat_ProjectUserNameRequired {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectUserNameRequired", Culture);
            }
        }

        public static string ProjectAiChat_ProjectUserNotFound {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectUserNotFound", Culture);
            }
        }

        /// <summary>
        /// The same TargetPath and TargetPath_2 split appears here under ProjectUser, distinct from
        /// the ProjectUserGroup pair.
        /// </summary>
        public static string ProjectAiChat_ProjectUserTargetPath {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectUserTargetPath", Culture);
            }
        }

        public static string ProjectAiChat_ProjectUserTargetPath_2 {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProjectUserTargetPath_2", Culture);
            }
        }

        public static string ProjectAiChat_PromotedAttributes {
            get {
                return ResourceManager.GetString("ProjectAiChat_PromotedAttributes", Culture);
            }
        }

        public static string ProjectAiChat_PromotedAttributesHint {
            get {
                return ResourceManager.GetString("ProjectAiChat_PromotedAttributesHint", Culture);
            }
        }

        /// <summary>
        /// The underscore belongs to the key, as the _2 does in TargetPath_2. Renaming the property
        /// alone leaves the lookup working, but changing the literal does not.
        /// </summary>
        public static string ProjectAiChat_ProviderCaption_Deterministic {
            get {
                return ResourceManager.GetString("ProjectAiChat_ProviderCaption_Deterministic", Culture);
            }
        }

        /// <summary>
        /// The text states a requirement, but the getter enforces none; an empty question is only
        /// rejected where a caller checks for it.
        /// </summary>
        public static string ProjectAiChat_QuestionRequired {
            get {
                return ResourceManager.GetString("ProjectAiChat_QuestionRequired", Culture);
            }
        }

        /// <summary>
        /// QuickRows with Added, Hint, Removed and Updated are separate status keys. The getters
        /// fill in nothing, so any count shown beside them comes from the caller's formatting.
        /// </summary>
        public static string ProjectAiChat_QuickRows {
            get {
                return ResourceManager.GetString("ProjectAiChat_QuickRows", Culture);
            }
        }

        public static string ProjectAiChat_QuickRowsAdded {
            get {
                return ResourceManager.GetString("ProjectAiChat_QuickRowsAdded", Culture);
            }
        }

        public static string ProjectAiChat_QuickRowsHint {
            get {
                return ResourceManager.GetString("ProjectAiChat_QuickRowsHint", Culture);
            }
        }

        public static string ProjectAiChat_QuickRowsRemoved {
            get {
                return ResourceManager.GetString("ProjectAiChat_QuickRowsRemoved", Culture);
            }
        }

        public static string ProjectAiChat_QuickRowsUpdated {
            get {
                return ResourceManager.GetString("ProjectAiChat_QuickRowsUpdated", Culture);
            }
        }

        /// <summary>
        /// QuickTestInputs and QuickTestOutputs are independent lookups that share nothing but the
        /// QuickTest prefix.
        /// </summary>
        public static string ProjectAiChat_QuickTestInputs {
            get {
                return ResourceManager.GetString("ProjectAiChat_QuickTestInputs", Culture);
            }
        }

        public static string ProjectAiChat_QuickTestNoRows {
            get {
                return ResourceManager.GetString("ProjectAiChat_QuickTestNoRows", Culture);
            }
        }

        public static string ProjectAiChat_QuickTestOptionalValue {
            get {
                return ResourceManager.GetString("ProjectAiChat_QuickTestOptionalValue", Culture);
            }
        }

        public static string ProjectAiChat_QuickTestOutputs {
            get {
                return ResourceManager.GetString("ProjectAiChat_QuickTestOutputs", Culture);
            }
        }

        public static string ProjectAiChat_QuickTestResultSource {
            get {
                return ResourceManager.GetString("ProjectAiChat_QuickTestResultSource", Culture);
            }
        }

        public static string ProjectAiChat_QuickTestResultWorkbench {
            get {
                return ResourceManager.GetString("ProjectAiChat_QuickTestResultWorkbench", Culture);
            }
        }

        public static string ProjectAiChat_QuickTestResultWorkbenchHint {
            get {
                return ResourceManager.GetString("ProjectAiChat_QuickTestResultWorkbenchHint", Culture);
            }
        }

        /// <summary>
        /// QuickTestRow and QuickTestRows are singular and plural as separate keys. No
        /// pluralization happens here, so the caller picks one by count.
        /// </summary>
        public static string ProjectAiChat_QuickTestRow {
            get {
                return ResourceManager.GetString("ProjectAiChat_QuickTestRow", Culture);
            }
        }

        public static string ProjectAiChat_QuickTestRows {
            get {
                return ResourceManager.GetString("ProjectAiChat_QuickTestRows", Culture);
            }
        }

        /// <summary>
        /// ReadAndActions and ReadOnly are labels only; neither getter grants or checks any
        /// permission.
        /// </summary>
        public static string ProjectAiChat_ReadAndActions {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReadAndActions", Culture);
            }
        }

        public static string ProjectAiChat_ReadOnly {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReadOnly", Culture);
            }
        }

        public static string ProjectAiChat_RecentChats {
            get {
                return ResourceManager.GetString("ProjectAiChat_RecentChats", Culture);
            }
        }

        public static string ProjectAiChat_RefreshDefectStatus {
            get {
                return ResourceManager.GetString("ProjectAiChat_RefreshDefectStatus", Culture);
            }
        }

        /// <summary>
        /// No date is parsed or validated by this getter, so the rule that makes a date invalid
        /// lives with the caller.
        /// </summary>
        public static string ProjectAiChat_ReleaseContextDateInvalid {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReleaseContextDateInvalid", Culture);
            }
        }

        public static string ProjectAiChat_ReleaseContextEndDate {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReleaseContextEndDate", Culture);
            }
        }

        public static string ProjectAiChat_ReleaseContextExternalReference {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReleaseContextExternalReference", Culture);
            }
        }

        public static string ProjectAiChat_ReleaseContextKind {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReleaseContextKind", Culture);
            }
        }

        public static string ProjectAiChat_ReleaseContextLinks {
            get {
                return ResourceManager.GetString("ProjectAiChat_ReleaseContextLinks", Culture);
            }
        }
    }
}

#pragma warning restore 1591
