/*
 * Reads the encrypted cookie that remembers the last project and user for login. The value is
 * decrypted to JSON and deserialized, and a malformed value is logged and treated as absent.
 */
using Microsoft.Extensions.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.LogIn;

public sealed class ProjectLoginMemoryCookie
{
  internal const string RecentProjectAfterSignInKey="RecentProjectAfterSignIn";
  public required int LastProjectHash { get; init; }
  public required string LastProjectUser { get; init; }

  public static ProjectLoginMemoryCookie? Read(string? value,Microsoft.Extensions.Logging.ILogger logger)
  {
    if(string.IsNullOrEmpty(value))
      return null;
    try
    {
      var json=Ralvenor.VoyagerLibrary.Core.Tools.Text.StringHelper.DecryptString(value,false);
      // Blank decrypted text yields null instead of being passed to the deserializer.
      return string.IsNullOrWhiteSpace(json)?null:Newtonsoft.Json.JsonConvert.DeserializeObject<ProjectLoginMemoryCookie>(json);
    }
    catch(Exception ex) when(ex is FormatException or System.Security.Cryptography.CryptographicException or Newtonsoft.Json.JsonException or ArgumentException)
    {
      // Only the listed format, crypto, JSON and argument errors are swallowed here; other
      // exceptions propagate.
      logger.LogWarning(ex,"Ignored invalid project-login preference cookie.");
      return null;
    }
  }
}
