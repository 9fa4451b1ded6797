// Stand-in for DevExtreme.AspNet.Data: loads a page of an in-memory sequence the way the
// DevExtreme client data source asks for it (filter, sort, skip, take, total count).
using System.Collections;
using System.Globalization;
using System.Reflection;
using DevExtreme.AspNet.Data.ResponseModel;

namespace DevExtreme.AspNet.Data
{
	public class SortingInfo
	{
		public string Selector { get; set; }
		public bool Desc { get; set; }
	}

	public class DataSourceLoadOptionsBase
	{
		public int Skip { get; set; }
		public int Take { get; set; }
		public bool RequireTotalCount { get; set; }
		public SortingInfo[] Sort { get; set; }
		public IList Filter { get; set; }
		public string DefaultSort { get; set; }
		public bool? SortByPrimaryKey { get; set; }
		public GroupingInfo[] Group { get; set; }
		public SummaryInfo[] TotalSummary { get; set; }
		public SummaryInfo[] GroupSummary { get; set; }
		public string[] Select { get; set; }
		public bool IsCountQuery { get; set; }
		// String filters here always compare without case, which is what this asks for.
		public bool? StringToLower { get; set; }
	}

	public class GroupingInfo : SortingInfo
	{
	}

	public class SummaryInfo
	{
	}

	public static class DataSourceLoader
	{
		public static LoadResult Load<T>(IEnumerable<T> source, DataSourceLoadOptionsBase options)
		{
			IEnumerable<T> items = source;
			if (options.Filter is { Count: > 0 })
				items = items.Where(item => matches(item, options.Filter));
			if (options.Sort is { Length: > 0 })
			{
				IOrderedEnumerable<T> ordered = null;
				foreach (var sort in options.Sort)
				{
					Func<T, object> key = item => value(item, sort.Selector);
					ordered = ordered == null
						? (sort.Desc ? items.OrderByDescending(key, Comparer<object>.Default) : items.OrderBy(key, Comparer<object>.Default))
						: (sort.Desc ? ordered.ThenByDescending(key, Comparer<object>.Default) : ordered.ThenBy(key, Comparer<object>.Default));
				}
				items = ordered;
			}

			var list = items.ToList();
			IEnumerable<T> page = list.Skip(Math.Max(0, options.Skip));
			if (options.Take > 0)
				page = page.Take(options.Take);
			return new LoadResult { data = page.ToArray(), totalCount = options.RequireTotalCount ? list.Count : -1 };
		}

		private static object value(object item, string selector)
		{
			foreach (var name in selector.Split('.'))
			{
				if (item == null)
					return null;
				item = item is IDictionary<string, object> dictionary
					? dictionary.TryGetValue(name, out var entry) ? entry : null
					: item.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)?.GetValue(item);
			}
			return item;
		}

		// A filter is ["field", "op", value], ["!", filter] or [filter, "and"|"or", filter, ...].
		private static bool matches(object item, IList filter)
		{
			if (filter.Count == 2 && filter[0] as string == "!")
				return !matches(item, (IList)filter[1]);
			if (filter.Count > 0 && filter[0] is IList)
			{
				bool? result = null;
				var or = false;
				foreach (var part in filter)
				{
					if (part is string op)
						or = op.Equals("or", StringComparison.OrdinalIgnoreCase);
					else
					{
						var partResult = matches(item, (IList)part);
						result = result == null ? partResult : or ? result.Value || partResult : result.Value && partResult;
					}
				}
				return result ?? true;
			}

			var field = value(item, (string)filter[0]);
			var operation = filter.Count == 2 ? "=" : ((string)filter[1]).ToLowerInvariant();
			var operand = filter.Count == 2 ? filter[1] : filter[2];
			var text = Convert.ToString(field, CultureInfo.InvariantCulture) ?? "";
			var operandText = Convert.ToString(operand, CultureInfo.InvariantCulture) ?? "";
			switch (operation)
			{
				case "contains": return text.Contains(operandText, StringComparison.OrdinalIgnoreCase);
				case "notcontains": return !text.Contains(operandText, StringComparison.OrdinalIgnoreCase);
				case "startswith": return text.StartsWith(operandText, StringComparison.OrdinalIgnoreCase);
				case "endswith": return text.EndsWith(operandText, StringComparison.OrdinalIgnoreCase);
			}

			var comparison = compare(field, operand);
			return operation switch
			{
				"=" => comparison == 0,
				"<>" => comparison != 0,
				"<" => comparison < 0,
				">" => comparison > 0,
				"<=" => comparison <= 0,
				">=" => comparison >= 0,
				_ => throw new NotSupportedException("Filter operation '" + operation + "'."),
			};
		}

		private static int compare(object field, object operand)
		{
			if (field == null || operand == null)
				return field == null && operand == null ? 0 : field == null ? -1 : 1;
			if (field is string || field is Guid || field.GetType().IsEnum)
				return string.Compare(field.ToString(), Convert.ToString(operand, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
			var target = Nullable.GetUnderlyingType(field.GetType()) ?? field.GetType();
			return Comparer<object>.Default.Compare(field, Convert.ChangeType(operand, target, CultureInfo.InvariantCulture));
		}
	}
}

namespace DevExtreme.AspNet.Data.ResponseModel
{
	public class LoadResult
	{
		public IEnumerable data { get; set; }
		public int totalCount { get; set; } = -1;
	}
}
