using System.Diagnostics;
using Hangfire;
using Hangfire.Common;
using Hangfire.Storage;
using SqliteStorage.Hangfire;
using Xunit;

namespace SybeNix.Tests.HangfireStorage;

public static class HangfireStorageJobs
{
    public static int Runs;

    public static void Work() => Interlocked.Increment(ref Runs);
}

public class SqliteStorageTests
{
    static SqliteStorage.Hangfire.SqliteStorage NewStorage(SqliteStorageOptions options = null) =>
        new(Path.Combine(Path.GetTempPath(), $"hangfire-{Guid.NewGuid():N}.sqlite"), options);

    static bool WaitFor(Func<bool> condition)
    {
        var watch = Stopwatch.StartNew();
        while (!condition())
        {
            if (watch.Elapsed > TimeSpan.FromSeconds(20)) return false;
            Thread.Sleep(50);
        }
        return true;
    }

    [Fact]
    public void Background_job_server_runs_an_enqueued_job_to_succeeded()
    {
        var storage = NewStorage();
        var jobId = new BackgroundJobClient(storage).Enqueue(() => HangfireStorageJobs.Work());

        using (new BackgroundJobServer(new BackgroundJobServerOptions { WorkerCount = 1 }, storage))
        using (var connection = storage.GetConnection())
        {
            Assert.True(WaitFor(() => connection.GetStateData(jobId)?.Name == "Succeeded"));
        }
        Assert.True(HangfireStorageJobs.Runs > 0);
        Assert.Equal(1, storage.GetMonitoringApi().GetStatistics().Succeeded);
    }

    [Fact]
    public void Recurring_job_is_stored_and_listed_by_the_monitoring_api()
    {
        var storage = NewStorage();
        new RecurringJobManager(storage).AddOrUpdate("nightly", Job.FromExpression(() => HangfireStorageJobs.Work()), Cron.Daily());

        Assert.Equal(1, storage.GetMonitoringApi().GetStatistics().Recurring);
        using var connection = storage.GetConnection();
        var recurring = Assert.Single(connection.GetRecurringJobs());
        Assert.Equal("nightly", recurring.Id);
        Assert.Equal(Cron.Daily(), recurring.Cron);
    }

    [Fact]
    public void Expiration_manager_removes_expired_job_records_only()
    {
        var storage = NewStorage(new SqliteStorageOptions { JobExpirationCheckInterval = TimeSpan.Zero });
        using var connection = storage.GetConnection();
        var job = Job.FromExpression(() => HangfireStorageJobs.Work());
        var expired = connection.CreateExpiredJob(job, new Dictionary<string, string>(), DateTime.UtcNow.AddHours(-2), TimeSpan.FromHours(1));
        var kept = connection.CreateExpiredJob(job, new Dictionary<string, string>(), DateTime.UtcNow, TimeSpan.FromHours(1));

        storage.GetComponents().First(component => component.GetType().Name == "ExpirationManager").Execute(CancellationToken.None);

        Assert.Null(connection.GetJobData(expired));
        Assert.NotNull(connection.GetJobData(kept));
    }

    [Fact]
    public void Distributed_lock_held_by_one_connection_times_out_for_another()
    {
        var storage = NewStorage();
        using var first = storage.GetConnection();
        using var second = storage.GetConnection();

        using (first.AcquireDistributedLock("resource", TimeSpan.FromSeconds(1)))
        {
            Assert.Throws<DistributedLockTimeoutException>(() => second.AcquireDistributedLock("resource", TimeSpan.FromMilliseconds(300)));
        }
        second.AcquireDistributedLock("resource", TimeSpan.FromMilliseconds(300)).Dispose();
    }
}
