/*
 * Answers a grid load request over an in-memory list of test runs that is already in order.
 * Filter, group, summary and select work goes to DevExtreme's DataSourceLoader. Otherwise the
 * method pages the list with plain skip and take, so only the rows on the requested page pass
 * through project.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Data.ResponseModel;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;

public static class TestRunListPagingHelper
{
    public static LoadResult Load<TSource, TRow>(
        IReadOnlyList<TSource> source,
        DataSourceLoadOptionsBase? options,
        Func<TSource, TRow> project)
    {
        // A null options object gives a full, unpaged load. Clearing every sort setting keeps the
        // loader from reordering the list the caller already sorted.
        options ??= new DataSourceLoadOptionsBase();
        options.Sort = null;
        options.DefaultSort = null;
        options.SortByPrimaryKey = false;
        bool hasSourceLevelWork =
            options.Filter is { Count: > 0 }
            || (options.Group?.Length ?? 0) > 0
            || (options.TotalSummary?.Length ?? 0) > 0
            || (options.GroupSummary?.Length ?? 0) > 0
            || (options.Select?.Length ?? 0) > 0;
        if (hasSourceLevelWork)
        {
            return DataSourceLoader.Load(source.Select(project), options);
        }

        if (options.IsCountQuery)
        {
            return new LoadResult { totalCount = source.Count };
        }

        // A negative Skip is clamped to zero, and a Take of zero or less returns the rest of the
        // list. For example, Skip 20 and Take 10 over 35 items projects items 20 to 29.
        IEnumerable<TSource> page = source.Skip(Math.Max(0, options.Skip));
        if (options.Take > 0)
        {
            page = page.Take(options.Take);
        }

        return new LoadResult
        {
            data = page.Select(project).ToArray(),
            totalCount = options.RequireTotalCount ? source.Count : -1
        };
    }
}
