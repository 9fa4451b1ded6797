/*
 * Carries counts of scheduled job runs by outcome; the values are set once, at construction,
 * through init-only properties.
 */
namespace SybeNix.WebMvcApplication.Code.Scheduling;
internal sealed class ScheduledJobHealth
{
    public int Running { get; init; }
    public int Succeeded { get; init; }
    public int Failed { get; init; }
}
