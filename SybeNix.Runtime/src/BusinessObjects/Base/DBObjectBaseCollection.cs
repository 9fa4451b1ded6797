/*
 * A plain list of DBObjectBase items that adds no members of its own.
 */
using System.Collections.Generic;

namespace SybeNix.Runtime.Code.BusinessObjects.Base
{
    public class DBObjectBaseCollection: List<DBObjectBase>
    {
    }
}
