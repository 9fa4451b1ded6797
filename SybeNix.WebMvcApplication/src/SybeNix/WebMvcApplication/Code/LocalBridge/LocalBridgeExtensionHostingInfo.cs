/*
 * Describes how a checked extension package is published. The static Create method derives every
 * endpoint URL and the browser policy texts from the settings and the artifact. The instance then
 * renders the update manifest XML and a German readme from those stored values. Create throws when
 * hosting is disabled or when the public base URL is not a plain absolute HTTPS URL.
 */
using System.Text.Json;
using System.Xml.Linq;
using SybeNix.WebMvcApplication.Code.Services;

namespace SybeNix.WebMvcApplication.Code.LocalBridge;

public sealed record LocalBridgeExtensionHostingInfo(
    LocalBridgeExtensionArtifact Artifact,
    string EndpointBaseUrl,
    string UpdateManifestUrl,
    string CrxUrl,
    string ChecksumsUrl,
    string MetadataUrl,
    string ReadmeUrl,
    string ChromeExtensionSettings,
    string EdgeExtensionSettings,
    string ForceInstallValue)
{
    public string CreateUpdateManifest()
    {
        // The elements use the update-response namespace, producing gupdate with protocol 2.0, one
        // app element for the extension ID and one updatecheck pointing at the package URL with
        // its version.
        var googleUpdateNamespace = (XNamespace)"http://www.google.com/update2/response";
        var document = new XDocument(
            new XDeclaration("1.0", "UTF-8", null),
            new XElement(
                googleUpdateNamespace + "gupdate",
                new XAttribute("protocol", "2.0"),
                new XElement(
                    googleUpdateNamespace + "app",
                    new XAttribute("appid", Artifact.ExtensionId),
                    new XElement(
                        googleUpdateNamespace + "updatecheck",
                        new XAttribute("codebase", CrxUrl),
                        new XAttribute("version", Artifact.Version)))));

        // ToString leaves out the XML declaration, so it is written separately, followed by a
        // newline and the unindented document.
        return document.Declaration + Environment.NewLine + document.ToString(SaveOptions.DisableFormatting);
    }

    public string CreateGermanReadme()
    {
        // Interpolates the stored URLs, policy JSON and force-install value; the indentation up to
        // the closing quotes is removed from every line of the raw string.
        return $"""
            # SybeNix Local Bridge: Browser-Erweiterung dieser Web-Instanz

            - Version: `{Artifact.Version}`
            - Extension-ID: `{Artifact.ExtensionId}`
            - Native-Messaging-Host: `{LocalBridgeExtensionArtifactReader.KnownNativeHostName}`
            - Erlaubte Extension-Origin: `chrome-extension://{Artifact.ExtensionId}/`
            - SHA-256: `{Artifact.CrxSha256}`

            ## Endpunkte

            - Update-Manifest: `{UpdateManifestUrl}`
            - Signierte CRX: `{CrxUrl}`
            - Prüfsumme: `{ChecksumsUrl}`

            Alle Endpunkte sind für die Browser-Aktualisierung ohne interaktive Anmeldung erreichbar. Die CRX ist von Northwind Labs signiert und darf nicht neu gepackt oder neu signiert werden.

            ## Empfohlene ExtensionSettings-Richtlinie

            Google Chrome:

            ```json
            {ChromeExtensionSettings}
            ```

            Microsoft Edge:

            ```json
            {EdgeExtensionSettings}
            ```

            Alternativ lautet der Wert für `ExtensionInstallForcelist` in beiden Browsern:

            ```text
            {ForceInstallValue}
            ```

            Der Windows Native Host muss zusätzlich mit `sybenix-local-bridge.msi` oder `sybenix-local-bridge-setup.exe` installiert werden. GARRAVIO setzt keine Browserrichtlinien; Verteilung und Pilotierung bleiben Aufgabe der Kunden-IT.
            """;
    }

    public static LocalBridgeExtensionHostingInfo Create(
        LocalBridgeExtensionSettings settings,
        LocalBridgeExtensionArtifact artifact)
    {
        if (!settings.Enabled)
        {
            throw new InvalidOperationException("Local Bridge extension hosting is disabled.");
        }

        // Trailing slashes are stripped first so that the appended path joins with exactly one
        // slash; for example, a base ending in /app/ gives /app/local-bridge/extension.
        var endpointBaseUrl = NormalizePublicBaseUrl(settings.PublicBaseUrl)
            + "/local-bridge/extension";
        var updateManifestUrl = $"{endpointBaseUrl}/updates.xml";
        var crxUrl = $"{endpointBaseUrl}/{artifact.CrxFileName}";
        // Each install-list entry has the form extension ID, a semicolon, then the manifest URL.
        var forceInstallValue = $"{artifact.ExtensionId};{updateManifestUrl}";
        // Builds one policy object keyed by the extension ID and serializes it indented; the same
        // text is passed for both the Chrome and the Edge settings.
        var policyJson = JsonSerializer.Serialize(
            new Dictionary<string, object?>
            {
                [artifact.ExtensionId] = new
                {
                    installation_mode = "force_installed",
                    update_url = updateManifestUrl,
                    toolbar_pin = true,
                },
            },
            new JsonSerializerOptions
            {
                WriteIndented = true,
            });

        return new LocalBridgeExtensionHostingInfo(
            artifact,
            endpointBaseUrl,
            updateManifestUrl,
            crxUrl,
            $"{endpointBaseUrl}/SHA256SUMS.txt",
            $"{endpointBaseUrl}/extension-metadata.json",
            $"{endpointBaseUrl}/README-DE.md",
            policyJson,
            policyJson,
            forceInstallValue);
    }

    private static string NormalizePublicBaseUrl(string value)
    {
        var normalized = (value?.Trim() ?? string.Empty).TrimEnd('/');
        // Rejects input that does not parse as absolute, any non-HTTPS scheme, an empty host, and
        // URLs with user info, a query or a fragment; a null setting becomes empty and fails here
        // too.
        if (!Uri.TryCreate(normalized, UriKind.Absolute, out var uri)
            || !uri.Scheme.Equals(Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase)
            || string.IsNullOrWhiteSpace(uri.Host)
            || !string.IsNullOrEmpty(uri.UserInfo)
            || !string.IsNullOrEmpty(uri.Query)
            || !string.IsNullOrEmpty(uri.Fragment))
        {
            throw new InvalidOperationException(
                "AppSettings:LocalBridgeExtension:PublicBaseUrl must be an absolute HTTPS URL.");
        }

        return normalized;
    }
}
