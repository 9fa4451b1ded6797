/*
 * Groups the application's settings into six replaceable sections, each its own settings type; the
 * business logic section carries the AI settings further down.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;

namespace RuntimeWebMain.Services
{
    public interface IAppSettings
    {
        IInternationalizationSettings Internationalization { get; set; }
        IAuthenticationSettings Authentication { get; set; }
        ISmtpSettings Smtp { get; set; }
        ISecuritySettings Security { get; set; }
        IBusinessLogicSettings BusinessLogic { get; set; }
        ICacheSettings Cache { get; set; }

    }
}
