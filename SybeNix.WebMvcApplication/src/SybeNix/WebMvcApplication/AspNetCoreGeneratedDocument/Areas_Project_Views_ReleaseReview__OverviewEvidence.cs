/*
 * Renders the evidence part of a release overview as an HTML section for a
 * ReleaseOverviewViewModel. ExecuteAsync looks up every visible label through
 * ReleaseEvidenceLocalization.Get and reads Model.Report?.EvidenceAssessment once. With no
 * assessment it prints only the "Historical" notice. Otherwise it prints the policy age limits,
 * one block per defect with its observation, and a list of test executions whose run titles come
 * from Model.Report.Sources. Markup goes out through WriteLiteral unencoded, while model values go
 * through Write, which HTML-encodes strings. The injected helper properties at the end are set by
 * the view activator before ExecuteAsync runs, and this view's body does not read them.
 */
#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Areas_Project_Views_ReleaseReview__OverviewEvidence), @"mvc.1.0.view", @"/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml")]

namespace AspNetCoreGeneratedDocument
{
    #line default
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Text.Encodings.Web;
    using System.Runtime.CompilerServices;
    using System.Security.Claims;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Html;
    using System.Text.Json;
    using Microsoft.AspNetCore.Mvc.Localization;
    using Microsoft.Extensions.Configuration;
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Http.Features;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Razor.TagHelpers;
    using Microsoft.AspNetCore.Mvc.Razor.TagHelpers;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.Formatters;
    using Microsoft.AspNetCore.Mvc.RazorPages;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.Extensions.DependencyInjection;
    using SybeNix.WebMvcApplication;
    using DevExpress.AspNetCore;
    using DevExpress.XtraPrinting;
    using DevExpress.XtraCharts;
    using SybeNix.WebMvcApplication.Controllers;
    using SybeNix.WebMvcApplication.Models;
    #line (28,1)-(28,20) "/Areas/Project/Views/_ViewImports.cshtml"
using SybeNix.WebMvcApplication.Areas.Project.ViewModels;

    #line default
    #line hidden
    #line (26,1)-(27,16) "/Areas/Project/Views/_ViewImports.cshtml"
using SybeNix.WebMvcApplication.Areas.Project.Controllers;

    #line default
    #line hidden
    #line (14,1)-(29,1) "/Areas/Project/Views/_ViewImports.cshtml"

    #line default
    #line hidden
    #line (1,1)-(13,56) "/Areas/Project/Views/_ViewImports.cshtml"

    #line default
    #line hidden
    #line (17,1)-(25,34) "/Areas/Project/Views/_ViewImports.cshtml"

    #line default
    #line hidden
    #line (18,1)-(23,45) "/Areas/Project/Views/_ViewImports.cshtml"

