/*
 * Writes a fixed block of CSS rules for the test-run details page into the view output, without
 * reading the model, and turns off warning 1591, the one for missing XML doc comments. Every rule
 * sits inside a max-width 1199.98px media query. Below that width the summary grid drops to two
 * columns and the shell stacks. The section nav becomes a sticky strip that scrolls sideways, with
 * faded edges. ExecuteAsync writes the whole string in one call and finishes synchronously.
 */
#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Areas_Project_Views_TestRun_Partials_DetailsStylesResponsiveShellPartial), @"mvc.1.0.view", @"/Areas/Project/Views/TestRun/Partials/DetailsStylesResponsiveShellPartial.cshtml")]

namespace AspNetCoreGeneratedDocument
{
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc.Razor;

    /// <summary>
    /// The base class supplies WriteLiteral, and the model type is object because no model value is
    /// used.
    /// </summary>
    internal sealed class Areas_Project_Views_TestRun_Partials_DetailsStylesResponsiveShellPartial : RazorPage<object>
    {
        /// <summary>
        /// In the two-column summary grid, even items (2n) get a left border and items from the
        /// third on (n+3) get a top border. So item 1 has neither, item 2 only left, item 3 only
        /// top, and item 4 both. The nav's ::before and ::after are absolute 1.5rem gradients that
        /// fade each edge. They are placed against the sticky nav column and use pointer-events
        /// none, so taps reach the links beneath. A section's scroll-margin-top of 5rem leaves room
        /// for the sticky nav when jumping to it.
        /// </summary>
        private const string Styles = """
	@media (max-width: 1199.98px) {
		.test-run-details-summary-grid {
			grid-template-columns: repeat(2, minmax(0, 1fr));
		}

		.test-run-details-summary-item + .test-run-details-summary-item {
			border-left: 0;
		}

		.test-run-details-summary-item:nth-child(2n) {
			border-left: var(--bs-border-width) solid var(--bs-border-color);
		}

		.test-run-details-summary-item:nth-child(n+3) {
			border-top: var(--bs-border-width) solid var(--bs-border-color);
		}
	}

	@media (max-width: 1199.98px) {
		.test-run-details-page,
		.test-run-details-shell,
		.test-run-details-content-column {
			max-width: 100%;
			overflow-x: clip;
		}

		.test-run-details-title {
			font-size: 1.5rem;
		}

		.test-run-details-action-panel {
			max-width: none;
			width: 100%;
		}

		.test-run-details-shell {
			display: block;
			margin-top: 1.55rem;
		}

		.test-run-details-page-nav-column {
			background: var(--bs-body-bg);
			border-bottom: var(--bs-border-width) solid var(--bs-border-color);
			border-right: 0;
			border-radius: 0;
			border-top: 0;
			box-shadow: 0 .7rem 1rem -.95rem rgba(0, 0, 0, .45);
			border-left: 0;
			border-right: 0;
			isolation: isolate;
			margin-left: -.25rem;
			margin-right: -.25rem;
			max-height: none;
			max-width: 100%;
			overflow-x: clip;
			padding: .3rem .25rem .35rem;
			position: sticky;
			top: 0;
			z-index: 2;
		}

		.test-run-details-page-nav-column::before,
		.test-run-details-page-nav-column::after {
			content: "";
			inset-block: .3rem .35rem;
			pointer-events: none;
			position: absolute;
			width: 1.5rem;
			z-index: 1;
		}

		.test-run-details-page-nav-column::before {
			background: linear-gradient(90deg, var(--bs-body-bg), transparent);
			inset-inline-start: 0;
		}

		.test-run-details-page-nav-column::after {
			background: linear-gradient(270deg, var(--bs-body-bg), transparent);
			inset-inline-end: 0;
		}

		.test-run-details-section-nav {
			-ms-overflow-style: none;
			background: var(--bs-body-bg);
			border: 0;
			border-radius: 0;
			border-left: 0;
			flex-direction: row !important;
			flex-wrap: nowrap;
			max-height: none;
			overflow-x: auto;
			overflow-y: hidden;
			padding: .2rem .15rem .3rem;
			position: static;
			scroll-padding-left: .25rem;
			scroll-padding-right: .25rem;
			scroll-snap-type: x proximity;
			scrollbar-gutter: stable;
			scrollbar-width: none;
			min-width: 0;
			max-width: 100%;
			width: 100%;
		}

		.test-run-details-section-nav::-webkit-scrollbar {
			display: none;
		}

		.test-run-details-section-nav .test-run-details-page-nav-heading {
			display: none;
		}

		.test-run-details-section-nav .test-run-details-page-nav-heading.mt-2 {
			border-top: 0;
			margin-top: 0 !important;
			padding-top: .35rem;
		}

		.test-run-details-section-nav .nav-link {
			border: 0;
			border-radius: .375rem;
			border-bottom: .2rem solid transparent;
			flex: 0 0 auto;
			max-width: min(12.5rem, calc(100vw - 3rem));
			min-height: 2.2rem;
			padding-left: .75rem;
			scroll-snap-align: start;
			white-space: nowrap;
		}

		.test-run-details-section-nav .test-run-details-nav-label {
			overflow: hidden;
			text-overflow: ellipsis;
			white-space: nowrap;
		}

		.test-run-details-section-nav .test-run-details-nav-count {
			margin-left: .35rem;
		}

		.test-run-details-section-nav .nav-link.active {
			border-bottom-color: var(--bs-primary);
			box-shadow: none;
		}

		.test-run-details-content-column {
			margin-top: 1.35rem;
		}

		.test-run-details-section {
			padding-left: 0;
			scroll-margin-top: 5rem;
		}

		.test-run-details-overview-grid {
			grid-template-columns: minmax(0, 1fr);
		}

		.test-run-details-summary-item {
			padding: .9rem 1rem;
		}
	}

""";

        public override Task ExecuteAsync()
        {
            // Line endings in the string are changed to CRLF, so the output is the same however
            // the source file's line endings were saved.
            WriteLiteral(Styles.ReplaceLineEndings("\r\n"));
            // Nothing is awaited, so a task that is already complete is returned.
            return Task.CompletedTask;
        }
    }
}
