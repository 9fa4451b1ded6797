/*
 * Moves for a test library item: to the first or last place, or one step up or down.
 */
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Code.Authentication;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary
{
    public enum TestLibraryReorderDirection
    {
        First,
        Up,
        Down,
        Last,
    }
}
