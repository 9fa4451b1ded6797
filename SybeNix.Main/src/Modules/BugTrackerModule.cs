/*
 * Connects a project's bug-tracker feature to the desktop UI. The constructor gives the base class
 * three things: a source for the web proxy, an accessor for the current user and a wrapper that
 * runs actions under proxy protection. GetPropertyGridProvider maps each supported settings
 * element to a property grid provider. GetTextualSummary relies on that mapping to build a short
 * text saying whether the tracker is enabled and which tracker type and project ID apply.
 * Configure shows a modal configuration dialog and then invalidates the memory cache so that later
 * reads see any changed settings.
 */
using System;
using System.Net;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using SybeNix.Main.AppHost;
using SybeNix.Main.BugTracker.Settings;
using PropertyGridProviderWrapper = SybeNix.Main.BugTracker.Settings.PropertyGridProviderWrapper;
using SybeNix.Main.Properties;
using SybeNix.Main.WebAccess;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Main.Modules;
using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

public class BugTrackerModule : BugTrackerModuleBase, IBugTrackerModule
{
    #region Constructors

    /// <summary>
    /// The web proxy is read from WebServiceManager.Current each time the first delegate runs, not
    /// once here. Every action handed to the third delegate runs inside
    /// ProxyProtect.DoProxyProtect, with the form that is active at that moment as owner.
    /// </summary>
    public BugTrackerModule(Project project, Func<User?> getUser)
        : base(() => WebServiceManager.Current.WebProxy, getUser,
               (a) => ProxyProtect.DoProxyProtect(null, MainHost.GetIntelligentActiveForm(), delegate { a(); }),
               project)
    {
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Only elements that implement IDynamicSettingsProvider count as configurable, and null yields
    /// false because a type pattern never matches null.
    /// </summary>
    public bool IsConfigurable(object scopeElement)
    {
        return scopeElement is IDynamicSettingsProvider;
    }

    public string GetTextualSummary(IWin32Window owner, IDynamicSettingsProvider sp)
    {
        // Because sp is already typed as IDynamicSettingsProvider, this check fails only for null,
        // which gives an empty summary instead of an exception.
        if (!IsConfigurable(sp))
        {
            return string.Empty;
        }

        var summary = new StringBuilder();
        // A disabled tracker gives just the not-enabled text. An enabled one gets a header, a
        // blank line and then details that depend on the provider type.
        if (IsEnabled)
        {
            summary.AppendLine(Resources.BugTrackerModule_TextualSummary_IsEnabled);
            summary.AppendLine();
            // An element type that GetPropertyGridProvider cannot map throws there, so control
            // only reaches the switch below with a provider that was actually built.
            BugTrackerPropertyGridProviderBase pgProvider = GetPropertyGridProvider(sp);
            // The switch matches on the provider's runtime type and takes the first case that
            // fits, so a provider derived from a listed type lands in that type's case.
            switch (pgProvider)
            {
                // Only the project case adds the tracker type, shown as the enum's description
                // text. Every other case adds at most the project ID line.
                case ProjectPropertyGridProvider projectPgProvider:
                {
                    summary.AppendLine(
                        $"{Resources.BugTrackerModule_TextualSummary_BugTrackerType}: {StringHelper.GetEnumDescription(projectPgProvider.BugtrackerType, true)}");
                    // The ID line is written only when isValidProjectID passes. A project with no
                    // linked ID or with ID 0 therefore shows just the header and the type.
                    if (isValidProjectID(projectPgProvider.BugTrackerProjectID))
                    {
                        summary.AppendLine(
                            $"{Resources.BugTrackerModule_TextualSummary_ProjectID}: {projectPgProvider.BugTrackerProjectID}");
                    }

                    break;
                }
                case TestContainerPropertyGridProvider tcPgProvider:
                {
                    if (isValidProjectID(tcPgProvider.BugTrackerProjectID))
                    {
                        summary.AppendLine(
                            $"{Resources.BugTrackerModule_TextualSummary_ProjectID}: {tcPgProvider.BugTrackerProjectID}");
                    }

                    break;
                }
                case TestPlanPropertyGridProvider tpPgProvider:
                {
                    if (isValidProjectID(tpPgProvider.BugTrackerProjectID))
                    {
                        summary.AppendLine(
                            $"{Resources.BugTrackerModule_TextualSummary_ProjectID}: {tpPgProvider.BugTrackerProjectID}");
                    }

                    break;
                }
                case PlannedTestCaseResultItemPropertyGridProvider ptcrPgProvider:
                {
                    if (isValidProjectID(ptcrPgProvider.BugTrackerProjectID))
                    {
                        summary.AppendLine(
                            $"{Resources.BugTrackerModule_TextualSummary_ProjectID}: {ptcrPgProvider.BugTrackerProjectID}");
                    }

                    break;
                }
                case TestResultPropertyGridProvider trPgProvider:
                {
                    if (isValidProjectID(trPgProvider.BugTrackerProjectID))
                    {
                        summary.AppendLine(
                            $"{Resources.BugTrackerModule_TextualSummary_ProjectID}: {trPgProvider.BugTrackerProjectID}");
                    }

                    break;
                }
                case TestRunPropertyGridProvider trPgProvider:
                {
                    if (isValidProjectID(trPgProvider.BugTrackerProjectID))
                    {
                        summary.AppendLine(
                            $"{Resources.BugTrackerModule_TextualSummary_ProjectID}: {trPgProvider.BugTrackerProjectID}");
                    }

                    break;
                }
                case UserPropertyGridProvider userPgProvider:
                {
                    if (isValidProjectID(userPgProvider.BugTrackerProjectID))
                    {
                        summary.AppendLine(
                            $"{Resources.BugTrackerModule_TextualSummary_ProjectID}: {userPgProvider.BugTrackerProjectID}");
                    }

                    break;
                }
                case TestUnitPropertyGridProvider tuPgProvider:
                {
                    if (isValidProjectID(tuPgProvider.BugTrackerProjectID))
                    {
                        summary.AppendLine(
                            $"{Resources.BugTrackerModule_TextualSummary_ProjectID}: {tuPgProvider.BugTrackerProjectID}");
                    }

                    break;
                }
                case TestCasePropertyGridProvider tcPgProvider:
                {
                    if (isValidProjectID(tcPgProvider.BugTrackerProjectID))
                    {
                        summary.AppendLine(
                            $"{Resources.BugTrackerModule_TextualSummary_ProjectID}: {tcPgProvider.BugTrackerProjectID}");
                    }

                    break;
                }
                case ReqChapterPropertyGridProvider reqPgProvider:
                {
                    if (isValidProjectID(reqPgProvider.BugTrackerProjectID))
                    {
                        summary.AppendLine(
                            $"{Resources.BugTrackerModule_TextualSummary_ProjectID}: {reqPgProvider.BugTrackerProjectID}");
                    }

                    break;
                }
                default:
                {
                    // An unexpected provider type is logged as a warning and adds nothing. The
                    // summary then ends after the enabled header.
                    LogCentral.Current.Warn($"GetTextualSummary: Parameter pgp is unknown type '{pgProvider.GetType()}'.");
                    break;
                }
            }
        }
        else
        {
            summary.AppendLine(Resources.BugTrackerModule_TextualSummary_IsNotEnabled);
        }

        // Trim drops the trailing line breaks from AppendLine. For example, an enabled element
        // with no valid ID comes out as the bare header text without the blank line after it.
        return summary.ToString().Trim();
    }

    /// <summary>
    /// Treats a missing entry or a non-positive ID as no link. For example, ProjectID 0 gives false
    /// and 7 gives true.
    /// </summary>
    private static bool isValidProjectID(ProjectIDInformation projectIdInformation)
    {
        return projectIdInformation != null && projectIdInformation.ProjectID > 0;
    }

    public void Configure(IWin32Window owner, IDynamicSettingsProvider sp)
    {
        // The dialog is disposed when the using block ends, even if showing it throws.
        using (var efrm = new BugTrackerConnectConfigurationForm())
        {
            efrm.Initialize(this, sp);
            efrm.ShowDialog(owner);
            // Runs after the dialog closes whatever its result, so cached data is invalidated even
            // when the user cancels.
            MainHost.Current.MemCacheManager.InvalidateData();
        }
    }

    /// <summary>
    /// Null throws ArgumentNullException. Any type not listed throws ArgumentOutOfRangeException,
    /// with the element's type passed as the actual value.
    /// </summary>
    public override BugTrackerPropertyGridProviderBase GetPropertyGridProvider(IDynamicSettingsProvider settings)
    {
        if (settings is null)
        {
            throw new ArgumentNullException(nameof(settings));
        }

        switch (settings)
        {
            case Project project:
            {
                return new PropertyGridProviderWrapper.MainProjectPropertyGridProvider(this, project);
            }
            case TestContainer test:
            {
                return new PropertyGridProviderWrapper.MainTestContainerPropertyGridProvider(this, test);
            }
            case TestPlan plan:
            {
                return new PropertyGridProviderWrapper.MainTestPlanPropertyGridProvider(this, plan);
            }
            case PlannedTestCaseResultItem ptc:
            {
                return new PropertyGridProviderWrapper.MainPlannedTestCaseResultItemPropertyGridProvider(this, ptc);
            }
            case TestResult tr:
            {
                return new PropertyGridProviderWrapper.MainTestResultPropertyGridProvider(this, tr);
            }
            case TestRun tr:
            {
                return new PropertyGridProviderWrapper.MainTestRunPropertyGridProvider(this, tr);
            }
            case User user:
            {
                return new PropertyGridProviderWrapper.MainUserPropertyGridProvider(this, user);
            }
            case TestUnit test:
            {
                return new PropertyGridProviderWrapper.MainTestUnitPropertyGridProvider(this, test);
            }
            // Unlike the cases above, TestCase and ReqChapter get providers from the runtime
            // namespace directly instead of the Main wrapper classes.
            case TestCase test:
            {
                return new TestCasePropertyGridProvider(this, test);
            }
            case ReqChapter req:
            {
                return new ReqChapterPropertyGridProvider(this, req);
            }
            default:
            {
                throw new ArgumentOutOfRangeException(nameof(settings), settings.GetType(),
                                                      $"GetPropertyGridProvider: Parameter settings is unknown type '{settings.GetType()}'.");
            }
        }
    }

    #endregion
}
