/*
 * Display paths of an object: full, parent-only and numbered.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Path
{
    public interface IVisualPathProvider
    {
        string FullVisualPath { get; }
        string FullVisualParentPath { get; }
        string NumberedFullVisualPath { get; }
    }
}
