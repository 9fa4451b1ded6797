/*
 * Serves inline image files to a Windows client through an anonymous GET whose route carries a
 * project id, folder name, expiry time, signature and image id. The signed token is checked first,
 * then the project's base folder and inline-images root are resolved, and TryGetInlineImagePath
 * keeps the final path inside that root. Results are 401 for a failed token, 400 for a rejected
 * path, 404 for a missing project, folder or file, and otherwise the file bytes with a MIME type
 * taken from the file name.
 */
namespace SybeNix.WebMvcApplication.Areas.Client.Controllers
{
    using System;
    using System.IO;
    using Areas.Client.Code.BusinessLogic.Projects;
    using Areas.Client.Code.BusinessLogic.Projects.Full;
    using Areas.Client.Code.Helper;
    using Areas.Client.Code.Http;
    using Code.Http;
    using SybeNix.WebMvcApplication.Code.Http;
    using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Hosting;
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.Extensions.Logging;
    using NToastNotify;
    using RuntimeWebMain.Services;
    using Ralvenor.VoyagerLibrary.Core.Logging;
    using ZetaShortPaths;

    /// <summary>
	/// Class WindowsClientInlineImageController.
	/// Implements the <see cref="SybeNix.WebMvcApplication.Areas.Client.Code.Http.ClientMvcBaseController" />
	/// </summary>
	/// <seealso cref="SybeNix.WebMvcApplication.Areas.Client.Code.Http.ClientMvcBaseController" />
    [Area("Client")]
    [Route("[area]/WindowsClientInlineImage")]
    [Authorize(Policy = "ClientPolicy")]
    public sealed class WindowsClientInlineImageController : ClientMvcBaseController
    {
        public WindowsClientInlineImageController(IHttpContextAccessor httpContextAccessor, IAppEnvironment environment, IAppSettings settings, Code.Services.IClientAppRepositories repositories, IAuthorizationService authorizationService, ILogger<WindowsClientInlineImageController> logger, IToastNotification toastNotification, IViewRenderService viewRenderer, IWebHostEnvironment webHostEnvironment, IMemoryCaching memoryCaching, IAnonymousIdFeature anonymousIdFeature)
          : base(httpContextAccessor, environment, settings, repositories, authorizationService, logger, toastNotification, viewRenderer, webHostEnvironment, memoryCaching, anonymousIdFeature)
        {
        }

        /// <summary>
        /// AllowAnonymous overrides the class-level ClientPolicy, so access to this action rests on
        /// the signature check below.
        /// </summary>
        [AllowAnonymous]
        [HttpGet("GetInlineImageForWinClient/{projectUniqueId}/{folderName}/{expiresUnixSeconds:long}/{signature}/{imageUniqueId}")]
        public IActionResult GetInlineImageForWinClient([FromRoute] string projectUniqueId, [FromRoute] string folderName, [FromRoute] long expiresUnixSeconds, [FromRoute] string signature, [FromRoute] string imageUniqueId)
        {
            return this.DoCallExceptionWrapped(() =>
            {
                // The token is checked before any project or disk lookup, so a request that fails
                // it gets 401 without touching the file system.
                if (!InlineImageAccessToken.IsValid(ApiKeyHelper.ApiKey, projectUniqueId, folderName, imageUniqueId, expiresUnixSeconds, signature))
                {
                    return this.Unauthorized();
                }

                var projectInfo = ServerProjectHelper.GetInfoByUnique(projectUniqueId, Am, false);
                // For an unknown project the null-conditional passes null, which Directory.Exists
                // reports as false, so this case and a missing folder both end in 404.
                if (!Directory.Exists(projectInfo?.BaseFolderPath))
                {
                    LogCentral.Current.Warn("[WindowsClientInlineImageController] Project for requested inline image not found.");
                    return this.NotFound();
                }

                var inlineRootFolderPath = projectInfo.GetHtmlInlineImagesBaseFolderPath();
                if (inlineRootFolderPath == null)
                {
                    LogCentral.Current.Warn("[WindowsClientInlineImageController] Project inline-images folder not found.");
                    return this.NotFound();
                }

                if (!TryGetInlineImagePath(inlineRootFolderPath, folderName, imageUniqueId, out var file))
                {
                    return this.BadRequest();
                }

                // TryGetInlineImagePath always sets file when it returns true, so the check that
                // decides the outcome is Exists.
                if (file != null && file.Exists)
                {
                    return this.File(file.ReadAllBytes(), MimeMapping.MimeUtility.GetMimeMapping(file.FullName));
                }

                LogCentral.Current.Warn("[WindowsClientInlineImageController] Requested inline-image file not found.");
                return this.NotFound();
            });
        }

        /// <summary>
        /// Returns false when the folder name is not one plain segment or the image id is not a
        /// hyphenated GUID in "D" format. Otherwise it returns true with the full path, even if no
        /// file exists there.
        /// </summary>
        internal static bool TryGetInlineImagePath(string rootFolderPath, string folderName, string imageUniqueId, out FileInfo file)
        {
            file = null;
            if (!IsSinglePathSegment(folderName) || !Guid.TryParseExact(imageUniqueId, "D", out _))
            {
                return false;
            }

            // The root is normalised and ends in exactly one separator, so the prefix test below
            // only matches paths inside it. Without that separator, a sibling folder such as
            // "images2" would pass a check against "images".
            var rootPath = Path.GetFullPath(rootFolderPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var localFilePath = Path.GetFullPath(Path.Combine(rootPath, folderName, imageUniqueId));
            if (!localFilePath.StartsWith(rootPath, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            file = new FileInfo(localFilePath);
            return true;
        }

        private static bool IsSinglePathSegment(string value)
        {
            // Path.GetFileName returns the value unchanged only when it has no directory
            // separator, so "a/b" fails. "." and ".." are rejected separately because each would
            // move the path to the root or above it.
            return !string.IsNullOrWhiteSpace(value)
                && value != "."
                && value != ".."
                && string.Equals(value, Path.GetFileName(value), StringComparison.Ordinal)
                && value.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }
    }
}
