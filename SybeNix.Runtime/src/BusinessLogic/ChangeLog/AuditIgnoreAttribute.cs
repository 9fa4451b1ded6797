namespace SybeNix.Runtime.Code.BusinessLogic.ChangeLog
{
    /// <summary>
    /// Marks a property that the change log does not record.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class AuditIgnoreAttribute : System.Attribute
    {
    }
}
