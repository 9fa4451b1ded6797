using System;
using System.Linq;
using Microsoft.AspNetCore.Http;

namespace SybeNix.WebMvcApplication.Code.Administration;

/// <summary>
/// Prüft, ob ein Seitenaufruf die Einrichtungsseiten erreichen darf.
/// </summary>
public static class ServerAdministrationBootstrapPolicy
{
	/// <summary>
	/// Any of these headers indicates a proxy in front, where the loopback remote address would be
	/// the proxy's rather than the visitor's.
	/// </summary>
	private static readonly string[] ForwardingHeaderNames =
	[
		"Forwarded",
		"X-Forwarded-For",
		"X-Forwarded-Host",
		"X-Forwarded-Proto",
		"X-Real-IP"
	];

	/// <summary>
	/// Erlaubt die Einrichtungsseiten nur vor der ersten Konfiguration oder einer administrativen Server-Anmeldung.
	/// </summary>
	/// <param name="isConfigured">Hinweis beschreibt, ob die Laufzeit bereits konfiguriert ist.</param>
	/// <param name="isAdminSignedIn">Hinweis beschreibt, ob die Person über eine administrative Server-Anmeldung verfügt.</param>
	/// <param name="isDirectLoopback">Hinweis beschreibt, ob der Aufruf über die Loopback-Adresse des Rechners erfolgt.</param>
	/// <param name="canInitializeFromProject">Hinweis beschreibt, ob eine Projektsitzung mit Projektentwurfsrecht vorliegt.</param>
	/// <returns>Wahr, wenn der Seitenzugriff vorrangig administrativ oder zur erstmaligen Einrichtung freigegeben ist.</returns>
	public static bool CanAccessInitialSettings(bool isConfigured, bool isAdminSignedIn,
		bool isDirectLoopback, bool canInitializeFromProject)
	{
		// An administrator may always enter; otherwise only while unconfigured, and then only
		// locally or with project rights. Since && binds tighter than ||, this reads
		// isAdminSignedIn || (!isConfigured && (...)).
		return isAdminSignedIn || !isConfigured && (isDirectLoopback || canInitializeFromProject);
	}

	/// <summary>
	/// Erkennt einen direkten Aufruf ohne vorgeschaltete Proxy-Weiterleitung.
	/// </summary>
	/// <param name="request">HTTP-Anforderung.</param>
	/// <returns>Wahr bei direktem Loopback-Aufruf ohne Weiterleitungsspuren.</returns>
	public static bool IsDirectLoopbackRequest(HttpRequest request)
	{
		ArgumentNullException.ThrowIfNull(request);
		System.Net.IPAddress? remoteAddress = request.HttpContext.Connection.RemoteIpAddress;
		if (remoteAddress == null || !System.Net.IPAddress.IsLoopback(remoteAddress))
		{
			return false;
		}
		// A header counts as present only if its value is not blank, so empty forwarding headers
		// do not block local access.
		return ForwardingHeaderNames.All(headerName =>
			string.IsNullOrWhiteSpace(request.Headers[headerName].ToString()));
	}
}
