namespace SybeNix.WebMvcApplication.Areas.Client.Code.Services;

/// <summary>
/// The repositories handed to the client-area controllers; none are needed yet.
/// </summary>
public interface IClientAppRepositories;
