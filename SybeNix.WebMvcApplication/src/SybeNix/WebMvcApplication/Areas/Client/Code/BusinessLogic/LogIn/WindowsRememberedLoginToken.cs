/*
 * Creates random remembered-login tokens and keeps only their SHA-256 hash, paired with a user ID
 * in a "userId:hash" record; TryGetUserId checks a presented token against such a record.
 */
using SybeNix.WebMvcApplication.Areas.Client.Code.Helper;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.LogIn
{
  public static class WindowsRememberedLoginToken
  {
    public static string Create()
    {
      // 32 random bytes become 64 hex characters, the token length that Matches requires.
      return Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
    }
    public static string Hash(string token)
    {
      return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(token)));
    }
    public static bool Matches(string? token, string? expectedHash)
    {
      return token is not null
          && token.Length == 64
          && expectedHash is not null
          && expectedHash.Length == 64
          && ApiKeySecretComparer.Matches(expectedHash, Hash(token));
    }
    public static string CreateRecord(int userId, string token)
    {
      return userId.ToString(CultureInfo.InvariantCulture) + ":" + Hash(token);
    }
    public static bool TryGetUserId(string token, string? record, out int userId)
    {
      userId = 0;
      int separator = record?.IndexOf(':') ?? -1;
      // A record such as "7:<hash>" gives separator 1; a null record, a missing colon (-1) or an
      // empty user part (0) fails before any parsing.
      if (separator <= 0
          || !int.TryParse(record.AsSpan(0, separator), NumberStyles.None, CultureInfo.InvariantCulture, out int recordUserId)
          || recordUserId <= 0
          || !Matches(token, record[(separator + 1)..]))
      {
        return false;
      }
      userId = recordUserId;
      return true;
    }
  }
}
