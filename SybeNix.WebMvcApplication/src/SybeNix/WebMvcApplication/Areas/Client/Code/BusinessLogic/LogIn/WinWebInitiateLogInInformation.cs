namespace SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.LogIn
{
  /// <summary>
  /// The project and user a desktop client's web session was signed in as.
  /// </summary>
  public sealed class WinWebInitiateLogInInformation
  {
    public string ProjectUnique { get; init; }

    public int ProjectUserID { get; init; }
  }
}
