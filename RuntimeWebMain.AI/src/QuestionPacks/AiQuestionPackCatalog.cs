/*
 * Holds a fixed, in-code catalog of five bilingual question packs, each a short ordered list of
 * natural-language questions with row caps, aimed at particular audiences. The catalog is
 * read-only: the list is built once in a static field and handed out through All or looked up by
 * id through Find. Each step's question text is later passed to the project-knowledge planner by
 * AiQuestionPackPlanBuilder, so editing the wording can change the plan produced or make planning
 * fail. All packs are stamped with the same version string by Pack.
 */
using System.Linq;

namespace RuntimeWebMain.AI.QuestionPacks;

public sealed class AiQuestionPackCatalog
{
    /// <summary>
    /// Step ids repeat across packs, such as open-runs, result-status and traceability, but are
    /// unique within each pack. The pack's total row budget is the sum of its steps, for example 50
    /// + 50 + 50 = 150 for my-test-morning, and 4 + 50 + 50 = 104 for audit-evidence.
    /// </summary>
    private static readonly IReadOnlyList<AiQuestionPackDefinition> Definitions =
    [
        Pack(
            "my-test-morning",
            "bi-sunrise",
            T("Mein Testmorgen", "My testing morning"),
            T("Ein schneller Start mit offenen Läufen, Ergebnislage und aktuellen Fehlermustern.", "A quick start with open runs, result status, and current failure patterns."),
            [AiQuestionPackAudience.Tester, AiQuestionPackAudience.TestManager],
            Step("open-runs", T("Offene Testläufe", "Open test runs"), T("Zeige offene Testläufe", "Show open test runs"), true, 50),
            Step("result-status", T("Ergebnislage", "Result status"), T("Zeige die Testergebnisse nach Ergebnis", "Show test results by outcome"), true, 50),
            Step("failure-patterns", T("Aktuelle Fehlermuster", "Current failure patterns"), T("Zeige Fehlercluster der Tests", "Show test failure clusters"), false, 50)),
        Pack(
            "release-board-five-minutes",
            "bi-speedometer2",
            T("Release-Board in fünf Minuten", "Release board in five minutes"),
            T("Release-Risiken, stille Datenlücken und fehlende Anforderungsabdeckung auf einen Blick.", "Release risks, silent data gaps, and missing requirement coverage at a glance."),
            [AiQuestionPackAudience.TestManager, AiQuestionPackAudience.ProjectManagement],
            Step("release-risk", T("Release-Risiken", "Release risks"), T("Zeige das Release-Risiko-Dashboard", "Show the release risk dashboard"), true, 50),
            Step("blind-spots", T("Blinde Flecken", "Blind spots"), T("Zeige blinde Flecken und Datenqualitätslücken", "Show blind spots and data quality gaps"), true, 50),
            Step("traceability", T("Fehlende Abdeckung", "Missing coverage"), T("Zeige Anforderungen ohne Testfälle", "Show requirements without test cases"), false, 50)),
        Pack(
            "handover",
            "bi-arrow-left-right",
            T("Übergabe", "Handover"),
            T("Offene Arbeit, Fehlerschwerpunkte und aktueller Ergebnisstand für die nächste Person oder Schicht.", "Open work, failure hotspots, and current result status for the next person or shift."),
            [
                AiQuestionPackAudience.Tester,
                AiQuestionPackAudience.TestManager,
                AiQuestionPackAudience.RequirementManager,
                AiQuestionPackAudience.ProjectManagement
            ],
            Step("open-runs", T("Noch offene Arbeit", "Work still open"), T("Liste offene Testläufe", "List open test runs"), true, 50),
            Step("failure-patterns", T("Fehlerschwerpunkte", "Failure hotspots"), T("Zeige Fehlercluster der Tests", "Show test failure clusters"), false, 50),
            Step("result-status", T("Ergebnislage", "Result status"), T("Zeige die Testergebnisse nach Ergebnis", "Show test results by outcome"), false, 50)),
        Pack(
            "audit-evidence",
            "bi-journal-check",
            T("Audit-Nachweis", "Audit evidence"),
            T("Prüfbarer Snapshot zu Projektumfang, abgeschlossenen Läufen und Traceability-Lücken.", "Verifiable snapshot of project scope, completed runs, and traceability gaps."),
            [AiQuestionPackAudience.RequirementManager, AiQuestionPackAudience.ProjectManagement, AiQuestionPackAudience.Administration],
            Step("project-scope", T("Projektumfang", "Project scope"), T("Zeige die Projektübersicht mit Kennzahlen", "Show the project overview with metrics"), true, 4),
            Step("completed-runs", T("Abgeschlossene Testläufe", "Completed test runs"), T("Zeige abgeschlossene Testläufe", "Show completed test runs"), true, 50),
            Step("traceability", T("Traceability-Lücken", "Traceability gaps"), T("Zeige Anforderungen ohne Testfälle", "Show requirements without test cases"), true, 50)),
        Pack(
            "changed-since-yesterday",
            "bi-clock-history",
            T("Seit gestern geändert", "Changed since yesterday"),
            T("Importierte Änderungen der letzten 24 Stunden und ihre sichtbaren Testauswirkungen.", "Imported changes from the last 24 hours and their visible test impact."),
            [AiQuestionPackAudience.ProjectManagement, AiQuestionPackAudience.Administration],
            RecentChangesStep(),
            Step("change-impact", T("Betroffene Tests", "Affected tests"), T("Zeige die Änderungsauswirkungen und betroffenen Tests", "Show change impact and affected tests"), false, 100, "changedUtc", 24)
        )
    ];

