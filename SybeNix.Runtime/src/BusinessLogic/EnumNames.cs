// Names the web code uses for members of these enums. They are static members, not enum aliases,
// because the enums are listed (GetValues/GetNames) as options and tool schemas.
namespace SybeNix.Runtime.Code.BusinessLogic.Projects
{
    /// <summary>
    /// Callers write DashboardUsage.NotSpecified as if it were a member; the compiler resolves it
    /// to this static property, which returns DashboardUsage.Default. The name resolves only where
    /// this class's namespace is imported.
    /// </summary>
    public static class DashboardUsageNames
    {
        /// <summary>
        /// An extension block whose receiver is just a type declares static extension members. If
        /// the enum itself ever gains a member of the same name, ordinary lookup finds that member
        /// first and this property is no longer used.
        /// </summary>
        extension(DashboardUsage)
        {
            // Being a property and not a constant, it cannot be a case label, an attribute
            // argument or a default parameter value; those places must name DashboardUsage.Default
            // itself.
            public static DashboardUsage NotSpecified => DashboardUsage.Default;
        }
    }
}

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts
{
    /// <summary>
    /// Several names here return the same member, so a stored or compared value cannot tell which
    /// name produced it.
    /// </summary>
    public static class ProjectReleaseContextNames
    {
        extension(ProjectReleaseContextKind)
        {
            // ToString on the result gives the enum's own name:
            // ProjectReleaseContextKind.General.ToString() returns "Release", not "General". The
            // same holds for TestRunScope and FeatureAcceptance.
            public static ProjectReleaseContextKind General => ProjectReleaseContextKind.Release;
            public static ProjectReleaseContextKind TestRunScope => ProjectReleaseContextKind.Release;
            // C# names are case-sensitive, so SPRINT resolves here as long as the enum declares no
            // member spelled exactly SPRINT.
            public static ProjectReleaseContextKind SPRINT => ProjectReleaseContextKind.Sprint;
            public static ProjectReleaseContextKind FeatureAcceptance => ProjectReleaseContextKind.Release;
        }

        /// <summary>
        /// One static class can hold blocks for several enums; each block adds names to the one
        /// enum it names.
        /// </summary>
        extension(ProjectReleaseContextStatus)
        {
            // Draft and PLANNED both return Planned, so a status set through either name reads
            // back as Planned.
            public static ProjectReleaseContextStatus Draft => ProjectReleaseContextStatus.Planned;
            public static ProjectReleaseContextStatus PLANNED => ProjectReleaseContextStatus.Planned;
        }
    }
}

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.KnowledgeGuidelines
{
    public static class AiKnowledgeGuidelineProviderScopeNames
    {
        extension(AiKnowledgeGuidelineProviderScope)
        {
            // AllProviders and Shared are the same value, so a comparison against either one also
            // matches the other.
            public static AiKnowledgeGuidelineProviderScope AllProviders => AiKnowledgeGuidelineProviderScope.ApprovedProfiles;
            public static AiKnowledgeGuidelineProviderScope Shared => AiKnowledgeGuidelineProviderScope.ApprovedProfiles;
            // A check written as scope == SpecificProviders behaves exactly like one against
            // OnPremisesOnly.
            public static AiKnowledgeGuidelineProviderScope SpecificProviders => AiKnowledgeGuidelineProviderScope.OnPremisesOnly;
        }
    }
}

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Glossary
{
    /// <summary>
    /// This class adds names to two enums, the term kind and the glossary scope kind.
    /// </summary>
    public static class ProjectGlossaryTermKindNames
    {
        extension(ProjectGlossaryTermKind)
        {
            // Term has no value of its own and is equal to Synonym.
            public static ProjectGlossaryTermKind Term => ProjectGlossaryTermKind.Synonym;
        }

        extension(ProjectGlossaryScopeKind)
        {
            // CurrentProject is equal to Project, so code comparing a scope to it matches every
            // Project scope.
            public static ProjectGlossaryScopeKind CurrentProject => ProjectGlossaryScopeKind.Project;
        }
    }
}

