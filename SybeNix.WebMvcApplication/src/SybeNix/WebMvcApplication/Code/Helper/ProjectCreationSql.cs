/*
 * Checks and prepares a SQL Server database as the destination for a project, then copies a
 * project into it. ProbeAsync and CheckTargetAsync only test login, permission and emptiness.
 * ImportAsync locks the target name, creates the database when allowed, copies inside a
 * serializable transaction scope and calls publish before completing it. If anything fails after
 * this code created the database, the database is dropped again, but only while its id and
 * creation date still match. Failures surface as ProjectCreationSqlException with a message key
 * and provider details.
 */
using System.Data.Common;
using System.Security.Cryptography;
using System.Transactions;
using Microsoft.Data.SqlClient;
using PC = SybeNix.Runtime.Code.BusinessLogic.Encryption.EncryptionHelper;
using PP = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
using PM = SybeNix.Runtime.Code.BusinessLogic.Projects.Moving;

namespace SybeNix.WebMvcApplication.Code.Helper;

public static class ProjectCreationSql
{
    /// <summary>
    /// Connects with a 10 second timeout; user name and password are set only for SQL
    /// authentication, with null turned into empty strings and only the user name trimmed.
    /// </summary>
    public static SqlConnectionStringBuilder CreateConnection(string server,string database,bool integratedSecurity,string userName,string password)
    { SqlConnectionStringBuilder builder=new()
        { DataSource=server.Trim(),
          InitialCatalog=database.Trim(),
          IntegratedSecurity=integratedSecurity,
          ConnectTimeout=10 };
        if(!integratedSecurity)
        { builder.UserID=userName?.Trim()??string.Empty;
          builder.Password=password??string.Empty; }
        return builder; }

    /// <summary>
    /// Proves the server is reachable and the login works by opening master; with createIfMissing
    /// it also requires create rights, without looking at the target database.
    /// </summary>
    public static async Task ProbeAsync(SqlConnectionStringBuilder destination,bool createIfMissing,CancellationToken cancellationToken)
    { try
      { await using SqlConnection master=new(MasterConnectionString(destination));
          await master.OpenAsync(cancellationToken);
          if(createIfMissing) await EnsureCreatePermissionAsync(master,cancellationToken); }
      catch(SqlException exception)
      { throw ConnectionError(exception); } }

    /// <summary>
    /// A missing target is an error unless createIfMissing, in which case only the create
    /// permission is checked; an existing target must open and be empty.
    /// </summary>
    public static async Task CheckTargetAsync(SqlConnectionStringBuilder destination,bool createIfMissing,CancellationToken cancellationToken)
    { string name=ValidateTargetName(destination);
      try
      { await using SqlConnection master=new(MasterConnectionString(destination));
          await master.OpenAsync(cancellationToken);
          if(await FindDatabaseAsync(master,name,cancellationToken) is null)
          { if(!createIfMissing) throw new ProjectCreationSqlException("SqlTargetMissing");
              await EnsureCreatePermissionAsync(master,cancellationToken);
              return; }
          await using SqlConnection target=new(destination.ConnectionString);
          await target.OpenAsync(cancellationToken);
          await RequireEmptyTargetAsync(target,cancellationToken); }
      catch(SqlException exception)
      { throw ConnectionError(exception); } }

    public static async Task ImportAsync(PP source,SqlConnectionStringBuilder destination,bool createIfMissing,Action publish,CancellationToken cancellationToken)
    { string name=ValidateTargetName(destination);
      try
      { await using SqlConnection master=new(MasterConnectionString(destination));
          await master.OpenAsync(cancellationToken);
          // The lock is owned by the master session, so it holds for the whole import and ends
          // when that connection is disposed.
          await LockAsync(master,name,cancellationToken);
          DatabaseStamp? created=null;
          try
          { DatabaseStamp? existing=await FindDatabaseAsync(master,name,cancellationToken);
              if(existing is null)
              { if(!createIfMissing) throw new ProjectCreationSqlException("SqlTargetMissing");
                  await EnsureCreatePermissionAsync(master,cancellationToken);
                  cancellationToken.ThrowIfCancellationRequested();
                  await SqlServerDatabaseProvisioningHelper.CreateDatabaseAsync(master,name);
                  // The new database's id and creation date are read without cancellation, so
                  // cleanup can later prove it drops the database this call created.
                  DatabaseStamp stamp=await FindDatabaseAsync(master,name,CancellationToken.None) ?? throw new ProjectCreationSqlException("SqlTransferFailed");
                  created=stamp; }
              TransactionOptions transactionOptions=new()
              { IsolationLevel=System.Transactions.IsolationLevel.Serializable,
                Timeout=TimeSpan.FromMinutes(10) };
              using TransactionScope transaction=new(TransactionScopeOption.RequiresNew,transactionOptions,TransactionScopeAsyncFlowOption.Enabled);
              // With pooling off, disposing this connection really ends its session on the new
              // database, which could otherwise keep a later DROP DATABASE from succeeding.
              SqlConnectionStringBuilder transferBuilder=new(destination.ConnectionString) { Pooling=false };
              await using SqlConnection target=new(transferBuilder.ConnectionString);
              await target.OpenAsync(cancellationToken);
              await RequireEmptyTargetAsync(target,cancellationToken);
              Copy(source,transferBuilder,target,cancellationToken);
              cancellationToken.ThrowIfCancellationRequested();
              // publish runs before Complete, so if it throws, the transaction rolls back and a
              // newly created database is dropped.
              publish();
              cancellationToken.ThrowIfCancellationRequested();
              transaction.Complete(); }
          catch
          { if(created is DatabaseStamp stamp) await DropOwnedDatabaseAsync(master,name,stamp);
              throw; } }
      catch(SqlException exception) { throw ConnectionError(exception); }
      catch(TransactionException exception) { throw new ProjectCreationSqlException("SqlTransferFailed",null,exception.GetType().Name); } }

