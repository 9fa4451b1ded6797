namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestStability
{
    /// <summary>
    /// Integer-backed selectable value with localized display text.
    /// </summary>
    /// <param name="Id">Identifier of the value.</param>
    /// <param name="Title">Localized client-visible name.</param>
    public sealed record TestStabilityChoice(int Id, string Title);
}
