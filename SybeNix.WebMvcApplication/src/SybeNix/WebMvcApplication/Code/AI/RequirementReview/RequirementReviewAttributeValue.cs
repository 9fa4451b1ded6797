/*
 * Carries one requirement attribute, its field type and inheritance flag, into the attribute
 * materializer.
 */
namespace SybeNix.WebMvcApplication.Code.AI.RequirementReview;

using SybeNix.Runtime.Code.BusinessLogic.Attributes;

public sealed record RequirementReviewAttributeValue(
    int Id,
    string Category,
    string Name,
    string Value,
    AttributeStyleFieldType FieldType,
    bool IsInherited);
