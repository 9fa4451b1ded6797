/*
 * Loads a release history and a build identity from embedded JSON resources on first use and
 * validates every history entry strictly in Parse. CreatePage turns a query into a paged view. It
 * normalizes the query, drops entries newer than the running build, localizes their text and
 * reorders the numbered entries by version. It then cuts at the "since" baseline and applies the
 * status, category, component and word filters before paging. SelectForExport collects every page,
 * and CreateRuntimePage wraps CreatePage so unreadable resources give a placeholder identity or an
 * empty page instead of an artifact exception.
 */
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using SybeNix.ReleaseNotes;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Code.ReleaseHistory;

public static partial class ReleaseHistoryCatalog {
  public const string CatalogResource = "SybeNix.ReleaseHistory.json";
  public const string BuildResource = "SybeNix.ReleaseBuild.json";

  public static readonly string[] Categories = ["new", "improved", "fixed", "operations"];
  public static readonly string[] Components = ["web", "windows", "all"];

  /// <summary>
  /// Disallowing unmapped members turns any unknown JSON property into a JsonException, which
  /// IsArtifactError counts as an artifact error.
  /// </summary>
  internal static readonly JsonSerializerOptions JsonOptions = new() {
    PropertyNamingPolicy = JsonNamingPolicy.CamelCase, UnmappedMemberHandling = JsonUnmappedMemberHandling.Disallow, WriteIndented = true
  };

  /// <summary>
  /// The catalog is parsed once per process; with Lazy's default mode a factory exception is cached
  /// and rethrown on every later access.
  /// </summary>
  private static readonly Lazy<ReleaseHistoryDocument> Bundled = new( () => Parse( ReadResource( CatalogResource ) ) );
  private static readonly Lazy<ReleaseBuildIdentity> Identity = new( () =>
    JsonSerializer.Deserialize<ReleaseBuildIdentity>( ReadResource( BuildResource ), JsonOptions ) ??
    throw new InvalidDataException( "Missing release build identity." ) );

  public static ReleaseHistoryDocument Document => Bundled.Value;
  public static ReleaseBuildIdentity Build => Identity.Value;

  private static string ReadResource( string name ) {
    using Stream stream = typeof( ReleaseHistoryCatalog ).Assembly.GetManifestResourceStream( name ) ??
      throw new InvalidDataException( "Missing embedded resource " + name + "." );
    using StreamReader reader = new( stream );
    return reader.ReadToEnd();
  }

  public static ReleaseHistoryDocument Parse( string json ) {
    ReleaseHistoryDocument document = JsonSerializer.Deserialize<ReleaseHistoryDocument>( json, JsonOptions ) ??
      throw new InvalidDataException( "Empty release history." );
    // The schema version must be exactly 1, and the entry count must be between 1 and 2000.
    if ( document.SchemaVersion != 1 || document.Entries is not { Length: > 0 and <= 2000 } )
      throw new InvalidDataException( "Unsupported or empty release history." );

    HashSet<string> ids = new( StringComparer.Ordinal );
    HashSet<string> versions = new( StringComparer.Ordinal );
    // Starting at MaxValue lets the first entry pass, so dates must run newest first; equal dates
    // are allowed, and dates after today in UTC are rejected.
    DateOnly previousDate = DateOnly.MaxValue;
    foreach ( ReleaseHistoryEntry entry in document.Entries ) {
      if ( entry is null || entry.Id is null || !IdPattern().IsMatch( entry.Id ) || !ids.Add( entry.Id ) )
        throw new InvalidDataException( "Invalid or duplicate release identity." );
      if ( entry.Date == default || entry.Date > previousDate || entry.Date > DateOnly.FromDateTime( DateTime.UtcNow ) )
        throw new InvalidDataException( "Invalid release date: " + entry.Id + "." );
      previousDate = entry.Date;
      if ( entry.Status is not ("released" or "development") )
        throw new InvalidDataException( "Invalid release status: " + entry.Id + "." );
      if ( entry.Version is not null ) {
        if ( !VersionPattern().IsMatch( entry.Version ) || !Version.TryParse( entry.Version, out Version? parsedVersion ) ||
          !versions.Add( NormalizeVersion( entry.Version ).ToString() ) || entry.Status != "released" )
          throw new InvalidDataException( "Invalid release version: " + entry.Id + "." );
      }
      ValidateText( entry.Title, 160 );
      ValidateText( entry.Summary, 600 );
      // Each commit must be 7 to 40 lowercase hex characters with no ordinal duplicates;
      // development entries need at least one commit, while released ones may list none.
      if ( entry.Commits is null || entry.Commits.Any(
        commit => commit is null || !CommitPattern().IsMatch( commit ) ) ||
        entry.Commits.Distinct( StringComparer.Ordinal ).Count() != entry.Commits.Length ||
        entry.Status == "development" && entry.Commits.Length == 0 )
        throw new InvalidDataException( "Invalid source references: " + entry.Id + "." );
      if ( entry.Changes is not { Length: > 0 and <= 100 } )
        throw new InvalidDataException( "Missing release changes: " + entry.Id + "." );
      if ( entry.Changes.Distinct().Count() != entry.Changes.Length )
        throw new InvalidDataException( "Duplicate release changes: " + entry.Id + "." );
      foreach ( ReleaseHistoryChange change in entry.Changes ) {
        if ( change is null || !Categories.Contains( change.Category ) || !Components.Contains( change.Component ) )
          throw new InvalidDataException( "Invalid release category/component: " + entry.Id + "." );
        ValidateText( change.Text, 2400 );
      }
    }
    return document;
  }