    #line default
    #line hidden
#nullable restore
    /// <summary>
    /// The checksum attributes record SHA-256 hashes of the view and its imports, and the
    /// identifier metadata names the view path under which the class is found.
    /// </summary>
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksum(@"Sha256", @"3676e1f299b96bfe11d89d183073ee3d70ca2f01375032c7a309275c2c47f016", @"/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksum(@"Sha256", @"3078b4d3fac0bca2fe9c0436bb317b8d67172095a11579d66bde58b6734fe1a7", @"/Areas/Project/Views/_ViewImports.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml")]
    [System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Areas_Project_Views_ReleaseReview__OverviewEvidence : Microsoft.AspNetCore.Mvc.Razor.RazorPage<SybeNix.WebMvcApplication.Areas.Project.ViewModels.ReleaseReview.ReleaseOverviewViewModel>
    {
        #line hidden
        /// <summary>
        /// Writes the section strictly top to bottom, so the order of the Write and WriteLiteral
        /// calls is the order of the HTML; moving a call moves its text out of its enclosing tag.
        /// </summary>
        public override async System.Threading.Tasks.Task ExecuteAsync()
        {
#nullable restore
#line 2 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
 // Every label, including the enum-like State and Criticality values further down, is turned into
 // display text by this delegate, so a key that is renamed here must be renamed in
 // ReleaseEvidenceLocalization too.
 Func<string,string> l = SybeNix.WebMvcApplication.Localization.ReleaseEvidenceLocalization.Get;

#line default
#line hidden
#nullable disable
#nullable restore
#line 3 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
  // The null-conditional makes a missing Report and a missing assessment look the same: both end
  // in the historical branch. Model itself is not checked and must be set.
  var evidence = Model.Report?.EvidenceAssessment;

#line default
#line hidden
#nullable disable
            // The heading and section wrapper are written in every case, so even the historical
            // branch yields a titled section.
            WriteLiteral("<section class=\"overview-evidence\">\r\n<h3>");
#nullable restore
#line 5 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
Write(l("Title"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</h3>\r\n");
#nullable restore
#line 6 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
 // A null assessment prints only the historical paragraph; no policy, defects or executions are
 // rendered, and the section still closes after the else block.
 if (evidence is null)
{

#line default
#line hidden
#nullable disable
            WriteLiteral(" <p>");
#nullable restore
#line 8 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
              Write(l("Historical"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</p> ");
#nullable restore
#line 8 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
                                     
}
else
{

#line default
#line hidden
#nullable disable
            WriteLiteral("    <p>");
#nullable restore
#line 11 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
  Write(l("Manual"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</p>\r\n    <p>");
#nullable restore
#line 12 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
  Write(l("TestDays"));

#line default
#line hidden
#nullable disable
            WriteLiteral(": ");
#nullable restore
#line 12 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
                           // Policy is dereferenced without a check, so every assessment must
                           // carry one. A null TestMaximumAgeDays prints the "Missing" label
                           // instead of a number.
                           Write(evidence.Policy.TestMaximumAgeDays?.ToString() ?? l("Missing"));

#line default
#line hidden
#nullable disable
            WriteLiteral(" · ");
#nullable restore
#line 12 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
                                                                                                         Write(l("DefectDays"));

#line default
#line hidden
#nullable disable
            WriteLiteral(": ");
#nullable restore
#line 12 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
                                                                                                                                 // Same rule as the test limit: a null
                                                                                                                                 // DefectMaximumAgeDays shows "Missing".
                                                                                                                                 Write(evidence.Policy.DefectMaximumAgeDays?.ToString() ?? l("Missing"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</p>\r\n    <h4>");
#nullable restore
#line 13 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
   Write(l("Defects"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</h4>\r\n");
#nullable restore
#line 14 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
     // Defects must be non-null because Count is read. When it is empty, the "NoDefects" paragraph
     // appears and the foreach below writes nothing.
     if (evidence.Defects.Count == 0)
{

#line default
#line hidden
#nullable disable
            WriteLiteral(" <p>");
#nullable restore
#line 16 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
                Write(l("NoDefects"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</p> ");
#nullable restore
#line 16 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
                                          
}

#line default
#line hidden
#nullable disable
#nullable restore
#line 17 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
     // One div per defect, in the collection's own order; each holds the reference, local state,
     // an optional unknown-identity note and either the observation or the "Unknown" text.
     foreach (var defect in evidence.Defects)
    {
        

#line default
#line hidden
#nullable disable
            WriteLiteral("        <div class=\"mb-3\"><strong>");
#nullable restore
#line 19 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
                             Write(defect.IssueReference);

#line default
#line hidden
#nullable disable
            WriteLiteral("</strong><p>");
#nullable restore
#line 19 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
                                                    Write(l("LocalState"));

#line default
#line hidden
#nullable disable
            WriteLiteral(": ");
#nullable restore
#line 19 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
                                                                             Write(defect.LocalState);

#line default
#line hidden
#nullable disable
            WriteLiteral("</p>\r\n");
#nullable restore
#line 20 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
         // A defect whose identity is not known is still listed with its reference and local
         // state; it only gains the extra "IdentityUnknown" paragraph.
         if (!defect.IdentityKnown)
        {

#line default
#line hidden
#nullable disable
            WriteLiteral(" <p>");
#nullable restore
#line 22 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
                          Write(l("IdentityUnknown"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</p> ");
#nullable restore
#line 22 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
                                                 
        }

#line default
#line hidden
#nullable disable
#nullable restore
#line 23 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
         // The empty property pattern matches only a non-null Observation and binds it to
         // observation; a null one falls to the else branch and prints "Unknown".
         if (defect.Observation is { } observation)
        {

#line default
#line hidden
#nullable disable
            WriteLiteral("            <p>");
#nullable restore
#line 25 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
          // The ToString text of State and of Criticality is itself the lookup key, so a state
          // whose text is "Open" would look up l("Open"); renaming such a member changes which
          // label is shown.
          Write(l(observation.State.ToString()));

#line default
#line hidden
#nullable disable
            WriteLiteral(" · ");
#nullable restore
#line 25 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
                                         Write(l(observation.Criticality.ToString()));

#line default
#line hidden
#nullable disable
            WriteLiteral(" · ");
#nullable restore
#line 25 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
                                                                            Write(l("Observed"));

#line default
#line hidden
#nullable disable
            WriteLiteral(": ");
#nullable restore
#line 25 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
                                                                                               // The timestamp is formatted as stored, with no time
                                                                                               // zone conversion here, and the 'UTC' suffix is
                                                                                               // literal text. The ':' in the pattern is the
                                                                                               // current culture's time separator.
                                                                                               Write(observation.ObservedUtc.ToString("yyyy-MM-dd HH:mm 'UTC'"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</p>\r\n            <p>");
#nullable restore
#line 26 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
          // The comment is free text and is HTML-encoded by Write, so markup in it appears as
          // text.
          Write(observation.Comment);

#line default
#line hidden
#nullable disable
            WriteLiteral("</p><p>");
#nullable restore
#line 26 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
                                    Write(l("Recorded"));

#line default
#line hidden
#nullable disable
            WriteLiteral(": ");
#nullable restore
#line 26 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
                                                                       // Recorder name and recording time form a second
                                                                       // line, separate from the observation time above.
                                                                       Write(observation.RecordedByName);

#line default
#line hidden
#nullable disable
            WriteLiteral(" · ");
#nullable restore
#line 26 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
                                                                                                  Write(observation.RecordedUtc.ToString("yyyy-MM-dd HH:mm 'UTC'"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</p>\r\n");
#nullable restore
#line 27 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
        }
        else
        {

#line default
#line hidden
#nullable disable
            WriteLiteral(" <p>");
#nullable restore
#line 30 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
                      Write(l("Unknown"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</p> ");
#nullable restore
#line 30 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
                              
        }

#line default
#line hidden
#nullable disable
            WriteLiteral("        </div>\r\n");
#nullable restore
#line 32 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
    }

#line default
#line hidden
#nullable disable
            WriteLiteral("    <h4>");
#nullable restore
#line 33 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
   Write(l("Executions"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</h4><p>");
#nullable restore
#line 33 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
                                 Write(l("SourceTimeZone"));

#line default
#line hidden
#nullable disable
            WriteLiteral(": ");
#nullable restore
#line 33 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
                                                            // The time zone id is printed as given, while every
                                                            // timestamp in the list below is formatted and
                                                            // labelled as UTC.
                                                            Write(evidence.ExecutionTimeZoneId);

#line default
#line hidden
#nullable disable
            WriteLiteral("</p>\r\n");
#nullable restore
#line 34 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
     // Maps each TestRunId to a run title. GroupBy keeps rows in source order and First takes the
     // earliest, so if sources for run 7 are titled "A" then "B", run 7 shows "A". Report is known
     // to be non-null here because the assessment was found through it, but Sources must also be
     // non-null.
     var testNames = Model.Report.Sources.GroupBy(s => s.TestRunId).ToDictionary(g => g.Key, g => g.First().TestRunTitle);

#line default
#line hidden
#nullable disable
            WriteLiteral("    <ul>");
#nullable restore
#line 35 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
    // One list item per execution in collection order, written as run title, test case, optional
    // variant and finish time.
    foreach (var execution in evidence.Executions)
    {
        

#line default
#line hidden
#nullable disable
            WriteLiteral("        <li>");
#nullable restore
#line 37 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
       // A run id with no matching source gives null, and Write with null writes nothing, so the
       // item then begins with " · ".
       Write(testNames.GetValueOrDefault(execution.TestRunId));

#line default
#line hidden
#nullable disable
            WriteLiteral(" · ");
#nullable restore
#line 37 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
                                                            Write(execution.TestCaseTitle);

#line default
#line hidden
#nullable disable
            WriteLiteral(" ");
#nullable restore
#line 37 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
                                                                                  // A null, empty or whitespace-only variant title is
                                                                                  // left out together with its separator.
                                                                                  if (!string.IsNullOrWhiteSpace(execution.VariantTitle)) { 

#line default
#line hidden
#nullable disable
            WriteLiteral(" <span>· ");
#nullable restore
#line 37 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
                        Write(execution.VariantTitle);

#line default
#line hidden
#nullable disable
            WriteLiteral("</span> ");
#nullable restore
#line 37 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
                                      } 

#line default
#line hidden
#nullable disable
            WriteLiteral(": ");
#nullable restore
#line 37 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
                                                                                             // An execution with no finish time shows the
                                                                                             // "Missing" label.
                                                                                             Write(execution.FinishedUtc?.ToString("yyyy-MM-dd HH:mm 'UTC'") ?? l("Missing"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</li>\r\n");
#nullable restore
#line 38 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
    }

#line default
#line hidden
#nullable disable
            WriteLiteral("</ul>\r\n");
#nullable restore
#line 39 "/Areas/Project/Views/ReleaseReview/_OverviewEvidence.cshtml"
}

#line default
#line hidden
#nullable disable
            // Closes the section in both branches, which is why it sits outside the if/else.
            WriteLiteral("</section>\r\n");
        }
        #pragma warning restore 1998
        #nullable restore
        /// <summary>
        /// Properties filled in by the view activator before rendering; this view's body reads none
        /// of them.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Authorization.IAuthorizationService AuthorizationService { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<SybeNix.WebMvcApplication.Areas.Project.ViewModels.ReleaseReview.ReleaseOverviewViewModel> Html { get; private set; } = default!;
        #nullable disable
    }
}
#pragma warning restore 1591
