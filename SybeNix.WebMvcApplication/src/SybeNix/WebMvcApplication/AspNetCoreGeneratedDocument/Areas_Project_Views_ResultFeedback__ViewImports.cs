/*
 * Registers the compiled imports page for the ResultFeedback folder with the Razor runtime through
 * the assembly attribute. Its two checksum attributes cover both this folder's imports file and
 * the parent Project views imports file, so a change to either one marks the compiled item as out
 * of date. The CreateNewOnMetadataUpdate attribute makes hot reload replace the type with a new
 * one rather than patch it in place.
 */
#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Areas_Project_Views_ResultFeedback__ViewImports), @"mvc.1.0.view", @"/Areas/Project/Views/ResultFeedback/_ViewImports.cshtml")]

namespace AspNetCoreGeneratedDocument
{
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    /// <summary>
    /// This class carries only the folder's imports and injected services for the views under it.
    /// Rendering it produces no output.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"2aff792f43ca090039adf525d914aff034eafca474622bb907483c9dabaa03f2", @"/Areas/Project/Views/ResultFeedback/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"3078b4d3fac0bca2fe9c0436bb317b8d67172095a11579d66bde58b6734fe1a7", @"/Areas/Project/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Areas/Project/Views/ResultFeedback/_ViewImports.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Areas_Project_Views_ResultFeedback__ViewImports : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Intentionally empty, since an imports page contributes declarations, not markup.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
        }
        #pragma warning restore 1998
#nullable restore
        /// <summary>
        /// Every view in this folder receives FeedbackSettings as an IAppSettings. The index page
        /// builds its Preview and Export route values from it.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public RuntimeWebMain.Services.IAppSettings FeedbackSettings { get; private set; } = default!;
#nullable disable
#nullable restore
        /// <summary>
        /// Set by the Razor page activator from dependency injection before the page executes; the
        /// default! initializer only quiets nullable warnings and is overwritten then.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Authorization.IAuthorizationService AuthorizationService { get; private set; } = default!;
#nullable disable
#nullable restore
        /// <summary>
        /// Turns model lambda expressions into ModelExpression objects for tag helpers such as
        /// asp-for.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
#nullable disable
#nullable restore
        /// <summary>
        /// Generates URLs from routes and actions for the current request.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; } = default!;
#nullable disable
#nullable restore
        /// <summary>
        /// Invokes view components by name or type.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; } = default!;
#nullable disable
#nullable restore
        /// <summary>
        /// Serializes objects to JSON for use in script blocks.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;
#nullable disable
#nullable restore
        /// <summary>
        /// Typed to dynamic because this imports page declares no model; views that declare one get
        /// a helper typed to their own model.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; } = default!;
#nullable disable
    }
}
#pragma warning restore 1591
