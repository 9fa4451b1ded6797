/*
 * Builds and runs the ASP.NET Core web server as top-level statements. It loads settings into the
 * runtime's shared settings objects, registers the services with the container, and sets up
 * cookie, API-key and policy-based sign-in. It then builds the app, does the startup work that
 * needs the built provider, assembles the middleware pipeline and maps the routes. Order matters
 * throughout: settings are reloaded and bound before any registration reads them, startup work
 * runs after Build and before Run, and middleware is added in the order requests pass through it.
 * Most services are singletons, and a few request-bound ones are scoped.
 */
using System.Globalization;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Localization;
using Microsoft.AspNetCore.Mvc.Razor;
using DevExpress.AspNetCore;
using NToastNotify;
using RuntimeWebMain.AI;
using RuntimeWebMain.AI.AnswerChallenge;
using RuntimeWebMain.AI.AnswerPassport;
using RuntimeWebMain.AI.Glossary;
using RuntimeWebMain.AI.Investigations;
using RuntimeWebMain.AI.KnowledgeGuidelines;
using RuntimeWebMain.AI.ProjectChat;
using RuntimeWebMain.AI.ProjectKnowledge;
using RuntimeWebMain.AI.QualityLenses;
using RuntimeWebMain.AI.RequirementReview;
using RuntimeWebMain.AI.TestCaseGeneration;
using RuntimeWebMain.AI.TestCaseReview;
using RuntimeWebMain.AI.TestDesign;
using RuntimeWebMain.BusinessLogic.Internationalization;
using RuntimeWebMain.Services;
using SybeNix.RuntimeBase.Code.Config;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.DatabaseStorage;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.Recovery;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.SystemHealth;
using SybeNix.WebMvcApplication.Areas.Admin.Code.Recovery;
using SybeNix.WebMvcApplication.Areas.Admin.Code.Services;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AppHostNew;
using SybeNix.WebMvcApplication.Areas.Client.Code.Services;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;
using SybeNix.WebMvcApplication.Areas.Project.Code.Authorization;
using SybeNix.WebMvcApplication.Areas.Project.Code.Authorization.PolicyBased;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Attachments;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.AutomationImports;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.SavedViews;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestPlanning;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Areas.ReportDesigner.Code.BusinessLogic.Reports;
using SybeNix.WebMvcApplication.Code.Administration;
using SybeNix.WebMvcApplication.Code.AI.Access;
using SybeNix.WebMvcApplication.Code.AI.Actions;
using SybeNix.WebMvcApplication.Code.AI.Administration;
using SybeNix.WebMvcApplication.Code.AI.AnswerChallenge;
using SybeNix.WebMvcApplication.Code.AI.Context;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Code.AI.Evaluation;
using SybeNix.WebMvcApplication.Code.AI.Execution;
using SybeNix.WebMvcApplication.Code.AI.Feedback;
using SybeNix.WebMvcApplication.Code.AI.Glossary;
using SybeNix.WebMvcApplication.Code.AI.Investigations;
using SybeNix.WebMvcApplication.Code.AI.KnowledgeGuidelines;
using SybeNix.WebMvcApplication.Code.AI.Persistence;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat.Persistence;
using SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge;
using SybeNix.WebMvcApplication.Code.AI.QualityLenses;
using SybeNix.WebMvcApplication.Code.AI.QuestionPacks;
using SybeNix.WebMvcApplication.Code.AI.RequirementMaintenance;
using SybeNix.WebMvcApplication.Code.AI.RequirementMaintenance.Persistence;
using SybeNix.WebMvcApplication.Code.AI.RequirementReview;
using SybeNix.WebMvcApplication.Code.AI.RequirementReview.Persistence;
using SybeNix.WebMvcApplication.Code.AI.Secrets;
using SybeNix.WebMvcApplication.Code.AI.TestCaseGeneration;
using SybeNix.WebMvcApplication.Code.AI.TestCaseGeneration.Commit;
using SybeNix.WebMvcApplication.Code.AI.TestCaseGeneration.Persistence;
using SybeNix.WebMvcApplication.Code.AI.TestCaseReview;
using SybeNix.WebMvcApplication.Code.AI.TestCaseReview.Persistence;
using SybeNix.WebMvcApplication.Code.AI.TestDesign;
using SybeNix.WebMvcApplication.Code.AI.TestDesign.Commit;
using SybeNix.WebMvcApplication.Code.AI.TestDesign.Persistence;
using SybeNix.WebMvcApplication.Code.AI.TestPlanning;
using SybeNix.WebMvcApplication.Code.AI.TestSelection;
using SybeNix.WebMvcApplication.Code.AI.Workbenches;
using SybeNix.WebMvcApplication.Code.Attachments;
using SybeNix.WebMvcApplication.Code.Authentication;
using SybeNix.WebMvcApplication.Code.Authorization.CompanySignIn;
using SybeNix.WebMvcApplication.Code.Authorization.ScimOffboarding;
using SybeNix.WebMvcApplication.Code.CiIntegration;
using SybeNix.WebMvcApplication.Code.GuestTesting;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using SybeNix.WebMvcApplication.Code.Http.Bson;
using SybeNix.WebMvcApplication.Code.Logging;
using SybeNix.WebMvcApplication.Code.Scheduling;
using SybeNix.WebMvcApplication.Code.Services;
using SybeNix.WebMvcApplication.Localization;
using SybeNix.WebOffline;

