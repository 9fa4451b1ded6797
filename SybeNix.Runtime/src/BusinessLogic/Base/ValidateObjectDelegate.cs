/*
 * Signature for a callback that validates one database object and returns nothing.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Base
{
    public delegate void ValidateObjectDelegate(DBObjectBase obj);
}
