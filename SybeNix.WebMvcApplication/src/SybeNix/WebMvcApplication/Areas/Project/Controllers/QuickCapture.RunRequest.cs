/*
 * Immutable record that carries an array of case ids as a single value.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

public sealed record LibraryQuickCaptureRunRequest(
    int[] CaseIds);