    /// <summary>
    /// Cancellation passes through unchanged, while any other failure becomes SqlTransferFailed
    /// with the SQL error number or exception type name.
    /// </summary>
    private static void Copy(PP source,SqlConnectionStringBuilder destination,SqlConnection target,CancellationToken cancellationToken)
    { try
      { using PM.IMoveConfiguration sourceConfiguration=PM.MoveConfigurationHelper.Create(source);
          using PM.SqlServerMoveConfiguration destinationConfiguration=new() { AlternativeConnectionStringForConfigFile=ProtectedConnectionString(destination) };
          destinationConfiguration.Initialize(destination);
          using PM.ProjectMover mover=new(sourceConfiguration,destinationConfiguration,_=>cancellationToken.ThrowIfCancellationRequested());
          mover.MoveToEmptySqlDatabase(target);
          mover.AdjustProjectConfiguration(source); }
      catch(SqlException exception) { throw new ProjectCreationSqlException("SqlTransferFailed",exception.Number); }
      catch(Exception exception) when(exception is not OperationCanceledException) { throw new ProjectCreationSqlException("SqlTransferFailed",null,exception.GetType().Name); } }

    private static string ValidateTargetName(SqlConnectionStringBuilder destination)
    { string name=destination.InitialCatalog;
      // The name is later bracket-quoted into DROP DATABASE and used in the lock key, so overlong
      // names, control characters and any name the provisioning helper objects to are rejected
      // first.
      if(name.Length > 128 || name.Any(char.IsControl) || !string.IsNullOrEmpty(SqlServerDatabaseProvisioningHelper.ValidateNewDatabaseName(name))) throw new ProjectCreationSqlException("SqlInvalidDatabaseName");
      return name; }

    /// <summary>
    /// A random placeholder is set as the password and then replaced, so the protected text appears
    /// exactly as returned rather than formatted by the builder; integrated security or an empty
    /// password skips protection.
    /// </summary>
    private static string ProtectedConnectionString(SqlConnectionStringBuilder destination)
    { SqlConnectionStringBuilder result=new(destination.ConnectionString) { Pooling=true };
      if(result.IntegratedSecurity || string.IsNullOrEmpty(result.Password)) return result.ConnectionString;
      string protectedPassword=PC.CheckProtect(result.Password,true,true);
      string placeholder=Guid.NewGuid().ToString("N");
      result.Password=placeholder;
      return result.ConnectionString.Replace(placeholder,protectedPassword,StringComparison.Ordinal); }

    private static string MasterConnectionString(SqlConnectionStringBuilder destination)
    { SqlConnectionStringBuilder builder=new(destination.ConnectionString) { InitialCatalog="master", Pooling=false, Enlist=false };
      return builder.ConnectionString; }

    /// <summary>
    /// Known SQL Server errors: 18456 failed login, 262 permission denied, 1801 database already
    /// exists, 916 and 4060 database not accessible; anything else counts as unavailable.
    /// </summary>
    private static ProjectCreationSqlException ConnectionError(SqlException exception)
    => exception.Number switch
    { 18456=>new("SqlLoginFailed",exception.Number),
      262=>new("SqlCreatePermission",exception.Number),
      1801=>new("SqlTargetBusy",exception.Number),
      916 or 4060=>new("SqlTargetAccess",exception.Number),
      _=>new("SqlUnavailable",exception.Number) };

    /// <summary>
    /// Identifies one database instance, so a later database with the same name is not mistaken for
    /// it.
    /// </summary>
    private readonly record struct DatabaseStamp(int Id,DateTime CreatedAt);

    private static async Task<DatabaseStamp?> FindDatabaseAsync(SqlConnection connection,string name,CancellationToken cancellationToken)
    { await using SqlCommand command=connection.CreateCommand();
      command.CommandText="SELECT [database_id], [create_date] FROM sys.databases WHERE [name] = @name";
      command.Parameters.AddWithValue("@name",name);
      await using SqlDataReader result=await command.ExecuteReaderAsync(cancellationToken);
      return await result.ReadAsync(cancellationToken) ? new DatabaseStamp(result.GetInt32(0),result.GetDateTime(1)) : null; }

