/*
 * Typed parameter collection for VistaDB commands. Both constructors defer to the generic base,
 * and the second one passes it any DbParameter instances supplied.
 */
using System.Data.Common;
using System.Runtime.InteropServices;
using Ralvenor.VoyagerLibrary.Core.Data.Base;
using VistaDB.Provider;

namespace SybeNix.Runtime.Code.Data.VistaDB;

[ComVisible(false)]
public class AdoNetVistaDBParameterCollection : AdoNetBaseParameterCollection<VistaDBParameter>
{
    public AdoNetVistaDBParameterCollection()
    {
    }

    public AdoNetVistaDBParameterCollection(params DbParameter[] parameters)
        : base(parameters)
    {
    }
}
