/*
 * Finds a project's active notification digest job, giving null when no ScheduledJobStore is
 * registered, and tests whether cron text is a once-daily form.
 */
using Microsoft.Extensions.DependencyInjection;

namespace SybeNix.WebMvcApplication.Code.Scheduling;

internal static class NotificationDigestSchedule
{
    internal static ScheduledJob? Active(IServiceProvider services, Guid projectId) =>
        services.GetService<ScheduledJobStore>()?.FindActiveNotificationDigest(projectId);

    internal static bool IsDaily(string cron)
    {
        // Example: "30 7 * * *" passes, while "30 7 * * 1", "60 7 * * *" or a six-field text fail.
        var fields = cron.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        return fields.Length == 5 && int.TryParse(fields[0], out var minute) && minute is >= 0 and <= 59 &&
               int.TryParse(fields[1], out var hour) && hour is >= 0 and <= 23 &&
               fields.Skip(2).All(field => field == "*");
    }
}

internal sealed class NotificationDigestScheduleConflictException()
    : InvalidOperationException(
        "This project already has an enabled notification digest schedule.");
