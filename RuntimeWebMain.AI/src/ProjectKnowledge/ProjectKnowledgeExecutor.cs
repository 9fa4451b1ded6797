/*
 * Runs a query plan against project knowledge data. Each step reads its entity's data set and
 * narrows the items by field filters, free-text search and relation constraints. It then shapes
 * them into a count, grouped counts, or a sorted and limited list with columns, rows and source
 * references. Execute drives the steps in order and collects provider notes. ExecuteStep builds a
 * lazy filter chain, ApplyRelations extends it with link data from a relation-capable source, and
 * nothing is evaluated until the step materializes the list. Each step result also carries
 * human-readable descriptions of the constraints that produced it.
 */
using System.Globalization;
using System.Text.RegularExpressions;

namespace RuntimeWebMain.AI.ProjectKnowledge;

public sealed class ProjectKnowledgeExecutor
{
	/// <summary>
	/// Upper bound on the length of a value shown in a constraint description, including the
	/// trailing ellipsis.
	/// </summary>
	private const int MaximumConstraintValueLength = 120;

	/// <summary>
	/// Matches any run of whitespace so that NormalizeValue can collapse it to a single space.
	/// </summary>
	private static readonly Regex whitespacePattern = new(@"\s+", RegexOptions.Compiled);

	private readonly ProjectKnowledgeCatalog _catalog;
	private readonly ProjectKnowledgePlanValidator _validator;
	private readonly IProjectKnowledgeDataSource _dataSource;

	public ProjectKnowledgeExecutor(
		ProjectKnowledgeCatalog catalog,
		ProjectKnowledgePlanValidator validator,
		IProjectKnowledgeDataSource dataSource)
	{
		_catalog = catalog;
		_validator = validator;
		_dataSource = dataSource;
	}

	public ProjectKnowledgeResult Execute(
		ProjectKnowledgeQueryPlan plan,
		CancellationToken cancellationToken = default)
	{
		// The plan is checked before any data is read, so an invalid plan never reaches the data
		// source.
		ProjectKnowledgeValidationResult validation = _validator.Validate(plan);
		if (!validation.IsValid)
			throw new ProjectKnowledgeQueryException(validation.Errors);

		List<ProjectKnowledgeStepResult> stepResults = [];
		List<string> notes = [];

		foreach (var step in plan.Steps)
		{
			cancellationToken.ThrowIfCancellationRequested();

			var dataSet = _dataSource.Read(step.Entity, cancellationToken);
			// The provider must answer with the entity that was asked for, compared
			// case-insensitively; any other entity aborts the whole plan.
			if (!string.Equals(dataSet.Entity, step.Entity, StringComparison.OrdinalIgnoreCase))
				throw new InvalidOperationException("Der Knowledge-Provider lieferte einen anderen Datentyp.");

			// ExecuteStep adds the notes of relation targets and links to the list before this
			// step's own data set notes are appended.
			stepResults.Add(ExecuteStep(step, dataSet, notes, cancellationToken));
			notes.AddRange(dataSet.Notes ?? []);
		}

		// Notes are deduplicated with ordinal comparison, so texts that differ only in case are
		// both kept.
		return new ProjectKnowledgeResult(
			plan,
			DateTime.UtcNow,
			stepResults,
			notes.Distinct(StringComparer.Ordinal).ToArray());
	}

	/// <summary>
	/// Builds the readable constraint list in a fixed order: field filters first, then the search
	/// text, then one entry per relation with its own target filters.
	/// </summary>
	static IReadOnlyList<string> DescribeConstraints(
		ProjectKnowledgeCatalog catalog,
		ProjectKnowledgeQueryStep step,
		ProjectKnowledgeEntityDefinition sourceDefinition)
	{
		var constraints = step.Filters
			.Select(filter => DescribeFilter(sourceDefinition, filter))
			.ToList();

		// Search text is described only for Search operations and only when it is not blank.
		if (step.Operation == ProjectKnowledgeOperation.Search
			&& !string.IsNullOrWhiteSpace(step.SearchText))
		{
			constraints.Add(ProjectKnowledgeLocalization.SearchConstraint(
				NormalizeValue(step.SearchText)));
		}

		foreach (ProjectKnowledgeRelationConstraint relation in step.Relations ?? [])
		{
			catalog.Schema.TryGetEntity(
				relation.TargetEntity,
				out ProjectKnowledgeEntityDefinition targetDefinition);
			string[] filters = relation.TargetFilters
				.Select(filter => DescribeFilter(targetDefinition, filter))
				.ToArray();
			constraints.Add(ProjectKnowledgeLocalization.RelationConstraint(
				targetDefinition.DisplayName,
				relation.Operator,
				filters));
		}

		return constraints;
	}

