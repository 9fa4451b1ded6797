using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Base;
using VistaDB.Provider;


namespace SybeNix.Runtime.Code.Data.VistaDB
{
    /// <summary>
    /// Transaktion bei VistaDB
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public sealed class AdoNetVistaDBTransactionScope : AdoNetBaseTransactionScope<VistaDBConnection>
    {
        /// <summary>
        /// Initialisiert die Transaktion
        /// </summary>
        /// <param name="associatedQuerier"></param>
        public AdoNetVistaDBTransactionScope(IAdoNetQuerier associatedQuerier)
            : base(associatedQuerier)
        { }
    }
}