namespace SybeNix.Runtime.Code.BusinessLogic.Notifications
{
    public static class NotificationChannelsNames
    {
        extension(NotificationChannels)
        {
            // ProjectBell is equal to Web and Mail to Email, so testing a channel against either
            // alias tests it against that member.
            public static NotificationChannels ProjectBell => NotificationChannels.Web;
            public static NotificationChannels Mail => NotificationChannels.Email;
        }
    }
}

namespace SybeNix.Runtime.Code.BusinessLogic.Permissions
{
    public static class AllowedObjectPermissionsNames
    {
        extension(AllowedObjectPermissions)
        {
            // Seven of the nine names return FullAccess and two return Read, so every edit-style
            // name here demands FullAccess.
            public static AllowedObjectPermissions EditDescription => AllowedObjectPermissions.FullAccess;
            public static AllowedObjectPermissions Modify => AllowedObjectPermissions.FullAccess;
            public static AllowedObjectPermissions View => AllowedObjectPermissions.Read;
            public static AllowedObjectPermissions Editable => AllowedObjectPermissions.FullAccess;
            public static AllowedObjectPermissions Change => AllowedObjectPermissions.FullAccess;
            public static AllowedObjectPermissions EditData => AllowedObjectPermissions.FullAccess;
            // CanExecuteTestCase returns Read, so checking for it asks for no more than View does.
            public static AllowedObjectPermissions CanExecuteTestCase => AllowedObjectPermissions.Read;
            public static AllowedObjectPermissions WritePermission => AllowedObjectPermissions.FullAccess;
            public static AllowedObjectPermissions Full => AllowedObjectPermissions.FullAccess;
        }
    }
}

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Settings.Gui
{
    /// <summary>
    /// Guest is the only name here and is equal to All.
    /// </summary>
    public static class GuiUserRoleNames
    {
        extension(GuiUserRole)
        {
            // Every signed-in user.
            public static GuiUserRole Guest => GuiUserRole.All;
        }
    }
}

namespace SybeNix.Runtime.Code.BusinessLogic.Reporting.Precalculation
{
    public static class PreCalculationAreasNames
    {
        extension(PreCalculationAreas)
        {
            // Standard and TestExecution are the same value, GeneralPurpose.
            public static PreCalculationAreas Standard => PreCalculationAreas.GeneralPurpose;
            public static PreCalculationAreas TestExecution => PreCalculationAreas.GeneralPurpose;
            // The Linked and Bind names return the member their name ends with, e.g.
            // LinkedQuantities gives Quantities; DataQuery returns Items.
            public static PreCalculationAreas LinkedQuantities => PreCalculationAreas.Quantities;
            public static PreCalculationAreas LinkedHierarchyPath => PreCalculationAreas.HierarchyPath;
            public static PreCalculationAreas DataQuery => PreCalculationAreas.Items;
            public static PreCalculationAreas BindQuickTestCases => PreCalculationAreas.QuickTestCases;
        }
    }
}

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Compatibility
{
    /// <summary>
    /// Complete is equal to Protected; there is no separate finished value.
    /// </summary>
    public static class ProjectPasswordMigrationStatusNames
    {
        extension(ProjectPasswordMigrationStatus)
        {
            // Every local password is protected: the migration has finished.
            public static ProjectPasswordMigrationStatus Complete => ProjectPasswordMigrationStatus.Protected;
        }
    }
}

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.Synchronizing
{
    /// <summary>
    /// Update is equal to All, so choosing it selects the same kind as All.
    /// </summary>
    public static class TestCaseSynchronizeKindNames
    {
        extension(TestCaseSynchronizeKind)
        {
            // Updates the template and the copies in the runs.
            public static TestCaseSynchronizeKind Update => TestCaseSynchronizeKind.All;
        }
    }
}

namespace SybeNix.Runtime.Code.LdapServices
{
    public static class DirectoryTypeNames
    {
        extension(DirectoryType)
        {
            // NotSet gives None, and ActiveDirectory gives MicrosoftActiveDirectory.
            public static DirectoryType NotSet => DirectoryType.None;
            public static DirectoryType ActiveDirectory => DirectoryType.MicrosoftActiveDirectory;
        }
    }
}

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults
{
    public static class TestResultModeNames
    {
        extension(TestResultMode)
        {
            // Unkown returns None; callers must use this exact spelling.
            public static TestResultMode Unkown => TestResultMode.None;
        }
    }
}