	static string DescribeFilter(
		ProjectKnowledgeEntityDefinition definition,
		ProjectKnowledgeFilter filter)
	{
		// Single throws when no field, or more than one field, matches the filter's field name
		// case-insensitively.
		ProjectKnowledgeFieldDefinition field = definition.Fields.Single(candidate =>
			string.Equals(candidate.Name, filter.Field, StringComparison.OrdinalIgnoreCase));
		return ProjectKnowledgeLocalization.FilterConstraint(
			field.DisplayName,
			filter.Operator,
			FormatConstraintValue(filter.Value, field.Type));
	}

	static string FormatConstraintValue(
		string value,
		ProjectKnowledgeFieldType type)
	{
		// Booleans and dates are shown in localized form only when the raw value parses; otherwise
		// the text is only normalized.
		if (type == ProjectKnowledgeFieldType.Boolean && bool.TryParse(value, out bool flag))
			return flag
				? ProjectKnowledgeLocalization.ConstraintBooleanTrue
				: ProjectKnowledgeLocalization.ConstraintBooleanFalse;

		if (type == ProjectKnowledgeFieldType.DateTime && DateTimeOffset.TryParse(
			value,
			CultureInfo.InvariantCulture,
			DateTimeStyles.RoundtripKind,
			out DateTimeOffset parsedDate))
		{
			// The parsed instant is converted to the machine's local time and printed with the
			// current culture's short date and time pattern.
			return parsedDate.ToLocalTime().ToString("g", CultureInfo.CurrentCulture);
		}

		return NormalizeValue(value);
	}

	static string NormalizeValue(string value)
	{
		// For example, a 150-character value becomes its first 119 characters plus "…", which is
		// exactly 120 characters.
		string normalized = whitespacePattern.Replace(value, " ").Trim();
		return normalized.Length > MaximumConstraintValueLength
			? $"{normalized[..(MaximumConstraintValueLength - 1)]}…"
			: normalized;
	}

	ProjectKnowledgeStepResult ExecuteStep(
		ProjectKnowledgeQueryStep step,
		ProjectKnowledgeDataSet dataSet,
		List<string> notes,
		CancellationToken cancellationToken)
	{
		// The out definition is used without checking the lookup result.
		_catalog.Schema.TryGetEntity(step.Entity, out var definition);
		IEnumerable<ProjectKnowledgeItem> items = dataSet.Items;

		// Each filter wraps another lazy Where around the previous sequence, so all filters must
		// hold for an item to pass.
		foreach (var filter in step.Filters)
			items = items.Where(item => MatchesFilter(item, definition, filter));

		if (step.Operation == ProjectKnowledgeOperation.Search)
			items = items.Where(item => MatchesSearch(item, definition, step.SearchText));

		// Relations are applied to the already filtered items; the display name may gain a title
		// for each relation.
		RelationApplicationResult relationResult = ApplyRelations(
			_catalog,
			_dataSource,
			step,
			dataSet,
			items,
			notes,
			cancellationToken);

		// A new data set copy is made only when the relation titles changed the display name.
		ProjectKnowledgeDataSet relationAdjustedDataSet = relationResult.DisplayName == dataSet.DisplayName
			? dataSet
			: dataSet with { DisplayName = relationResult.DisplayName };
		// The lazy filter chain built above, including relation filters, is evaluated here,
		// exactly once.
		var filteredItems = relationResult.Items.ToList();

		cancellationToken.ThrowIfCancellationRequested();

		// Count, Group and a default List branch are handled here; Search and any other operation
		// fall through to List.
		ProjectKnowledgeStepResult result = step.Operation switch
		{
			ProjectKnowledgeOperation.Count => Count(
				step,
				relationAdjustedDataSet,
				filteredItems.Count),
			ProjectKnowledgeOperation.Group => Group(
				step,
				relationAdjustedDataSet,
				definition,
				filteredItems),
			_ => List(
				step,
				relationAdjustedDataSet,
				definition,
				filteredItems)
		};
		return result with
		{
			AppliedConstraints = DescribeConstraints(_catalog, step, definition)
		};
	}

