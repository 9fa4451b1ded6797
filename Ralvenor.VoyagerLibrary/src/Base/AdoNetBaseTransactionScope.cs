using System.Data;
using System.Data.Common;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;

namespace Ralvenor.VoyagerLibrary.Core.Data.Base
{
    /// <summary>
    /// Gives the querier the transaction that goes with a connection it got from its external
    /// connection provider.
    /// </summary>
    internal interface IAdoNetTransactionHolder
    {
        DbTransaction GetTransaction(IDbConnection connection);
    }

    /// <summary>
    /// Opens one connection with a transaction and makes the querier run all its commands on it
    /// until Dispose; Dispose without Commit rolls back.
    /// </summary>
    public abstract class AdoNetBaseTransactionScope<TConnection> : IAdoNetTransactionScope, IExternalConnectionProvider, IAdoNetTransactionHolder
        where TConnection : DbConnection, new()
    {
        private readonly IAdoNetQuerier _querier;
        private readonly IExternalConnectionProvider _previousProvider;
        private readonly TConnection _connection;
        private DbTransaction _transaction;

        protected AdoNetBaseTransactionScope(IAdoNetQuerier associatedQuerier)
        {
            _querier = associatedQuerier ?? throw new ArgumentNullException(nameof(associatedQuerier));
            _connection = new TConnection { ConnectionString = associatedQuerier.ConnectionString?.ConnectionString };
            _connection.Open();
            _transaction = _connection.BeginTransaction();
            _previousProvider = associatedQuerier.ExternalConnectionProvider;
            associatedQuerier.ExternalConnectionProvider = this;
        }

        IDbConnection IExternalConnectionProvider.GetConnection() => _connection;

        DbTransaction IAdoNetTransactionHolder.GetTransaction(IDbConnection connection) =>
            ReferenceEquals(connection, _connection) ? _transaction : null;

        public void Commit()
        {
            _transaction?.Commit();
            _transaction = null;
            // The cache may hold tables read inside the transaction that it changed.
            _querier.InvalidateData();
        }

        public void Rollback()
        {
            _transaction?.Rollback();
            _transaction = null;
            _querier.InvalidateData();
        }

        public void Dispose()
        {
            if (_transaction != null) Rollback();
            _querier.ExternalConnectionProvider = _previousProvider;
            _connection.Dispose();
        }
    }
}