    /// <summary>
    /// Returns the shared static list, so every catalog instance exposes the same definitions.
    /// </summary>
    public IReadOnlyList<AiQuestionPackDefinition> All => Definitions;

    /// <summary>
    /// The id is trimmed and compared case-insensitively, so " Handover " finds the handover pack.
    /// A null, empty or unknown id yields null. If two packs shared an id, the first in list order
    /// would win.
    /// </summary>
    public AiQuestionPackDefinition? Find(string? id) =>
        Definitions.FirstOrDefault(definition => string.Equals(definition.Id, id?.Trim(), StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// Stamps every pack with the fixed version "ai-question-pack/v1". The params steps keep their
    /// written order.
    /// </summary>
    private static AiQuestionPackDefinition Pack(
        string id,
        string icon,
        AiQuestionPackText title,
        AiQuestionPackText description,
        IReadOnlyList<AiQuestionPackAudience> audiences,
        params AiQuestionPackStepDefinition[] steps) =>
        new(id, "ai-question-pack/v1", icon, title, description, audiences, steps);

    /// <summary>
    /// The last two arguments either both appear or both stay absent in this catalog. Only together
    /// do they make the plan builder add a date filter of the form "field &gt;= now minus hours".
    /// </summary>
    private static AiQuestionPackStepDefinition Step(
        string id,
        AiQuestionPackText title,
        AiQuestionPackText question,
        bool required,
        int maximumRows,
        string? relativeDateField = null,
        int? relativeHours = null) =>
        new(id, title, question, required, maximumRows, relativeDateField, relativeHours);

    /// <summary>
    /// The 24-hour window on changedUtc matches the change-impact step in the same pack. Both steps
    /// are capped at 100 rows, giving that pack a 200-row budget.
    /// </summary>
    private static AiQuestionPackStepDefinition RecentChangesStep() =>
        Step(
            "recent-changes",
            T("Änderungen der letzten 24 Stunden", "Changes from the last 24 hours"),
            T("Zeige Änderungsmanifeste und geänderte Pfade", "Show change manifests and changed paths"),
            false,
            100,
            "changedUtc",
            24);

    /// <summary>
    /// The argument order is German first, then English, matching AiQuestionPackText's constructor.
    /// </summary>
    private static AiQuestionPackText T(string german, string english) => new(german, english);
}