	/// <summary>
	/// Produces one row holding the count as an invariant-culture string, attributed to the data
	/// set's collection source; it is never marked as truncated.
	/// </summary>
	static ProjectKnowledgeStepResult Count(
		ProjectKnowledgeQueryStep step,
		ProjectKnowledgeDataSet dataSet,
		int count)
	{
		return new ProjectKnowledgeStepResult(
			step.StepId,
			step.Entity,
			step.Operation,
			$"Anzahl {dataSet.DisplayName}",
			count,
			[new ProjectKnowledgeColumn("count", ProjectKnowledgeLocalization.Count, ProjectKnowledgeFieldType.Integer)],
			[new ProjectKnowledgeRow(
				new Dictionary<string, string>
				{
					["count"] = count.ToString(CultureInfo.InvariantCulture)
				},
				[dataSet.CollectionSource.SourceId])],
			[dataSet.CollectionSource],
			false);
	}

	static ProjectKnowledgeStepResult List(
		ProjectKnowledgeQueryStep step,
		ProjectKnowledgeDataSet dataSet,
		ProjectKnowledgeEntityDefinition definition,
		IReadOnlyList<ProjectKnowledgeItem> items)
	{
		// Sorting happens before Limit is applied, so the shown rows are the first items of the
		// full sorted order.
		var ordered = Order(items, step.SortBy, step.SortDescending)
			.Take(step.Limit)
			.ToList();
		// When no fields are requested, the first five fields of the entity definition are used.
		var fields = step.Fields.Count > 0
			? step.Fields
			: definition.Fields.Select(field => field.Name).Take(5).ToArray();

		var columns = CreateColumns(definition, fields);
		// Row keys use the requested field spellings in a case-insensitive dictionary, so
		// requesting the same field twice in different case makes ToDictionary throw.
		var rows = ordered.Select(item => new ProjectKnowledgeRow(
			fields.ToDictionary(
				field => field,
				field => Format(item.Values.GetValueOrDefault(field)),
				StringComparer.OrdinalIgnoreCase),
			ItemSources(item).Select(source => source.SourceId).ToArray()))
			.ToList();
		var sources = ordered
			.SelectMany(ItemSources)
			.DistinctBy(source => source.SourceId, StringComparer.Ordinal)
			.ToList();

		// The total is the count before the limit. For example, 30 matching items with limit 10
		// report 30 and set the truncated flag.
		return new ProjectKnowledgeStepResult(
			step.StepId,
			step.Entity,
			step.Operation,
			dataSet.DisplayName,
			items.Count,
			columns,
			rows,
			sources,
			items.Count > ordered.Count);
	}

	static IReadOnlyList<ProjectKnowledgeSource> ItemSources(ProjectKnowledgeItem item)
	{
		// Puts the item's primary source first, then adds its additional sources, keeping one
		// entry per SourceId.
		return new[] { item.Source }.Concat(item.AdditionalSources ?? [])
			.DistinctBy(source => source.SourceId, StringComparer.Ordinal)
			.ToArray();
	}

	static ProjectKnowledgeStepResult Group(
		ProjectKnowledgeQueryStep step,
		ProjectKnowledgeDataSet dataSet,
		ProjectKnowledgeEntityDefinition definition,
		IReadOnlyList<ProjectKnowledgeItem> items)
	{
		// The null-forgiving operator makes GroupBy a precondition for Group steps; a missing
		// value fails later when the field is looked up.
		var groupField = step.GroupBy!;
		// Keys are formatted values, with a localized empty marker for missing values, grouped
		// case-insensitively. For example, A, A, B, C with limit 2 gives rows A:2 and B:1, a total
		// of 3 and the truncated flag set.
		var groups = items
			.GroupBy(
				item => Format(item.Values.GetValueOrDefault(groupField)) ?? ProjectKnowledgeLocalization.EmptyValue,
				StringComparer.OrdinalIgnoreCase)
			.Select(group => new { Value = group.Key, Count = group.Count() })
			.OrderByDescending(group => group.Count)
			.ThenBy(group => group.Value, StringComparer.OrdinalIgnoreCase)
			.ToList();
		var ordered = groups.Take(step.Limit).ToList();
		var field = definition.Fields.Single(item => string.Equals(item.Name, groupField, StringComparison.OrdinalIgnoreCase));

		return new ProjectKnowledgeStepResult(
			step.StepId,
			step.Entity,
			step.Operation,
			ProjectKnowledgeLocalization.GroupTitle(dataSet.DisplayName, field.DisplayName),
			groups.Count,
			[
				new ProjectKnowledgeColumn(groupField, field.DisplayName, field.Type),
				new ProjectKnowledgeColumn("count", ProjectKnowledgeLocalization.Count, ProjectKnowledgeFieldType.Integer)
			],
			ordered.Select(group => new ProjectKnowledgeRow(
				new Dictionary<string, string>
				{
					[groupField] = group.Value,
					["count"] = group.Count.ToString(CultureInfo.InvariantCulture)
				},
				[dataSet.CollectionSource.SourceId])).ToList(),
			[dataSet.CollectionSource],
			groups.Count > ordered.Count);
	}

