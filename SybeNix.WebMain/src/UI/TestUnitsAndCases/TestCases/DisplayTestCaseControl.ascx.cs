/*
 * Renders one test case, or one planned test case variant, as a compact title block plus a content
 * block. DisplayMode is kept as a string in ViewState and chooses which of the two blocks
 * setVisible shows. CoreLoad applies that visibility first and then picks a doCoreLoad overload by
 * the object's runtime type. Each overload always fills the title, but it fills the visual path,
 * duration, promoted attributes, tags, dependency link, description, details, review state and
 * attachments only while the content block is visible. In Header mode, therefore, none of those
 * lookups run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI.WebControls;
using DevExpress.Web;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using Ralvenor.VoyagerLibrary.WebForms;
using Ralvenor.VoyagerLibrary.WebForms.Base;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.Helper;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.BusinessLogic;
using SybeNix.WebMain.Code.RepeaterItems.Attachments;
using SybeNix.WebMain.Code.RepeaterItems.Attributes;
using SybeNix.WebMain.Code.UI;

namespace SybeNix.WebMain.UI.TestUnitsAndCases.TestCases
{
    public partial class DisplayTestCaseControl : SybeNix.WebMain.Code.UI.CoreLoadUserControl
    {
        /// <summary>
        /// All shows the title and content blocks, Header only the title block, and Content only
        /// the content block.
        /// </summary>
        public enum ControlDisplayMode
        {
            All, Header, Content
        }
        public DisplayTestCaseControl.ControlDisplayMode DisplayMode
        {
            get
            {
                // A missing or blank ViewState entry reads as All. Any other text is parsed
                // ignoring case, so "header" gives Header, while a string that names no member
                // makes Enum.Parse throw.
                string modeString = this.ViewState["DisplayMode"] as string;
                if (string.IsNullOrWhiteSpace(modeString))
                {
                    return DisplayTestCaseControl.ControlDisplayMode.All;
                }
                else
                {
                    return (DisplayTestCaseControl.ControlDisplayMode)Enum.Parse(typeof(DisplayTestCaseControl.ControlDisplayMode), modeString, true);
                }
            }
            set
            {
                // Stored as the member name, which the getter parses back. setVisible runs
                // straight away, so assigning the mode switches the blocks on the same request.
                this.ViewState["DisplayMode"] = value.ToString();

                setVisible();
            }
        }

        /// <summary>
        /// Maps the current mode onto the Visible flags of titlecompact and contentcompact. In the
        /// two single-block modes the inline style of contentcompact is also cleared; All leaves it
        /// as it is. A value outside the three members, such as a cast integer, throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void setVisible()
        {
            switch (this.DisplayMode)
            {
                case ControlDisplayMode.All:
                    titlecompact.Visible = true;
                    contentcompact.Visible = true;
                    break;
                case ControlDisplayMode.Header:
                    titlecompact.Visible = true;
                    contentcompact.Visible = false;
                    contentcompact.Style.Clear();
                    break;
                case ControlDisplayMode.Content:
                    titlecompact.Visible = false;
                    contentcompact.Visible = true;
                    contentcompact.Style.Clear();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public override void CoreLoad(SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase obj)
        {
            base.CoreLoad(obj);

            // The visibility must be set before the overloads run, because they test
            // contentcompact.Visible to decide whether to fill the content at all.
            setVisible();

            // either a real test case or a planned test case variant
            var testCase = obj as SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase;
            // Anything that is not a TestCase is cast to PlannedTestCaseVariant, so any other type
            // throws InvalidCastException. A null obj fails the as-test and reaches the variant
            // overload as null, which then shows the "no test case" panel.
            if (testCase != null)
            {
                // a real test case
                doCoreLoad(testCase);
            }
            else
            {
                // a planned test case variant
                doCoreLoad((PlannedTestCaseVariant)obj);
            }
        }

        private void doCoreLoad(SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase testCase)
        {
            // A null test case shows NoTestCaseToDisplayPanel and hides the content panel. Both
            // are switched through ClientVisible rather than Visible.
            if (testCase == null)
            {
                NoTestCaseToDisplayPanel.ClientVisible = true;
                TestCaseContentPanel.ClientVisible = false;
            }
            else
            {
                NoTestCaseToDisplayPanel.ClientVisible = false;
                TestCaseContentPanel.ClientVisible = true;
                // Title
                this.TitleLabel.Text = System.Web.HttpUtility.HtmlEncode(testCase.TitleIntelligent);
                // The title is HTML-encoded. All fields below are filled only when the content
                // block is visible, so Header mode skips them along with the project queries they
                // make.
                if(this.contentcompact.Visible)
                {
                    // VisualPath
                    this.VisualPathControl.Text = testCase.TestUnit.VisualPath;
                    // EstimatedDuration
                    this.EstimatedDurationControl.Text = SybeNix.Runtime.Code.Helper.SybeNixStringHelper.FormatTimeSpan(testCase.EstimatedDuration);

                    // attributes
                    SybeNix.Runtime.Code.BusinessLogic.Attributes.IAttributeAware attributeAware = testCase;

                    var attributes = attributeAware.PromotedAttributes;
                    var attributeItems = new List<object>();
                    // Only attributes with a non-empty ValueFormatted are listed. The repeater is
                    // bound even when none qualify, which leaves it with an empty list.
                    foreach (var a in attributes)
                    {
                        string val = a.ValueFormatted;
                        if (!string.IsNullOrEmpty(val))
                        {
                            attributeItems.Add(new AttributeRepeaterItem { Item = a });
                        }
                    }
                    AttributesRepeater.DataSource = attributeItems;
                    AttributesRepeater.DataBind();

                    // Tags
                    var tags = ((SybeNix.Runtime.Code.BusinessLogic.Tags.ITaggable) testCase).Tags;
                    if (tags != null && tags.Count > 0)
                    {
                        var sb = new StringBuilder();
                        foreach (string tag in tags)
                        {
                            sb.Append(tag);
                            sb.Append("; ");
                        }
                        // The tags are joined with "; " and the trailing separator is removed. For
                        // example, ["ui","smoke"] gives "ui; smoke; ", then "ui; smoke;" after
                        // Trim, then "ui; smoke" after TrimEnd. TagPanel is only ever shown here,
                        // never hidden.
                        string stags = sb.ToString().Trim().TrimEnd(new char[] { ';' }).Trim();
                        this.TagControl.Text = stags;
                        this.TagPanel.Visible = true;
                    }

                    if (!testCase.IsDescriptionEmpty)
                    {
                        DescriptionPanel.Visible = true;
                        // Attribute placeholders in the description are expanded from the test
                        // case's own attributes, and then the inline image URLs are adjusted. The
                        // result is assigned as raw HTML.
                        this.DescriptionControl.InnerHtml = SybeNix.WebMain.Code.BusinessLogic.InlineImageController.AdjustInlineImageUrls(testCase, AttributeRenderer.ExpandAttributes(testCase.Description, (SybeNix.Runtime.Code.BusinessLogic.Attributes.IAttributeAware)testCase));
                    }

                    // The details come from the test case's primary variant. The three flags are
                    // computed first so that DetailsPanel is shown only when at least one of its
                    // sections has text.
                    var currentVariant = testCase.PrimaryVariant;
                    var prerequisites = !currentVariant.IsEffectivePrerequisitesDescriptionEmpty;
                    var testSteps = !currentVariant.IsEffectiveTestStepsDescriptionEmpty;
                    var expectedResults = !currentVariant.IsExpectedResultsDescriptionEmpty;

                    // depends
                    TestVariantHeadlineControl.Visible = false;
                    // Only the first test case returned is linked. With two dependency IDs, only
                    // dependsUponTestCases[0] appears, and its ID is put into the
                    // "~/testcase/{id}" route.
                    var dependsUponTestCases = WebFormsHost.Current.CurrentProject.TestCaseManager.GetTestCasesByIDs(testCase.DependsUponTestCaseIDs);
                    if (dependsUponTestCases == null || dependsUponTestCases.Count < 1)
                    {
                        DependsPanel.Visible = false;
                    }
                    else
                    {
                        this.DependsPanel.Visible = true;
                        this.DependsControl.NavigateUrl = new Ralvenor.VoyagerLibrary.WebForms.QueryString("~/testcase/{id}", false).SetFriendlyParameter("id", ConvertHelper.ToString(dependsUponTestCases[0].ID)).AllUrl;
                        this.DependsControl.Text = dependsUponTestCases[0].Title;
                        this.DependsControl.ToolTip = dependsUponTestCases[0].TitleIntelligent;
                    }

                    // review panel
                    if (WebFormsHost.Current.CurrentProject.Settings.ReviewSettings.EnableReview)
                    {
                        // The review state is shown by its enum description, and the latest
                        // comment is formatted over several lines. When reviews are disabled the
                        // whole panel is hidden.
                        TestCaseReviewEditStateControl.InnerText = StringHelper.GetEnumDescription(((SybeNix.Runtime.Code.BusinessLogic.Reviews.IReviewable)testCase).ReviewState, true);
                        TestCaseReviewMostRecentCommentControl.InnerHtml = HtmlHelper.FormatMultiLine(((SybeNix.Runtime.Code.BusinessLogic.Reviews.IReviewable)testCase).ReviewMostRecentComment);
                        ReviewPanel.Visible = true;
                    }
                    else
                    {
                        ReviewPanel.Visible = false;
                    }

                    // Each detail section is turned on only when it has text. This method only
                    // ever sets these controls visible and never hides them.
                    if (prerequisites || testSteps || expectedResults)
                    {
                        DetailsPanel.Visible = true;
                        if (prerequisites)
                        {
                            PrerequisitesControl.Visible = true;
                            PrerequisitesControl.InnerHtml = SybeNix.WebMain.Code.BusinessLogic.InlineImageController.AdjustInlineImageUrls(currentVariant, AttributeRenderer.ExpandAttributes(currentVariant.EffectivePrerequisitesDescription, (SybeNix.Runtime.Code.BusinessLogic.Attributes.IAttributeAware)testCase));
                        }
                        if (testSteps)
                        {
                            TestStepsControl.Visible = true;
                            TestStepsControl.InnerHtml = SybeNix.WebMain.Code.BusinessLogic.InlineImageController.AdjustInlineImageUrls(currentVariant, AttributeRenderer.ExpandAttributes(currentVariant.EffectiveTestStepsDescription, (SybeNix.Runtime.Code.BusinessLogic.Attributes.IAttributeAware)testCase));
                        }
                        if (expectedResults)
                        {
                            ExpectedResultsControl.Visible = true;
                            ExpectedResultsControl.InnerHtml = SybeNix.WebMain.Code.BusinessLogic.InlineImageController.AdjustInlineImageUrls(currentVariant, AttributeRenderer.ExpandAttributes(currentVariant.ExpectedResultsDescription, (SybeNix.Runtime.Code.BusinessLogic.Attributes.IAttributeAware)testCase));
                        }
                    }

                    //attachments
                    var attachments = testCase.Attachments;
                    // The attachments get running indexes from 0 in enumeration order, and the
                    // repeater is bound only when there is at least one. The count label is set in
                    // every case, for example "0" when there are none.
                    if (attachments.Count > 0)
                    {
                        AttachmentsPanel.Visible = true;
                        AttachmentRepeaterItemCollection items = new AttachmentRepeaterItemCollection();
                        int runningIndex = 0;
                        foreach (var a in attachments)
                        {
                            items.Add(new AttachmentRepeaterItem { RunningIndex = runningIndex, Item = a });
                            runningIndex++;
                        }
                        AttachmentsRepeater.DataSource = items;
                        AttachmentsRepeater.DataBind();
                    }
                    AttachmentCountLabel.Text = attachments.Count.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>
        /// Shows a planned variant. The title, path, duration, description and details come from
        /// the variant's "Effective" values. Tags, the dependency link and the review state need
        /// the underlying test case and are skipped when that is null.
        /// </summary>
        private void doCoreLoad(Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.PlannedTestCaseVariant currentVariant)
        {
            if (currentVariant == null)
            {
                NoTestCaseToDisplayPanel.ClientVisible = true;
                TestCaseContentPanel.ClientVisible = false;
            }
            else
            {
                // plannedTestCase.TestCase may be null; every use of testCase below checks for
                // that first.
                var plannedTestCase = currentVariant.PlannedTestCase;
                var testCase = plannedTestCase.TestCase;
                NoTestCaseToDisplayPanel.ClientVisible = false;
                TestCaseContentPanel.ClientVisible = true;
                // Title
                this.TitleLabel.Text = System.Web.HttpUtility.HtmlEncode(currentVariant.TitleIntelligent);
                if(this.contentcompact.Visible)
                {
                    // VisualPath
                    this.VisualPathControl.Text = currentVariant.PlannedTestUnitVisualPath;
                    // EstimatedDuration
                    this.EstimatedDurationControl.Text = SybeNix.Runtime.Code.Helper.SybeNixStringHelper.FormatTimeSpan(currentVariant.EffectiveTestCaseEstimatedDuration);

                    // attributes
                    SybeNix.Runtime.Code.BusinessLogic.Attributes.IAttributeAware attributeAware = currentVariant;

                    var attribs = attributeAware.PromotedAttributes;
                    // Unlike the test case overload, the repeater is bound here only when the
                    // variant has promoted attributes. Attributes with an empty formatted value
                    // are still left out.
                    if (attribs.Count > 0)
                    {
                        var attributeItems = new List<object>();
                        foreach (var a in attribs)
                        {
                            string val = a.ValueFormatted;
                            if (!string.IsNullOrEmpty(val))
                            {
                                attributeItems.Add(new AttributeRepeaterItem { Item = a });
                            }
                        }
                        AttributesRepeater.DataSource = attributeItems;
                        AttributesRepeater.DataBind();
                    }

                    // Tags
                    if (testCase != null)
                    {
                        var tags = ((SybeNix.Runtime.Code.BusinessLogic.Tags.ITaggable )testCase).Tags;
                        if (tags != null && tags.Count > 0)
                        {
                            var sb = new StringBuilder();
                            foreach (string tag in tags)
                            {
                                sb.Append(tag);
                                sb.Append("; ");
                            }
                            string stags = sb.ToString().Trim().TrimEnd(new char[] { ';' }).Trim();
                            this.TagControl.Text = stags;
                            this.TagPanel.Visible = true;
                        }
                    }

                    // depends
                    bool dependsVisible = false;
                    // dependsVisible gathers the outcome so that DependsPanel is set exactly once.
                    // It stays hidden when there is no test case or no dependency.
                    if (testCase != null)
                    {
                        var dependsUponTestCases = WebFormsHost.Current.CurrentProject.TestCaseManager.GetTestCasesByIDs(testCase.DependsUponTestCaseIDs);
                        if (dependsUponTestCases != null && dependsUponTestCases.Count > 0)
                        {
                            dependsVisible = true;
                            this.DependsControl.NavigateUrl = new Ralvenor.VoyagerLibrary.WebForms.QueryString() { BeforeUrl = "~/testcase/{id}" }.SetFriendlyParameter("id", ConvertHelper.ToString(dependsUponTestCases[0].ID)).AllUrl;
                            // This link opens in a new browser window, which the test case
                            // overload does not do.
                            this.DependsControl.Target = "_blank";
                            this.DependsControl.Text = dependsUponTestCases[0].Title;
                            this.DependsControl.ToolTip = dependsUponTestCases[0].TitleIntelligent;
                        }
                    }
                    DependsPanel.Visible = dependsVisible;

                    // description
                    if (!currentVariant.IsEffectiveTestCaseDescriptionEmpty)
                    {
                        DescriptionPanel.Visible = true;
                        // Placeholders are expanded from the variant's attributes, not the test
                        // case's, so values set at variant level take part.
                        DescriptionControl.InnerHtml = SybeNix.WebMain.Code.BusinessLogic.InlineImageController.AdjustInlineImageUrls(currentVariant, AttributeRenderer.ExpandAttributes(currentVariant.EffectiveTestCaseDescription, (SybeNix.Runtime.Code.BusinessLogic.Attributes.IAttributeAware)currentVariant));
                    }

                    // variant headline
                    if (currentVariant.Project.Settings.UseTestVariants)
                    {
                        // Shown only when the project uses test variants. The title and its
                        // options are separated by HTML line breaks and written as raw HTML.
                        TestVariantHeadlineControl.Visible = true;
                        TestVariantHeadlineControl.InnerHtml = currentVariant.GetTitleWithOptions("<br />", true);
                    }

                    // details
                    var prerequisites = !currentVariant.IsEffectiveTestCasePrerequisitesDescriptionEmpty;
                    var testSteps = !currentVariant.IsEffectiveTestCaseTestStepsDescriptionEmpty;
                    var expectedResults = !currentVariant.IsEffectiveTestCaseExpectedResultsDescriptionEmpty;
                    // As in the test case overload, DetailsPanel appears only if at least one
                    // section has text. Here each text is the variant's effective text, expanded
                    // from the variant's attributes.
                    if (prerequisites || testSteps || expectedResults)
                    {
                        DetailsPanel.Visible = true;
                        if (prerequisites)
                        {
                            PrerequisitesControl.Visible = true;
                            PrerequisitesControl.InnerHtml = SybeNix.WebMain.Code.BusinessLogic.InlineImageController.AdjustInlineImageUrls(currentVariant, AttributeRenderer.ExpandAttributes(currentVariant.EffectiveTestCasePrerequisitesDescription, (SybeNix.Runtime.Code.BusinessLogic.Attributes.IAttributeAware)currentVariant));
                        }
                        if (testSteps)
                        {
                            TestStepsControl.Visible = true;
                            TestStepsControl.InnerHtml = SybeNix.WebMain.Code.BusinessLogic.InlineImageController.AdjustInlineImageUrls(currentVariant, AttributeRenderer.ExpandAttributes(currentVariant.EffectiveTestCaseTestStepsDescription, (SybeNix.Runtime.Code.BusinessLogic.Attributes.IAttributeAware)currentVariant));
                        }
                        if (expectedResults)
                        {
                            ExpectedResultsControl.Visible = true;
                            ExpectedResultsControl.InnerHtml = SybeNix.WebMain.Code.BusinessLogic.InlineImageController.AdjustInlineImageUrls(currentVariant, AttributeRenderer.ExpandAttributes(currentVariant.EffectiveTestCaseExpectedResultsDescription, (SybeNix.Runtime.Code.BusinessLogic.Attributes.IAttributeAware)currentVariant));
                        }
                    }
                    // The review panel needs both an underlying test case and reviews enabled;
                    // otherwise it is hidden.
                    if (testCase != null && WebFormsHost.Current.CurrentProject.Settings.ReviewSettings.EnableReview)
                    {
                        TestCaseReviewEditStateControl.InnerText = StringHelper.GetEnumDescription(((SybeNix.Runtime.Code.BusinessLogic.Reviews.IReviewable)testCase).ReviewState, true);
                        TestCaseReviewMostRecentCommentControl.InnerHtml = HtmlHelper.FormatMultiLine(((SybeNix.Runtime.Code.BusinessLogic.Reviews.IReviewable)testCase).ReviewMostRecentComment);
                        ReviewPanel.Visible = true;
                    }
                    else
                    {
                        ReviewPanel.Visible = false;
                    }

                    //attachments
                    var attachments = plannedTestCase.Attachments;
                    // The attachments listed are the planned test case's, not those of the
                    // underlying test case.
                    if (attachments.Count > 0)
                    {
                        AttachmentsPanel.Visible = true;
                        AttachmentRepeaterItemCollection items = new AttachmentRepeaterItemCollection();
                        int runningIndex = 0;
                        foreach (var a in attachments)
                        {
                            items.Add(new AttachmentRepeaterItem { RunningIndex = runningIndex, Item = a });
                            runningIndex++;
                        }
                        AttachmentsRepeater.DataSource = items;
                        AttachmentsRepeater.DataBind();
                    }
                    AttachmentCountLabel.Text = attachments.Count.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        }
    }
}