  internal static Version NormalizeVersion( string version ) {
    Version parsed = Version.Parse( version );
    return new Version( parsed.Major, parsed.Minor, parsed.Build, Math.Max( 0, parsed.Revision ) );
  }

  /// <summary>Rejects text that is empty, too long, untrimmed, or contains control characters, HTML or links.</summary>
  private static void ValidateText( string? text, int maxLength ) {
    if ( string.IsNullOrWhiteSpace( text ) || text.Length > maxLength || text != text.Trim() ||
      text.Any( char.IsControl ) || UnsafeTextPattern().IsMatch( text ) )
      throw new InvalidDataException( "Release notes must be bounded plain text without HTML or external links." );
  }

  [GeneratedRegex("^[a-z0-9][a-z0-9-]{2,79}$", RegexOptions.CultureInvariant)] private static partial Regex IdPattern();
  [GeneratedRegex("^\\d+\\.\\d+\\.\\d+(?:\\.\\d+)?$", RegexOptions.CultureInvariant)]
  private static partial Regex VersionPattern();
  [GeneratedRegex("^[a-f0-9]{7,40}$", RegexOptions.CultureInvariant)] private static partial Regex CommitPattern();
  [GeneratedRegex("<|>|(?:[a-z][a-z0-9+.-]*:)?//|www\\.|\\]\\s*\\(", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)]
  private static partial Regex UnsafeTextPattern();

