namespace SybeNix.Runtime.Code.BusinessLogic.Projects
{
    /// <summary>
    /// Marks the project object.
    /// </summary>
    public interface IProject
    {
    }
}