	static IEnumerable<ProjectKnowledgeItem> Order(
		IEnumerable<ProjectKnowledgeItem> items,
		string? field,
		bool descending)
	{
		// Without a sort field the incoming order is kept.
		if (string.IsNullOrWhiteSpace(field))
			return items;

		return descending
			? items.OrderByDescending(item => item.Values.GetValueOrDefault(field), ProjectKnowledgeValueComparer.Instance)
			: items.OrderBy(item => item.Values.GetValueOrDefault(field), ProjectKnowledgeValueComparer.Instance);
	}

	static bool MatchesSearch(
		ProjectKnowledgeItem item,
		ProjectKnowledgeEntityDefinition definition,
		string text)
	{
		// An item matches when any searchable field's invariant-formatted value contains the text
		// case-insensitively; dates are searched in their UTC round-trip form, not the localized
		// display form.
		return definition.Fields
			.Where(field => field.Searchable)
			.Select(field => Format(item.Values.GetValueOrDefault(field.Name)))
			.Any(value => value?.Contains(text, StringComparison.OrdinalIgnoreCase) == true);
	}

	static bool MatchesFilter(
		ProjectKnowledgeItem item,
		ProjectKnowledgeEntityDefinition definition,
		ProjectKnowledgeFilter filter)
	{
		var field = definition.Fields.Single(candidate =>
			string.Equals(candidate.Name, filter.Field, StringComparison.OrdinalIgnoreCase));
		// A missing value is null and is passed on to Compare, where the Convert calls turn null
		// into 0, false or DateTime.MinValue.
		object? actual = item.Values.GetValueOrDefault(field.Name);
		// A missing date fails every operator, including NotEquals.
		if (field.Type == ProjectKnowledgeFieldType.DateTime && actual is null)
			return false;

		// Compare runs for every operator, so the filter value must parse for the field's type
		// even for Contains and StartsWith.
		int compare = Compare(actual, filter.Value, field.Type);
		return filter.Operator switch
		{
			ProjectKnowledgeFilterOperator.Equals => compare == 0,
			ProjectKnowledgeFilterOperator.NotEquals => compare != 0,
			ProjectKnowledgeFilterOperator.Contains => Format(actual)?.Contains(filter.Value, StringComparison.OrdinalIgnoreCase) == true,
			ProjectKnowledgeFilterOperator.StartsWith => Format(actual)?.StartsWith(filter.Value, StringComparison.OrdinalIgnoreCase) == true,
			ProjectKnowledgeFilterOperator.GreaterThan => compare > 0,
			ProjectKnowledgeFilterOperator.GreaterThanOrEqual => compare >= 0,
			ProjectKnowledgeFilterOperator.LessThan => compare < 0,
			ProjectKnowledgeFilterOperator.LessThanOrEqual => compare <= 0,
			_ => false
		};
	}

	static int Compare(object? value, string expected, ProjectKnowledgeFieldType type)
	{
		// The expected value is parsed with invariant culture. Identifiers are compared as 64-bit
		// integers, and unlisted types fall back to case-insensitive ordinal text, where a null
		// value sorts before any text.
		return type switch
		{
			ProjectKnowledgeFieldType.Integer or ProjectKnowledgeFieldType.Identifier
				=> Convert.ToInt64(value, CultureInfo.InvariantCulture)
					.CompareTo(long.Parse(expected, NumberStyles.Integer, CultureInfo.InvariantCulture)),
			ProjectKnowledgeFieldType.Decimal
				=> Convert.ToDecimal(value, CultureInfo.InvariantCulture)
					.CompareTo(decimal.Parse(expected, NumberStyles.Number, CultureInfo.InvariantCulture)),
			ProjectKnowledgeFieldType.Boolean
				=> Convert.ToBoolean(value, CultureInfo.InvariantCulture)
					.CompareTo(bool.Parse(expected)),
			ProjectKnowledgeFieldType.DateTime when value is DateTimeOffset offset
				=> offset.CompareTo(DateTimeOffset.Parse(expected, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind)),
			ProjectKnowledgeFieldType.DateTime
				=> Convert.ToDateTime(value, CultureInfo.InvariantCulture)
					.CompareTo(DateTime.Parse(expected, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind)),
			_ => string.Compare(Format(value), expected, StringComparison.OrdinalIgnoreCase)
		};
	}

