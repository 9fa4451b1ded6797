using System;
using System.Globalization;
using System.Resources;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Code.Services;

namespace SybeNix.WebMvcApplication.Code.NotificationChannels;

/// <summary>
/// Hands business events to the channel outbox. A channel failure must not fail the
/// business operation, so failures are logged rather than thrown.
/// </summary>
internal static class NotificationChannelPublisher
{
    private static readonly ResourceManager Text =
        new("SybeNix.WebMvcApplication.Localization.NotificationChannelEventText",
            typeof(NotificationChannelPublisher).Assembly);

    /// <summary>Run lifecycle events carry a caller-qualified key: starting and
    /// completing one run must not collapse into a single event.</summary>
    internal static void Run(string kind, TestRun run,
        string key = null) =>
        Publish(kind, run.Project, run.TitleIntelligent,
            $"/project/TestRun/details/{run.ID}", key);

    /// <summary>
    /// Publishes a run completion only once the completed state is committed, keyed on
    /// the effective finish instant so only the first completion of a finish epoch
    /// reaches a channel.
    /// </summary>
    internal static bool RunCompleted(TestRun run, HttpContext requestContext = null) =>
        Publish("run_completed", run.Project, run.TitleIntelligent,
            $"/project/TestRun/details/{run.ID}", null, requestContext, run);

    /// <summary>
    /// Keyed on the issue link id so each issue is published at most once.
    /// </summary>
    internal static void Issue(Project project, SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.PlannedTestCaseResultItem result,
        string displayId, int linkId) =>
        Publish("issue_created", project, displayId,
            $"/project/TestCase/details/{result.PlannedTestCaseVariant.ID}",
            $"issue:{linkId}");

    /// <summary>
    /// Without a snapshot the link points to the release list instead of a specific review.
    /// </summary>
    internal static void Release(string kind, Project project, string name, Guid? snapshot, string key) =>
        Publish(kind, project, name,
            snapshot.HasValue ? $"/project/releases/reviews/{snapshot.Value:D}" : "/project/releases", key);

    /// <summary>
    /// Returns true when the event was enqueued or deliberately skipped in demo mode, and false
    /// when it could not be published.
    /// </summary>
    private static bool Publish(string kind, Project project, string objectName, string page, string key,
        HttpContext requestContext = null, TestRun completedRun = null)
    {
        // An explicit context wins over the ambient accessor.
        var request = requestContext ?? new HttpContextAccessor().HttpContext;
        // A missing context or missing services means nothing can be published, so the method
        // returns false.
        var services = request?.RequestServices;
        // Without a context and its services nothing can be published.
        if (request is null || services is null) return false;
        try
        {
            // Demo mode counts as success so callers treat the event as handled.
            if (services.GetService<DemoAiBudgetOptions>()?.Enabled == true) return true;
            var store = services.GetService<NotificationChannelStore>();
            if (store is null) return false;
            if (completedRun is not null)
            {
                // The key is the run's committed finish epoch; without an explicit
                // context the run is re-read so its committed state feeds the key
                // rather than an in-memory copy.
                var committed = requestContext is not null
                    ? completedRun
                    : project.TestRunManager.GetTestRunByID(completedRun.ID);
                // Publishes only a completed run with a real finish time; otherwise returns false
                // and enqueues nothing.
                if (committed is null || committed.State != TestRunState.Completed ||
                    committed.DateFinished == DateTime.MinValue) return false;
                completedRun = committed;
                // Example: run 7 finished at ticks 638000000000000000 gives
                // "run:7:638000000000000000". A later finish of the same run gives a new key and a
                // new event.
                key = FormattableString.Invariant($"run:{completedRun.ID}:{completedRun.DateFinished.Ticks}");
            }
            // Browser-navigable origin: the trusted webpage_root when an explicit context
            // is given, else this request.
            var publicBase = requestContext is null ? null : StatusShareDelivery.TrustedBase(project);
            // Without a configured public base, both the host and the path base come from the
            // current request.
            var pathBase = publicBase is null
                ? request.Request.PathBase
                : PathString.FromUriComponent(publicBase.AbsolutePath.TrimEnd('/'));
            var target = new QueryString()
                .Add("projectUnique", project.UniqueID.ToString("D"))
                .Add("returnUrl", pathBase + page);
            // The path base carries the virtual directory when the instance deploys into one.
            var link = Microsoft.AspNetCore.Http.Extensions.UriHelper.BuildAbsolute(
                publicBase?.Scheme ?? request.Request.Scheme,
                publicBase is null ? request.Request.Host : new HostString(publicBase.Authority),
                pathBase, "/project/Account/Login", target);
            // The event kind doubles as the resource name; a kind with no text throws, and the
            // catch below logs it and returns false.
            var text = Text.GetString(kind, CultureInfo.CurrentUICulture)
                ?? throw new InvalidOperationException("Unknown channel event.");
            store.Publish(project.UniqueID, new NotificationChannelEvent(kind, text, objectName, project.Name ?? "",
                link, DateTimeOffset.UtcNow), key);
            return true;
        }
        catch (Exception failure)
        {
            // Reached only after services were found to be non-null, so the logger lookup here has
            // services to use.
            var logger = services.GetRequiredService<ILogger<NotificationChannelStore>>();
            logger.LogWarning("Could not enqueue channel event {Event} for project {ProjectId} ({Type}). {Stack}",
                kind, project.UniqueID, failure.GetType().Name,
                new System.Diagnostics.StackTrace(failure, false));
            return false;
        }
    }
}