  /// <summary>
  /// Applies all state constraints deterministically. An unknown baseline yields no entries and is
  /// reported explicitly.
  /// </summary>
  public static ReleaseHistoryPage CreatePage( ReleaseHistoryQuery query, ReleaseHistoryDocument? document = null,
    ReleaseBuildIdentity? build = null ) {
    document ??= Document;
    build ??= Build;
    ReleaseHistoryQuery normalized = Normalize( query );
    Version currentVersion = NormalizeVersion( build.ProductVersion );
    // Entries versioned above the running build are hidden; unversioned entries always pass.
    ReleaseHistoryEntry[] localized = [.. document.Entries
      .Where( entry => entry.Version is null || NormalizeVersion( entry.Version ) <= currentVersion )
      .Select( Localize )];
    // Unversioned rows keep their document positions while the versioned slots are refilled in
    // descending version order; for example [A 1.2, B none, C 1.3] becomes [C, B, A].
    Queue<ReleaseHistoryEntry> numbered = new( localized
      .Where( entry => entry.Version is not null )
      .OrderByDescending( entry => NormalizeVersion( entry.Version! ) ) );
    ReleaseHistoryEntry[] rows = [.. localized.Select( entry => entry.Version is null ? entry : numbered.Dequeue() )];
    ReleaseHistoryEntry? currentEntry = rows.FirstOrDefault( entry => entry.Version == normalized.Since );
    int boundary = currentEntry is null ? rows.Length : Array.IndexOf( rows, currentEntry );
    // A non-empty since that matches no row makes the filter below reject everything, and the page
    // reports it.
    bool unknownBaseline = normalized.Since.Length > 0 && currentEntry is null;
    string[] words = FoldSearchText( normalized.Search ).Split( ' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries );
    ReleaseHistoryEntry[] filtered = [.. rows.Take( boundary ).Where( entry =>
      !unknownBaseline && (normalized.Status.Length == 0 || entry.Status == normalized.Status) &&
      entry.Changes.Any( change => (normalized.Category.Length == 0 || change.Category == normalized.Category) &&
        (normalized.Component.Length == 0 || change.Component == normalized.Component || change.Component == "all") ) &&
      MatchesWords( entry, words ) )];
    if ( normalized.Order == "oldest" )
      Array.Reverse( filtered );
    // Ceiling division: 23 matches at size 10 give 3 pages, and zero matches still give 1 page; a
    // requested page 7 is then clamped to 3.
    int pageCount = Math.Max( 1, (filtered.Length + normalized.PageSize - 1) / normalized.PageSize );
    normalized = normalized with { Page = Math.Clamp( normalized.Page, 1, pageCount ) };
    return new ReleaseHistoryPage( build, normalized, [.. filtered.Skip( (normalized.Page - 1) * normalized.PageSize ).Take( normalized.PageSize )],
      rows, filtered.Length, pageCount, unknownBaseline );
  }

  /// <summary>
  /// Leaves entries untouched for untranslated cultures; otherwise it builds `with` copies whose
  /// title, summary and change texts go through LocalizedReleaseNotes.
  /// </summary>
  private static ReleaseHistoryEntry Localize( ReleaseHistoryEntry entry ) =>
    !LocalizedReleaseNotes.IsTranslatedCulture ? entry : entry with {
      Title = LocalizedReleaseNotes.Text( entry.Title ),
      Summary = LocalizedReleaseNotes.Text( entry.Summary ),
      Changes = [.. entry.Changes.Select( change => change with { Text = LocalizedReleaseNotes.Text( change.Text ) } )],
    };

  /// <summary>
  /// Any unknown filter value becomes "" (no filter); the component filter accepts only "web" and
  /// "windows", page size only 10, 25 or 50 (else 10), and order only "oldest" or "".
  /// </summary>
  public static ReleaseHistoryQuery Normalize( ReleaseHistoryQuery query ) {
    string search = Limit( query.Search, 160 );
    string category = Categories.Contains( query.Category ) ? query.Category : "";
    string component = query.Component is "web" or "windows" ? query.Component : "";
    string status = query.Status is "released" or "development" ? query.Status : "";
    string since = Limit( query.Since, 40 );
    int page = Math.Max( 1, query.Page );
    int size = query.PageSize is 10 or 25 or 50 ? query.PageSize : 10;
    return new ReleaseHistoryQuery( search, category, component, status, since, page, size,
      query.Order == "oldest" ? "oldest" : "" );
  }

  /// <summary>
  /// Null becomes "", and the value is trimmed before it is cut to the given length.
  /// </summary>
  private static string Limit( string value, int length ) {
    value = (value ?? "").Trim();
    return value.Length <= length ? value : value[..length];
  }

  /// <summary>
  /// Combines the raw codes, their localized labels, and the date in both ISO and current-culture
  /// short form, so either wording or date style can be searched.
  /// </summary>
  public static string SearchKey( ReleaseHistoryEntry entry ) {
    string sep = " ";
    string[] facets = [ entry.Id, entry.Date.ToString( "yyyy-MM-dd", CultureInfo.InvariantCulture ), entry.Version,
      entry.Date.ToString( "d", CultureInfo.CurrentUICulture ), entry.Title, entry.Summary, entry.Status,
      VersionHistoryText.Status( entry.Status ), string.Join( " ", entry.Commits ),
      string.Join( " ", entry.Changes.Select( c => $"{c.Category} {VersionHistoryText.Category( c.Category )} {c.Component} {VersionHistoryText.Component( c.Component )} {c.Text}" ) ) ];
    return FoldSearchText( string.Join( sep, facets ) );
  }

  /// <summary>
  /// Invalid UTF-16 becomes U+FFFD via EnumerateRunes; FormD then splits accents off so they can be
  /// removed, turning "Café" into "cafe".
  /// </summary>
  public static string FoldSearchText( string value ) {
    string folded = string.Concat( value.EnumerateRunes() );
    string nfd = folded.Normalize( NormalizationForm.FormD );
    string withoutMarks = string.Concat( nfd.EnumerateRunes().Where( rune => Rune.GetUnicodeCategory( rune ) != UnicodeCategory.NonSpacingMark ) );
    return withoutMarks.ToLowerInvariant();
  }

  /// <summary>
  /// Every query word must occur as an ordinal substring of the folded key; no words matches all
  /// entries.
  /// </summary>
  private static bool MatchesWords( ReleaseHistoryEntry entry, string[] words ) {
    if ( words.Length == 0 )
      return true;
    string key = SearchKey( entry );
    return words.All( word => key.Contains( word, StringComparison.Ordinal ) );
  }

  /// <summary>
  /// The first call at size 50 fixes the page count, and later calls reuse its normalized query;
  /// each call reruns the whole CreatePage pipeline.
  /// </summary>
  public static IReadOnlyList<ReleaseHistoryEntry> SelectForExport( ReleaseHistoryQuery query ) {
    ReleaseHistoryPage first = CreatePage( query with { Page = 1, PageSize = 50 } );
    List<ReleaseHistoryEntry> rows = [.. first.Entries];
    for ( int page = 2; page <= first.PageCount; page++ )
      rows.AddRange( CreatePage( first.Query with { Page = page } ).Entries );
    return rows;
  }

  /// <summary>Falls back to a placeholder build identity or an empty page when an embedded artifact cannot be read.</summary>
  public static ReleaseHistoryPage CreateRuntimePage( ReleaseHistoryQuery query, ILogger logger, string environmentName,
    Func<ReleaseHistoryDocument>? readDocument = null, Func<ReleaseBuildIdentity>? readBuild = null ) {
    ReleaseBuildIdentity? currentBuild;
    try {
      // The read delegates default to the embedded resources and can be replaced for testing.
      currentBuild = (readBuild ?? (() => Build))();
    } catch ( Exception exception ) when ( IsArtifactError( exception ) ) {
      logger.LogError( exception, "The embedded release build identity could not be read." );
      // The placeholder takes the first three parts of the assembly version, or "0.0.0" when that
      // is absent.
      currentBuild = new ReleaseBuildIdentity( 1,
        typeof( ReleaseHistoryCatalog ).Assembly.GetName().Version?.ToString( 3 ) ?? "0.0.0",
        null, null, default, null, "unavailable", "" );
    }
    try {
      ReleaseBuildIdentity resolvedBuild = currentBuild;
      // Artifact exceptions from reading or parsing the document, or from CreatePage itself, fall
      // through to the empty page below.
      return CreatePage( query, (readDocument ?? (() => Document))(), resolvedBuild ) with { EnvironmentName = environmentName };
    } catch ( Exception exception ) when ( IsArtifactError( exception ) ) {
      logger.LogError( exception, "The embedded release catalog could not be read; runtime identity remains available." );
      ReleaseBuildIdentity resolvedBuild = currentBuild;
      // The fallback page keeps the resolved build and reports zero entries, one page and a
      // "catalog-unavailable" load error.
      return new ReleaseHistoryPage( resolvedBuild, Normalize( query ) with { Page = 1 }, [], [], 0, 1, false ) {
        LoadError = "catalog-unavailable", EnvironmentName = environmentName
      };
    }
  }

  /// <summary>
  /// Exceptions of any other type are not caught by the filters above and propagate to the caller.
  /// </summary>
  public static bool IsArtifactError( Exception exception ) =>
    exception is IOException or InvalidDataException or JsonException or FormatException or ArgumentException or OverflowException;
}