	static IReadOnlyList<ProjectKnowledgeColumn> CreateColumns(
		ProjectKnowledgeEntityDefinition definition,
		IReadOnlyList<string> fields)
	{
		return fields.Select(name =>
		{
			// Columns take the field's canonical name and type from the definition; an unknown
			// field makes Single throw.
			var field = definition.Fields.Single(candidate =>
				string.Equals(candidate.Name, name, StringComparison.OrdinalIgnoreCase));
			return new ProjectKnowledgeColumn(field.Name, field.DisplayName, field.Type);
		}).ToList();
	}

	static string? Format(object? value)
	{
		// Produces the invariant text used for matching, grouping, ids and row cells: dates become
		// UTC round-trip strings, booleans become lowercase "true" and "false", and formattable
		// values use invariant culture.
		return value switch
		{
			null => null,
			DateTime date => date.ToUniversalTime().ToString("O", CultureInfo.InvariantCulture),
			DateTimeOffset date => date.ToUniversalTime().ToString("O", CultureInfo.InvariantCulture),
			bool boolean => boolean ? "true" : "false",
			IFormattable formattable => formattable.ToString(null, CultureInfo.InvariantCulture),
			_ => value.ToString()
		};
	}

	static RelationApplicationResult ApplyRelations(
		ProjectKnowledgeCatalog catalog,
		IProjectKnowledgeDataSource dataSource,
		ProjectKnowledgeQueryStep step,
		ProjectKnowledgeDataSet sourceDataSet,
		IEnumerable<ProjectKnowledgeItem> sourceItems,
		List<string> notes,
		CancellationToken cancellationToken)
	{
		// Without relations, the items and display name pass through unchanged and no
		// relation-capable source is needed.
		IReadOnlyList<ProjectKnowledgeRelationConstraint> relations = step.Relations ?? [];
		if (relations.Count == 0)
			return new RelationApplicationResult(sourceItems, sourceDataSet.DisplayName);

		if (dataSource is not IProjectKnowledgeRelationDataSource relationDataSource)
			throw new InvalidOperationException(
				"Der Knowledge-Provider unterstützt die angeforderte Relationsabfrage nicht.");

		IEnumerable<ProjectKnowledgeItem> filteredSourceItems = sourceItems;
		string displayName = sourceDataSet.DisplayName;

		foreach (var relation in relations)
		{
			cancellationToken.ThrowIfCancellationRequested();

			ProjectKnowledgeDataSet targetDataSet = dataSource.Read(
				relation.TargetEntity,
				cancellationToken);
			// Links are requested for the whole source data set, not only the items that survived
			// the step's filters.
			ProjectKnowledgeRelationDataSet relationDataSet = relationDataSource.ReadRelation(
				sourceDataSet,
				targetDataSet,
				cancellationToken);
			ValidateRelationDataSets(
				step.Entity,
				relation.TargetEntity,
				targetDataSet,
				relationDataSet);

			catalog.Schema.TryGetEntity(
				relation.TargetEntity,
				out var targetDefinition);
			IEnumerable<ProjectKnowledgeItem> targetItems = targetDataSet.Items;
			foreach (ProjectKnowledgeFilter filter in relation.TargetFilters)
				targetItems = targetItems.Where(item =>
					MatchesFilter(item, targetDefinition, filter));

			// Target ids come only from target items that pass the relation's target filters.
			HashSet<string> authorizedTargetIds = targetItems
				.Select(TryGetId)
				.OfType<string>()
				.ToHashSet(StringComparer.OrdinalIgnoreCase);
			HashSet<string> authorizedSourceIds = sourceDataSet.Items
				.Select(TryGetId)
				.OfType<string>()
				.ToHashSet(StringComparer.OrdinalIgnoreCase);
			// A link counts only if both ends are known ids. For example, with source ids 1, 2, 3,
			// links (1,a), (2,b), (4,a) and filtered targets {a}, the related set is {1}; the link
			// from 4 is ignored.
			HashSet<string> relatedSourceIds = relationDataSet.Links
				.Where(link => authorizedSourceIds.Contains(link.SourceId)
					&& authorizedTargetIds.Contains(link.TargetId))
				.Select(link => link.SourceId)
				.ToHashSet(StringComparer.OrdinalIgnoreCase);

			// With Exists, the example above keeps item 1; with the other operator it keeps 2 and
			// 3. Items without an id are dropped either way, and successive relations narrow the
			// same sequence.
			filteredSourceItems = relation.Operator == ProjectKnowledgeRelationOperator.Exists
				? filteredSourceItems.Where(item =>
					TryGetId(item) is { } id && relatedSourceIds.Contains(id))
				: filteredSourceItems.Where(item =>
					TryGetId(item) is { } id && !relatedSourceIds.Contains(id));
			// Titles nest, each one wrapping the previous display name.
			displayName = ProjectKnowledgeLocalization.RelationTitle(
				displayName,
				targetDataSet.DisplayName,
				relation.Operator);

			notes.AddRange(targetDataSet.Notes ?? []);
			notes.AddRange(relationDataSet.Notes ?? []);
		}

		return new RelationApplicationResult(filteredSourceItems, displayName);
	}

