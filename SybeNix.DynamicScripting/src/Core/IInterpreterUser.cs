/*
 * Contract with two string-returning callbacks, one taking no arguments and one taking an include
 * type and name.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.DynamicScripting.Code.Core
{
    public interface IInterpreterUser
    {
        string GetAdvancedLibrary();

        string OnNeedInclude(string includeType, string includeName);
    }
}
