using SybeNix.Runtime.Code.BusinessLogic.Administration;

namespace SybeNix.WebMvcApplication.Code.Administration;

/// <summary>
/// Geteilter administrativer Einrichtungszustand der Website für Shell- und Berührungspunktentscheidungen.
/// </summary>
public sealed record ServerAdministrationStatus
{
	public const string EntryPath = "/admin/entry";
	public const string InitialSettingsPath = "/admin/initial-settings";
	public const string AiSetupPath = "/admin/ai/setup";
	public const string SystemHealthPath = "/admin/system-health";

	/// <summary>
	/// Fasst die Betriebs- und Admin-Sitzungsinformationen der Website in einen Anzeigen- und Zugriffssnapshot.
	/// </summary>
	/// <param name="isConfigured">Hinweis beschreibt, ob die Server-Website-Grunddaten bereits gespeichert wurden.</param>
	/// <param name="isAdminSignedIn">Hinweis beschreibt, ob die Server-Website-Anmeldung gültig ist.</param>
	/// <param name="isDirectLoopback">Hinweis beschreibt, ob die Unterseite unmittelbar vom lokalen Rechner aufgerufen wurde.</param>
	/// <param name="projectAccess">Projektrechte des Anmeldenamens während der Projektsitzung.</param>
	/// <param name="isAiProviderConfigured">Hinweis beschreibt, ob der serverseitige KI-Provider eine gültige Konfiguration besitzt.</param>
	/// <returns>Unveränderlicher Shell- und Berechtigungssnapshot der Website-Verwaltung.</returns>
	public static ServerAdministrationStatus Create(bool isConfigured,
		bool isAdminSignedIn, bool isDirectLoopback,
		ServerAdministrationProjectAccess projectAccess, bool isAiProviderConfigured)
	{
		// Passes the admin sign-in too, though the result is then used only while unconfigured.
		bool canInitialize = ServerAdministrationBootstrapPolicy.CanAccessInitialSettings(
			isConfigured, isAdminSignedIn, isDirectLoopback, projectAccess.CanInitialize);
		return new()
		{
			IsConfigured = isConfigured,
			CanShow = isAdminSignedIn || projectAccess.CanShow,
			CanInitialize = !isConfigured && canInitialize,
			CanManage = isConfigured && isAdminSignedIn,
			IsAiProviderSetupRequired = isConfigured && isAdminSignedIn && !isAiProviderConfigured
		};
	}

	public bool IsConfigured { get; init; }
	public bool IsSetupRequired => !IsConfigured;
	public bool CanShow { get; init; }
	public bool CanInitialize { get; init; }
	public bool CanManage { get; init; }
	public bool IsAiProviderSetupRequired { get; init; }
}