    private static async Task LockAsync(SqlConnection master,string name,CancellationToken cancellationToken)
    { await using SqlCommand command=master.CreateCommand();
      command.CommandText="""
DECLARE @result INT;
EXEC @result = sys.sp_getapplock @Resource=@key, @LockMode='Exclusive', @LockOwner='Session', @LockTimeout=0;
SELECT @result;
""";
      // Upper-casing makes names that differ only in case share one lock.
      command.Parameters.AddWithValue("@key","SybeNix.ProjectCreation."+name.ToUpperInvariant());
      object? result=await command.ExecuteScalarAsync(cancellationToken);
      // With a zero timeout, a negative result means another session already holds the lock.
      if(Convert.ToInt32(result) < 0) throw new ProjectCreationSqlException("SqlTargetBusy"); }

    private static async Task EnsureCreatePermissionAsync(SqlConnection master,CancellationToken cancellationToken)
    { await using SqlCommand command=master.CreateCommand();
      command.CommandText="""
SELECT CASE WHEN HAS_PERMS_BY_NAME(DB_NAME(), 'DATABASE', 'CREATE DATABASE') = 1
    OR HAS_PERMS_BY_NAME(NULL, 'SERVER', 'CREATE ANY DATABASE') = 1
    OR HAS_PERMS_BY_NAME(NULL, 'SERVER', 'ALTER ANY DATABASE') = 1
    OR IS_SRVROLEMEMBER('dbcreator') = 1 THEN 1 ELSE 0 END;
""";
      object? result=await command.ExecuteScalarAsync(cancellationToken);
      if(Convert.ToInt32(result)!=1) throw new ProjectCreationSqlException("SqlCreatePermission"); }

    private static async Task RequireEmptyTargetAsync(SqlConnection target,CancellationToken cancellationToken)
    { await using SqlCommand command=target.CreateCommand();
      // Returns -1 when the login cannot view definitions, since then an empty-looking catalog
      // proves nothing; 1 for any user object, database-level trigger or user-defined type; 0 only
      // when none exist.
      command.CommandText="""
IF ISNULL(HAS_PERMS_BY_NAME(DB_NAME(), 'DATABASE', 'VIEW DEFINITION'), 0) <> 1
    SELECT -1;
ELSE IF EXISTS (SELECT 1 FROM sys.objects WHERE is_ms_shipped=0)
    OR EXISTS (SELECT 1 FROM sys.triggers WHERE parent_class=0 AND is_ms_shipped=0)
    OR EXISTS (SELECT 1 FROM sys.types WHERE is_user_defined=1)
    SELECT 1;
ELSE
    SELECT 0;
""";
      int result=Convert.ToInt32(await command.ExecuteScalarAsync(cancellationToken));
      if(result!=0) throw new ProjectCreationSqlException(result < 0 ? "SqlTargetAccess" : "SqlTargetNotEmpty"); }

    /// <summary>
    /// Runs without cancellation so cleanup still happens after a cancelled import. The drop
    /// happens only if the name still maps to the recorded id and creation date and holds no user
    /// objects; otherwise the THROW surfaces as SqlCleanupFailed.
    /// </summary>
    private static async Task DropOwnedDatabaseAsync(SqlConnection master,string name,DatabaseStamp stamp)
    { try
      { string quotedName=name.Replace("]","]]",StringComparison.Ordinal);
          await using SqlCommand command=master.CreateCommand();
          command.CommandText=$"""
IF EXISTS (SELECT 1 FROM sys.databases WHERE [name]=@name)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM sys.databases WHERE [name]=@name AND [database_id]=@id AND [create_date]=@created)
        THROW 51000, 'Project SQL database identity changed during rollback.', 1;
    IF EXISTS (SELECT 1 FROM [{quotedName}].sys.objects WHERE is_ms_shipped=0)
        THROW 51000, 'Project SQL database is no longer empty during rollback.', 1;
    DROP DATABASE [{quotedName}];
END;
""";
          command.Parameters.AddWithValue("@name",name);
          command.Parameters.AddWithValue("@id",stamp.Id);
          // create_date in sys.databases is datetime, so the parameter is typed to match exactly.
          command.Parameters.Add(new SqlParameter("@created",System.Data.SqlDbType.DateTime) { Value=stamp.CreatedAt });
          await command.ExecuteNonQueryAsync(CancellationToken.None); }
      catch(SqlException exception)
      { throw new ProjectCreationSqlException("SqlCleanupFailed",exception.Number); } }
}

/// <summary>
/// Carries the message key as both Message and ErrorKey, plus the SQL error number or the wrapped
/// exception's type name, without keeping the inner exception.
/// </summary>
public sealed class ProjectCreationSqlException: Exception
{ public ProjectCreationSqlException(string errorKey,int? providerNumber=null,string? providerExceptionType=null): base(errorKey)
  { ErrorKey=errorKey; ProviderNumber=providerNumber; ProviderExceptionType=providerExceptionType; }
  public string ErrorKey{get;} public int? ProviderNumber{get;} public string? ProviderExceptionType{get;}
}
