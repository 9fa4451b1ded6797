using System.Collections.Concurrent;

namespace SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.LogIn
{
  /// <summary>
  /// One-time tokens that hand a desktop client's resolved identity over to a browser sign-in at
  /// "project/account/win-login/{token}".
  /// </summary>
  public static class WinWebLogInHelper
  {
    // The client opens the link right away, so a token lives only briefly and only in this server's memory.
    private static readonly TimeSpan lifetime = TimeSpan.FromMinutes(2);
    private static readonly ConcurrentDictionary<string, (WinWebInitiateLogInInformation Identity, DateTime Expires)> pending = new();

    public static string InitiateLogIn(WinWebInitiateLogInInformation identity)
    {
      DateTime now = DateTime.UtcNow;
      foreach (var entry in pending)
      {
        if (entry.Value.Expires <= now) pending.TryRemove(entry.Key, out _);
      }
      string token = WindowsRememberedLoginToken.Create();
      pending[token] = (identity, now + lifetime);
      return token;
    }

    /// <summary>Null for an unknown, expired or already used token.</summary>
    public static WinWebInitiateLogInInformation? CompleteLogIn(string? token)
    {
      return token != null && pending.TryRemove(token, out var entry) && entry.Expires > DateTime.UtcNow
        ? entry.Identity
        : null;
    }
  }
}
