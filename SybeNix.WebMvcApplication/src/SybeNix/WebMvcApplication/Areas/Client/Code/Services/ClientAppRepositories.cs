/*
 * Implements IClientAppRepositories with no repositories or state of its own.
 */
namespace SybeNix.WebMvcApplication.Areas.Client.Code.Services;

public sealed class ClientAppRepositories : IClientAppRepositories
{
    public ClientAppRepositories()
    { }
}
