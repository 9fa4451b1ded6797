/*
 * Supplies the table ID, table name and project that change-log code needs.
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Runtime.Code.BusinessLogic.ChangeLog
{
    public interface IChangeLogProvider
    {
        int TableID { get; }
        string TableName { get; }
        Project Project { get; }
    }
}
