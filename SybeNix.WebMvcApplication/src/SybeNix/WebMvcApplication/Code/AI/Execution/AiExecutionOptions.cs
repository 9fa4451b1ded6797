using System;

namespace SybeNix.WebMvcApplication.Code.AI.Execution
{
  /// <summary>
  /// Konfiguriert Lebensdauer, Kapazität, Wiederholung und Aufräumrhythmus auditierbarer KI-Ausführungen.
  /// </summary>
  public sealed class AiExecutionOptions
  {
    /// <summary>
    /// Entzieht abgelaufenen Konversationen und ihren verbrauchten Prompts dauerhaft Abrufbarkeit.
    /// </summary>
    public TimeSpan ExecutionLifetime { get; init; } = TimeSpan.FromHours(1);

    /// <summary>
    /// Löscht abgeschlossene Prompts und Nebendaten ebenfalls nicht unbegrenzt aufbewahrt.
    /// </summary>
    public TimeSpan PayloadRetention { get; init; } = TimeSpan.FromHours(1);

    /// <summary>
    /// Stellt einem abgestürzten Bearbeiter Zeit bereit, bevor ein anderer Bearbeiter übernimmt.
    /// </summary>
    public TimeSpan LeaseDuration { get; init; } = TimeSpan.FromMinutes(2);

    /// <summary>
    /// Verlängert sichere, lange Providerantworten rechtzeitig vor dem Leaseablauf.
    /// </summary>
    public TimeSpan LeaseRenewalInterval { get; init; } = TimeSpan.FromSeconds(20);

    /// <summary>
    /// Vermeidet enge Schleifen, wenn Datenbankwarteschlange und Worker parallel betrieben werden.
    /// </summary>
    public TimeSpan QueuePollInterval { get; init; } = TimeSpan.FromMilliseconds(500);

    /// <summary>
    /// Legt den Rhythmus fest, in dem abgelaufene Ausführungen aufgeräumt werden.
    /// </summary>
    public TimeSpan CleanupInterval { get; init; } = TimeSpan.FromMinutes(5);

    /// <summary>
    /// Gewährt während einer sicheren Aussetzung noch laufenden verteilten Leases eine Anlaufzeit.
    /// </summary>
    public TimeSpan DisableGracePeriod { get; init; } = TimeSpan.FromSeconds(30);

    /// <summary>
    /// Begrenzt KI-Netzwerkaufrufe im jeweiligen Anwendungsprozess.
    /// </summary>
    public int MaximumConcurrentExecutions { get; init; } = 4;

    /// <summary>
    /// Vermeidet ungewollte Laständerungen teurer oder geratenfähiger Profile.
    /// </summary>
    public int MaximumConcurrentExecutionsPerProfile { get; init; } = 2;

    /// <summary>
    /// Legt eine faire Kapazitätsgrenze pro Projekt fest.
    /// </summary>
    public int MaximumConcurrentExecutionsPerProject { get; init; } = 2;

    /// <summary>
    /// Verhindert, dass einzelne Nutzer Worker oder Providergrenzen dominieren.
    /// </summary>
    public int MaximumConcurrentExecutionsPerUser { get; init; } = 1;

    /// <summary>
    /// The monthly demo budget of one account in USD and the running average cost of a demo
    /// request, handed to the account's budget scope.
    /// </summary>
    public decimal DemoMonthlyLimitUsd { get; init; }

    public decimal DemoRunningAverageCostUsd { get; init; }
  }
}
