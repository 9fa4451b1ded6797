/*
 * Turns a project's test variants into a bounded JSON catalog and wraps it as a test-design
 * source. Groups and values are sorted, capped, name-normalized and de-duplicated. The serialized
 * text is then trimmed from the end until it fits 16,000 characters. Null is returned when
 * variants are disabled or nothing usable remains.
 */
#nullable enable

using RuntimeWebMain.AI.TestDesign;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Code.AI.Review;

namespace SybeNix.WebMvcApplication.Code.AI.TestDesign;

public static class GarravioTestDesignVariantCatalogResolver
{
    public static GarravioTestDesignVariantCatalog? Resolve(
        Project project,
        int maximumGroups,
        int maximumValuesPerGroup,
        CancellationToken cancellationToken)
    {
        if (!project.Settings.UseTestVariants)
        {
            return null;
        }

        // The order comes from the default comparer of the group objects themselves.
        var groups = project.TestVariantManager.GetAllTestVariants()
            .OrderBy(group => group)
            .ToArray();
        var catalogGroups = new List<GarravioTestDesignVariantCatalogGroup>();
        // This is set from the raw group count, even if some of the groups that are kept are later
        // skipped for blank titles.
        bool isTruncated = groups.Length > maximumGroups;
        foreach (var group in groups.Take(maximumGroups))
        {
            cancellationToken.ThrowIfCancellationRequested();
            string? name = Normalize(group.Title, 120);
            if (string.IsNullOrWhiteSpace(name))
            {
                continue;
            }

            var values = group.Values.OrderBy(value => value).ToArray();
            // Blank names are removed after the cap is applied, so a group can end up with fewer
            // values than the maximum. Among duplicate names, the first in sorted order is kept.
            var catalogValues = values
                .Take(maximumValuesPerGroup)
                .Select(value => new GarravioTestDesignVariantCatalogValue(
                    value.ID,
                    Normalize(value.Title, 200)!))
                .Where(value => !string.IsNullOrWhiteSpace(value.Name))
                .GroupBy(value => value.Name, StringComparer.Ordinal)
                .Select(items => items.First())
                .ToList();
            if (catalogValues.Count == 0)
            {
                continue;
            }

            // Only reached for groups that are actually kept, so values cut from a skipped group
            // do not mark the catalog as truncated.
            isTruncated |= values.Length > maximumValuesPerGroup;
            catalogGroups.Add(new GarravioTestDesignVariantCatalogGroup(group.ID, name, catalogValues));
        }

        if (catalogGroups.Count == 0)
        {
            return null;
        }

        string content = Serialize(catalogGroups);
        // Trims from the end, one step at a time: the last group loses its last value until only
        // one value is left, then the whole group is dropped. For example, a last group with three
        // values takes three passes to disappear.
        while (content.Length > 16_000 && catalogGroups.Count > 0)
        {
            isTruncated = true;
            var group = catalogGroups[^1];
            if (group.Values.Count > 1)
            {
                group.Values.RemoveAt(group.Values.Count - 1);
            }
            else
            {
                catalogGroups.RemoveAt(catalogGroups.Count - 1);
            }
            content = Serialize(catalogGroups);
        }

        if (catalogGroups.Count == 0)
        {
            return null;
        }

        // The same id is used as both the source id and the object reference.
        string sourceId = "test-variant-catalog:" + project.UniqueIDAsString;
        var source = new TestDesignSource
        {
            SourceId = sourceId,
            DisplayName = "GARRAVIO test variant catalog",
            SourceKind = "test_variant_catalog",
            ProjectReference = project.UniqueIDAsString,
            ObjectReference = sourceId,
            Content = content,
            IsTruncated = isTruncated
        };
        return new GarravioTestDesignVariantCatalog(source, catalogGroups, isTruncated);
    }

    /// <summary>
    /// Produces {"variantGroups":[{"name":…,"values":[…]}]}; group and value ids are not included
    /// in the JSON.
    /// </summary>
    private static string Serialize(IReadOnlyList<GarravioTestDesignVariantCatalogGroup> groups)
    {
        var payload = new
        {
            variantGroups = groups.Select(group => new
            {
                name = group.Name,
                values = group.Values.Select(value => value.Name)
            })
        };
        return JsonSerializer.Serialize(payload);
    }

    private static string? Normalize(string? value, int maximumLength)
    {
        return GarravioAiReviewTextMaterializer.NormalizePlainText(value, maximumLength).Value;
    }
}

public sealed record GarravioTestDesignVariantCatalog(
    TestDesignSource Source,
    IReadOnlyList<GarravioTestDesignVariantCatalogGroup> Groups,
    bool IsTruncated);

/// <summary>
/// Values is a mutable List so that the size-trimming loop can remove entries in place.
/// </summary>
public sealed record GarravioTestDesignVariantCatalogGroup(
    int GroupId,
    string Name,
    List<GarravioTestDesignVariantCatalogValue> Values);

public sealed record GarravioTestDesignVariantCatalogValue(
    int ValueId,
    string Name);
