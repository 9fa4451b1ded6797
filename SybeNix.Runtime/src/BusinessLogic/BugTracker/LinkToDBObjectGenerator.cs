/*
 * Produces a link string for a given database object.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Runtime.Code.BusinessLogic.BugTracker
{
    public delegate string LinkToDBObjectGenerator(DBObjectBase obj);
}
