/*
 * Contracts for web reports: a provider exposes a descriptor, lists its parameters for a given
 * context and builds a file from a request. A module registers its providers with a central
 * through Init. Requests carry the chosen format and, for each parameter key, a list of values, so
 * single- and multi-value parameters share one shape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SybeNix.PlugInConnector.Common;
namespace SybeNix.PlugInConnector.Specific.Reporting.Web;
public enum WebReportParameterType
{
    Text,
    Boolean,
    Select,
    MultiSelect
}
public sealed record WebReportParameterChoice(string Value, string Title);
/// <summary>
/// Choices and DefaultValues are null when absent; IsRequired defaults to false.
/// </summary>
public sealed record WebReportParameterDefinition(
    string Key,
    string Title,
    WebReportParameterType Type,
    bool IsRequired = false,
    IReadOnlyList<WebReportParameterChoice>? Choices = null,
    IReadOnlyList<string>? DefaultValues = null,
    string? Description = null);
public sealed record WebReportDescriptor(
    string Key,
    string Title,
    IReadOnlyList<string> Categories,
    IReadOnlyList<string> Formats);

public sealed record WebReportRequest(
    string Format,
    IReadOnlyDictionary<string, IReadOnlyList<string>> Parameters)
{
    public IReadOnlyList<string> GetValues(string key)
    {
        // A missing key yields an empty array rather than null.
        return Parameters.TryGetValue(key, out var values) ? values : Array.Empty<string>();
    }

    public string? GetValue(string key)
    {
        // Returns the first value, or null if the key is missing or empty; for values ["a","b"] it
        // gives "a".
        return GetValues(key).FirstOrDefault();
    }

    public bool GetBoolean(string key)
    {
        // True only when the first value parses as true, ignoring case; "1", "on" or a missing key
        // give false.
        return bool.TryParse(GetValue(key), out var value) && value;
    }
}

public sealed record WebReportResult(
    byte[] Content,
    string ContentType,
    string FileName,
    bool DisplayInline = false)
{
    /// <summary>The result by its callers' name for DisplayInline; no choice offers a download.</summary>
    public WebReportResult(byte[] content, string contentType, string fileName, bool? displayInline)
        : this(content, contentType, fileName, displayInline == true)
    {
    }
}

public interface IWebReportContext
{
    /// <summary>
    /// Category is the only member that is never null.
    /// </summary>
    string Category { get; }
    string? ContextTitle { get; }
    string? BaseUrl { get; }
    object? Project { get; }
    object? User { get; }
    object? ScopeObject { get; }
}

public interface IWebReportCentral
{
    void Add(IWebReportProvider provider);
}

public interface IWebReportProvider
{
    WebReportDescriptor Descriptor { get; }

    /// <summary>
    /// Parameters depend on the context, so they are requested again for each context.
    /// </summary>
    IReadOnlyList<WebReportParameterDefinition> GetParameters(IWebReportContext context);

    WebReportResult Generate(IWebReportContext context, WebReportRequest request);
}

public interface IWebReportingConnect : IPlugInModule
{
    void Init(IWebReportCentral reportCentral);
}
