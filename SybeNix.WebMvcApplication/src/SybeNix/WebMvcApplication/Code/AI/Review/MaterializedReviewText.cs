/*
 * A record pairing review text with a flag that marks it as truncated.
 */
namespace SybeNix.WebMvcApplication.Code.AI.Review;

public sealed record MaterializedReviewText(string Value, bool IsTruncated);
