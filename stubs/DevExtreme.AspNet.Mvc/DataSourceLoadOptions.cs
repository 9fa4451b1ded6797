// Stand-in for DevExtreme.AspNet.Mvc's load options: read from the query or form fields that
// the DevExtreme client data source sends (skip, take, requireTotalCount, sort, filter).
using System.Collections;
using System.Globalization;
using System.Text.Json;
using DevExtreme.AspNet.Data;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace DevExtreme.AspNet.Mvc;

[ModelBinder(BinderType = typeof(DataSourceLoadOptionsBinder))]
public class DataSourceLoadOptions : DataSourceLoadOptionsBase
{
}

public sealed class DataSourceLoadOptionsBinder : IModelBinder
{
	public Task BindModelAsync(ModelBindingContext bindingContext)
	{
		var provider = bindingContext.ValueProvider;
		string read(string name) => provider.GetValue(name).FirstValue;
		var options = new DataSourceLoadOptions
		{
			Skip = int.TryParse(read("skip"), NumberStyles.Integer, CultureInfo.InvariantCulture, out var skip) ? skip : 0,
			Take = int.TryParse(read("take"), NumberStyles.Integer, CultureInfo.InvariantCulture, out var take) ? take : 0,
			RequireTotalCount = bool.TryParse(read("requireTotalCount"), out var requireTotalCount) && requireTotalCount,
		};
		if (read("sort") is { Length: > 0 } sort)
			options.Sort = JsonSerializer.Deserialize<SortingInfo[]>(sort, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
		if (read("filter") is { Length: > 0 } filter)
			options.Filter = (IList)plain(JsonDocument.Parse(filter).RootElement);
		bindingContext.Result = ModelBindingResult.Success(options);
		return Task.CompletedTask;
	}

	private static object plain(JsonElement element) => element.ValueKind switch
	{
		JsonValueKind.Array => element.EnumerateArray().Select(plain).ToList(),
		JsonValueKind.String => element.GetString(),
		JsonValueKind.Number => element.GetDouble(),
		JsonValueKind.True => true,
		JsonValueKind.False => false,
		_ => null,
	};
}
