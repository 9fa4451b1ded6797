namespace RuntimeWebMain.AI.ProjectKnowledge;

/// <summary>Declared semantic type. Unknown values from data sources are excluded from filtering and grouping.</summary>
public enum ProjectKnowledgeFieldType
{
    /// <summary>Text without independent character semantics; verbatim content is admitted only through explicit Document Retrieval.</summary>
    String = 1,
    /// <summary>Whole number.</summary>
    Integer = 2,
    /// <summary>Decimal number.</summary>
    Decimal = 3,
    /// <summary>Boolean value.</summary>
    Boolean = 4,
    /// <summary>Date or date/time.</summary>
    DateTime = 5,
    /// <summary>Stable identifier.</summary>
    Identifier = 6,
    Date = 7,
    Number = 8,
    Reference = 9
}

/// <summary>Whether the metric returns a value or grouped rows.</summary>
public enum ProjectKnowledgeOperation
{
    /// <summary>Single aggregate value.</summary>
    Count = 1,
    /// <summary>Distinct rows resulting from explicit filters.</summary>
    List = 2,
    /// <summary>Deterministic lexical search over fields approved for user input and search.</summary>
    Search = 3,
    /// <summary>Group by one approved field.</summary>
    Group = 4,
    ContentSearch = 5,
    /// <summary>The rows an explicit filter selects (the chat context's items by id): the same operation as List.</summary>
    Query = List
}

/// <summary>Parsed filter operator.</summary>
public enum ProjectKnowledgeFilterOperator
{
    /// <summary>Exact value.</summary>
    Equals = 1,
    /// <summary>Exclusion.</summary>
    NotEquals = 2,
    /// <summary>Case-insensitive text containment.</summary>
    Contains = 3,
    /// <summary>Case-insensitive prefix.</summary>
    StartsWith = 4,
    /// <summary>Greater than, only for numeric or date fields.</summary>
    GreaterThan = 5,
    /// <summary>Greater than or equal, only for numeric or date fields.</summary>
    GreaterThanOrEqual = 6,
    /// <summary>Less than, only for numeric or date fields.</summary>
    LessThan = 7,
    /// <summary>Less than or equal, only for numeric or date fields.</summary>
    LessThanOrEqual = 8,
    Before = 9,
    Between = 10,
    /// <summary>Exact value: the same operator as Equals.</summary>
    Equal = Equals,
    In = 12,
    OnOrAfter = 13,
    OnOrBefore = 14
}

/// <summary>Absence or presence of a governed relation target.</summary>
public enum ProjectKnowledgeRelationOperator
{
    /// <summary>At least one target exists.</summary>
    Exists = 1,
    /// <summary>No target exists.</summary>
    NotExists = 2,
    Count = 3
}
