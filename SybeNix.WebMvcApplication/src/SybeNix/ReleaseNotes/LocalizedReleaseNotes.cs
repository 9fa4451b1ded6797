/*
 * Translates English release-note markdown into the current UI language using JSON catalogs
 * embedded in the assembly. Languages are picked by two-letter ISO language name. Each Translation
 * loads its catalog lazily on first use and derives from it a set of the translated texts.
 * Markdown changes a document only when every line has a recognized shape, replacing bullet notes
 * and the preview header and leaving date headers as they are. Text translates single strings, and
 * LanguageOverride reports "en" for any displayed string that is not one of the current language's
 * translations.
 */
using System.Reflection;
using System.Globalization;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace SybeNix.ReleaseNotes;

internal static class LocalizedReleaseNotes
{
    private sealed class Translation
    {
        internal Translation(string culture, string preview, string released)
        {
            Preview = preview;
            Released = released;
            // The culture name passed here picks the resource files, so "pt" loads the pt-BR
            // catalog and "zh" loads the zh-Hans catalog.
            Notes = new Lazy<Dictionary<string, string>>(() => Read(culture));
            // Holds every translated value, so LanguageOverride can tell whether a shown string is
            // already a translation.
            Displayed = new Lazy<HashSet<string>>(() =>
                new HashSet<string>(Notes.Value.Values, StringComparer.Ordinal));
        }

        internal string Preview { get; }
        internal string Released { get; }
        internal Lazy<Dictionary<string, string>> Notes { get; }
        internal Lazy<HashSet<string>> Displayed { get; }
    }

    private static readonly Dictionary<string, Translation> Catalogs = new(StringComparer.Ordinal)
    {
        ["es"] = new("es", "Vista previa de la próxima versión (aún sin publicar)", "Se publicó la versión {0}."),
        ["ja"] = new("ja", "次期バージョンのプレビュー（未リリース）", "バージョン {0} をリリースしました。"),
        ["fr"] = new("fr", "Aperçu de la prochaine version (non publiée)", "La version {0} a été publiée."),
        ["it"] = new("it", "Anteprima della prossima versione (non ancora pubblicata)", "È stata pubblicata la versione {0}."),
        ["pl"] = new("pl", "Zapowiedź następnej wersji (jeszcze nieopublikowanej)", "Wydano wersję {0}."),
        ["pt"] = new("pt-BR", "Prévia da próxima versão (ainda não publicada)", "A versão {0} foi lançada."),
        ["zh"] = new("zh-Hans", "下一版本预览（尚未发布）", "已发布版本 {0}。")
    };

    /// <summary>
    /// Null when the UI language has no catalog, for example "en" or "de", which turns the members
    /// below into pass-throughs.
    /// </summary>
    private static Translation? Current =>
        Catalogs.GetValueOrDefault(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);

    internal static bool IsTranslatedCulture => Current is not null;

    /// <summary>
    /// Falls back to the original text when there is no catalog or no entry for it.
    /// </summary>
    internal static string Text(string original) =>
        Current?.Notes.Value.GetValueOrDefault(original) ?? original;

    /// <summary>
    /// With no catalog the comparison is false, so the result is "en", the same as for an
    /// untranslated string.
    /// </summary>
    internal static string? LanguageOverride(string displayed) =>
        Current?.Displayed.Value.Contains(displayed) == true ? null : "en";

    private static Dictionary<string, string> Read(string language)
    {
        var assembly = typeof(LocalizedReleaseNotes).Assembly;
        Dictionary<string, string> ReadResource(string name)
        {
            using var stream = assembly.GetManifestResourceStream(name)
                ?? throw new InvalidDataException($"Missing release note resource {name}.");
            return JsonSerializer.Deserialize<Dictionary<string, string>>(stream)
                ?? throw new InvalidDataException($"Empty release note resource {name}.");
        }

        // The public catalog is required, and a missing resource or a JSON null throws
        // InvalidDataException.
        var catalog = ReadResource("SybeNix.ReleaseNotes.public." + language + ".json");
        var administrative = "SybeNix.ReleaseNotes.admin." + language + ".json";
        // The admin catalog is optional, and Add throws if it repeats a key already in the public
        // catalog.
        if (assembly.GetManifestResourceInfo(administrative) is not null)
            foreach (var entry in ReadResource(administrative))
                catalog.Add(entry.Key, entry.Value);
        return catalog;
    }

    internal static string Markdown(string source)
    {
        var translation = Current;
        // A cheap first check: the first line, after an optional BOM, must be a date header such
        // as "* 01.02.2025:" or the preview header.
        if (translation is null || !Regex.IsMatch(source,
                @"\A(?:\uFEFF)?(?:\* \d{2}\.\d{2}\.\d{4}:|\* Preview of the next version \(not yet released\):)\r?$",
                RegexOptions.Multiline))
            return source;

        using var reader = new StringReader(source.TrimStart('\uFEFF'));
        string? line;
        // Any line that is not blank, an indented "    - " bullet or a header makes the whole
        // source come back untouched.
        while ((line = reader.ReadLine()) is not null)
        {
            if (line.Length == 0 ||
                line.StartsWith("    - ", StringComparison.Ordinal) ||
                Regex.IsMatch(line, @"^\* \d{2}\.\d{2}\.\d{4}:$") ||
                line == "* Preview of the next version (not yet released):")
                continue;
            return source;
        }

        var notes = translation.Notes.Value;
        // The first alternative matches bullets, with an optional [Win] or [Web] tag kept in the
        // prefix. The second matches the preview header at a line start, and the lookbehind leaves
        // a leading BOM in place.
        return Regex.Replace(source,
            @"^(?<prefix>    - (?:\[(?:Win|Web)\] )?)(?<note>[^\r\n]+)|(?<=^\uFEFF?)\* Preview of the next version \(not yet released\):(?=\r?$)",
            match =>
            {
                // Only the preview-header alternative leaves the prefix group unmatched.
                if (!match.Groups["prefix"].Success)
                    return "* " + translation.Preview + ":";

                var note = match.Groups["note"].Value;
                // "Released version 2.3.1." becomes, for es, "Se publicó la versión 2.3.1.". Two
                // to four numeric parts are accepted.
                var version = Regex.Match(note, @"^Released version (\d+(?:\.\d+){1,3})\.$");
                if (version.Success)
                    return match.Groups["prefix"].Value +
                        string.Format(CultureInfo.InvariantCulture, translation.Released,
                            version.Groups[1].Value);
                // Undoes markdown escapes to form the lookup key, so "Fix \_x" looks up "Fix _x".
                var key = Regex.Replace(note, @"\\([\\*_\[\]`])", "$1");
                // Re-escaping the key must give back the note exactly, so a note with unescaped
                // special characters such as a bare "*" stays in English.
                if (!notes.TryGetValue(key, out var localized) || Escape(key) != note)
                    return match.Value;

                // HTML-encodes the translation before escaping markdown characters.
                localized = localized.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
                return match.Groups["prefix"].Value + Escape(localized);
            }, RegexOptions.Multiline);
    }

    /// <summary>
    /// Puts a backslash before each backslash, asterisk, underscore, square bracket and backtick.
    /// </summary>
    private static string Escape(string text) =>
        Regex.Replace(text, @"[\\*_\[\]`]", @"\$0");
}