namespace SybeNix.Runtime.Code.BusinessLogic.Attributes
{
    /// <summary>
    /// Many names share one target: NormalText and TextBox both give TextBoxSingleLine,
    /// MultilineText and MemoBox give TextBoxMultiLine, and Num and IntegerBox give
    /// NumericIntegerUpDown.
    /// </summary>
    public static class AttributeStyleFieldTypeNames
    {
        extension(AttributeStyleFieldType)
        {
            public static AttributeStyleFieldType NormalText => AttributeStyleFieldType.TextBoxSingleLine;
            public static AttributeStyleFieldType MultilineText => AttributeStyleFieldType.TextBoxMultiLine;
            public static AttributeStyleFieldType UrlField => AttributeStyleFieldType.EditableHyperLink;
            // DropDownTwoChoices gives CheckBox, not a drop-down member.
            public static AttributeStyleFieldType DropDownTwoChoices => AttributeStyleFieldType.CheckBox;
            public static AttributeStyleFieldType DropDownPossibleValues => AttributeStyleFieldType.DropDownList;
            public static AttributeStyleFieldType DropDownQuery => AttributeStyleFieldType.MultiSelectDropDownList;
            // DateDayAndTime gives DateOrDateTime, while DateDayOnly and Date both give
            // DatePicker.
            public static AttributeStyleFieldType DateDayAndTime => AttributeStyleFieldType.DateOrDateTime;
            public static AttributeStyleFieldType DateDayOnly => AttributeStyleFieldType.DatePicker;
            public static AttributeStyleFieldType Num => AttributeStyleFieldType.NumericIntegerUpDown;
            public static AttributeStyleFieldType TextBox => AttributeStyleFieldType.TextBoxSingleLine;
            public static AttributeStyleFieldType MemoBox => AttributeStyleFieldType.TextBoxMultiLine;
            // FloatBox gives Number, while Num and IntegerBox give NumericIntegerUpDown.
            public static AttributeStyleFieldType FloatBox => AttributeStyleFieldType.Number;
            public static AttributeStyleFieldType IntegerBox => AttributeStyleFieldType.NumericIntegerUpDown;
            public static AttributeStyleFieldType ComboBox => AttributeStyleFieldType.DropDownList;
            public static AttributeStyleFieldType HTMLTextBox => AttributeStyleFieldType.SimpleHtmlWysiwygEditor;
            public static AttributeStyleFieldType Date => AttributeStyleFieldType.DatePicker;
            public static AttributeStyleFieldType PasswordBox => AttributeStyleFieldType.TextBoxSingleLinePassword;
            // Field types without a value the AI review could read.
            public static AttributeStyleFieldType LookUpEdit => AttributeStyleFieldType.MultiSelectDropDownList;
            // ListBox, LookUpEdit and DropDownQuery all give MultiSelectDropDownList, so these
            // three names cannot be told apart once stored.
            public static AttributeStyleFieldType ListBox => AttributeStyleFieldType.MultiSelectDropDownList;
            // Image gives Button and File gives Menu.
            public static AttributeStyleFieldType Image => AttributeStyleFieldType.Button;
            public static AttributeStyleFieldType File => AttributeStyleFieldType.Menu;
        }
    }
}

