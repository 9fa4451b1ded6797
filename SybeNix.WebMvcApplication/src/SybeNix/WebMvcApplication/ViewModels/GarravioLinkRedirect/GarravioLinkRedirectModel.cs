namespace SybeNix.WebMvcApplication.ViewModels.GarravioLinkRedirect;

/// <summary>The desktop client's link (garravio://…) that the redirect page opens.</summary>
public class GarravioLinkRedirectModel
{
    public string RedirectToUrl { get; set; } = string.Empty;
}
