/*
 * Collects web report providers under their descriptor key, compared case-insensitively, and
 * serves them by report category. Create registers the built-ins first. It then lets each active
 * reporting plug-in fill a separate central, whose providers are merged only if none of their keys
 * is already taken. A plug-in whose Init or merge throws is logged and left out, so one failing
 * plug-in does not stop report lookup for the project.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.PlugInConnector.Specific.Reporting.Web;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports.Web;

internal sealed class WebReportProviderCentral : IWebReportCentral
{
    private readonly Dictionary<string, IWebReportProvider> _providers =
        new(StringComparer.OrdinalIgnoreCase);

    public static WebReportProviderCentral Create(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project)
    {
        WebReportProviderCentral central = new();

        BuiltInWebReportProviderRegistration.AddTo(central);

        foreach (IWebReportingConnect plugIn in project.Context.Host.PlugInManager.AllPlugInModules
            .OfType<IWebReportingConnect>()
            .Where(x => x.IsActive))
        {
            try
            {
                // A fresh central per plug-in means a plug-in that throws partway through Init
                // contributes none of the providers it had already added.
                WebReportProviderCentral plugInProviders = new();
                plugIn.Init(plugInProviders);
                // A key clash throws inside the try, so the whole plug-in is dropped and logged
                // rather than merged in part.
                central.AddRange(plugInProviders._providers.Values);
            }
            catch (Exception exception)
            {
                LogCentral.Current.LogInfo(
                    "Ignoring web report plugin '" + plugIn.Name +
                    "' after initialization failed.",
                    exception);
            }
        }

        return central;
    }

    /// <summary>
    /// Checks every incoming key against existing ones before adding any, which makes the merge
    /// all-or-nothing for clashes with earlier registrations.
    /// </summary>
    private void AddRange(IEnumerable<IWebReportProvider> providers)
    {
        IWebReportProvider[] incoming = providers.ToArray();
        string? duplicateKey = incoming.Select(x => x.Descriptor.Key)
            .FirstOrDefault(key => _providers.ContainsKey(key));

        if (duplicateKey is not null)
        {
            throw new InvalidOperationException(
                "A web report provider with key '" + duplicateKey +
                "' is already registered.");
        }

        foreach (IWebReportProvider provider in incoming)
        {
            Add(provider);
        }
    }

    /// <summary>
    /// Rejects a null provider, a missing descriptor, a blank key, or a descriptor lacking a title,
    /// a category or a format, and stores the provider only after all checks pass.
    /// </summary>
    public void Add(IWebReportProvider provider)
    {
        ArgumentNullException.ThrowIfNull(provider);
        WebReportDescriptor descriptor = provider.Descriptor
            ?? throw new ArgumentException(
                "The web report provider has no descriptor.",
                nameof(provider));

        if (string.IsNullOrWhiteSpace(descriptor.Key))
        {
            throw new ArgumentException(
                "The web report provider key is empty.",
                nameof(provider));
        }

        if (string.IsNullOrWhiteSpace(descriptor.Title) ||
            descriptor.Categories.Count == 0 || descriptor.Formats.Count == 0)
        {
            throw new ArgumentException(
                "The web report provider descriptor is incomplete.",
                nameof(provider));
        }

        // The key is trimmed before storing, so " Builtin.Test-Run.Standard " would clash with
        // "builtin.test-run.standard".
        if (!_providers.TryAdd(descriptor.Key.Trim(), provider))
        {
            throw new InvalidOperationException(
                "A web report provider with key '" + descriptor.Key +
                "' is already registered.");
        }
    }

    /// <summary>
    /// Matches the category case-insensitively and sorts by title in the current culture ignoring
    /// case. It returns an array snapshot that later registrations do not change.
    /// </summary>
    public IReadOnlyList<IWebReportProvider> GetAvailable(string category)
        => _providers.Values
            .Where(x => x.Descriptor.Categories.Contains(
                category, StringComparer.OrdinalIgnoreCase))
            .OrderBy(x => x.Descriptor.Title, StringComparer.CurrentCultureIgnoreCase)
            .ToArray();

    public IWebReportProvider Find(string key, string category)
    {
        if (!_providers.TryGetValue(key, out IWebReportProvider? provider) ||
            !provider.Descriptor.Categories.Contains(
                category, StringComparer.OrdinalIgnoreCase))
        {
            // Null means either an unknown key or a provider not offered for the requested
            // category; the null-forgiving operator only silences the nullable warning.
            return null!;
        }

        return provider;
    }
}

/// <summary>
/// Project, User and ScopeObject are held as object to fit the interface. Create takes typed values
/// in a different order and reorders them for the constructor, so direct positional construction
/// must follow the record's own parameter order.
/// </summary>
internal sealed record WebReportContext(string Category,
    string ContextTitle, string BaseUrl,
    object Project, object User,
    object ScopeObject) : IWebReportContext
{
    public static WebReportContext Create(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        User user,
        string category, string contextTitle,
        string baseUrl, IPermittableObject scopeObject)
        => new(category, contextTitle, baseUrl, project, user, scopeObject);
}
