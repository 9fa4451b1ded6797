/*
 * Decides, by keyword rules alone, whether a project chat question can be answered by a structured
 * project-knowledge query, and builds that query plan. TryCreatePlan normalizes the text, declines
 * questions that point at earlier results, and appends the previous question to follow-ups. It
 * then tries specialized planners in a fixed order and finally a generic path. The generic path
 * resolves an entity, an operation, filters and a group field, and keeps the plan only if every
 * word of the question is accounted for. All shared state is static, read-only term tables, and
 * ShouldUseSpecializedChatStrategy reuses the same rules for routing.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using RuntimeWebMain.AI.ProjectChat;
using RuntimeWebMain.AI.ReleaseRisk;

namespace RuntimeWebMain.AI.ProjectKnowledge;

public sealed partial class ProjectKnowledgeQuestionPlanner
{
    /// <summary>
    /// Filler, counting, listing and grouping words in German and English that
    /// HasCompleteSimpleScope accepts for every entity. Any other word in a generic question must
    /// come from the entity's terms or from the filter, group or search vocabulary, or the plan is
    /// dropped. Adding a word here widens what the generic path answers.
    /// </summary>
    private const string SimpleQuestionWords =
        "wie viele wieviele anzahl gesamtzahl count how many zeige zeigen liste listen welche nenne show list which " +
        "gibt es sind ist sich im projekt des der die das den dem ein eine alle aller allen mir bitte sichtbar " +
        "sichtbare sichtbaren insgesamt gesamt existieren the a an all of in project are is were exist exists " +
        "there please visible total gruppiere gruppieren group grouped gruppierung distribution distributed " +
        "distributionen verteile verteilen verteilt verteilung breakdown aufschlüsselung aufgeschlüsselt " +
        "bezüglich jeweils aufgeteilt nach je pro by each respectively und oder and or bezüglich über hinweg " +
        "across bezüglich usw so on ich meine i mean";

    /// <summary>
    /// Any of these phrases sends a question to the blind-spot plan, which TryCreatePlan tries
    /// before every other planner. Some phrases also feed ResolveBlindSpotSignal, so 'nie
    /// ausgeführt' both opens the plan and narrows it to a single signal.
    /// </summary>
    private static readonly string[] BlindSpotTerms =
    [
        "blinde flecken", "blinder fleck", "blind spots", "blind spot",
        "datenqualitätslücken", "datenqualitaetsluecken", "data quality gaps",
        "stille qualitätsrisiken", "stille qualitaetsrisiken", "silent quality risks",
        "nicht bewertbar", "not assessable", "unzureichende evidenz", "insufficient evidence",
        "lange nicht ausgeführt", "lange nicht ausgefuehrt", "nie ausgeführt", "nie ausgefuehrt",
        "stale tests", "never executed tests", "umgebungsabdeckung", "environment coverage"
    ];

    /// <summary>
    /// This column list goes out with every blind-spot step, whatever filters the question
    /// produces.
    /// </summary>
    private static readonly IReadOnlyList<string> BlindSpotFields =
    [
        "id", "contextId", "contextTitle", "hasExplicitContext", "definitionVersion", "signalId", "signalOrder",
        "title", "statusCode", "status", "priorityCode", "priority", "canAssess", "affectedCount", "totalCount",
        "observedValue", "observedPercent", "thresholdCode", "thresholdValue", "threshold", "dataQualityCode",
        "dataQuality", "limitationCode", "limitation", "nextCheckCode", "nextCheck", "dataAsOfUtc", "driverType",
        "driverId", "driverTitle", "driverDetailCode", "driverDetail", "driverUrl", "displayedDriverCount",
        "driversTruncated", "sourceUrl"
    ];

    /// <summary>
    /// These phrases open the change-intelligence plan. They are also part of
    /// RequiresSpecializedChatStrategy, so change questions count as specialized for routing.
    /// </summary>
    private static readonly string[] ChangeIntelligenceTerms =
    [
        "änderungssatz", "änderungssätze", "aenderungssatz", "aenderungssaetze",
        "änderungsmanifest", "änderungsmanifeste", "aenderungsmanifest", "aenderungsmanifeste",
        "change set", "change manifest", "changed path", "geänderter pfad", "geänderte pfade",
        "geaenderter pfad", "geaenderte pfade", "pfad-zuordnung", "pfadzuordnung", "path mapping",
        "änderungsauswirkung", "aenderungsauswirkung", "change impact"
    ];

    /// <summary>
    /// The three change field lists are used both by Fields in TryCreateChangeIntelligencePlan and
    /// by ExtendedDefaultFields, so editing one affects both paths.
    /// </summary>
    private static readonly IReadOnlyList<string> ChangeManifestFields =
    [
        "id", "title", "sourceSystem", "externalId", "buildReference", "branch", "commitSha", "changedUtc", "statusCode",
        "changedPathCount", "mappedPathCount", "unmappedPathCount", "changedPaths"
    ];

    private static readonly IReadOnlyList<string> ChangeMappingFields =
    [
        "id", "title", "pathPattern", "component", "visibleRequirementCount", "visibleRequirements",
        "visibleTestCaseCount", "visibleTestCases"
    ];

    private static readonly IReadOnlyList<string> ChangeImpactFields =
    [
        "id", "manifestId", "manifestTitle", "testCaseId", "testCaseTitle", "changedUtc", "directMapping",
        "requirementMapping", "components", "changedPathCount", "changedPaths"
    ];

    /// <summary>
    /// Explicit what-if phrasing. Besides opening the counterfactual plan, it makes
    /// TryCreateReleaseRiskPlan decline, so a what-if risk question never falls through to the
    /// plain risk snapshot.
    /// </summary>
    private static readonly string[] CounterfactualTerms =
    [
        "was wäre wenn", "was waere wenn", "was müsste sich ändern", "was muesste sich aendern",
        "was müsste passieren", "was muesste passieren", "welche risiken blieben", "würde sich ändern",
        "wuerde sich aendern", "unter der annahme", "what if", "what would change",
        "what would need to change", "what needs to change", "which risks would remain",
        "under the assumption", "assuming that"
    ];

    private static readonly IReadOnlyList<string> CounterfactualFields =
    [
        "id", "contextId", "contextTitle", "assumptionCode", "assumption", "statusCode", "status", "reasonCode",
        "reason", "targetCount", "signalId", "signalOrder", "title", "beforeLevelCode", "beforeLevel",
        "beforeCanAssess", "beforeAffectedCount", "beforeTotalCount", "beforeObservedValue", "beforeDataQualityCode",
        "beforeDataQuality", "beforeLimitation", "afterLevelCode", "afterLevel", "afterCanAssess", "afterAffectedCount",
        "afterTotalCount", "afterObservedValue", "afterDataQualityCode", "afterDataQuality", "afterLimitation",
        "changeCode", "change", "dataAsOfUtc", "focusRunId", "focusRunTitle", "baselineRunId", "baselineRunTitle",
        "simulationNotice", "sourceUrl"
    ];

    /// <summary>
    /// Fallback entity table for ResolveEntity. The first entry with any matching term wins, so
    /// entities whose phrases contain another entity's term must come first. For example,
    /// 'testfallvariante' contains 'testfall', but test_case_variant is checked before test_case
    /// and resolves to the variant; 'geplanter testfall' likewise resolves to planned_test_case.
    /// ExtractSearchText strips these terms, and HasCompleteSimpleScope accepts their words.
    /// </summary>
    private static readonly IReadOnlyList<EntityTerms> Terms =
    [
        new("test_result", ["testergebnis", "testergebnisse", "testresultat", "testresultate", "ergebnisse der tests",
            "ergebnisse der testläufe", "ergebnisse der testlaeufe", "test result", "test results", "test outcome",
            "test outcomes", "test run result", "test run results", "results of tests"]),
        new("test_case_variant", ["testfallvariante", "testfallvarianten", "test case variant"]),
        new("planned_test_case", ["geplanter testfall", "geplante testfälle", "planned test case"]),
        new("test_case", ["testfall", "testfälle", "testfaelle", "test case", "test cases"]),
        new("test_unit", ["testeinheit", "testeinheiten", "test unit"]),
        new("requirement", ["anforderung", "anforderungen", "requirement"]),
        new("test_run", ["testlauf", "testläufe", "testlaeufe", "test run"]),
        new("test_plan", ["testplan", "testpläne", "testplaene", "test plan"]),
        new("attachment", ["anhang", "anhänge", "anhaenge", "datei", "dateien", "attachment"]),
        new("defect_link", ["fehlerverweis", "fehlerverweise", "defect link", "bug link"])
    ];

    /// <summary>
    /// Count wording in most planners. HasCompleteSimpleScope rejects a generic question that mixes
    /// these with ListTerms, such as 'wie viele ... zeige'.
    /// </summary>
    private static readonly string[] CountTerms =
        ["wie viele", "wieviele", "anzahl", "count", "how many", "gesamtzahl"];

    private static readonly string[] ListTerms =
        ["zeige", "liste", "welche", "nenne", "show", "list"];

    /// <summary>
    /// The space-padded entries (' nach ', ' by ', ' each ', 'group ') only match as separate words
    /// inside the normalized text. Because Normalize leaves no leading or trailing space, 'nach' as
    /// the first word or 'by' as the last word does not match them.
    /// </summary>
    private static readonly string[] DistributionTerms =
    [
        "gruppier", "verteil", "aufschlüssel", "aufschluessel", " nach ", "jeweils", "aufgeteilt",
        "distribution", "breakdown", "group ", " by ", "respectively", " each "
    ];

    /// <summary>
    /// Explicit clustering phrases. TryCreateFailureClusterPlan also accepts looser 'cluster',
    /// 'ursach' or 'cause' wording, so this list mainly covers phrasings without those stems.
    /// </summary>
    private static readonly string[] FailureClusterTerms =
    [
        "fehlercluster", "fehlerschlag cluster", "fehlschläge clustern", "fehlschlaege clustern",
        "fehler gruppieren", "fehlschläge gruppieren", "fehlschlaege gruppieren", "gemeinsame ursache",
        "gemeinsamen ursachen", "ursachenanalyse der tests", "root-cause", "root cause", "failure cluster",
        "failure clustering", "cluster failed", "group failed", "common cause", "failure analysis"
    ];

    private static readonly IReadOnlyList<string> FailureClusterFields =
    [
        "id", "clusterId", "clusterBasisCode", "clusterBasis", "groupingStrengthCode", "groupingStrength",
        "clusterSize", "distinctTestCaseCount", "evidenceSummary", "sharedDefectReferences",
        "testRunId", "testRunTitle", "testRunCompletedUtc", "isLatestFailedRun", "testCaseId", "testCaseTitle",
        "tester", "defectReferences", "attachmentCount", "attachmentExtensions"
    ];

    /// <summary>
    /// Recurrence phrases open the recurrence plan, which runs before the cluster planner, and they
    /// also mark a question as specialized in RequiresSpecializedChatStrategy.
    /// </summary>
    private static readonly string[] FailureRecurrenceTerms =
    [
        "laufübergreifend", "laufuebergreifend", "über mehrere testläufe", "ueber mehrere testlaeufe",
        "mehreren testläufen", "mehreren testlaeufen", "wiederkehrende fehler", "wiederkehrende fehlschläge",
        "wiederkehrende fehlschlaege", "wiederholt fehlgeschlagen", "seit wann tritt", "erstes vorkommen",
        "letztes vorkommen", "cross-run failure", "across test runs", "recurring failure", "repeated failure",
        "first occurrence", "last occurrence"
    ];

    private static readonly IReadOnlyList<string> FailureRecurrenceFields =
    [
        "id", "recurrenceId", "recurrenceBasisCode", "recurrenceBasis", "indicatorStrengthCode", "indicatorStrength",
        "rootCauseStatusCode", "rootCauseStatus", "isRecurring", "occurrenceCount", "distinctRunCount",
        "distinctTestCaseCount", "distinctEnvironmentCount", "firstOccurrenceUtc", "lastOccurrenceUtc",
        "evidenceSummary", "sharedDefectReferences", "affectedRuns", "affectedEnvironments", "affectedBuilds",
        "changeReferences", "hypothesis", "nextCheck", "testRunId", "testRunTitle", "testRunCompletedUtc",
        "testEnvironmentId", "testEnvironmentTitle", "testCaseId", "testCaseTitle", "tester", "defectReferences",
        "memberEvidenceSummary", "memberChangeReferences", "sourceUrl"
    ];

    /// <summary>
    /// Explicit quality-history phrases; TryCreateHistoryPlan still requires a HistoryDomainTerms
    /// word alongside them.
    /// </summary>
    private static readonly string[] HistoryTerms =
    [
        "qualitätsverlauf", "qualitaetsverlauf", "qualitätstrend", "qualitaetstrend", "testhistorie", "testlaufhistorie",
        "testergebnishistorie", "im zeitverlauf", "über die zeit", "ueber die zeit", "zeitliche entwicklung",
        "entwicklung der testergebnisse", "entwicklung der testresultate", "trend der testergebnisse",
        "erfolgsquote entwickelt", "fehlerquote entwickelt", "quality trend", "test history", "test run history",
        "test result history", "over time", "time trend", "historical trend", "success rate trend",
        "failure rate trend", "how has the success rate", "how have test results changed"
    ];

    /// <summary>
    /// These are matched as substrings in combination with HistoryDomainTerms: 'histor' covers
    /// 'historie' and 'historical'. Because the domain list contains 'test', a question like 'wie
    /// ist der trend der tests' qualifies.
    /// </summary>
    private static readonly string[] HistoryTemporalTerms =
    [
        "zeitverlauf", "über zeit", "ueber zeit", "histor", "entwicklung", "trend",
        "verlauf", "over time", "historical", "history", "trend", "evolution"
    ];

    private static readonly string[] HistoryDomainTerms =
        ["test", "qualität", "qualitaet", "erfolg", "fehler", "result", "quality", "success", "failure"];

    private static readonly IReadOnlyList<string> HistoryFields =
    [
        "id", "title", "startedUtc", "completedUtc", "historyUtc", "isFinished", "totalResultCount",
        "successfulCount", "partiallySuccessfulCount", "failedCount", "notTestedCount",
        "successRatePercent", "partialRatePercent", "failureRatePercent", "dataCompletenessPercent"
    ];

    /// <summary>
    /// Release-context wording. The bare singular 'release' is not an entry, only 'releases' and
    /// the 'release kontext' forms, whereas 'sprint' and 'meilenstein' match in the singular. A
    /// plain 'release' question therefore does not reach TryCreateReleaseContextPlan.
    /// </summary>
    private static readonly string[] ReleaseContextTerms =
    [
        "release-kontext", "releasekontext", "release kontext", "releases", "release context",
        "build-kontext", "buildkontext", "build kontext", "builds", "build context", "sprint", "sprints",
        "meilenstein", "meilensteine", "milestone", "milestones", "versionskontext", "version context",
        "projektversion", "project version"
    ];

    private static readonly IReadOnlyList<string> ReleaseContextFields =
    [
        "id", "title", "kindCode", "kind", "statusCode", "status", "startDate", "endDate", "externalReference",
        "visibleTestPlanCount", "visibleTestPlans", "visibleTestRunCount", "visibleTestRuns",
        "visibleRequirementCount", "visibleRequirements", "hasExplicitScope", "dataQualityCode", "dataQuality"
    ];

    /// <summary>
    /// Includes broad words such as 'risiken' and 'risks'. Any hit makes
    /// TryCreateReleaseContextPlan decline in favour of the risk snapshot, and makes the question
    /// specialized for routing.
    /// </summary>
    private static readonly string[] ReleaseRiskTerms =
    [
        "freigaberisiko", "freigaberisiken", "freigabe risiko", "freigabe risiken", "freigabereife",
        "freigabe bereit", "release-risiko", "release-risiken", "release risiko", "release risiken",
        "release risk", "release risks", "release readiness", "release ready", "release dashboard",
        "risiko-dashboard", "risikodashboard", "qualitätsrisiko", "qualitätsrisiken", "qualitaetsrisiko",
        "qualitaetsrisiken", "risiken", "risks", "quality risk", "quality risks", "go/no-go", "go no go",
        "kann ich freigeben", "kann ich das projekt freigeben", "sollen wir freigeben",
        "ist eine freigabe möglich", "can we release", "can i release"
    ];

    private static readonly IReadOnlyList<string> ReleaseRiskFields =
    [
        "id", "contextId", "contextTitle", "contextKindCode", "contextKind", "contextStatusCode", "contextStatus",
        "hasExplicitContext", "signalId", "signalOrder", "title", "levelCode", "level", "canAssess", "affectedCount",
        "totalCount", "observedValue", "observedPercent", "deltaPercentagePoints", "summary", "calculation",
        "threshold", "dataQualityCode", "dataQuality", "limitation", "dataAsOfUtc", "focusRunId", "focusRunTitle",
        "baselineRunId", "baselineRunTitle", "driverType", "driverId", "driverTitle", "driverDetail", "driverUrl",
        "displayedDriverCount", "driversTruncated"
    ];

    /// <summary>
    /// 'such' also covers 'suche' and 'suchen'. The project-wide phrases are included too, so they
    /// count as search wording wherever this list is checked.
    /// </summary>
    private static readonly string[] SearchTerms =
    [
        "suche", "such", "finde", "enthält", "enthaelt", "mit dem text", "search", "find", "wo taucht",
        "wo kommt", "where does", "projektweit", "project-wide", "im gesamten projekt", "überall im projekt",
        "across the project"
    ];

    /// <summary>
    /// These phrases force the project_search_result entity in TryCreatePlan and make
    /// TryCreateReleaseRiskPlan decline.
    /// </summary>
    private static readonly string[] ProjectWideSearchTerms =
    [
        "wo taucht", "wo kommt", "where does", "projektweit", "project-wide", "im gesamten projekt",
        "überall im projekt", "across the project"
    ];

    /// <summary>
    /// Removed from extracted search text only for project_search_result, and accepted as scope
    /// words in Search operations.
    /// </summary>
    private static readonly string[] ProjectSearchNoiseTerms =
    [
        "im projekt", "in project", "im gesamten projekt", "überall im projekt", "across the project",
        "im datenbestand", "in den daten", "nach", "for", "auf"
    ];

    /// <summary>
    /// Exact phrases for the instability variant. The hotspot and rare-execution lists below work
    /// the same way, and each Is*Question predicate also accepts TestCaseDomainTerms combined with
    /// a signal list.
    /// </summary>
    private static readonly string[] TestCaseInstabilityTerms =
    [
        "instabile testfälle", "instabile testfaelle", "wechselhafte testfälle", "wechselhafte testfaelle",
        "abwechselnd erfolgreich und fehlgeschlagen", "wechsel zwischen erfolg und fehlschlag",
        "flaky test cases", "flaky tests", "unstable test cases", "unstable tests",
        "success failure transitions", "pass fail transitions", "alternating pass and fail"
    ];

    private static readonly string[] TestCaseFailureHotspotTerms =
    [
        "häufig fehlschlagende testfälle", "haeufig fehlschlagende testfaelle",
        "häufig fehlgeschlagene testfälle", "haeufig fehlgeschlagene testfaelle",
        "wiederholt fehlgeschlagene testfälle", "wiederholt fehlgeschlagene testfaelle",
        "fehleranfällige testfälle", "fehleranfaellige testfaelle",
        "meisten fehlschläge je testfall", "frequently failing test cases",
        "repeatedly failing test cases", "failure-prone test cases",
        "test cases fail most often", "most failures by test case"
    ];

    private static readonly string[] TestCaseRareExecutionTerms =
    [
        "selten ausgeführte testfälle", "selten ausgefuehrte testfaelle",
        "wenig ausgeführte testfälle", "wenig ausgefuehrte testfaelle",
        "testfälle mit wenigen testläufen", "testfaelle mit wenigen testlaeufen",
        "rarely executed test cases", "least executed test cases", "test cases with few runs"
    ];

    private static readonly string[] TestCaseHistoryTerms =
    [
        "testfallhistorie", "testfall-historie", "historie je testfall",
        "ausführungshistorie je testfall", "ausfuehrungshistorie je testfall",
        "historische testergebnisse je testfall",
        "test case history", "historical test results by test case", "test case performance history"
    ];

    /// <summary>
    /// Paired with test case wording, these make IsTestCaseHistoryQuestion true. Since each
    /// contains 'release', HasUnsupportedTestCaseHistoryScope then declines the question.
    /// </summary>
    private static readonly string[] UnsupportedReleaseComparisonTerms =
    [
        "vorherigen release", "vorherigem release", "letzten release", "anderem release",
        "previous release", "last release", "between releases", "compared with release"
    ];

    /// <summary>
    /// 'testfall' is not a substring of 'testfälle' because of the umlaut, so the plural forms are
    /// listed separately; 'tests' matches any word that contains it.
    /// </summary>
    private static readonly string[] TestCaseDomainTerms =
        ["testfall", "testfälle", "testfaelle", "tests", "test case", "test cases"];

    private static readonly string[] InstabilitySignalTerms =
        ["instabil", "wechselhaft", "flaky", "unstable", "wechsel zwischen", "wechseln zwischen", "transition", "alternating"];

    /// <summary>
    /// Used only together with a domain word and a FailureSignalTerms word, e.g. 'welche tests
    /// schlagen häufig fehl'.
    /// </summary>
    private static readonly string[] FrequencyTerms =
        ["häufig", "haeufig", "wiederholt", "meisten", "frequent", "repeated", "most often", "failure-prone", "fehleranfällig", "fehleranfaellig"];

    /// <summary>
    /// Stem matches: 'fail' covers 'failing', 'failed' and 'failure', and 'schlagen' covers
    /// 'fehlschlagen' and 'schlagen ... fehl'.
    /// </summary>
    private static readonly string[] FailureSignalTerms =
        ["fehlgeschlag", "fehlschlag", "schlagen", "fail", "failure"];

    private static readonly string[] RareSignalTerms =
        ["selten", "wenig ausgeführt", "wenig ausgefuehrt", "few runs", "rarely", "least executed"];

    private static readonly IReadOnlyList<string> TestCaseHistoryFields =
    [
        "id", "title", "observedRunCount", "failedRunCount", "failureRatePercent", "successFailureTransitionCount",
        "hasSuccessFailureTransition", "lastObservedUtc", "latestOutcome", "contributingSourceCount",
        "sourcesTruncated"
    ];

    /// <summary>
    /// Pairs an entity identifier with the lower-case phrases that select it in ResolveEntity.
    /// </summary>
    private sealed record EntityTerms(string Entity, IReadOnlyList<string> Terms);

    /// <summary>
    /// Starts from the release-risk context filters (kind and status renamed to context fields). It
    /// then adds a NotAssessable status filter if asked, and at most one signal filter. Rows come
    /// in ascending signalOrder, up to 200.
    /// </summary>
    private static ProjectKnowledgeQueryPlan? TryCreateBlindSpotPlan(string question)
    {
        if (!ContainsAny(question, BlindSpotTerms))
            return null;

        var filters = ReleaseRiskContextFilters(question).ToList();
        // The filter value is the enum member's name, so the string follows any rename of that
        // member.
        if (ContainsAny(question, ["nicht bewertbar", "not assessable"]))
            filters.Add(new ProjectKnowledgeFilter("statusCode", ProjectKnowledgeFilterOperator.Equals,
                RuntimeWebMain.AI.BlindSpots.ProjectBlindSpotStatus.NotAssessable.ToString()));

        var signal = ResolveBlindSpotSignal(question);
        if (signal is not null)
            filters.Add(new ProjectKnowledgeFilter("signalId", ProjectKnowledgeFilterOperator.Equals, signal));

        return new ProjectKnowledgeQueryPlan(
            "project-knowledge-query/v1",
            [
                new ProjectKnowledgeQueryStep("blind-spot-radar", ProjectKnowledgeOperation.List,
                    "blind_spot_signal", BlindSpotFields, filters, SearchText: null, GroupBy: null,
                    OrderBy: "signalOrder", Descending: false, Limit: 200)
            ]);
    }

    /// <summary>
    /// Checks run in order and return the first hit, so a question naming both 'nie ausgeführt' and
    /// 'umgebungsabdeckung' narrows to stale_test_execution only. The last two signals' phrases are
    /// not in BlindSpotTerms, so they only narrow a plan that another blind-spot phrase has already
    /// opened.
    /// </summary>
    private static string? ResolveBlindSpotSignal(string question)
    {
        if (ContainsAny(question, ["lange nicht", "nie ausgeführt", "nie ausgefuehrt", "stale test", "never executed"]))
            return "stale_test_execution";
        if (ContainsAny(question, ["umgebungsabdeckung", "environment coverage", "environment concentration"]))
            return "environment_concentration";
        if (ContainsAny(question, ["änderung ohne", "aenderung ohne", "changed without", "fresh evidence"]))
            return "changed_without_fresh_evidence";
        if (ContainsAny(question, ["anforderungsabdeckung", "requirement coverage"]))
            return "requirement_coverage_silence";
        return null;
    }

    /// <summary>
    /// question is the normalized text used for all matching; originalQuestion is the raw text,
    /// used only to find quoted search text with its casing.
    /// </summary>
    private static ProjectKnowledgeQueryPlan? TryCreateChangeIntelligencePlan(
        string question, string originalQuestion)
    {
        if (!ContainsAny(question, ChangeIntelligenceTerms)) return null;

        // Mapping wording wins over impact wording, and everything else is a manifest. Example:
        // 'welche testfälle betrifft der änderungssatz' contains 'welche testfälle', so it becomes
        // change_impact.
        string entity = ContainsAny(question, ["pfad-zuordnung", "pfadzuordnung", "path mapping", "zuordnungsregel", "mapping rule"])
            ? "change_mapping"
            : ContainsAny(question, ["auswirkung", "betroffen", "affected", "impact", "welche tests", "welche testfälle"])
                ? "change_impact" : "change_manifest";
        // Grouping exists only for manifests by status and mappings by component; other
        // combinations stay ungrouped.
        string? groupBy = entity == "change_manifest" && ContainsAny(question, ["nach status", "by status"]) ? "statusCode"
            : entity == "change_mapping" && ContainsAny(question, ["nach komponente", "by component"]) ? "component" : null;
        // A group field forces Group; otherwise count wording beats search wording, and the
        // default is List.
        var operation = groupBy is not null ? ProjectKnowledgeOperation.Group
            : ContainsAny(question, CountTerms) ? ProjectKnowledgeOperation.Count
            : ContainsAny(question, SearchTerms) ? ProjectKnowledgeOperation.Search : ProjectKnowledgeOperation.List;
        string? searchText = operation == ProjectKnowledgeOperation.Search
            ? ExtractSearchText(originalQuestion, question, entity) : null;

        // No filters are added. Manifests and impacts are sorted by changedUtc with the newest
        // first, while mappings stay unordered. Count asks for 1 row, everything else for 100.
        return new ProjectKnowledgeQueryPlan(
            "project-knowledge-query/v1",
            [new ProjectKnowledgeQueryStep("change-intelligence", operation, entity, Fields(entity), [], searchText, groupBy,
                entity is "change_manifest" or "change_impact" ? "changedUtc" : null,
                entity is "change_manifest" or "change_impact", operation == ProjectKnowledgeOperation.Count ? 1 : 100)]);
    }

    /// <summary>
    /// Any entity other than mapping or impact gets the manifest fields.
    /// </summary>
    private static IReadOnlyList<string> Fields(string entity) =>
        entity == "change_mapping" ? ChangeMappingFields : entity == "change_impact" ? ChangeImpactFields : ChangeManifestFields;

    /// <summary>
    /// A question qualifies through explicit what-if phrasing, or through 'wenn ' or 'if ' plus a
    /// recognised assumption. It must also mention risk or name an assumption, and without an
    /// assumption it must ask what would need to change. Example: 'was wäre wenn alle
    /// fehlgeschlagenen tests bestehen' hits 'was wäre wenn' and 'fehlgeschlagen', so it gets an
    /// AllFailedResultsSucceed filter.
    /// </summary>
    private static ProjectKnowledgeQueryPlan? TryCreateCounterfactualPlan(string question)
    {
        var assumption = ResolveCounterfactualAssumption(question);
        // && binds tighter than ||, so 'wenn'/'if' wording counts only when an assumption was also
        // found.
        bool counterfactual = ContainsAny(question, CounterfactualTerms)
            || ContainsAny(question, ["wenn ", "if "]) && assumption.HasValue;
        bool riskContext = ContainsAny(question, ReleaseRiskTerms)
            || ContainsAny(question, ["freigabe", "release", "risiko", "risk"]);
        // A what-if question with neither risk wording nor an assumption is not about release
        // risk.
        if (!counterfactual || (!riskContext && !assumption.HasValue)) return null;
        // Without a concrete assumption, only the 'what would need to change' form is planned, and
        // then it runs across all assumptions.
        if (!assumption.HasValue
            && !ContainsAny(question, ["was müsste", "was muesste", "would need", "needs to change"]))
            return null;

        var filters = ReleaseRiskContextFilters(question).ToList();
        if (assumption.HasValue)
            filters.Add(new ProjectKnowledgeFilter("assumptionCode",
                ProjectKnowledgeFilterOperator.Equals, assumption.Value.ToString()));

        return new ProjectKnowledgeQueryPlan(
            "project-knowledge-query/v1",
            [
                new ProjectKnowledgeQueryStep(
                    "release-risk-counterfactual",
                    ProjectKnowledgeOperation.List,
                    "release_risk_counterfactual",
                    CounterfactualFields,
                    filters,
                    SearchText: null,
                    GroupBy: null,
                    OrderBy: "signalOrder",
                    Descending: false,
                    Limit: 200)
            ]);
    }

    /// <summary>
    /// The first match wins, so 'not tested and failed' maps to AllNotTestedResultsSucceed. The
    /// filter carries the enum member's name.
    /// </summary>
    private static ProjectReleaseRiskCounterfactualAssumption? ResolveCounterfactualAssumption(string question)
    {
        if (ContainsAny(question, ["nicht getestet", "ungetestet", "noch offenen test", "not tested", "untested", "not-yet-tested"]))
            return ProjectReleaseRiskCounterfactualAssumption.AllNotTestedResultsSucceed;
        if (ContainsAny(question, ["fehlgeschlagen", "fehlschläge", "fehlschlaege", "failed result", "failed test", "failures"]))
            return ProjectReleaseRiskCounterfactualAssumption.AllFailedResultsSucceed;
        if (ContainsAny(question, ["anforderungsabdeckung", "anforderungen abgedeckt", "abdeckungslücke", "abdeckungsluecke", "requirements covered", "requirement coverage", "coverage gap"]))
            return ProjectReleaseRiskCounterfactualAssumption.AllVisibleRequirementsCovered;
        if (ContainsAny(question, ["änderungspfade zugeordnet", "aenderungspfade zugeordnet", "change paths mapped", "unmapped paths mapped"]))
            return ProjectReleaseRiskCounterfactualAssumption.AllChangedPathsMapped;
        return null;
    }

    /// <summary>
    /// Returns null when no structured query fits. The planners below are tried in a fixed order
    /// and the first non-null plan wins, so moving a block changes which wording takes precedence.
    /// </summary>
    public ProjectKnowledgeQueryPlan? TryCreatePlan(
        string question, IReadOnlyList<ProjectAiChatConversationContextTurn>? previousTurns = null)
    {
        // Normalize maps null to an empty string, so null input ends here.
        var original = Normalize(question);
        if (string.IsNullOrWhiteSpace(original)) return null;
        // Once an earlier turn returned result references, ordinal words ('zweite', '3rd') or
        // follow-up wording point at those results, which a fresh query cannot resolve.
        if (RequiresReferenceResolution(original, previousTurns)) return null;

        // Follow-ups take their entity and scope words from the last turn. For example, 'und davon
        // abgeschlossene' after 'wie viele testläufe gibt es' is planned as 'und davon
        // abgeschlossene wie viele testläufe gibt es'.
        var normalized = AddFollowUpContext(original, previousTurns);
        // This check runs before every planner, so a release- or build-scoped test-case history
        // question is declined even where a release planner would accept it.
        if (HasUnsupportedTestCaseHistoryScope(normalized)) return null;

        var blindSpotPlan = TryCreateBlindSpotPlan(normalized);
        if (blindSpotPlan is not null) return blindSpotPlan;

        // The raw question, or empty for null, goes along only so that quoted search text keeps
        // its casing.
        var changeIntelligencePlan = TryCreateChangeIntelligencePlan(normalized, question ?? string.Empty);
        if (changeIntelligencePlan is not null) return changeIntelligencePlan;

        var counterfactualPlan = TryCreateCounterfactualPlan(normalized);
        if (counterfactualPlan is not null) return counterfactualPlan;

        var releaseContextPlan = TryCreateReleaseContextPlan(normalized, question ?? string.Empty);
        if (releaseContextPlan is not null) return releaseContextPlan;

        var releaseRiskPlan = TryCreateReleaseRiskPlan(normalized);
        if (releaseRiskPlan is not null) return releaseRiskPlan;

        // Overview wording is checked after every release planner, so a question about project
        // metrics and release risk gets the risk plan.
        if (IsProjectOverview(normalized))
            return CreateProjectOverviewPlan();

        var traceabilityPlan = TryCreateTraceabilityPlan(normalized);
        if (traceabilityPlan is not null)
            return traceabilityPlan;

        var historyPlan = TryCreateTestCaseHistoryPlan(normalized);
        if (historyPlan is not null)
            return historyPlan;

        var recurringFailurePlan = TryCreateFailureRecurrencePlan(normalized);
        if (recurringFailurePlan is not null)
            return recurringFailurePlan;

        var failurePlan = TryCreateFailureClusterPlan(normalized);
        if (failurePlan is not null)
            return failurePlan;

        var qualityHistoryPlan = TryCreateHistoryPlan(normalized);
        if (qualityHistoryPlan is not null)
            return qualityHistoryPlan;

        // Project-wide wording forces the cross-entity search. Otherwise an entity is resolved,
        // and plain search wording without an entity also becomes a project search.
        var entity = ContainsAny(normalized, ProjectWideSearchTerms)
            ? "project_search_result"
            : ResolveEntity(normalized);
        if (entity is null && ContainsAny(normalized, SearchTerms))
            entity = "project_search_result";

        if (entity is null) return null;
        // Specialized territory is left to another strategy unless the question is a test-result
        // outcome distribution. Example: 'wie viele testergebnisse sind fehlgeschlagen' contains
        // 'fehlgeschlag' but is a single-outcome count grouped by outcomeMode, so it continues.
        if (RequiresSpecializedChatStrategy(normalized)
            && !IsTestResultDistribution(entity, normalized))
        {
            return null;
        }

        var groupBy = ResolveGroupField(entity, normalized);
        // Group needs a group field plus one of three things: distribution wording, two or more
        // named outcomes, or a count of one outcome. Otherwise the first of count, search or list
        // wording decides, and none at all means no plan. In the 'fehlgeschlagen' example, the
        // group field is outcomeMode and IsSingleOutcomeCount holds, so the plan groups.
        var operation = groupBy is not null
                        && (ContainsAny(normalized, DistributionTerms)
                            || HasEnumeratedOutcomeCategories(entity, normalized)
                            || IsSingleOutcomeCount(entity, normalized))
            ? ProjectKnowledgeOperation.Group
            : ContainsAny(normalized, CountTerms) ? ProjectKnowledgeOperation.Count
            : ContainsAny(normalized, SearchTerms) ? ProjectKnowledgeOperation.Search
            : ContainsAny(normalized, ListTerms) ? ProjectKnowledgeOperation.List
            : (ProjectKnowledgeOperation?)null;
        if (operation is null) return null;

        // Quoted text is looked for in the raw question; the normalized text supplies the
        // fallback.
        string? searchText = operation == ProjectKnowledgeOperation.Search
            ? ExtractSearchText(question ?? string.Empty, normalized, entity)
            : null;
        string? groupedField = operation == ProjectKnowledgeOperation.Group ? groupBy : null;
        // Guards the Group case against a missing field, so GroupBy is never null for a Group
        // step.
        if (operation == ProjectKnowledgeOperation.Group && groupedField is null) return null;
        // Drops the plan when the question contains words the chosen entity, filter, group or
        // search cannot account for. In the example, 'wie', 'viele', 'sind', 'testergebnisse' and
        // 'fehlgeschlagen' are all accepted.
        if (!HasCompleteSimpleScope(normalized, entity, operation.Value, groupedField, searchText))
            return null;

        var step = new ProjectKnowledgeQueryStep(
            Alias: "primary",
            Operation: operation.Value,
            Entity: entity,
            Fields: DefaultFields(entity),
            Filters: CreateFilters(entity, normalized),
            SearchText: searchText,
            GroupBy: groupedField,
            OrderBy: null,
            Descending: false,
            Limit: operation == ProjectKnowledgeOperation.Count ? 1 : 50);

        return new ProjectKnowledgeQueryPlan("project-knowledge-query/v1", [step]);
    }

    /// <summary>
    /// True only for specialized-looking questions that also get a structured plan, are
    /// release-scoped test-case history, or use nothing but the legacy vocabulary. Empty questions
    /// and questions pointing at earlier results give false, as they do in TryCreatePlan.
    /// </summary>
    public bool ShouldUseSpecializedChatStrategy(
        string question,
        IReadOnlyList<ProjectAiChatConversationContextTurn>? previousTurns = null)
    {
        var original = Normalize(question);
        if (string.IsNullOrWhiteSpace(original)) return false;
        if (RequiresReferenceResolution(original, previousTurns)) return false;
        var normalized = AddFollowUpContext(original, previousTurns);
        // TryCreatePlan normalizes and expands the raw question again on its own, so both methods
        // see the same text.
        return RequiresSpecializedChatStrategy(normalized)
            && (TryCreatePlan(question, previousTurns) is not null
                || HasUnsupportedTestCaseHistoryScope(normalized)
                || HasCompleteLegacyScope(normalized));
    }

    /// <summary>
    /// A question is specialized if any of these hold: a what-if, risk, release-context, change or
    /// recurrence term; test-case history wording; any 'fehlgeschlag'; coverage wording; or the
    /// anforder+keine+testf and fehlerverweis+test combinations. Example: 'anforderungen die keine
    /// testfälle haben' matches the combination rule.
    /// </summary>
    private static bool RequiresSpecializedChatStrategy(string question) =>
        ContainsAny(question, CounterfactualTerms)
        || ContainsAny(question, ReleaseRiskTerms)
        || ContainsAny(question, ReleaseContextTerms)
        || ContainsAny(question, ChangeIntelligenceTerms)
        || ContainsAny(question, FailureRecurrenceTerms)
        || IsTestCaseHistoryQuestion(question)
        || question.Contains("fehlgeschlag", StringComparison.Ordinal)
        || question.Contains("ohne testabdeckung", StringComparison.Ordinal)
        || question.Contains("anforderungsabdeckung", StringComparison.Ordinal)
        || (question.Contains("anforder", StringComparison.Ordinal)
            && question.Contains("keine", StringComparison.Ordinal)
            && question.Contains("testf", StringComparison.Ordinal))
        || (question.Contains("fehlerverweis", StringComparison.Ordinal)
            && question.Contains("test", StringComparison.Ordinal));

    /// <summary>
    /// Returns at most one filter, from the first rule that matches.
    /// </summary>
    private static IReadOnlyList<ProjectKnowledgeFilter> CreateFilters(string entity, string question)
    {
        // The 'not completed' checks come first because 'nicht abgeschlossen' contains
        // 'abgeschlossen' and 'not completed' contains 'completed'. The reversed order would turn
        // open runs into finished ones.
        if (entity == "test_run"
            && (question.Contains("nicht abgeschlossen", StringComparison.Ordinal)
                || question.Contains("offene", StringComparison.Ordinal)
                || question.Contains("laufende", StringComparison.Ordinal)
                || question.Contains("not completed", StringComparison.Ordinal)
                || question.Contains("open test run", StringComparison.Ordinal)
                || question.Contains("running test run", StringComparison.Ordinal)))
            return [new ProjectKnowledgeFilter("isFinished", ProjectKnowledgeFilterOperator.Equals, "false")];
        if (entity == "test_run"
            && (question.Contains("abgeschlossen", StringComparison.Ordinal) || question.Contains("fertige", StringComparison.Ordinal)
                                                                             || question.Contains("completed", StringComparison.Ordinal) || question.Contains("finished", StringComparison.Ordinal)))
            return [new ProjectKnowledgeFilter("isFinished", ProjectKnowledgeFilterOperator.Equals, "true")];

        // Test results are filtered through their run's finished flag, using the same wording and
        // order as for test runs.
        if (entity == "test_result"
            && (question.Contains("nicht abgeschlossen", StringComparison.Ordinal)
                || question.Contains("offene", StringComparison.Ordinal)
                || question.Contains("laufende", StringComparison.Ordinal)
                || question.Contains("not completed", StringComparison.Ordinal)
                || question.Contains("open test run", StringComparison.Ordinal)
                || question.Contains("running test run", StringComparison.Ordinal)))
            return [new ProjectKnowledgeFilter("testRunIsFinished", ProjectKnowledgeFilterOperator.Equals, "false")];
        if (entity == "test_result"
            && (question.Contains("abgeschlossen", StringComparison.Ordinal) || question.Contains("fertige", StringComparison.Ordinal)
                                                                             || question.Contains("completed", StringComparison.Ordinal) || question.Contains("finished", StringComparison.Ordinal)))
            return [new ProjectKnowledgeFilter("testRunIsFinished", ProjectKnowledgeFilterOperator.Equals, "true")];

        if (entity == "test_case_variant" && question.Contains("primär", StringComparison.Ordinal))
            return [new ProjectKnowledgeFilter("isPrimary", ProjectKnowledgeFilterOperator.Equals, "true")];

        // Inactive is checked first because 'inaktiv' contains 'aktiv' and 'inactive' contains
        // 'active'.
        if ((entity is "project_user" or "project_user_group")
            && ContainsAny(question, ["inaktiv", "inactive", "deaktiviert", "disabled"]))
            return [new ProjectKnowledgeFilter("isActive", ProjectKnowledgeFilterOperator.Equals, "false")];
        if ((entity is "project_user" or "project_user_group")
            && ContainsAny(question, ["aktiv", "active", "enabled"]))
            return [new ProjectKnowledgeFilter("isActive", ProjectKnowledgeFilterOperator.Equals, "true")];

        return [];
    }

    /// <summary>
    /// The extended mapping is asked first, and only a null from it falls through to the base cases
    /// below. Entities it maps to null, such as requirement_folder, end with no group field.
    /// </summary>
    private static string? ResolveGroupField(string entity, string question)
    {
        var extended = ResolveExtendedGroupField(entity, question);
        if (extended is not null)
            return extended;

        switch (entity)
        {
            case "attachment":
                if (question.Contains("dateiendung", StringComparison.Ordinal) || question.Contains("format", StringComparison.Ordinal))
                    return "extension";
                if (question.Contains("objekttyp", StringComparison.Ordinal) || question.Contains("bereich", StringComparison.Ordinal))
                    return "parentType";
                break;
            // Any 'status' or 'abgeschlossen' in a run question yields the finished flag as group
            // field; the operation becomes Group only with distribution or outcome wording.
            case "test_run":
                if (question.Contains("status", StringComparison.Ordinal) || question.Contains("abgeschlossen", StringComparison.Ordinal))
                    return "isFinished";
                break;
            case "test_result":
                // 'ergebnisname' is checked before 'ergebnis' because it contains it; the raw
                // outcome name is only chosen on explicit request.
                if (question.Contains("ergebnisname", StringComparison.Ordinal)
                    || question.Contains("result name", StringComparison.Ordinal))
                    return "outcome";
                // Broad stems: 'fehl' and 'fail' cover every failure wording, and 'ergebnis' also
                // matches 'testergebnisse'. That makes outcomeMode the usual group field for test
                // results.
                if (question.Contains("ergebnis", StringComparison.Ordinal)
                    || question.Contains("result", StringComparison.Ordinal)
                    || question.Contains("outcome", StringComparison.Ordinal)
                    || question.Contains("status", StringComparison.Ordinal)
                    || question.Contains("erfolg", StringComparison.Ordinal)
                    || question.Contains("misserfolg", StringComparison.Ordinal)
                    || question.Contains("fehl", StringComparison.Ordinal)
                    || question.Contains("success", StringComparison.Ordinal)
                    || question.Contains("fail", StringComparison.Ordinal))
                    return "outcomeMode";
                break;
            case "test_case_variant" when question.Contains("primär", StringComparison.Ordinal):
                return "isPrimary";
        }

        return null;
    }

    /// <summary>
    /// Splits on any whitespace, drops empty pieces, joins with single spaces and lower-cases with
    /// the invariant culture; null or blank input gives an empty string. Example: '  Wie
    /// VIELE\tTestfälle? ' becomes 'wie viele testfälle?'. Punctuation stays attached, which is why
    /// matching works on substrings.
    /// </summary>
    public static string Normalize(string? value) =>
        string.Join(' ', (value ?? string.Empty).Split(default(char[]?), StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            .ToLowerInvariant();

    /// <summary>
    /// Ordinal and case-sensitive, so terms must be lower case like the normalized text. A term
    /// matches anywhere inside a word, e.g. 'test' inside 'testfall'.
    /// </summary>
    private static bool ContainsAny(string value, IEnumerable<string> terms) =>
        terms.Any(term => value.Contains(term, StringComparison.Ordinal));

    /// <summary>
    /// Works in three tiers. Extended test_result_definition and test_result_detail win outright.
    /// Next, result wording plus test wording forces test_result over other extended entities, so
    /// 'wie viele ergebnisse pro testumgebung' is test_result rather than test_environment. Then
    /// any other extended entity applies, and finally the Terms table.
    /// </summary>
    private static string? ResolveEntity(string question)
    {
        var contextual = ResolveExtendedEntity(question);
        if (contextual is "test_result_definition" or "test_result_detail")
            return contextual;

        // Both parts are substring checks, so 'test' inside 'testumgebung' satisfies the second
        // part.
        bool domainEntityAndAction = (question.Contains("testergebnis", StringComparison.Ordinal)
                                      || question.Contains("testresultat", StringComparison.Ordinal)
                                      || question.Contains("ergebnis", StringComparison.Ordinal)
                                      || question.Contains("erfolgreich", StringComparison.Ordinal)
                                      || question.Contains("misserfolg", StringComparison.Ordinal)
                                      || question.Contains("fehlgeschlag", StringComparison.Ordinal)
                                      || question.Contains("test result", StringComparison.Ordinal)
                                      || question.Contains("result", StringComparison.Ordinal)
                                      || question.Contains("outcome", StringComparison.Ordinal)
                                      || question.Contains("successful", StringComparison.Ordinal)
                                      || question.Contains("failed", StringComparison.Ordinal))
                                     && (question.Contains("test", StringComparison.Ordinal)
                                         || question.Contains("prüfung", StringComparison.Ordinal)
                                         || question.Contains("pruefung", StringComparison.Ordinal));
        if (domainEntityAndAction)
            return "test_result";

        if (contextual is not null)
            return contextual;

        return Terms.FirstOrDefault(item => item.Terms.Any(term => question.Contains(term, StringComparison.Ordinal)))?.Entity;
    }

    /// <summary>
    /// Only the last turn's question is appended, after the current text. A non-follow-up, or a
    /// blank earlier question, is returned unchanged.
    /// </summary>
    private static string AddFollowUpContext(
        string normalized,
        IReadOnlyList<ProjectAiChatConversationContextTurn>? previousTurns)
    {
        if (!IsFollowUp(normalized)) return normalized;
        var previous = Normalize(previousTurns?.LastOrDefault()?.Question);
        return string.IsNullOrWhiteSpace(previous) ? normalized : $"{normalized} {previous}";
    }

    /// <summary>
    /// Starts-with checks catch leading connectives. The contains checks carry a leading space, so
    /// they only match after another word.
    /// </summary>
    private static bool IsFollowUp(string question) =>
        question.StartsWith("und ", StringComparison.Ordinal) || question.StartsWith("ich meine", StringComparison.Ordinal)
                                                              || question.StartsWith("dann ", StringComparison.Ordinal)
                                                              || question.Contains(" davon", StringComparison.Ordinal) || question.Contains(" diese", StringComparison.Ordinal)
                                                              || question.Contains(" deren", StringComparison.Ordinal) || question.StartsWith("and ", StringComparison.Ordinal)
                                                              || question.StartsWith("i mean", StringComparison.Ordinal) || question.StartsWith("what about", StringComparison.Ordinal)
                                                              || question.Contains(" those", StringComparison.Ordinal) || question.Contains(" these", StringComparison.Ordinal)
                                                              || question.Contains(" them", StringComparison.Ordinal);

    /// <summary>
    /// The first matching rule wins, so order matters. The planned dependency phrases are checked
    /// before the test case dependency ones because 'geplante testfallabhängigkeit' contains
    /// 'testfallabhängigkeit'.
    /// </summary>
    private static string? ResolveExtendedEntity(string question)
    {
        if (ContainsAny(question, [
                "testumgebungsrichtlinie", "umgebungsrichtlinie", "umgebungspolitik",
                "test environment policy", "environment policy"
            ]))
            return "test_environment_policy";

        // An exact phrase qualifies, or 'vordefiniert'/'predefined' together with an environment
        // word.
        if (ContainsAny(question, [
                "vordefinierte testumgebung", "vordefinierten testumgebungen",
                "testumgebungsvorlage", "testumgebungsvorlagen",
                "predefined test environment", "environment template"
            ])
            || (ContainsAny(question, ["vordefiniert", "predefined"])
                && ContainsAny(question, ["testumgebung", "test environment"])))
            return "predefined_test_environment";

        if (ContainsAny(question, [
                "quick-testergebnis", "quick-testergebnisse", "testergebnisdetail", "testergebnisdetails",
                "detailed quick-test result", "test result detail"
            ]))
            return "test_result_detail";

        if (ContainsAny(question, ["benutzerdefiniert", "projektattribut", "objektattribut", "custom attribute"]))
            return "custom_attribute";

        if (ContainsAny(question, ["quick-test-zeile", "quick-test-zeilen", "quick-zeile", "quick row", "quick-test row"]))
            return "quick_row";

        if (ContainsAny(question, ["reviewverlauf", "reviewhistorie", "reviews", "review history"]))
            return "review";

        if (ContainsAny(question, new[]
            {
                "geplante testfallabhängigkeit", "geplante testfallabhaengigkeit",
                "abhängigkeiten geplanter testfälle", "abhaengigkeiten geplanter testfaelle",
                "planned test case dependency", "planned test case dependencies"
            }))
            return "dependency";
        if (ContainsAny(question, new[]
            {
                "testfallabhängigkeit", "testfallabhaengigkeit", "abhängige testfälle", "test case dependencies"
            }))
            return "test_case_dependency";

        if (ContainsAny(question, new[]
            {
                "änderungsverlauf", "aenderungsverlauf", "änderungshistorie", "aenderungshistorie",
                "change log", "change history", "audit history"
            }))
            return "change_log";

        if (ContainsAny(question, new[]
            {
                "benutzergruppe", "benutzergruppen", "projektgruppe", "projektgruppen",
                "user group", "user groups", "project group", "project groups"
            }))
            return "project_user_group";

        if (ContainsAny(question, new[]
            {
                "projektbenutzer", "projektbenutzerin", "projektbenutzerinnen",
                "benutzer im projekt", "project user", "project users"
            }))
            return "project_user";

        if (ContainsAny(question, new[]
            {
                "projekteinstellung", "projekteinstellungen", "projektkonfiguration",
                "project setting", "project settings", "project configuration"
            }))
            return "project_configuration";

        if (ContainsAny(question, new[]
            {
                "e-mail-vorlage", "e-mail-vorlagen", "email-vorlage", "email-vorlagen",
                "mailvorlage", "mailvorlagen", "email template", "email templates"
            }))
            return "email_template";

        if (ContainsAny(question, new[]
            {
                "objektberechtigung", "objektberechtigungen", "rechtevergabe", "berechtigungsvergabe",
                "object permission", "object permissions", "permission assignment", "permission assignments"
            }))
            return "project_object_permission";

        if (ContainsAny(question, new[]
            {
                "testergebnisdefinition", "ergebnisdefinition", "test result definition", "outcome definition"
            }))
            return "test_result_definition";
        if (ContainsAny(question, new[]
            {
                "geplante testfallvariante", "geplanten testfallvarianten", "planned test case variant"
            }))
            return "planned_test_case_variant";
        if (ContainsAny(question, new[]
            {
                "geplante testeinheit", "geplanten testeinheiten", "planned test unit"
            }))
            return "planned_test_unit";
        if (ContainsAny(question, new[] { "anforderungsdokument", "anforderungsdokumente", "requirement document" }))
            return "requirement_document";
        if (ContainsAny(question, new[] { "anforderungsordner", "anforderungsordnern", "requirement folder" }))
            return "requirement_folder";
        if (ContainsAny(question, new[] { "testcontainer", "test container" }))
            return "test_container";
        // The plain test_environment entity is chosen only without run or result wording.
        // 'testläufe je testumgebung' therefore resolves to test_run through Terms and is grouped
        // by testEnvironmentId.
        if (ContainsAny(question, new[] { "testumgebung", "testumgebungen", "test environment", "test environments" })
            && !ContainsAny(question, new[] { "testlauf", "testläufe", "test run", "test runs", "testergebnis", "test result" }))
            return "test_environment";

        return null;
    }

    /// <summary>
    /// Entities mapped to null explicitly have no grouping. Guards are tried top-down, so for
    /// test_result tester wording beats environment, which beats run title. 'inaktiv' contains
    /// 'aktiv', so project users and groups still group by isActive.
    /// </summary>
    private static string? ResolveExtendedGroupField(string entity, string question) =>
        entity switch
        {
            "requirement_folder" => null,
            "requirement_document" => null,
            "test_container" when ContainsAny(question, ["aktiv", "active"]) => "isActive",
            "test_container" when ContainsAny(question, ["archiv", "archive"]) => "isArchive",
            "test_environment_policy" => null,
            "predefined_test_environment" => null,
            "test_environment" => null,
            "planned_test_unit" => null,
            "planned_test_case_variant" => null,
            "test_result_definition" when ContainsAny(question, ["kategorie", "modus", "category", "mode"]) => "mode",
            "test_result_detail" when ContainsAny(question, ["ergebnis", "outcome", "success", "fail"]) => "outcomeMode",
            "test_result" when ContainsAny(question, ["nach tester", "pro tester", "je tester", "by tester", "by testing user"]) => "tester",
            "test_result" when ContainsAny(question, ["testumgebung", "test environment"]) => "testEnvironmentId",
            "test_result" when ContainsAny(question, ["nach testlauf", "pro testlauf", "je testlauf", "by test run", "each test run"]) => "testRunTitle",
            "test_run" when ContainsAny(question, ["testumgebung", "test environment"]) => "testEnvironmentId",
            "custom_attribute" when ContainsAny(question, ["objekttyp", "bereich", "parent type"]) => "parentType",
            "custom_attribute" when ContainsAny(question, ["feldtyp", "field type"]) => "fieldType",
            "quick_row" when ContainsAny(question, ["bereich", "scope"]) => "scope",
            "review" when ContainsAny(question, ["status", "state"]) => "state",
            "review" when ContainsAny(question, ["prüfer", "pruefer", "reviewer"]) => "reviewer",
            "project_user" when ContainsAny(question, ["aktiv", "active", "status"]) => "isActive",
            "project_user_group" when ContainsAny(question, ["rolle", "role"]) => "role",
            "project_user_group" when ContainsAny(question, ["aktiv", "active", "status"]) => "isActive",
            _ => null
        };

    /// <summary>
    /// Counts the distinct outcome categories named; two or more mean a distribution over outcomes.
    /// The partial phrases are removed before the success check because 'teilweise erfolgreich'
    /// contains 'erfolgreich'. Example: 'erfolgreich und fehlgeschlagen' gives 2, so it is true;
    /// 'teilweise erfolgreich' alone gives only the partial category, so it is false.
    /// </summary>
    private static bool HasEnumeratedOutcomeCategories(string entity, string question)
    {
        if (entity != "test_result") return false;
        var patternFreeOfPartial = question
            .Replace("teilweise erfolgreich", string.Empty, StringComparison.Ordinal)
            .Replace("partially successful", string.Empty, StringComparison.Ordinal)
            .Replace("partial success", string.Empty, StringComparison.Ordinal);
        var categories = new[]
        {
            ContainsAny(patternFreeOfPartial, ["erfolgreich", "erfolg", "successful", "succeeded", "success"]),
            ContainsAny(question, ["fehlgeschlag", "misserfolg", "failed", "failure"]),
            ContainsAny(question, ["teilweise erfolgreich", "partially successful", "partial success"]),
            ContainsAny(question, ["nicht getestet", "ungetestet", "not tested", "untested"])
        };
        return categories.Count(isPresent => isPresent) >= 2;
    }

    /// <summary>
    /// This is what lets a specialized-looking test-result question through the generic path. It
    /// needs distribution wording, several outcomes or a single-outcome count, and the resolved
    /// group field must be outcomeMode.
    /// </summary>
    private static bool IsTestResultDistribution(string entity, string question)
    {
        return entity == "test_result"
               && (ContainsAny(question, DistributionTerms)
                   || HasEnumeratedOutcomeCategories(entity, question)
                   || IsSingleOutcomeCount(entity, question))
               && string.Equals(ResolveGroupField(entity, question), "outcomeMode", StringComparison.Ordinal);
    }

    /// <summary>
    /// 'erfolg' also matches 'erfolgreich' and 'misserfolg', so any success or failure stem
    /// together with count wording qualifies.
    /// </summary>
    private static bool IsSingleOutcomeCount(string entity, string question) =>
        entity == "test_result"
        && ContainsAny(question, CountTerms)
        && ContainsAny(question,
        [
            "erfolgreich", "erfolg", "fehlgeschlag", "misserfolg", "teilweise erfolgreich", "nicht getestet", "ungetestet",
            "successful", "succeeded", "success", "failed", "failure", "partially successful", "partial success",
            "not tested", "untested"
        ]);

    /// <summary>
    /// Projection for entities beyond the base set; null marks an unknown entity, which
    /// DefaultFields then serves with only id and title.
    /// </summary>
    private static IReadOnlyList<string>? ExtendedDefaultFields(string entity) =>
        entity switch
        {
            "requirement_folder" => ["id", "title", "parentFolderId"],
            "requirement_document" => ["id", "title", "folderId"],
            "test_container" => ["id", "title", "isActive", "isArchive", "isPackage"],
            "test_environment_policy" => ["id", "allowOnlyOneActiveTestRunPerTestEnvironment",
                "allowDisablingTestEnvironments", "explicitAssignmentCount",
                "environmentsWithMultipleActiveRuns", "activeRunsInConflictingEnvironments"],
            "predefined_test_environment" => ["id", "name", "description", "orderPosition"],
            "test_environment" => ["id", "title", "testPlanId"],
            "planned_test_unit" => ["id", "title", "testRunId", "testUnitId"],
            "planned_test_case_variant" => ["id", "title", "visualPath", "plannedTestCaseId", "testRunId",
                "testCaseVariantId", "isPrimary", "description", "prerequisites", "testSteps", "expectedResults"],
            "test_result_definition" => ["id", "name", "shortName", "mode", "numericValue", "isSelectable"],
            "test_result_detail" => ["id", "value", "cellValues", "outcome", "outcomeMode", "tester", "durationSeconds"],
            "custom_attribute" => ["id", "name", "value", "fieldType", "category", "parentType", "parentTitle"],
            "quick_row" => ["id", "rowId", "scope", "values", "parentType", "parentTitle"],
            "review" => ["id", "state", "previousState", "comment", "reviewedUtc", "reviewer", "parentTitle"],
            "dependency" => [
                "id", "testRunId", "sourcePlannedTestCaseId",
                "sourceTitle", "dependsOnPlannedTestCaseId", "dependsOnTitle"
            ],
            "test_case_dependency" => [
                "id", "sourceTestCaseId", "sourceTitle", "sourcePath",
                "targetTestCaseId", "targetTitle", "targetPath", "orderPosition"
            ],
            "change_log" => ["id", "changedUtc", "changedBy", "operation", "objectType", "objectId"],
            "project_user" => ["id", "name", "isActive", "lastLoginUtc", "category", "groups"],
            "project_user_group" => ["id", "name", "role", "isActive", "category", "memberCount"],
            "project_configuration" => [
                "id", "userManagementDisabled", "requirementsEnabled", "reviewsEnabled", "testContainersEnabled",
                "testCaseDependenciesEnabled", "testVariantsEnabled", "changeLogEnabled", "testTimerEnabled",
                "attachmentInheritanceEnabled", "filteringDuringTestRunAllowed", "emptyTestResultsAllowed", "dashboardVisible"
            ],
            "email_template" => ["id", "name", "subject", "content"],
            "project_object_permission" => [
                "id", "objectType", "objectId", "objectTitle", "groupId", "groupName", "permission", "entail"
            ],
            "project_search_result" => ["entity", "title", "summary"],
            "release_context" => ReleaseContextFields,
            "change_manifest" => ChangeManifestFields,
            "change_mapping" => ChangeMappingFields,
            "change_impact" => ChangeImpactFields,
            _ => null
        };

    /// <summary>
    /// Base entities are listed here; everything else goes through ExtendedDefaultFields.
    /// </summary>
    private static IReadOnlyList<string> DefaultFields(string entity) =>
        entity switch
        {
            "attachment" => ["id", "name", "extension", "byteLength", "parentType", "parentId", "parentTitle"],
            "test_run" => ["id", "title", "visualPath", "startedUtc", "completedUtc", "isFinished", "durationSeconds"],
            "test_result" => ["id", "outcome", "outcomeMode", "testRunId", "testRunTitle", "testCaseId", "tester", "durationSeconds"],
            "test_case_variant" => ["id", "title", "testCaseId", "isPrimary", "prerequisites", "testSteps", "expectedResults"],
            "test_case" => ["id", "title", "visualPath", "isQuick", "prerequisites", "testSteps", "expectedResults"],
            "planned_test_case" => ["id", "title", "visualPath", "description", "testCaseId"],
            "defect_link" => ["id", "displayId", "state"],
            _ => ExtendedDefaultFields(entity) ?? ["id", "title"]
        };

    /// <summary>
    /// Opens on explicit cluster phrases or on looser analysis wording, and then needs failure or
    /// test wording. An explicit test run number narrows to that run; otherwise only the latest
    /// failed run is clustered. Example: 'fehlercluster im testlauf #42' filters testRunId 42, with
    /// the largest clusters first, up to 40.
    /// </summary>
    private static ProjectKnowledgeQueryPlan? TryCreateFailureClusterPlan(string question)
    {
        bool explicitTerm = ContainsAny(question, FailureClusterTerms);
        // 'ursach' covers 'ursache' and 'ursachen'. Analysis or grouping wording counts only
        // together with a failure stem.
        bool analysisTerm = question.Contains("cluster", StringComparison.Ordinal)
                            || question.Contains("ursach", StringComparison.Ordinal)
                            || question.Contains("cause", StringComparison.Ordinal)
                            || (ContainsAny(
                                    question, ["analysis", "analyse", "gruppier"])
                                && ContainsAny(question, ["fehler", "fehl", "failure", "failed"]));
        if (!explicitTerm && !analysisTerm) return null;
        // 'test' makes this second gate pass for almost any testing question.
        if (!ContainsAny(question, ["fehler", "fehl", "test", "failure", "failed"])) return null;

        IReadOnlyList<ProjectKnowledgeFilter> filters = TryExtractTestRunId(question, out long testRunId)
            ? [
                new ProjectKnowledgeFilter(
                    "testRunId",
                    ProjectKnowledgeFilterOperator.Equals,
                    testRunId.ToString(CultureInfo.InvariantCulture))
            ]
            : [new ProjectKnowledgeFilter("isLatestFailedRun", ProjectKnowledgeFilterOperator.Equals, "true")];

        return new ProjectKnowledgeQueryPlan(
            "project-knowledge-query/v1",
            [
                new ProjectKnowledgeQueryStep(
                    "test-failure-clusters",
                    ProjectKnowledgeOperation.List,
                    "test_failure_cluster",
                    FailureClusterFields,
                    filters,
                    SearchText: null,
                    GroupBy: null,
                    OrderBy: "clusterSize",
                    Descending: true,
                    Limit: 40)
            ]);
    }

    private static bool TryExtractTestRunId(string question, out long testRunId)
    {
        var match = TestRunIdRegex().Match(question);
        if (!match.Success)
        {
            testRunId = 0;
            return false;
        }

        if (!long.TryParse(
                match.Groups[1].Value,
                NumberStyles.None,
                CultureInfo.InvariantCulture,
                out testRunId)
            || testRunId <= 0)
            testRunId = 0;

        return true;
    }

    /// <summary>
    /// Group 1 captures the digits after 'testlauf' or 'test run', with an optional '#' or 'id' in
    /// between. Examples: 'test run id 17' gives '17' and 'testlauf#5' gives '5'.
    /// </summary>
    [GeneratedRegex(@"(?:testlauf|test\s+run)\s*(?:#|id\s*)?([+-]?\d+)\b", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase)]
    private static partial Regex TestRunIdRegex();

    /// <summary>
    /// Limited to recurring groups, newest last occurrence first, up to 40 rows. It runs before the
    /// cluster planner, so recurrence wording wins when both match.
    /// </summary>
    private static ProjectKnowledgeQueryPlan? TryCreateFailureRecurrencePlan(string question)
    {
        if (!ContainsAny(question, FailureRecurrenceTerms)) return null;
        if (!ContainsAny(question, ["fehler", "fehl", "test", "failure", "failed"])) return null;
        IReadOnlyList<ProjectKnowledgeFilter> filters =
            [new ProjectKnowledgeFilter("isRecurring", ProjectKnowledgeFilterOperator.Equals, "true")];
        return new ProjectKnowledgeQueryPlan("project-knowledge-query/v1", [
            new ProjectKnowledgeQueryStep("test-failure-recurrences", ProjectKnowledgeOperation.List,
                "test_failure_recurrence", FailureRecurrenceFields, filters,
                SearchText: null, GroupBy: null, OrderBy: "lastOccurrenceUtc", Descending: true, Limit: 40)
        ]);
    }

    /// <summary>
    /// Explicit history phrases or temporal+domain wording qualify, but a domain word is always
    /// required, so 'im zeitverlauf' alone gives no plan. Rows are sorted by historyUtc with the
    /// oldest first, so the trend reads forward in time.
    /// </summary>
    private static ProjectKnowledgeQueryPlan? TryCreateHistoryPlan(string question)
    {
        bool explicitHistory = ContainsAny(question, HistoryTerms);
        bool temporalDomain = ContainsAny(question, HistoryTemporalTerms)
                              && ContainsAny(question, HistoryDomainTerms);
        if (!explicitHistory && !temporalDomain) return null;
        if (!ContainsAny(question, HistoryDomainTerms)) return null;

        return new ProjectKnowledgeQueryPlan(
            "project-knowledge-query/v1",
            [
                new ProjectKnowledgeQueryStep(
                    "test-run-history",
                    ProjectKnowledgeOperation.List,
                    "test_run_history",
                    HistoryFields,
                    Array.Empty<ProjectKnowledgeFilter>(),
                    SearchText: null,
                    GroupBy: null,
                    OrderBy: "historyUtc",
                    Descending: false,
                    Limit: 40)
            ]);
    }

    /// <summary>
    /// Named overview phrases qualify, as do 'kennzahlen' or 'metrics' together with the word for
    /// project.
    /// </summary>
    private static bool IsProjectOverview(string question) =>
        question.Contains("projektübersicht", StringComparison.Ordinal)
        || question.Contains("projektuebersicht", StringComparison.Ordinal)
        || question.Contains("projekt überblick", StringComparison.Ordinal)
        || question.Contains("project overview", StringComparison.Ordinal)
        || question.Contains("project metrics", StringComparison.Ordinal)
        || (question.Contains("kennzahlen", StringComparison.Ordinal)
            && question.Contains("projekt", StringComparison.Ordinal))
        || (question.Contains("metrics", StringComparison.Ordinal)
            && question.Contains("project", StringComparison.Ordinal));

    /// <summary>
    /// Four independent count steps, each asking only for id and one row.
    /// </summary>
    private static ProjectKnowledgeQueryPlan CreateProjectOverviewPlan() =>
        new("project-knowledge-query/v1", [
            CountStep("test-cases", "test_case"),
            CountStep("requirements", "requirement"),
            CountStep("test-runs", "test_run"),
            CountStep("attachments", "attachment")
        ]);

    private static ProjectKnowledgeQueryStep CountStep(string id, string entity) =>
        new(id, ProjectKnowledgeOperation.Count, entity, ["id"],
            [], SearchText: null, GroupBy: null, OrderBy: null, Descending: false, Limit: 1);

    /// <summary>
    /// All three kinds of wording are needed: requirement, test case, and a missing link. The plan
    /// uses the v2 schema because it carries a NotExists relation constraint on test_case. Example:
    /// 'welche anforderungen haben keine testfälle' lists up to 50 requirements without linked test
    /// cases; with count wording it returns a single count row.
    /// </summary>
    private static ProjectKnowledgeQueryPlan? TryCreateTraceabilityPlan(string question)
    {
        bool requirementTerm = question.Contains("anforder", StringComparison.Ordinal)
                               || question.Contains("requirement", StringComparison.Ordinal);
        bool testCaseTerm = question.Contains("testfall", StringComparison.Ordinal)
                            || question.Contains("testfäll", StringComparison.Ordinal)
                            || question.Contains("testfaell", StringComparison.Ordinal)
                            || question.Contains("test case", StringComparison.Ordinal);
        bool missingLinkTerm = question.Contains("ohne", StringComparison.Ordinal)
                               || question.Contains("keine", StringComparison.Ordinal)
                               || question.Contains("keinen", StringComparison.Ordinal)
                               || question.Contains("not linked", StringComparison.Ordinal)
                               || question.Contains("without", StringComparison.Ordinal)
                               || question.Contains("have no", StringComparison.Ordinal);

        if (!requirementTerm || !testCaseTerm || !missingLinkTerm) return null;

        var operation = ContainsAny(question, CountTerms)
            ? ProjectKnowledgeOperation.Count
            : ProjectKnowledgeOperation.List;
        return new ProjectKnowledgeQueryPlan(
            "project-knowledge-query/v2",
            [
                new ProjectKnowledgeQueryStep(
                    "primary",
                    operation,
                    "requirement",
                    ["id", "title"],
                    [],
                    SearchText: null,
                    GroupBy: null,
                    OrderBy: null,
                    Descending: false,
                    Limit: operation == ProjectKnowledgeOperation.Count ? 1 : 50,
                    [
                        new ProjectKnowledgeRelationConstraint(
                            "test_case",
                            ProjectKnowledgeRelationOperator.NotExists,
                            [])
                    ])
            ]);
    }

    /// <summary>
    /// Declines when any release-risk term is present, so such questions reach the risk snapshot
    /// instead.
    /// </summary>
    private static ProjectKnowledgeQueryPlan? TryCreateReleaseContextPlan(
        string question, string originalQuestion)
    {
        if (!ContainsAny(question, ReleaseContextTerms) || ContainsAny(question, ReleaseRiskTerms))
            return null;

        // Kind wording beats status wording for the group field.
        var groupBy = ContainsAny(question, ["nach art", "nach typ", "by kind", "by type"])
            ? "kind"
            : ContainsAny(question, ["nach status", "by status"]) ? "status" : null;
        var operation = groupBy is not null ? ProjectKnowledgeOperation.Group
            : ContainsAny(question, CountTerms) ? ProjectKnowledgeOperation.Count
            : ContainsAny(question, SearchTerms) ? ProjectKnowledgeOperation.Search
            : ProjectKnowledgeOperation.List;
        string? searchText = operation == ProjectKnowledgeOperation.Search
            ? ExtractSearchText(originalQuestion, question, "release_context")
            : null;
        // Lists are sorted by startDate with the latest first; Count asks for 1 row and everything
        // else for 50.
        var step = new ProjectKnowledgeQueryStep(
            "release-contexts", operation, "release_context", ReleaseContextFields,
            ReleaseContextFilters(question), searchText, groupBy,
            operation == ProjectKnowledgeOperation.List ? "startDate" : null,
            operation == ProjectKnowledgeOperation.List,
            operation == ProjectKnowledgeOperation.Count ? 1 : 50);
        return new ProjectKnowledgeQueryPlan("project-knowledge-query/v1",
            [step]);
    }

    /// <summary>
    /// Builds up to two filters. Kind is the first match among build, sprint, milestone, version
    /// and release, so 'release builds' filters Build; mixed phrases like 'releases und builds'
    /// suppress the kind filter. Status is the first match among archived, frozen, completed,
    /// planned and active. Example: 'aktive sprints' gives kind Sprint and status Active.
    /// </summary>
    private static IReadOnlyList<ProjectKnowledgeFilter> ReleaseContextFilters(string question)
    {
        var filters = new List<ProjectKnowledgeFilter>();
        var kind = ContainsAny(question, ["build", "builds"]) ? "Build"
            : ContainsAny(question, ["sprint", "sprints"]) ? "Sprint"
            : ContainsAny(question, ["meilenstein", "milestone"]) ? "Milestone"
            : ContainsAny(question, ["versionskontext", "version context", "projektversion"]) ? "Version"
            : ContainsAny(question, ["release", "releases"]) ? "Release" : null;
        if (kind is not null && !ContainsAny(question, ["release und build", "release and build",
                "releases und builds", "releases and builds"]))
            filters.Add(new ProjectKnowledgeFilter("kindCode", ProjectKnowledgeFilterOperator.Equals, kind));

        var status = ContainsAny(question, ["archiviert", "archived"]) ? "Archived"
            : ContainsAny(question, ["eingefroren", "frozen"]) ? "Frozen"
            : ContainsAny(question, ["abgeschlossen", "completed"]) ? "Completed"
            : ContainsAny(question, ["geplant", "planned"]) ? "Planned"
            : ContainsAny(question, ["aktiv", "active"]) ? "Active" : null;
        if (status is not null)
            filters.Add(new ProjectKnowledgeFilter("statusCode", ProjectKnowledgeFilterOperator.Equals, status));
        return filters;
    }

    /// <summary>
    /// Declines project-wide searches and what-if questions. It accepts any broad risk term, or
    /// risk or release wording together with project, quality or test wording. Example: 'wie
    /// riskant ist das release für die tests' qualifies through 'release' and 'test'.
    /// </summary>
    private static ProjectKnowledgeQueryPlan? TryCreateReleaseRiskPlan(string question)
    {
        if (ContainsAny(question, ProjectWideSearchTerms)) return null;
        if (ContainsAny(question, CounterfactualTerms)) return null;
        bool broadTerm = ContainsAny(question, ReleaseRiskTerms);
        bool qualityDomain = ContainsAny(question, ["risiko", "risk", "freigabe", "release"])
                             && ContainsAny(question, ["projekt", "project", "qualität", "qualitaet", "quality", "test"]);
        if (!broadTerm && !qualityDomain) return null;

        var filters = ReleaseRiskContextFilters(question);
        return new ProjectKnowledgeQueryPlan(
            "project-knowledge-query/v1",
            [
                new ProjectKnowledgeQueryStep(
                    "release-risk-snapshot",
                    ProjectKnowledgeOperation.List,
                    "release_risk_signal",
                    ReleaseRiskFields,
                    filters,
                    SearchText: null,
                    GroupBy: null,
                    OrderBy: "signalOrder",
                    Descending: false,
                    Limit: 200)
            ]);
    }

    /// <summary>
    /// Drops a Release kind filter unless releases are asked for explicitly, so 'release risks'
    /// gets no kind filter while 'release risks für sprints' keeps Sprint. The surviving filters
    /// are renamed to contextKindCode and contextStatusCode for the risk rows.
    /// </summary>
    private static IReadOnlyList<ProjectKnowledgeFilter> ReleaseRiskContextFilters(string question) =>
        ReleaseContextFilters(question)
            .Where(filter => filter.Field != "kindCode"
                             || filter.Value != "Release"
                             || ContainsAny(question, ["release-kontext", "release context",
                                 "nur release", "only release", "releases"]))
            .Select(filter => filter with
            {
                Field = filter.Field switch
                {
                    "kindCode" => "contextKindCode",
                    "statusCode" => "contextStatusCode",
                    _ => filter.Field
                }
            })
            .ToArray();

    /// <summary>
    /// Quoted text in the raw question wins, with its casing kept. Otherwise search, list and count
    /// words and the entity's own terms are cut out of the normalized text, spaces are collapsed,
    /// and edge punctuation is trimmed. Example: 'finde testfall login' becomes 'login'. If nothing
    /// is left, the whole raw question is used.
    /// </summary>
    private static string ExtractSearchText(
        string original,
        string normalized,
        string entity)
    {
        var quoted = QuotedTextRegex().Match(original);
        if (quoted.Success)
            return quoted.Groups["text"].Value.Trim();

        var result = normalized;
        // Replaced with a space rather than removed, so neighbouring words stay apart until the
        // collapse below.
        foreach (var term in SearchTerms.Concat(ListTerms).Concat(CountTerms))
            result = result.Replace(term, " ", StringComparison.Ordinal);
        foreach (var term in Terms.Where(item => item.Entity == entity).SelectMany(item => item.Terms))
            result = result.Replace(term, " ", StringComparison.Ordinal);
        if (entity == "project_search_result")
            foreach (var term in ProjectSearchNoiseTerms)
                result = result.Replace(term, " ", StringComparison.Ordinal);
        result = string.Join(' ', result.Split(default(char[]?),
            StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
        result = result.Trim(' ', '.', ',', '?', '!', ':', ';');
        return string.IsNullOrWhiteSpace(result) ? original.Trim() : result;
    }

    /// <summary>
    /// Accepts German low and high quotes as well as straight double and single quotes on either
    /// side, and takes the first quoted span.
    /// </summary>
    [GeneratedRegex("[„“\\\"'](?<text>[^„“\\\"']+)[„“\\\"']")]
    private static partial Regex QuotedTextRegex();

    /// <summary>
    /// Rejects questions that mix count and list wording. Every other word must belong to the
    /// simple words, the entity's terms or its entity, filter and group words, or, for Search, the
    /// search vocabulary. Example: 'wie viele testfälle gibt es mit login' fails on 'mit' and
    /// 'login', so the generic path makes no plan.
    /// </summary>
    private static bool HasCompleteSimpleScope(
        string question,
        string entity,
        ProjectKnowledgeOperation operation,
        string? groupBy,
        string? searchText)
    {
        if (ContainsAny(question, CountTerms) && ContainsAny(question, ListTerms))
            return false;

        // The search text may come from the raw question with its casing, so it is normalized
        // before being cut out of the normalized question.
        var residual = string.IsNullOrWhiteSpace(searchText)
            ? question
            : question.Replace(Normalize(searchText), string.Empty, StringComparison.Ordinal);
        var allowed = ScopeWords(SimpleQuestionWords)
            .Concat(Terms.Where(item => item.Entity == entity).SelectMany(item => item.Terms).SelectMany(ScopeWords))
            .Concat(ScopeWords(EntityWords(entity)))
            .Concat(ScopeWords(FilterWords(entity)))
            .Concat(ScopeWords(GroupWords(groupBy)))
            .ToHashSet(StringComparer.Ordinal);
        if (operation == ProjectKnowledgeOperation.Search)
        {
            allowed.UnionWith(SearchTerms.Concat(ProjectSearchNoiseTerms).SelectMany(ScopeWords));
            allowed.UnionWith(ScopeWords("in nach mit for where does occur auf"));
        }

        // ScopeWords splits on anything but letters, digits and underscores, so 'quick-test' is
        // checked as 'quick' and 'test'.
        return ScopeWords(residual).All(allowed.Contains);
    }

    /// <summary>
    /// True only when some earlier turn returned result references and the question uses ordinal or
    /// follow-up wording; without previous turns it is false.
    /// </summary>
    private static bool RequiresReferenceResolution(
        string question,
        IReadOnlyList<ProjectAiChatConversationContextTurn>? previousTurns)
    {
        return previousTurns?.Any(turn => turn.ResultReferences.Count > 0) == true
               && (OrdinalReferenceRegex().IsMatch(question) || IsFollowUp(question));
    }

    /// <summary>
    /// Extends the simple words with run, failure, regression, defect-link and coverage vocabulary.
    /// Only ShouldUseSpecializedChatStrategy uses it, and it is true only when every word of the
    /// question is in this set.
    /// </summary>
    private static bool HasCompleteLegacyScope(string question)
    {
        IEnumerable<string> allowed = ScopeWords(
            "wie viele wieviele anzahl gesamtzahl count how many zeige zeigen liste listen welche nenne show list which " +
            "gibt es sind ist sich im projekt des der die das den dem ein eine alle aller allen mir bitte sichtbar " +
            "sichtbare sichtbaren insgesamt gesamt existieren the a an all of in project are is were exist exists " +
            "there please visible total gruppiere gruppieren group grouped gruppierung distribution distributed " +
            "distributionen verteile verteilen verteilt verteilung breakdown aufschlüsselung aufgeschlüsselt " +
            "bezüglich jeweils aufgeteilt nach je pro by each respectively und oder and or bezüglich über hinweg " +
            "across bezüglich usw so on ich meine i mean was what test tests testlauf testläufe testlaeufe run " +
            "runs letzten letzter letzte latest last fehlgeschlagen fehlgeschlagenen fehlschläge fehlschlaege " +
            "failed failures failure regression neu newly new fehlerverweis fehlerverweise hängen an defect " +
            "defects link links bug bugs ticket tickets issue issues anforderung anforderungen anforderungsabdeckung " +
            "testfall testfälle testfaelle testabdeckung ohne keine keinen mit verknüpft verknuepft requirement " +
            "requirements coverage without linked have has");

        return ScopeWords(question).All(allowed.ToHashSet(StringComparer.Ordinal).Contains);
    }

    /// <summary>
    /// Extra scope words per entity on top of its Terms phrases, mostly plurals and word parts;
    /// unknown entities add none.
    /// </summary>
    private static string EntityWords(string entity) =>
        entity switch
        {
            "test_run" => "runs",
            "test_unit" => "units",
            "requirement" => "requirements",
            "test_plan" => "plans",
            "test_case_variant" => "variants",
            "planned_test_case" => "planned cases",
            "attachment" => "attachments anhängen",
            "defect_link" => "links",
            "test_result" => "tests test testergebnisse testresultate ergebnisse results outcomes testläufe testlaeufe testlauf runs run der tests prüfung pruefung",
            "requirement_folder" => "anforderungsordner anforderungsordnern requirement requirements folder folders",
            "requirement_document" => "anforderungsdokument anforderungsdokumente requirement requirements document documents",
            "test_container" => "testcontainer test container containers",
            "test_environment" => "testumgebung testumgebungen test environment environments",
            "test_environment_policy" => "testumgebungsrichtlinie umgebungsrichtlinie umgebungspolitik test environment policy",
            "predefined_test_environment" => "vordefinierte vordefinierten testumgebung testumgebungen testumgebungsvorlage testumgebungsvorlagen predefined test environment environments template templates",
            "planned_test_unit" => "geplante geplanten testeinheit testeinheiten planned test unit units",
            "planned_test_case_variant" => "geplante geplanten testfallvariante testfallvarianten planned test case variants variant",
            "test_result_definition" => "testergebnisdefinition testergebnisdefinitionen ergebnisdefinition ergebnisdefinitionen test result definition definitions outcome",
            "test_result_detail" => "quick testergebnis testergebnisse testergebnisdetail testergebnisdetails detailed test result results detail details",
            "custom_attribute" => "benutzerdefiniert benutzerdefinierten benutzerdefinierte attribute attribut projektattribut objektattribut custom attribute attributes",
            "quick_row" => "quick test zeile zeilen row rows",
            "review" => "reviewverlauf reviewhistorie review reviews history",
            "test_case_dependency" => "testfallabhängigkeit testfallabhängigkeiten testfallabhaengigkeit abhängige testfälle test case dependencies dependency",
            "dependency" => "abhängigkeiten abhaengigkeiten geplanter geplante testfälle testfaelle testfallabhängigkeit testfallabhaengigkeit planned test case dependency dependencies",
            "change_log" => "änderungsverlauf aenderungsverlauf änderungshistorie aenderungshistorie change log history audit",
            "project_user" => "projektbenutzer projektbenutzerin projektbenutzerinnen benutzer project user users",
            "project_user_group" => "benutzergruppe benutzergruppen projektgruppe projektgruppen user users project group groups",
            "project_configuration" => "projekteinstellung projekteinstellungen projektkonfiguration project setting settings configuration",
            "email_template" => "e mail vorlage vorlagen email mailvorlage mailvorlagen template templates",
            "project_object_permission" => "objektberechtigung objektberechtigungen rechtevergabe berechtigungsvergabe object permission permissions assignment assignments",
            "project_search_result" => "projektweit project wide datenbestand daten gesamten überall",
            _ => string.Empty
        };

    /// <summary>
    /// Scope words that go with the filters CreateFilters can produce for each entity.
    /// </summary>
    private static string FilterWords(string entity) =>
        entity switch
        {
            "test_run" or "test_result" =>
                "nicht abgeschlossen abgeschlossene abgeschlossener abgeschlossenen offene laufende fertige completed finished not open running",
            "test_case_variant" => "primär primäre primären",
            "project_user" or "project_user_group" => "aktiv aktive aktiven inaktiv inaktive inaktiven deaktiviert disabled inactive active enabled",
            _ => string.Empty
        };

    /// <summary>
    /// Only the chosen group field's words are accepted, and non-Group operations pass null, so
    /// they get none of them.
    /// </summary>
    private static string GroupWords(string? field) =>
        field switch
        {
            "outcomeMode" =>
                "ergebnis ergebnisse result results outcome outcomes status erfolg misserfolg fehlschlag erfolgreich fehlgeschlagen success failure successful failed partially teilweise teilweiseerfolgreich not tested nicht getestet",
            "outcome" => "ergebnisname ergebnisnamen result name names",
            "tester" => "tester testing user",
            "testEnvironmentId" => "testumgebung testumgebungen test environment environments",
            "testRunTitle" => "testlauf testläufe test run runs",
            "extension" => "dateiendung dateiendungen format formats extension extensions",
            "parentType" => "objekttyp objekttypen bereich parent type",
            "isFinished" => "status abgeschlossen",
            "isPrimary" => "primär primäre",
            "isActive" => "aktiv active",
            "isArchive" => "archiv archive",
            "mode" => "kategorie modus category mode",
            "role" => "rolle role",
            _ => string.Empty
        };

    private static IEnumerable<string> ScopeWords(string value) =>
        ScopeWordRegex().Matches(value).Select(match => match.Value);

    [GeneratedRegex(@"[\p{L}\p{N}_]+", RegexOptions.CultureInvariant)]
    private static partial Regex ScopeWordRegex();

    /// <summary>
    /// Matches German and English ordinals and numeric forms such as '2nd' as whole words in the
    /// normalized question; RequiresReferenceResolution uses it to spot references to earlier
    /// results.
    /// </summary>
    [GeneratedRegex(@"\b(?:ersten?|erstes|erste|zweiten?|zweites|zweite|dritten?|drittes|dritte|first|second|third|\d+(?:st|nd|rd|th))\b", RegexOptions.CultureInvariant)]
    private static partial Regex OrdinalReferenceRegex();
}