namespace SybeNix.Runtime.Code.BusinessLogic.Reviews
{
    /// <summary>
    /// Every name here returns one of three members: ForReview, ReadyToTest or Editing.
    /// </summary>
    public static class ReviewItemStateNames
    {
        extension(ReviewItemState)
        {
            // PendingReview and Reviewing both give ForReview, like InReview, StartReview and
            // ReviewInProcess.
            public static ReviewItemState PendingReview => ReviewItemState.ForReview;
            public static ReviewItemState Reviewing => ReviewItemState.ForReview;
            // This gives ReadyToTest, the same value as Reviewed and ReviewedAndAccepted.
            public static ReviewItemState ItemReviewedByAtLeastOneReviewer => ReviewItemState.ReadyToTest;
            // The web review workflow's names; an item sent back for improvement is edited again.
            public static ReviewItemState InReview => ReviewItemState.ForReview;
            public static ReviewItemState StartReview => ReviewItemState.ForReview;
            public static ReviewItemState Reviewed => ReviewItemState.ReadyToTest;
            public static ReviewItemState Improved => ReviewItemState.Editing;
            // The desktop review dialogs' names: not yet in review, in review with no verdict, accepted, rejected.
            public static ReviewItemState Unreviewed => ReviewItemState.Editing;
            public static ReviewItemState ReviewInProcess => ReviewItemState.ForReview;
            // Unknown gives ForReview, so a state named Unknown is handled like one in review.
            public static ReviewItemState Unknown => ReviewItemState.ForReview;
            public static ReviewItemState ReviewedAndAccepted => ReviewItemState.ReadyToTest;
            // ReviewedAndRejected gives Editing, the same value as Improved and Unreviewed.
            public static ReviewItemState ReviewedAndRejected => ReviewItemState.Editing;
        }
    }
}

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Settings
{
    public static class TextEditorModeNames
    {
        extension(TextEditorMode)
        {
            // HTML gives Rich.
            public static TextEditorMode HTML => TextEditorMode.Rich;
            // The mode whose editor shows the source text, not the rendered HTML.
            public static TextEditorMode HtmlCode => TextEditorMode.Markdown;
        }
    }
}

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.HtmlEditorTextModules
{
    /// <summary>
    /// TestCasePlusGeneral returns only TestCases, and Any is built by casting -1 rather than by
    /// naming a member.
    /// </summary>
    public static class TextModuleCategoryNames
    {
        extension(TextModuleCategory)
        {
            // The test case modules; callers fall back to the general ones themselves.
            public static TextModuleCategory TestCasePlusGeneral => TextModuleCategory.TestCases;
            // Every category: reading by it matches all text modules.
            public static TextModuleCategory Any => (TextModuleCategory)(-1);
        }
    }
}

namespace SybeNix.Runtime.Code.BusinessLogic.Attributes
{
    public static class AttributeStyleForNames
    {
        /// <summary>
        /// ChildElements is equal to TestCases.
        /// </summary>
        extension(AttributeStyleFor)
        {
            // The children of test units are test cases.
            public static AttributeStyleFor ChildElements => AttributeStyleFor.TestCases;
        }
    }
}

namespace SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles
{
    public static class QuickStyleFieldMainTypeNames
    {
        /// <summary>
        /// Normal and Attachment are the same value, so a field's main type cannot show which of
        /// the two was meant.
        /// </summary>
        extension(QuickStyleFieldMainType)
        {
            // Input fields are the columns of the quick rows grid.
            public static QuickStyleFieldMainType Normal => QuickStyleFieldMainType.InputGeneric;
            public static QuickStyleFieldMainType Attachment => QuickStyleFieldMainType.InputGeneric;
        }
    }
}

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns
{
    public static class TestRunCloneModeNames
    {
        /// <summary>
        /// Undefined and Create are both -1 cast to the enum, so they are equal and no comparison
        /// can separate them.
        /// </summary>
        extension(TestRunCloneMode)
        {
            // No mode chosen; the package copy refuses it.
            public static TestRunCloneMode Undefined => (TestRunCloneMode)(-1);
            public static TestRunCloneMode Create => (TestRunCloneMode)(-1);
            // A copied package runs every test case again, or only the failed ones.
            public static TestRunCloneMode ResetTestResults => TestRunCloneMode.CloneAllTestCases;
            // CarryOverTestResults gives CloneOnlyFailedTestCases.
            public static TestRunCloneMode CarryOverTestResults => TestRunCloneMode.CloneOnlyFailedTestCases;
            // This shares CloneAllTestCases with ResetTestResults, so both names copy the package
            // the same way.
            public static TestRunCloneMode WithAttributesWithoutDocuments => TestRunCloneMode.CloneAllTestCases;
        }
    }
}
