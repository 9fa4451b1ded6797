/*
 * Builds a downloadable test design export for one execution and test case. It loads the stored
 * execution snapshot through the orchestrator, has the review validator check and apply the user's
 * edited data-set selection, and hands the reviewed result to the exporter. Each step consumes the
 * previous step's result, so the calls must run in this order.
 */
using DevExpress.Spreadsheet;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Code.AI.TestDesign;

public sealed class GarravioTestDesignExportService
{
    private GarravioTestDesignOrchestrator orchestrator;
    private TestDesignReviewValidator reviewValidator;
    private TestDesignExporter exporter;
    private TimeProvider timeProvider;

    public GarravioTestDesignExportService(
        GarravioTestDesignOrchestrator orchestrator,
        TestDesignReviewValidator reviewValidator,
        TestDesignExporter exporter,
        TimeProvider timeProvider)
    {
        this.orchestrator = orchestrator;
        this.reviewValidator = reviewValidator;
        this.exporter = exporter;
        this.timeProvider = timeProvider;
    }

    public async Task<TestDesignExportFile> CreateAsync(
        Guid executionId,
        int testCaseId,
        TestDesignSelection selection,
        TestDesignExportFormat format,
        Project project,
        User user,
        Microsoft.AspNetCore.Http.HttpContext httpContext,
        CancellationToken cancellationToken)
    {
        // The snapshot is requested with the fixed language code from TestDesignLocalization, not
        // a language taken from the request.
        var snapshot = await orchestrator
            .GetAsync(executionId, testCaseId, RuntimeWebMain.AI.TestDesign.TestDesignLocalization.LanguageCode, project, user, httpContext, cancellationToken);
        var reviewed = reviewValidator.Validate(snapshot, selection);
        // The export timestamp comes from the injected TimeProvider as UTC, so a test can supply a
        // fixed clock.
        return exporter.Create(reviewed, format, timeProvider.GetUtcNow().UtcDateTime);
    }
}