// The web server's composition root: settings from appsettings.json, the services the
// controllers and jobs take, sign-in, and the request pipeline.
var builder = WebApplication.CreateBuilder(args);
// Started from its build folder (as the desktop client starts it), the server finds wwwroot through the build's
// static web assets manifest in every environment; without the manifest (a published folder) wwwroot lies beside it.
builder.WebHost.UseStaticWebAssets();
// The lambda given to Reload captures this object, so each time it is invoked it reads the
// configuration as it is at that moment.
var configuration = builder.Configuration;
// Relative folder paths in "Settings" resolve against this root. With a root of C:\app, a key
// ending in "Path" or "Paths" (ordinal, so "dataPATH" does not qualify) whose value is "Data;
// ;..\Shared" splits into "Data" and "..\Shared", because empty and whitespace entries are
// dropped. It then becomes "C:\app\Data;C:\Shared". A null or empty value becomes "".
string contentRoot = builder.Environment.ContentRootPath;

// The "Settings" section feeds the runtime's flexible settings (project folders, admin database
// folder …); relative folder paths are taken from the content root.
FlexibleConfigurationManager.AppSettings.Reload(() => configuration.GetSection("Settings").GetChildren().ToDictionary(
    entry => entry.Key,
    entry => entry.Key.EndsWith("Path", StringComparison.Ordinal) || entry.Key.EndsWith("Paths", StringComparison.Ordinal)
        ? string.Join(";", (entry.Value ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(path => Path.GetFullPath(path, contentRoot)))
        : entry.Value));
// A fresh data folder gets its projects folder, where new projects are created.
if (FlexibleConfigurationManager.AppSettings["alternativeProjectsFolderPath"] is { Length: > 0 } projectsFolderPath)
    Directory.CreateDirectory(projectsFolderPath);

// The shared instance is bound in place, so code reading AppSettings.Current elsewhere sees the
// values loaded here.
AppSettings settings = AppSettings.Current;
// The same object as its interface; the nested sections below are reached through it.
IAppSettings appSettings = settings;
IConfigurationSection settingsSection = configuration.GetSection("AppSettings");
// Fills the top-level properties; a key absent from appsettings.json leaves the current value
// untouched.
settingsSection.Bind(settings);
// Each nested section is bound into the existing sub-object the interface returns. A missing
// section leaves that object as it was.
settingsSection.GetSection("Internationalization").Bind(appSettings.Internationalization);
settingsSection.GetSection("Authentication").Bind(appSettings.Authentication);
settingsSection.GetSection("Smtp").Bind(appSettings.Smtp);
settingsSection.GetSection("Security").Bind(appSettings.Security);
settingsSection.GetSection("Cache").Bind(appSettings.Cache);
// The colon walks nested sections, so this reads AppSettings → BusinessLogic → AI.
settingsSection.GetSection("BusinessLogic:AI").Bind(appSettings.BusinessLogic.AI);
// A missing key reads as false. The default is therefore "__Secure-" cookie names with
// SecurePolicy Always, which need HTTPS.
bool allowInsecureCookies = configuration.GetValue<bool>("AllowInsecureCookies");

var services = builder.Services;
// Registered as the already-bound instance, so the container never constructs a second
// AppSettings.
services.AddSingleton(settings);
// The interface resolves to that same object, not a new one.
services.AddSingleton<IAppSettings>(settings);
// Options view of the same "Smtp" section bound into the settings object above; the two are
// separate objects filled from the same configuration.
services.Configure<RuntimeWebMain.Services.SmtpSettings>(settingsSection.GetSection("Smtp"));
services.AddSingleton<IAppEnvironment, AppEnvironment>();
services.AddMemoryCache();
// The accessor is resolved after Build for the web host and the MVC helper, and by the
// anonymous-id factory below.
services.AddHttpContextAccessor();
services.AddHttpClient();
services.AddSingleton<IMemoryCaching, MemoryCaching>();
services.AddScoped<IViewRenderService, ViewRenderService>();
services.Configure<AnonymousIdCookieOptions>(options =>
{
    // Only the insecure-cookie mode overrides the name; otherwise the options keep their own
    // default cookie name.
    if (allowInsecureCookies)
        options.CookieName = "ZTMANONYMOUS";
});
// Resolvable only inside a request whose features hold an IAnonymousIdFeature. Outside a request
// HttpContext is null, and the factory throws instead of returning a value.
services.AddScoped(provider => provider.GetRequiredService<IHttpContextAccessor>().HttpContext!.Features.Get<IAnonymousIdFeature>()!);
// The repositories of the admin, project and client areas live once for the whole process.
services.AddSingleton<IAdminAppRepositories, AdminAppRepositories>();
services.AddSingleton<IProjectAppRepositories, ProjectAppRepositories>();
services.AddSingleton<IClientAppRepositories, ClientAppRepositories>();

// The code is built with nullable annotations, but a plain `string` parameter or property is
// optional there, as the code treats it.
services.AddControllersWithViews(options =>
{
    // Lets actions read and write BSON bodies, which the Windows client sends under /Client.
    options.AddBsonInputOutputFormatter();
    options.SuppressImplicitRequiredAttributeForNonNullableReferenceTypes = true;
})
    // The DevExtreme widgets read the models' property names as they are written.
    .AddJsonOptions(options =>
    {
        options.JsonSerializerOptions.PropertyNamingPolicy = null;
        options.JsonSerializerOptions.Converters.Add(new SybeNix.WebMvcApplication.Code.Http.NewtonsoftTokenJsonConverter());
    })
    .AddNToastNotifyToastr();
SybeNix.WebMvcApplication.Code.Http.NewtonsoftSettingsJsonResultExecutor.Register(services);
// The controllers' base classes allow calls from any origin ("AllowAll").
services.AddCors(options => options.AddPolicy("AllowAll", policy => policy.AllowAnyOrigin().AllowAnyHeader().AllowAnyMethod()));
// The antiforgery cookie is given the same AllowInsecureCookies switch as the sign-in cookies.
services.AddAntiforgery(options => options.Cookie.SetDefaultSettings(allowInsecureCookies));

// Languages: English and the cultures that have web resources and are active in the settings.
CultureInfo[] uiCultures = WebUiLanguages.Installed(new LanguageHelper(appSettings));
// Request localization reads these options in UseRequestLocalization below.
services.Configure<RequestLocalizationOptions>(options =>
{
    // Used when no requested culture is supported. Parent fallback applies first, so a request for
    // "de-AT" picks "de" if "de" is among the installed cultures; otherwise it gets "en".
    options.DefaultRequestCulture = new RequestCulture("en");
    // One array serves both formatting and resource lookup, so a request never gets number formats
    // in one language and texts in another.
    options.SupportedCultures = uiCultures;
    options.SupportedUICultures = uiCultures;
});

// Sign-in: the admin area and the project area each keep their own cookie.
var authentication = services.AddAuthentication("ProjectScheme")
    .AddCookie("AdminScheme", options =>
    {
        // An unauthenticated request to an admin endpoint is redirected here, with a return URL.
        options.LoginPath = "/admin/account/login";
        // A signed-in user who fails the admin policy is sent to the same login page, not a
        // separate denial page.
        options.AccessDeniedPath = "/admin/account/login";
        // Browsers accept a "__Secure-" cookie only when it is set over HTTPS with the Secure
        // flag. The prefix is therefore dropped when insecure cookies are allowed.
        options.Cookie.Name = allowInsecureCookies ? "GarravioAdmin" : "__Secure-GarravioAdmin";
        // SameAsRequest marks the cookie Secure only on HTTPS requests, so plain-HTTP setups can
        // still sign in.
        options.Cookie.SecurePolicy = allowInsecureCookies ? CookieSecurePolicy.SameAsRequest : CookieSecurePolicy.Always;
        options.Cookie.HttpOnly = true;
        // Lax sends the cookie on top-level navigations from other sites but not on cross-site
        // subrequests or form posts.
        options.Cookie.SameSite = SameSiteMode.Lax;
        // A password change renews the credential generation and so ends older admin sessions.
        options.Events.OnValidatePrincipal = async context =>
        {
            // Runs each time the admin cookie is authenticated. A store instance is constructed on
            // each call. A missing claim passes null, and IsSessionCurrent alone decides whether
            // that counts as current.
            if (new AdminRecoveryStore().IsSessionCurrent(context.Principal?.FindFirst("AdminCredentialGeneration")?.Value))
                return;
            // Rejecting makes this request anonymous, so the admin policy then challenges it.
            context.RejectPrincipal();
            // Signing out deletes the cookie, so the browser stops presenting the stale session.
            await context.HttpContext.SignOutAsync("AdminScheme");
        };
    })
    .AddCookie("ProjectScheme", options =>
    {
        // ProjectScheme is the default scheme, so endpoints that name no scheme authenticate with
        // this cookie.
        options.LoginPath = "/project/account/login";
        options.AccessDeniedPath = "/project/account/login";
        options.Cookie.Name = allowInsecureCookies ? "GarravioProject" : "__Secure-GarravioProject";
        options.Cookie.SecurePolicy = allowInsecureCookies ? CookieSecurePolicy.SameAsRequest : CookieSecurePolicy.Always;
        options.Cookie.HttpOnly = true;
        options.Cookie.SameSite = SameSiteMode.Lax;
        // With EventsType, the events object is taken from the container for each request instead
        // of being fixed at startup.
        options.EventsType = typeof(ProjectCookieAuthenticationEvents);
    })
    .AddScheme<ApiKeyAuthenticationOptions, ApiKeyAuthenticationHandler>("ApiKeyAuthentication", _ => { });
// Company sign-in adds its schemes to the same builder, next to the two cookies and the API-key
// scheme.
CompanySignInAuthentication.Register(authentication);
// Required by the EventsType above; without this registration, authenticating the project cookie
// fails to resolve its events.
services.AddScoped<ProjectCookieAuthenticationEvents>();

services.AddAuthorization(options =>
{
    // The lambda reads AllowAnonymousAdminArea at each evaluation. HasClaim compares the value
    // ordinally, so an "IsAdmin" claim of "True" does not pass, while the claim type matches
    // without regard to case.
    options.AddPolicy("admin", policy => policy
        .AddAuthenticationSchemes("AdminScheme")
        .RequireAssertion(context => appSettings.Authentication.AllowAnonymousAdminArea || context.User.HasClaim("IsAdmin", "true")));
    // Needs both a signed-in project user and the ProjectAuthorizationRequirement, which the
    // handler registered below evaluates.
    options.AddPolicy("project", policy => policy
        .AddAuthenticationSchemes("ProjectScheme")
        .RequireAuthenticatedUser()
        .AddRequirements(new ProjectAuthorizationRequirement()));
    // Callers of the client endpoints authenticate only through the API-key scheme, never through
    // a cookie.
    options.AddPolicy("ClientPolicy", policy => policy
        .AddAuthenticationSchemes("ApiKeyAuthentication")
        .RequireAuthenticatedUser());
});
// Authorization runs every registered IAuthorizationHandler for a requirement; this one is created
// anew for each request scope.
services.AddScoped<IAuthorizationHandler, ProjectAuthorizationHandler>();

// Admin database, AI, sign-in throttling and the scheduled jobs.
services.AddAiDataProtection();
// Demo budgets read their options from configuration and resolve file locations from the content
// root.
services.AddAiDemoBudgets(configuration, contentRoot);
// Sign-in throttling receives the bound settings and the environment at registration time, so
// later changes to them are not seen here.
services.AddWebLoginProtection(settings, builder.Environment);
// A single factory instance is created here and shared by every consumer.
services.AddSingleton<IAiAdminDatabaseConnectionFactory>(new AiAdminDatabaseConnectionFactory());
// Receives the AI options object bound above, which is why binding has to come first.
services.AddAiExecutionFoundation(appSettings.BusinessLogic.AI);
services.AddScheduledJobs();

services.AddScoped<ServerAdministrationStatusService>();
services.AddSingleton<ProjectServerAdministrationAccessResolver>();
// Logs go to the folder beside the binaries, where the admin log-files page lists them.
services.AddSingleton(provider => new WebLoggingConfigurationManager(configuration, SettingsHelper.GetBaseFolderPath()));
services.AddSingleton<AdminSmtpStore>();
services.AddSingleton<AdminRecoveryStore>();
services.AddSingleton<AdminRecoveryMail>();
// The hosted service is the same singleton as the registration above. A plain
// AddHostedService<AdminRecoveryMail>() would create a second, separate instance.
services.AddHostedService(provider => provider.GetRequiredService<AdminRecoveryMail>());
services.AddSingleton<CompanySignInStore>();
// Bound by section name, so a missing section leaves the options at their defaults.
services.Configure<ScimOffboardingOptions>(configuration.GetSection(ScimOffboardingOptions.SectionName));
services.AddSingleton<IScimOffboardingDirectory, ScimOffboardingDirectory>();
services.AddSingleton<AcceptanceInvitationSession>();
services.AddSingleton<StatusShareSession>();
services.AddSingleton<GuestTesterSession>();
services.AddSingleton<GuestTesterInvitations>();
services.AddSingleton<CiIntegrationStore>();
services.AddScoped<CiIntegrationAdminService>();
services.AddSingleton<CiIntegrationService>();
// Only clients created under this name get the custom primary handler; an unnamed HttpClient from
// the factory does not.
services.AddHttpClient(CiJenkinsTransport.ClientName).ConfigurePrimaryHttpMessageHandler(CiJenkinsTransport.CreateHandler);
// Started with the host and stopped when the app shuts down.
services.AddHostedService<CiArtifactCleanupService>();
services.AddSingleton<LocalBridgeLinkedAttachmentTicketStore>();
services.AddSingleton<LocalBridgeLinkedFileTicketStore>();
services.AddSingleton<ProjectSavedViewsStore>();
services.AddSingleton<RequirementWordExportService>();
services.AddSingleton<RequirementWordExportTicketStore>();
// The Word import of the requirement pages stages its uploads (protected, in the temporary folder) between preview and import.
services.AddSingleton(TimeProvider.System);
services.AddSingleton<RequirementWordImportStagingService>();
services.AddSingleton<TestLibraryProjectImportSourceResolver>();
services.AddScoped<AutomationImportWebService>();
services.AddSingleton<ProjectChangeIntelligenceEditorService>();
services.AddSingleton<ProjectReleaseContextEditorService>();

// AI stores in the admin database.
services.AddSingleton<IAiAuditStore, SqlCeAiAuditStore>();
services.AddSingleton<IAiAccessStore, SqlCeAiAccessStore>();
services.AddSingleton<SqlCeAiProfileStore>();
// One profile-store instance serves both interfaces. Registering each interface with the concrete
// type would give two instances with separate state.
services.AddSingleton<IAiProfileStore>(provider => provider.GetRequiredService<SqlCeAiProfileStore>());
services.AddSingleton<IAiProfileAdministrationStore>(provider => provider.GetRequiredService<SqlCeAiProfileStore>());
services.AddSingleton<ProtectedLocalAiSecretStore>();
// As with the profile store, one protected secret store instance backs both interfaces.
services.AddSingleton<IAiProtectedSecretAdministrationStore>(provider => provider.GetRequiredService<ProtectedLocalAiSecretStore>());
services.AddSingleton<IAiTypedSecretStore>(provider => provider.GetRequiredService<ProtectedLocalAiSecretStore>());
// With four IAiTypedSecretStore registrations, a constructor asking for
// IEnumerable<IAiTypedSecretStore> receives all of them in registration order, starting with the
// protected local store. One asking for a single IAiTypedSecretStore gets only the last
// registered.
services.AddSingleton<IAiTypedSecretStore, NoneAiSecretStore>();
services.AddSingleton<IAiTypedSecretStore, EnvironmentAiSecretStore>();
services.AddSingleton<IAiTypedSecretStore, AzureEntraAiSecretStore>();
// The composite is the one resolved for IAiSecretStore; code asking for that interface never gets
// a typed store directly.
services.AddSingleton<IAiSecretStore, CompositeAiSecretStore>();
services.AddSingleton<IAiProviderSetupStore, SqlCeAiProviderSetupStore>();
services.AddSingleton<IAiFeatureSettingsStore, AiFeatureSettingsStore>();
services.AddSingleton<IAiEvaluationReportStore, SqlCeAiEvaluationReportStore>();
services.AddSingleton<IAiEvaluationCandidateStore, SqlCeAiEvaluationCandidateStore>();
services.AddSingleton<IAiFeedbackStore, SqlCeAiFeedbackStore>();
services.AddSingleton<IAiInvestigationStore, SqlCeAiInvestigationStore>();
services.AddSingleton<IAiKnowledgeGuidelineGlobalStore, SqlCeAiKnowledgeGuidelineGlobalStore>();
services.AddSingleton<IProjectGlossaryGlobalStore, SqlCeProjectGlossaryGlobalStore>();
services.AddSingleton<IAiActionPreviewPersistence, SqlCeAiActionPreviewPersistence>();
services.AddSingleton<IProjectAiChatHistoryStore, SqlCeProjectAiChatHistoryStore>();
services.AddSingleton<IQualityLensStore, SqlCeQualityLensStore>();
services.AddSingleton<IQualityFlightRecorderStore, SqlCeQualityFlightRecorderStore>();
services.AddSingleton<IRequirementReviewRunStore, SqlCeRequirementReviewRunStore>();
services.AddSingleton<IRequirementTestGenerationRunStore, SqlCeRequirementTestGenerationRunStore>();
services.AddSingleton<IRequirementReviewFeedbackStore, SqlCeRequirementReviewFeedbackStore>();
services.AddSingleton<ITestCaseReviewRunStore, SqlCeTestCaseReviewRunStore>();
services.AddSingleton<ITestCaseReviewFeedbackStore, SqlCeTestCaseReviewFeedbackStore>();
services.AddSingleton<ITestDesignRunStore, SqlCeTestDesignRunStore>();
services.AddSingleton<IRequirementMaintenanceStore, SqlCeRequirementMaintenanceStore>();

// AI services.
services.AddSingleton<AiProviderProfileValidator>();
services.AddSingleton<IAiProviderCatalog, AiProviderCatalog>();
services.AddSingleton<AiProfileProbeService>();
services.AddSingleton<AiAdminService>();
services.AddSingleton<AiConfigurationHealthService>();
services.AddSingleton<SystemHealthStorageProbe>();
services.AddSingleton<SystemHealthBackendProbe>();
services.AddSingleton<SystemHealthInspectionService>();
services.AddSingleton<AiKnowledgeGuidelineAdminService>();
services.AddSingleton<ProjectGlossaryAdminService>();
services.AddSingleton<AiFeedbackEvaluationSuiteBuilder>();
services.AddSingleton<AiProjectActionFeatureSettingsService>();
services.AddSingleton<AiActionAttachmentStagingService>();
services.AddSingleton<AiActionPreviewStore>();
services.AddSingleton<AiProjectActionService>();
services.AddSingleton<AiAccessEvaluator>();
services.AddSingleton<AiFeatureAvailabilityService>();
services.AddSingleton<ProjectAiChatAvailabilityService>();
services.AddSingleton<ProjectAiChatMemorySettingsService>();
services.AddSingleton<IProjectAiChatLinkBuilder, ProjectAiChatLinkBuilder>();
services.AddSingleton<ProjectAiChatSuggestedActionResolver>();
services.AddSingleton<ProjectAiChatTurnOriginValidator>();
services.AddSingleton<ProjectAiChatAnalyzer>();
services.AddSingleton<ProjectAiChatQueryRouter>();
services.AddSingleton<IProjectAiChatEvidenceCollector, ProjectAiChatEvidenceCollector>();
services.AddSingleton<ProjectAiChatRequestFactory>();
services.AddSingleton<ProjectAiChatConversationWindowBuilder>();
services.AddSingleton<ProjectAiChatConversationReferenceBuilder>();
services.AddSingleton<ProjectAiWorkbenchSuggestionService>();
services.AddSingleton<ProjectAiChatOrchestrator>();
services.AddSingleton<ProjectAiChatExcelExporter>();
services.AddSingleton<ProjectAiChatExcelExportService>();
services.AddSingleton<AiFeedbackService>();
services.AddSingleton<ProjectKnowledgeCatalog>();
services.AddSingleton<ProjectKnowledgePlanValidator>();
services.AddSingleton<ProjectKnowledgePlanJsonParser>();
services.AddSingleton<ProjectKnowledgeQuestionPlanner>();
services.AddSingleton<ProjectKnowledgeEvidenceBuilder>();
services.AddSingleton<ProjectKnowledgeExecutionService>();
services.AddSingleton<ProjectKnowledgeSemanticPlanJsonParser>();
services.AddSingleton<ProjectKnowledgeSemanticPlanNormalizer>();
services.AddSingleton<ProjectKnowledgeSemanticPlanRequestFactory>();
services.AddSingleton<ProjectKnowledgeSemanticPlannerOptions>();
services.AddSingleton<IProjectKnowledgeSemanticPlanner, ProjectKnowledgeSemanticPlanner>();
services.AddSingleton<ProjectAiContextResolver>();
services.AddSingleton<IAiAnswerPassportBuilder, AiAnswerPassportBuilder>();
// Fully qualified names pin the interface and class to that namespace, whatever other imported
// namespaces contain.
services.AddSingleton<RuntimeWebMain.AI.AnswerChallenge.IAiAnswerChallengeAnalyzer, RuntimeWebMain.AI.AnswerChallenge.AiAnswerChallengeAnalyzer>();
services.AddSingleton<AiAnswerChallengeExecutionService>();
services.AddSingleton<AiAnswerChallengeEvidenceBuilder>();
services.AddSingleton<ProjectAiRoutingService>();
services.AddSingleton<AiInvestigationPlanFactory>();
services.AddSingleton<AiInvestigationPlanValidator>();
services.AddSingleton<AiInvestigationReportBuilder>();
services.AddSingleton<AiInvestigationExecutionService>();
services.AddSingleton<AiKnowledgeGuidelineResolver>();
services.AddSingleton<AiKnowledgeGuidelineResolutionService>();
services.AddSingleton<ProjectAiKnowledgeGuidelineEditorService>();
services.AddSingleton<ProjectGlossaryResolver>();
services.AddSingleton<ProjectGlossaryResolutionService>();
services.AddSingleton<ProjectGlossaryEditorService>();
services.AddSingleton<QualityLensSnapshotFactory>();
services.AddSingleton<QualityLensExecutionService>();
services.AddSingleton<AiQualityLensPreparationService>();
services.AddSingleton<QualityFlightRecorderService>();
services.AddSingleton<ProjectAiTestPlanningMaterializer>();
services.AddSingleton<ProjectAiTestPlanningEditorService>();
services.AddSingleton<ProjectAiTestSelectionMaterializer>();
services.AddSingleton<RequirementTestGenerationRequestFactory>();
services.AddSingleton<RequirementTestGenerationResponseParser>();
services.AddSingleton<RequirementTestGenerationExecutionService>();
services.AddSingleton<GarravioRequirementTestGenerationOrchestrator>();
services.AddSingleton<GarravioRequirementTestGenerationCommitService>();
services.AddSingleton<RequirementMaintenanceService>();
services.AddSingleton<RequirementReviewRequestFactory>();
services.AddSingleton<RequirementReviewResponseParser>();
services.AddSingleton<RequirementReviewExecutionService>();
services.AddSingleton<GarravioRequirementReviewOrchestrator>();
services.AddSingleton<TestCaseReviewRequestFactory>();
services.AddSingleton<TestCaseReviewResponseParser>();
services.AddSingleton<TestCaseReviewExecutionService>();
services.AddSingleton<GarravioTestCaseReviewOrchestrator>();
services.AddSingleton<TestDesignRequestFactory>();
services.AddSingleton<TestDesignResponseParser>();
services.AddSingleton<TestDesignValidator>();
services.AddSingleton<TestDesignExecutionService>();
services.AddSingleton<GarravioTestDesignOrchestrator>();
services.AddSingleton<TestDesignReviewValidator>();
services.AddSingleton<TestDesignExporter>();
services.AddSingleton<GarravioTestDesignExportService>();
services.AddSingleton<TestDesignVariantMapper>();
services.AddSingleton<GarravioTestDesignVariantCommitService>();
services.AddSingleton<AiQuestionPackRunner>();
services.AddSingleton<IAiWorkbenchLaunchTicketService, AiWorkbenchLaunchTicketService>();
services.AddSingleton<IAiWorkbenchRouter, AiWorkbenchRouter>();
services.AddSingleton<AiWorkbenchResultReader>();
services.AddSingleton<AiWorkbenchTargetLinkBuilder>();

// The report designer of the projects.
services.AddDevExpressControls();
// Scoped, so each report designer request gets its own context and storage.
services.AddScoped<ProjectReportDesignerContext>();
services.AddScoped<ProjectReportDesignerStorage>();
// A static registration made before Build, so it is in effect before the first designer request.
ProjectReportDesignerDataSetSerializer.Register();

// MCP and the operations API.
services.AddSingleton<McpFeatureSettingsService>();
services.AddSingleton<McpAdminApiKeyStore>();
services.AddSingleton<McpProjectApiKeyStore>();
services.AddSingleton<McpProjectResolver>();
services.AddSingleton<McpRequestAuthenticator>();
services.AddSingleton<McpToolCatalog>();
services.AddSingleton<McpCapabilityExplorerService>();
services.AddSingleton<McpTestLibraryExportService>();
services.AddSingleton<McpProjectKnowledgeService>();
// The tool and protocol services are per request, while the catalogs and key stores they use are
// singletons.
services.AddScoped<McpToolService>();
services.AddScoped<McpProtocolService>();

// After this the service collection is fixed. In Development, registrations whose dependencies
// cannot be resolved fail here instead of on first use.
var app = builder.Build();

// The web host: a runtime host made at start opens the process's settings storages and sets up
// logging and the UI language before the first request; requests and jobs make their own hosts.
new FastWebApiHost(app.Services.GetRequiredService<IHttpContextAccessor>()).Initialize();
// Code without dependency injection (the hosts' inline image links) reaches the request through it.
SybeNix.WebMvcApplication.Code.Helper.MvcHelper.Configure(app.Services.GetRequiredService<IHttpContextAccessor>());
// The admin database (folder and tables) exists before the hosted services open it directly.
AdminDatabaseStorageHelper.GetConnection().Dispose();
// The file logging chosen on the admin page counts from the start.
app.Services.GetRequiredService<WebLoggingConfigurationManager>().ApplyStartupConfiguration();
// The AI switches saved on the admin page count from the start, as they do from the moment they are saved.
app.Services.GetRequiredService<IAiFeatureSettingsStore>().ApplyTo(app.Services.GetRequiredService<IAiSettings>());

// Added first, so it wraps every later middleware, the exception handler and page included.
app.UseMiddleware<ErrorHandlingMiddleware>();
// Development shows the detailed exception page; every other environment re-executes the request
// at "/error".
if (app.Environment.IsDevelopment())
    app.UseDeveloperExceptionPage();
else
    app.UseExceptionHandler("/error");
// A response that ends with an error code and no body, such as a 404, is re-executed as
// "/error?statusCode=404". The browser keeps the original URL.
app.UseStatusCodePagesWithReExecute("/error", "?statusCode={0}");
// It comes before UseStaticFiles, so it sees static file requests too.
app.UseMiddleware<ProjectDatabaseAvailabilityMiddleware>();
// Files under wwwroot are served here and end the pipeline, so they bypass localization, routing
// and authentication.
app.UseStaticFiles();
// Sets the request culture from the options above; controllers and views run under it.
app.UseRequestLocalization();
app.UseMiddleware<AnonymousIdMiddleware>();
app.UseMiddleware<AcceptanceInvitationSecurityMiddleware>();
// Endpoint selection happens here, so the CORS and authorization middleware after it can read the
// chosen endpoint's metadata.
app.UseRouting();
// Applies a policy only where an endpoint names one; the "AllowAll" policy takes effect through
// the controllers that carry it.
app.UseCors();
// The Windows client posts its BSON calls without an antiforgery token.
app.UseWhen(context => context.Request.Path.StartsWithSegments("/Client"), branch => branch.UseMiddleware<DisableAntiforgeryMiddleware>());
// Uses the default project cookie unless a policy names other schemes, and it runs after the
// client branch has disabled antiforgery.
app.UseAuthentication();
// Shared demo visitors only: outside the public demo every signed-in user keeps the normal rights.
if (app.Services.GetRequiredService<DemoAiBudgetOptions>().Enabled)
    app.UseMiddleware<PublicDemoAccessMiddleware>();
// Runs after the demo middleware, so policies see the user as that middleware leaves it.
app.UseAuthorization();

// Maps the offline-site endpoints with options built at startup.
app.MapWebsiteOffline(WebsiteOfflineIntegration.CreateOptions());
app.MapScheduledJobDashboard();
// Area routes are tried first. The "exists" constraint matches only real area names, so "/Project"
// becomes area Project, controller Home, action Index, while an unknown first segment falls
// through to the default route.
app.MapControllerRoute("areas", "{area:exists}/{controller=Home}/{action=Index}/{id?}");
app.MapControllerRoute("default", "{controller=Home}/{action=Index}/{id?}");

// Blocks until shutdown, and hosted services start with it.
app.Run();

public partial class Program;
