using System.Collections;
using System.Data.Common;

namespace Ralvenor.VoyagerLibrary.Core.Data.Abstract
{
    /// <summary>
    /// The parameters of one command; callers enumerate it as DbParameter objects.
    /// </summary>
    public interface IAdoNetParameterCollection : IList
    {
    }

    /// <summary>
    /// Creates a provider-specific parameter for the querier's database.
    /// </summary>
    public interface IAdoNetParameterCreator
    {
        DbParameter CreateParameter(string name, object value);
    }

    /// <summary>
    /// A transaction on one connection; the querier runs its commands in it until the scope is
    /// disposed. Disposing without Commit rolls back.
    /// </summary>
    public interface IAdoNetTransactionScope : IDisposable
    {
        void Commit();
        void Rollback();
    }
}
