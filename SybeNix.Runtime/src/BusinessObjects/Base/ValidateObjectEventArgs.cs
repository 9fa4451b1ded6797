/*
 * Event arguments that carry one DBObjectBase, fixed in the constructor and readable afterwards
 * through Obj.
 */
using System;

namespace SybeNix.Runtime.Code.BusinessObjects.Base
{
    public class ValidateObjectEventArgs : EventArgs
    {
        private readonly DBObjectBase _obj;

        public ValidateObjectEventArgs(DBObjectBase obj)
        {
            _obj = obj;
        }

        public DBObjectBase Obj
        {
            get
            {
                return _obj;
            }
        }
    }
}
