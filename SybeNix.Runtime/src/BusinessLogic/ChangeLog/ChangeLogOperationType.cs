/*
 * Kinds of change-log operations, with Unknown as the zero default.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.ChangeLog
{
    public enum ChangeLogOperationType
    {
        Unknown,
        Create,
        Update,
        Delete,
        CreateOrUpdate,
        RestoreFromTrash,
        DeleteFromTrash
    }
}
