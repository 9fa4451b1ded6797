/*
 * Immutable record that carries an array of titles as a single value.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

public sealed record SimilarCasesRequest(string[] Titles);
