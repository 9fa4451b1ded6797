namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Trash
{
    /// <summary>
    ///     The library object is still used in a test plan.
    /// </summary>
    public sealed class ProjectTrashReferencedException : System.InvalidOperationException
    {
        /// <summary>
        /// Raised to report a library object still used in a test plan; the message is fixed.
        /// </summary>
        public ProjectTrashReferencedException() : base("The library object is still used in a test plan.")
        {
        }
    }
}