	/// <summary>
	/// The target data set and both ends of the link set must all name the requested entities,
	/// compared case-insensitively; any mismatch throws.
	/// </summary>
	static void ValidateRelationDataSets(
		string sourceEntity,
		string targetEntity,
		ProjectKnowledgeDataSet targetDataSet,
		ProjectKnowledgeRelationDataSet relationDataSet)
	{
		if (!string.Equals(
				targetDataSet.Entity,
				targetEntity,
				StringComparison.OrdinalIgnoreCase)
			|| !string.Equals(
				relationDataSet.SourceEntity,
				sourceEntity,
				StringComparison.OrdinalIgnoreCase)
			|| !string.Equals(
				relationDataSet.TargetEntity,
				targetEntity,
				StringComparison.OrdinalIgnoreCase))
		{
			throw new InvalidOperationException(
				"Der Knowledge-Provider lieferte einen unpassenden Relationsdatensatz.");
		}
	}

	static string? TryGetId(ProjectKnowledgeItem item)
	{
		// Ids are read from the "id" value and formatted, so an integer 42 and the text "42" match
		// the same id.
		return Format(item.Values.GetValueOrDefault("id"));
	}

	/// <summary>
	/// Items stay lazy here and are evaluated by the caller.
	/// </summary>
	sealed record RelationApplicationResult(
		IEnumerable<ProjectKnowledgeItem> Items,
		string DisplayName);

	/// <summary>
	/// Orders sort values: nulls first, numbers of any numeric type compared as decimal, and dates
	/// of the same kind compared directly. Every other mix is compared as case-insensitive
	/// formatted text, so the number 10 sorts before the text "9".
	/// </summary>
	sealed class ProjectKnowledgeValueComparer : IComparer<object?>
	{
		public static ProjectKnowledgeValueComparer Instance { get; } = new();

		public int Compare(object? left, object? right)
		{
			if (ReferenceEquals(left, right))
				return 0;
			if (left is null)
				return -1;
			if (right is null)
				return 1;

			// A Single or Double value outside the decimal range, or NaN, makes Convert.ToDecimal
			// throw.
			if (IsNumber(left) && IsNumber(right))
				return Convert.ToDecimal(left, CultureInfo.InvariantCulture)
					.CompareTo(Convert.ToDecimal(right, CultureInfo.InvariantCulture));
			if (left is DateTime leftDate && right is DateTime rightDate)
				return leftDate.CompareTo(rightDate);
			if (left is DateTimeOffset leftOffset && right is DateTimeOffset rightOffset)
				return leftOffset.CompareTo(rightOffset);

			return string.Compare(
				Format(left),
				Format(right),
				StringComparison.OrdinalIgnoreCase);
		}

		static bool IsNumber(object value)
		{
			// Char and Boolean are deliberately absent, so they fall through to text comparison.
			return Type.GetTypeCode(value.GetType()) switch
			{
				TypeCode.SByte
					or TypeCode.Byte
					or TypeCode.Int16
					or TypeCode.UInt16
					or TypeCode.Int32
					or TypeCode.UInt32
					or TypeCode.Int64
					or TypeCode.UInt64
					or TypeCode.Single
					or TypeCode.Double
					or TypeCode.Decimal => true,
				_ => false
			};
		}
	}
}
