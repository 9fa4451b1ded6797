/*
 * Writes the base CSS for sections of the test-run details page. Spacing comes from the
 * --test-run-details-section-gap custom property. A border separates each section from the one
 * before it. Headers use a wrapping flex layout. A section with the active class gets a
 * primary-tinted header border and title.
 */
#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Areas_Project_Views_TestRun_Partials_DetailsStylesSectionsPartial), @"mvc.1.0.view", @"/Areas/Project/Views/TestRun/Partials/DetailsStylesSectionsPartial.cshtml")]

namespace AspNetCoreGeneratedDocument
{
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc.Razor;

    internal sealed class Areas_Project_Views_TestRun_Partials_DetailsStylesSectionsPartial : RazorPage<object>
    {
        /// <summary>
        /// A section's focus outline is removed and drawn instead around its direct header child,
        /// offset by .25rem. The first section loses its top padding. If the responsive rules share
        /// a page with these, the selector .test-run-details-section has equal specificity in both.
        /// So below 1200px, whichever rule comes later decides scroll-margin-top: either 2.5rem or
        /// 5rem.
        /// </summary>
        private const string Styles = """
	.test-run-details-section {
		max-width: 100%;
		min-width: 0;
		padding: var(--test-run-details-section-gap) 0;
		position: relative;
		scroll-margin-top: 2.5rem;
		width: 100%;
	}

	.test-run-details-section:focus {
		outline: 0;
	}

	.test-run-details-section:focus-visible {
		border-radius: .35rem;
		outline: 0;
	}

	.test-run-details-section:focus-visible > .test-run-details-section-header {
		outline: .15rem solid var(--bs-primary);
		outline-offset: .25rem;
	}

	.test-run-details-section + .test-run-details-section {
		border-top: var(--bs-border-width) solid var(--bs-border-color-translucent);
	}

	.test-run-details-section:first-child {
		padding-top: 0;
	}

	.test-run-details-section h2 {
		font-size: 1.16rem;
		font-weight: 600;
		line-height: 1.25;
	}

	.test-run-details-section-header {
		align-items: center;
		border-bottom: var(--bs-border-width) solid var(--bs-border-color);
		display: flex;
		flex-wrap: wrap;
		gap: .85rem 1.25rem;
		justify-content: space-between;
		margin-bottom: 2.35rem;
		padding-bottom: 1.45rem;
		padding-left: 0;
	}

	.test-run-details-section-header h2 {
		align-items: center;
		display: inline-flex;
		gap: .5rem;
		min-width: 0;
	}

	.test-run-details-section.test-run-details-section-active > .test-run-details-section-header {
		border-bottom-color: var(--bs-primary-border-subtle);
	}

	.test-run-details-section.test-run-details-section-active > .test-run-details-section-header h2 {
		color: var(--bs-primary-text-emphasis);
	}

	.test-run-details-section-actions {
		align-items: center;
		display: inline-flex;
		flex-wrap: wrap;
		gap: .5rem;
		justify-content: flex-end;
	}

""";

        public override Task ExecuteAsync()
        {
            // Line endings become CRLF, so the output does not depend on how the source file
            // stores line breaks.
            WriteLiteral(Styles.ReplaceLineEndings("\r\n"));
            // The write happens synchronously, so a task that is already complete is returned.
            return Task.CompletedTask;
        }
    }
}
