/*
 * Emits a fixed block of browser script, as literal text, for attribute actions. The script builds
 * jQuery links, buttons and dropdown menus, and has helpers that clean URLs and parse boolean,
 * date and ';'-separated values. ExecuteAsync is the page's only logic, and it reads nothing from
 * the model or the injected services, so every render writes the same text. The hyperlink, button
 * and menu builders pass through a shared link appender into the width and URL helpers. Those
 * helpers decide whether each element gets a live href or a disabled state. Fallback labels come
 * from the page-level values performedTestsOpenText and performedTestsNoDataText.
 */
#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Areas_Project_Views_PerformedTests_Partials_IndexScriptsInformationDynamicAttributesActionsPartial), @"mvc.1.0.view", @"/Areas/Project/Views/PerformedTests/Partials/IndexScriptsInformationDynamicAttributesActionsPartial.cshtml")]

namespace AspNetCoreGeneratedDocument
{
    #line default
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
    #nullable restore
    #line default
    #line hidden
    using global::Microsoft.AspNetCore.Authorization;

#line default
#line hidden
#nullable disable
    // Helpers for link, button and menu attributes plus the shared value parsers. The editor
    // partial calls several of them by name, so renaming one here breaks it there.
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"5b0b79d49c86f99bc50068c1a8916170b747ac09114557b122cfa077573e7fcb", @"/Areas/Project/Views/PerformedTests/Partials/IndexScriptsInformationDynamicAttributesActionsPartial.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"3078b4d3fac0bca2fe9c0436bb317b8d67172095a11579d66bde58b6734fe1a7", @"/Areas/Project/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Areas/Project/Views/PerformedTests/Partials/IndexScriptsInformationDynamicAttributes" +
        "ActionsPartial.cshtml")]
    #nullable restore
    internal sealed class Areas_Project_Views_PerformedTests_Partials_IndexScriptsInformationDynamicAttributesActionsPartial : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests.PerformedTestsIndexViewModel>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Nothing here awaits, hence the 1998 suppression around it. The literal chunks below are
        /// written one after another and form valid script only together, since several splits fall
        /// inside identifiers or statements, so they must stay in this order.
        /// </summary>
        public override async Task ExecuteAsync()
        {
            // This line break is written ahead of the function definitions and separates them from
            // whatever text precedes this partial's output.
            WriteLiteral("\r\n");
            WriteLiteral(@"
		function performedTestsSyncDynamicAttributeEditableHyperLinkOpenLink(link, value) {
			const href = performedTestsMakeDynamicAttributeEditableHyperLinkOpenUrl(value);
			const canOpen = href.length > 0;
			const $link = $(link);

			if (canOpen) {
				$link.attr('href', href);
			} else {
				$link.removeAttr('href');
			}

			$link
				.attr('aria-disabled', canOpen ? 'false' : 'true')
				.attr('tabindex', canOpen ? '0' : '-1')
				.toggleClass('disabled', !canOpen);

			return canOpen;
		}

		function performedTestsMakeDynamicAttributeEditableHyperLinkOpenUrl(value) {
			const normalizedValue = String(value || '').trim();
			if (!normalizedValue) return '';
			if (/^(javascript|data|vbscript):/i.test(normalizedValue)) return '';
			if (/^https?:\/\//i.test(normalizedValue)) return normalizedValue;
			if (/^www\./i.test(normalizedValue)) return `http://${normalizedValue}`;

			return `http://${normalizedValue}`;
		}

		function performedTestsRenderDynamicAttributeHyperLink(host, attribute, readOnly) {
			const label = attribute.LabelText || attribute.Url || attribute.Key || performedTestsOpenText;
			const url = performedTestsNormalizeDynamicAttributeActionUrl(attribute.Url || attribute.Value);

			performedTestsAppendDynamicAttributeActionLink(host, label, url, 'btn btn-sm btn-outline-secondary text-start text-wrap', null, readOnly);
		}

		function performedTestsRenderDynamicAttributeButton(host, attribute, readOnly) {
			const label = attribute.ButtonText || attribute.LabelText || attribute.Key || performedTestsOpenText;
			const url = performedTestsNormalizeDynamicAttributeActionUrl(attribute.Url || attribute.Value);

			performedTestsAppendDynamicAttributeActionLink(host, label, url, 'btn btn-sm btn-outline-primary text-start text-wrap', attribute, readOnly);
		}

		function performedTestsRenderDynamicAttributeMenu(host, attribute, readOnly) {
			const items = performedTestsNormalizeDynamicAttributeMenuItems(attribute.MenuItemPairs);
			const dropdown = $('<");
            // The menu button is disabled when readOnly is exactly true or no item survives
            // normalization. An item whose url is empty or rejected still shows as a disabled
            // entry.
            WriteLiteral(@"div>').addClass('dropdown no-select');
			const button = $('<button>')
				.addClass('btn btn-sm btn-outline-secondary dropdown-toggle text-start text-wrap')
				.attr({
					type: 'button',
					'data-bs-toggle': 'dropdown',
					'aria-expanded': 'false'
				})
				.text(attribute.ButtonText || attribute.Value || attribute.Key || performedTestsOpenText)
				.prop('disabled', readOnly === true || items.length <= 0);
			performedTestsApplyDynamicAttributeButtonWidth(button, attribute);
			const menu = $('<ul>').addClass('dropdown-menu');

			items.forEach(function (item) {
				const url = performedTestsNormalizeDynamicAttributeActionUrl(item.url);
				const link = $('<a>')
					.addClass('dropdown-item')
					.text(item.label || url || performedTestsNoDataText);

				performedTestsApplyDynamicAttributeActionUrl(link, url, readOnly);
				$('<li>').append(link).appendTo(menu);
			});

			dropdown.append(button);
			dropdown.append(menu);
			host.append(dropdown);
		}

		function perfo");
            // ButtonWidth applies only when it is a finite number above 0. For example, "120"
            // gives 120px, capped at 100% of the container, while text or 0 keeps the default
            // width.
            WriteLiteral(@"rmedTestsAppendDynamicAttributeActionLink(host, label, url, cssClass, attribute, readOnly) {
			const link = $('<a>')
				.addClass(cssClass)
				.append($('<i>').addClass('bi bi-box-arrow-up-right me-1').attr('aria-hidden', 'true'))
				.append($('<span>').text(label || url || performedTestsOpenText));

			performedTestsApplyDynamicAttributeButtonWidth(link, attribute);
			performedTestsApplyDynamicAttributeActionUrl(link, url, readOnly);
			host.append(link);
		}

		function performedTestsApplyDynamicAttributeButtonWidth(element, attribute) {
			const width = Number(attribute && attribute.ButtonWidth || 0);
			if (Number.isFinite(width) && width > 0) {
				element.css({ width: `${width}px`, maxWidth: '100%' });
			}
		}

		function performedTestsApplyDynamicAttributeActionUrl(link, url, readOnly) {
			if (readOnly === true || !url) {
				link.addClass('disabled')
					.removeAttr('href target rel')
					.attr({
						'aria-disabled': 'true',
						tabindex: '-1'
			");
            WriteLiteral(@"		});
				return;
			}

			link.removeClass('disabled').attr({
				href: url,
				target: '_blank',
				rel: 'noopener noreferrer',
				'aria-disabled': 'false',
				tabindex: '0'
			});
		}

		function performedTestsNormalizeDynamicAttributeMenuItems(items) {
			if (!Array.isArray(items)) return [];

			return items
				.map(function (item) {
					return {
						label: item.Item1 || item.item1 || '',
						url: item.Item2 || item.item2 || ''
					};
				})
				.filter(function (item) { return item.label || item.url; });
		}

		function performedTestsNormalizeDynamicAttributeActionUrl(url) {
			const value = String(url || '').trim();
			if (!value) return '';
			if (/^(javascript|data|vbscript):/i.test(value.replace(/[\u0000-\u001F\u007F]/g, ''))) return '';
			if (/^www\./i.test(value)) return `http://${value}`;

			return value;
		}

		function performedTestsParseDynamicAttributeBoolean(value) {
			return value === true || String(value || '').toLowerCase() === 'true' ||");
            // Booleans are true only for true, 'true' in any case, or '1', so 'yes' gives false.
            // Empty or unparseable dates give null. The date-only format reads local calendar
            // fields, so month 3, day 5 gives "year-03-05". Multi-values split on ';' and drop
            // blanks, so "a; b;;c" gives ["a","b","c"].
            WriteLiteral(@" String(value || '') === '1';
		}

		function performedTestsParseDynamicAttributeDate(value) {
			if (!value) return null;

			const date = new Date(value);
			return Number.isNaN(date.getTime()) ? null : date;
		}

		function performedTestsFormatDynamicAttributeDateOnly(value) {
			const year = value.getFullYear();
			const month = String(value.getMonth() + 1).padStart(2, '0');
			const day = String(value.getDate()).padStart(2, '0');

			return `${year}-${month}-${day}`;
		}

		function performedTestsSplitDynamicAttributeMultiValue(value) {
			if (!value) return [];

			return value
				.split(';')
				.map(function (item) { return item.trim(); })
				.filter(function (item) { return item.length > 0; });
		}
");
        }
        #pragma warning restore 1998
        /// <summary>
        /// The Razor page activator assigns this and the other injected properties below before
        /// rendering. ExecuteAsync above reads none of them.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Authorization.IAuthorizationService AuthorizationService { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests.PerformedTestsIndexViewModel> Html { get; private set; } = default!;
    }
}
#pragma warning restore 1591
