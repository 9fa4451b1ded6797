using System.Data.Common;
using Ralvenor.VoyagerLibrary.Core.Data.Base;
using VistaDB.Provider;

namespace SybeNix.Runtime.Code.Data.VistaDB
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public sealed class AdoNetVistaDBUpdater : AdoNetBaseUpdater<VistaDBCommand, VistaDBConnection, VistaDBDataAdapter, VistaDBParameter>
    {
        public AdoNetVistaDBUpdater(AdoNetVistaDBQuerier querier) : base(querier)
        {
        }

        protected override DbCommandBuilder CreateCommandBuilder(VistaDBDataAdapter adapter) => new VistaDBCommandBuilder(adapter);
    }
}
