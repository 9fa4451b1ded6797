/*
 * Holds the cache expiration time as a whole number of minutes.
 */
namespace RuntimeWebMain.Services
{
    public interface ICacheSettings
    {
        int ExpirationMinutes { get; set; }
    }
}
