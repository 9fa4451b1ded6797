/*
 * Renders a read-only summary of a test case in two blocks: a header with the title, and a compact
 * content block with visual path, estimated duration, promoted attributes, tags, first dependency
 * link, description, variant headline, detail sections, review state and attachments. The
 * DisplayMode property is kept in ViewState and chooses which of the two blocks is visible.
 * CoreLoad first applies that visibility, then casts the loaded object and hands it to one of
 * three doCoreLoad overloads: a plain TestCase, a PlannedTestCaseVariant, or a PlannedTestCase
 * (which uses its primary variant). Each overload fills the content block only when contentcompact
 * is visible at that moment, so DisplayMode must be set before CoreLoad runs.
 */
using System;
using System.Globalization;
using System.Web;
using DevExpress.Web;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using Ralvenor.VoyagerLibrary.WebForms;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.Helper;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.BusinessLogic;
using SybeNix.WebMain.Code.RepeaterItems.Attachments;
using SybeNix.WebMain.Code.RepeaterItems.Attributes;
using SybeNix.WebMain.Code.UI;
using SybeNix.WebMain.UI.Helper.Controls;

namespace SybeNix.WebMain.UI.MainWindow.Start
{
    /// <summary>
    /// Ausgabe einer Testfallbezeichnung.
    /// </summary>
    public partial class DisplayTestCaseControl : CoreLoadUserControl
    {
        
        /// <summary>
        /// Selects which of the two blocks the control shows: All shows header and content, Header
        /// only the title block, Content only the content block.
        /// </summary>
        public enum ControlDisplayMode
        {
            /// <summary>
            /// Alles anzeigen.
            /// </summary>
            All,

            /// <summary>
            /// Kopfbereich
            /// </summary>
            Header,

            /// <summary>
            /// Inhalt
            /// </summary>
            Content,
        }


        /// <summary>
        /// Persisted as the enum name in ViewState so the choice survives postbacks; a missing or
        /// blank entry reads back as All.
        /// </summary>
        public ControlDisplayMode DisplayMode
        {
            get
            {
                // The as-cast yields null when the key is absent or holds a non-string value, and
                // both cases fall through to All.
                string displayModeString = this.ViewState["DisplayMode"] as string;
                if (string.IsNullOrWhiteSpace(displayModeString))
                {
                    return ControlDisplayMode.All;
                }
                // Parsing ignores case, so "header" and "Header" give the same mode; a string that
                // is neither a member name nor a number makes Enum.Parse throw ArgumentException.
                return (ControlDisplayMode)Enum.Parse(typeof(ControlDisplayMode), displayModeString, true);
            }
            set
            {
                // Stores the name, for example "Content", which the getter parses back; an
                // out-of-range value such as (ControlDisplayMode)7 is stored as "7" and parses
                // back to that same undefined value.
                ViewState["DisplayMode"] = value.ToString();
                // Visibility is reapplied at once, but content is filled only during CoreLoad;
                // switching from Header to All after loading would reveal a content block that was
                // never filled.
                this.setVisible();
            }
        }

        /// <summary>
        /// Maps the current DisplayMode onto the visibility of the titlecompact and contentcompact
        /// containers; CoreLoad calls it before filling, because the overloads test
        /// contentcompact.Visible to decide whether to fill the content block at all.
        /// </summary>
        private void setVisible()
        {
            // ReSharper disable once SwitchStatementMissingSomeCases
            switch (DisplayMode)
            {
                // All keeps the inline style that contentcompact has from markup, while the other
                // two modes clear it.
                case ControlDisplayMode.All:
                    titlecompact.Visible = true;
                    contentcompact.Visible = true;
                    break;
                case ControlDisplayMode.Header:
                    titlecompact.Visible = true;
                    contentcompact.Visible = false;
                    // In Header mode the content container is hidden and its inline style
                    // attributes are removed.
                    contentcompact.Style.Clear();
                    break;
                // Content mode hides the title block and shows the content block without its
                // inline style.
                case ControlDisplayMode.Content:
                    titlecompact.Visible = false;
                    contentcompact.Visible = true;
                    contentcompact.Style.Clear();
                    break;
                default:
                    // Reached only for a value that is not a declared member, for example the "7"
                    // case traced at the setter, so a corrupted ViewState entry stops rendering
                    // with an exception.
                    throw new ArgumentOutOfRangeException();
            }
        }


        /// <summary>
        /// Führt die CoreLoad aus.
        /// </summary>
        /// <param name="obj">DB-Objekt</param>
        public override void CoreLoad(DBObjectBase obj)
        {
            // The base load runs first, then visibility is fixed, so that contentcompact.Visible
            // already reflects DisplayMode when the overloads check it.
            base.CoreLoad(obj);
            this.setVisible();

            // The casts are tried in a fixed order and the first match wins, so this order decides
            // which overload handles an object that matches more than one of these types.
            TestCase testCase = obj as TestCase;
            if (testCase != null)
            {
                this.doCoreLoad(testCase);
                return;
            }

            // A planned variant is handled with its own effective texts and the attachments of its
            // planned test case.
            PlannedTestCaseVariant currentVariant = obj as PlannedTestCaseVariant;
            if (currentVariant != null)
            {
                this.doCoreLoad(currentVariant);
                return;
            }

            // If the object matches none of the three types (including null), no panel or label is
            // changed and the markup defaults stay in place.
            PlannedTestCase plannedTestCase = obj as PlannedTestCase;
            if (plannedTestCase != null)
            {
                this.doCoreLoad(plannedTestCase);
            }
        }

        /// <summary>
        /// Führt die CoreLoad aus.
        /// </summary>
        /// <param name="testCase">Testfall</param>
        private void doCoreLoad(TestCase testCase)
        {
            // The null branch shows the no-data panel and hides the content panel; it is reached
            // only when the overload is called directly with null, since CoreLoad dispatches only
            // non-null casts.
            if (testCase == null)
            {
                this.NoTestCaseToDisplayPanel.ClientVisible = true;
                this.TestCaseContentPanel.ClientVisible = false;
                return;
            }

            // Swaps the two panels back so a previously shown no-data message disappears when a
            // test case is present.
            this.NoTestCaseToDisplayPanel.ClientVisible = false;
            this.TestCaseContentPanel.ClientVisible = true;

            // Header
            this.TitleLabel.Text = HttpUtility.HtmlEncode(testCase.TitleIntelligent);

            // Kompaktanzeige
            if (this.contentcompact.Visible)
            {
                // Muster PN-TB-1122.1
                this.VisualPathControl.Text = HttpUtility.HtmlEncode(testCase.TestUnit.VisualPath);
                // Muster PN-TB-1122.2
                this.EstimatedDurationControl.Text = SybeNixStringHelper.FormatTimeSpan(testCase.EstimatedDuration);

                // Attribute
                IAttributeAware aa = testCase;
                // Only promoted attributes are listed, not every attribute of the test case.
                AttributeCollection attributes = aa.PromotedAttributes;
                // With no promoted attributes the repeater is not bound at all, so it renders
                // whatever its markup produces without a data source.
                if (attributes.Count > 0)
                {
                    // Muster PN-TB-1122.3
                    // So bleiben Repeater versteckt, die nicht angezeigt werden sollen.
                    var itemsToDataBind = new System.Collections.Generic.List<object>();
                    // Attributes whose formatted value is null or empty are skipped; with three
                    // promoted attributes of which one has no value, two items are bound, and if
                    // all are empty an empty list is bound.
                    foreach (Runtime.Code.BusinessLogic.Attributes.Attribute attribute in attributes)
                    {
                        string formattedValue = attribute.ValueFormatted;
                        // ReSharper disable once ConvertIfStatementToConditionalTernaryExpression
                        if (!string.IsNullOrEmpty(formattedValue))
                        {
                            // Each kept attribute is wrapped in an AttributeRepeaterItem, which is
                            // the item type the repeater's templates bind against.
                            itemsToDataBind.Add(new AttributeRepeaterItem()
                            {
                                Item = attribute
                            });
                        }
                    }

                    // DataSource is set before DataBind; the repeater only renders the list after
                    // the explicit bind.
                    AttributesRepeater.DataSource = itemsToDataBind;
                    AttributesRepeater.DataBind();
                }

                // Tags
                var taggable = testCase as Runtime.Code.BusinessLogic.Tags.ITaggable;
                // The null-conditional leaves tags null when the test case is not ITaggable, and
                // then the tag panel is not touched.
                var tags = taggable?.Tags;
                if ((tags != null) && (tags.Count > 0))
                {
                    var tagString = new System.Text.StringBuilder();
                    // Each tag is followed by ", ", including the last one, which the trimming
                    // below removes.
                    foreach (string item in tags)
                    {
                        tagString.Append(item);
                        tagString.Append(", ");
                    }

                    // ohne letztes Zeichen
                    string stringTags = tagString.ToString().Trim().TrimEnd(',').Trim();
                    // Worked example: tags "ui" and "login" build "ui, login, ", Trim gives "ui,
                    // login,", TrimEnd removes every trailing comma giving "ui, login", and the
                    // final Trim removes nothing more; the result is HTML-encoded because it is
                    // shown as label text. The panel is only switched on here, never off.
                    this.TagControl.Text = HttpUtility.HtmlEncode(stringTags);
                    this.TagPanel.Visible = true;
                }

                // Muster PN-TB-1122.4
                if (!testCase.IsDescriptionEmpty)
                {
                    // The description is expanded with the test case's attribute values, then its
                    // inline image URLs are adjusted, and the result goes into InnerHtml without
                    // encoding, so the stored description is rendered as HTML.
                    this.DescriptionPanel.Visible = true;
                    this.DescriptionControl.InnerHtml = InlineImageController.AdjustInlineImageUrls(
                        testCase,
                        AttributeRenderer.ExpandAttributes(
                            testCase.Description,
                            testCase));
                }

                // Configuration
                this.TestVariantHeadlineControl.Visible = false;

                // Detailbereich ermitteln
                TestCaseVariant v = testCase.PrimaryVariant;
                // All three flags are false when there is no primary variant, which keeps the
                // details panel in its markup state.
                bool prerequisitesSet = (v != null) && !v.IsEffectivePrerequisitesDescriptionEmpty;
                bool testStepsSet = (v != null) && !v.IsEffectiveTestStepsDescriptionEmpty;
                // Expected results are checked through IsExpectedResultsDescriptionEmpty, and the
                // text read further down is the matching ExpectedResultsDescription.
                bool expectedResultsSet = (v != null) && !v.IsExpectedResultsDescriptionEmpty;

                // The dependency IDs are resolved through the current project's test case manager;
                // only the first resolved test case is shown, even when several are returned.
                TestCaseCollection dependsUpon = WebFormsHost.Current.CurrentProject.TestCaseManager.GetTestCasesByIDs(testCase.DependsUponTestCaseIDs);
                // A null result and an empty collection are treated alike and hide the dependency
                // row.
                if ((dependsUpon == null) || (dependsUpon.Count < 1))
                {
                    this.DependsPanel.Visible = false;
                }
                else
                {
                    this.DependsPanel.Visible = true;
                    // Builds the friendly URL from the "~/testcase/{id}" template by filling in
                    // the first dependency's ID converted to a string.
                    this.DependsControl.NavigateUrl = new QueryString("~/testcase/{id}").SetFriendlyParameter("id", ConvertHelper.ToString(dependsUpon[0].ID)).AllUrl;
                    this.DependsControl.Text = dependsUpon[0].Title;
                    // The link text is the plain Title, while the tooltip carries
                    // TitleIntelligent.
                    this.DependsControl.ToolTip = dependsUpon[0].TitleIntelligent;
                }

                // The review section depends on the project-wide review setting; the direct cast
                // to IReviewable throws InvalidCastException for a test case that does not
                // implement it.
                if (WebFormsHost.Current.CurrentProject.Settings.ReviewSettings.EnableReview)
                {
                    // The review state is shown through its enum description as inner text, so it
                    // is encoded when rendered.
                    this.TestCaseReviewEditStateControl.InnerText = ((IReviewable)testCase).ReviewState.GetEnumDescription();
                    // The most recent review comment is formatted for multiple lines and inserted
                    // as raw HTML.
                    this.TestCaseReviewMostRecentCommentControl.InnerHtml = ((IReviewable)testCase).ReviewMostRecentComment.FormatMultiLine();
                    this.ReviewPanel.Visible = true;
                }
                else
                {
                    this.ReviewPanel.Visible = false;
                }

                // The details panel appears only when at least one of the three sections has text;
                // the individual controls are only switched on here, never hidden again.
                if (prerequisitesSet || testStepsSet || expectedResultsSet)
                {
                    this.DetailsPanel.Visible = true;

                    // Vorbedingungen
                    if (prerequisitesSet)
                    {
                        this.PrerequisitesControl.Visible = true;
                        // Attribute placeholders are expanded against the test case, while image
                        // URLs are adjusted against the variant v that owns the text.
                        this.PrerequisitesControl.InnerHtml = InlineImageController.AdjustInlineImageUrls(
                            v,
                            AttributeRenderer.ExpandAttributes(
                                v.EffectivePrerequisitesDescription,
                                testCase));
                    }

                    // Benutzerhandlungen
                    if (testStepsSet)
                    {
                        // Test steps use the effective description of the primary variant, like
                        // the prerequisites above.
                        this.TestStepsControl.Visible = true;
                        this.TestStepsControl.InnerHtml = InlineImageController.AdjustInlineImageUrls(
                            v,
                            AttributeRenderer.ExpandAttributes(
                                v.EffectiveTestStepsDescription,
                                testCase));
                    }

                    // Erwartete Ergebnisse
                    if (expectedResultsSet)
                    {
                        // Expected results follow the same expand-then-adjust order as the other
                        // two sections.
                        this.ExpectedResultsControl.Visible = true;
                        this.ExpectedResultsControl.InnerHtml = InlineImageController.AdjustInlineImageUrls(
                            v,
                            AttributeRenderer.ExpandAttributes(
                                v.ExpectedResultsDescription,
                                testCase));
                    }
                }

                // Laden der Anhänge
                AttachmentCollection attachements = testCase.Attachments;
                // The attachment list is bound only when there are attachments; otherwise the
                // panel keeps its markup visibility.
                if (attachements.Count > 0)
                {
                    this.AttachmentsPanel.Visible = true;
                    var itemsToDataBind = new AttachmentRepeaterItemCollection();

                    // Indexes are zero-based and follow enumeration order: three attachments get
                    // 0, 1 and 2.
                    int runningIndex = 0;
                    foreach (Attachment attachement in attachements)
                    {
                        itemsToDataBind.Add(new AttachmentRepeaterItem
                        {
                            RunningIndex = runningIndex,
                            Item = attachement
                        });
                        runningIndex++;
                    }

                    AttachmentsRepeater.DataSource = itemsToDataBind;
                    AttachmentsRepeater.DataBind();
                }

                // The count is written even when it is zero, using invariant culture so the number
                // is formatted the same regardless of the request culture.
                AttachmentCountLabel.Text = attachements.Count.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Führt die CoreLoad aus.
        /// </summary>
        /// <param name="currentVariant">Geplante Variante</param>
        private void doCoreLoad(PlannedTestCaseVariant currentVariant)
        {
            // Kein Testfall vorhanden 
            if (currentVariant == null)
            {
                // Same no-data handling as in the TestCase overload, shown when a null variant is
                // passed.
                this.NoTestCaseToDisplayPanel.ClientVisible = true;
                this.TestCaseContentPanel.ClientVisible = false;
                return;
            }

            // The test case behind the planned test case may be null; the tag, dependency and
            // review sections below check it, while plannedTestCase itself is used without a check
            // for the attachments.
            PlannedTestCase plannedTestCase = currentVariant.PlannedTestCase;
            TestCase testCase = plannedTestCase.TestCase;

            // Once a variant is present, the content panel replaces the no-data panel.
            this.NoTestCaseToDisplayPanel.ClientVisible = false;
            this.TestCaseContentPanel.ClientVisible = true;

            // Header
            this.TitleLabel.Text = HttpUtility.HtmlEncode(currentVariant.TitleIntelligent);

            // Kompaktanzeige
            if (this.contentcompact.Visible)
            {
                // Muster PN-TB-1122.1
                this.VisualPathControl.Text = HttpUtility.HtmlEncode(currentVariant.PlannedTestUnitVisualPath);
                // Muster PN-TB-1122.2
                this.EstimatedDurationControl.Text = SybeNixStringHelper.FormatTimeSpan(currentVariant.EffectiveTestCaseEstimatedDuration);

                // Attribute
                IAttributeAware aa = currentVariant;
                // Promoted attributes come from the variant here, not from the underlying test
                // case.
                AttributeCollection attributes = aa.PromotedAttributes;
                if (attributes.Count > 0)
                {
                    // Muster PN-TB-1122.3
                    // So bleiben Repeater versteckt, die nicht angezeigt werden sollen.
                    var itemsToDataBind = new System.Collections.Generic.List<object>();
                    // Same filtering as in the TestCase overload: attributes with an empty
                    // formatted value produce no repeater item.
                    foreach (Runtime.Code.BusinessLogic.Attributes.Attribute attribute in attributes)
                    {
                        string formattedValue = attribute.ValueFormatted;
                        // ReSharper disable once ConvertIfStatementToConditionalTernaryExpression
                        if (!string.IsNullOrEmpty(formattedValue))
                        {
                            itemsToDataBind.Add(new AttributeRepeaterItem
                            { 
                                Item = attribute 
                            });
                        }
                    }

                    // Binding happens only inside the count check, so a variant without promoted
                    // attributes leaves the repeater unbound.
                    AttributesRepeater.DataSource = itemsToDataBind;
                    AttributesRepeater.DataBind();
                }

                // Tags
                if (testCase != null)
                {
                    // Tags are read from the underlying test case, since the variant is not
                    // queried for tags.
                    var taggable = testCase as Runtime.Code.BusinessLogic.Tags.ITaggable;
                    var tags = taggable?.Tags;
                    if ((tags != null) && (tags.Count > 0))
                    {
                        var tagString = new System.Text.StringBuilder();
                        foreach (string item in tags)
                        {
                            tagString.Append(item);
                            // Here tags are separated by "; " rather than the ", " used for plain
                            // test cases.
                            tagString.Append("; ");
                        }

                        // ohne letztes Zeichen
                        string stringTags = tagString.ToString().Trim().TrimEnd(';').Trim();
                        // Worked example: tags "ui" and "login" build "ui; login; ", which trims
                        // to "ui; login" before HTML encoding.
                        this.TagControl.Text = HttpUtility.HtmlEncode(stringTags);
                        this.TagPanel.Visible = true;
                    }
                }

                // Muster PN-TB-1122.5
                bool dependsSet = false;
                // dependsSet starts false, so the dependency row is hidden explicitly when there
                // is no test case or no resolved dependency.
                if (testCase != null)
                {
                    TestCaseCollection dependsUpon = WebFormsHost.Current.CurrentProject.TestCaseManager.GetTestCasesByIDs(testCase.DependsUponTestCaseIDs);
                    if ((dependsUpon != null) && (dependsUpon.Count > 0))
                    {
                        dependsSet = true;
                        // The URL is built from the same template, here passed through the
                        // BeforeUrl initializer, with the first dependency's ID.
                        this.DependsControl.NavigateUrl = new QueryString { BeforeUrl = "~/testcase/{id}" }.SetFriendlyParameter("id", ConvertHelper.ToString(dependsUpon[0].ID)).AllUrl;
                        // Unlike the plain test case view, the dependency link opens in a new
                        // browser window.
                        this.DependsControl.Target = "_blank";
                        this.DependsControl.Text = dependsUpon[0].Title;
                        this.DependsControl.ToolTip = dependsUpon[0].TitleIntelligent;
                    }
                }
                // Setting visibility from the flag in every case also hides a row left visible by
                // an earlier load.
                this.DependsPanel.Visible = dependsSet;

                // Muster PN-TB-1122.4
                if (!currentVariant.IsEffectiveTestCaseDescriptionEmpty)
                {
                    // The effective test case description of the variant is shown, with attributes
                    // expanded against the variant itself.
                    this.DescriptionPanel.Visible = true;
                    this.DescriptionControl.InnerHtml = InlineImageController.AdjustInlineImageUrls(
                        currentVariant,
                        AttributeRenderer.ExpandAttributes(
                            currentVariant.EffectiveTestCaseDescription,
                            currentVariant));
                }

                // With test variants enabled, the headline shows the variant title with its
                // options; when disabled, the headline keeps its markup visibility.
                if (currentVariant.Project.Settings.UseTestVariants)
                {
                    this.TestVariantHeadlineControl.Visible = true;
                    // The separator is an HTML line break and the result goes into InnerHtml, so
                    // it is rendered as markup.
                    this.TestVariantHeadlineControl.InnerHtml = currentVariant.GetTitleWithOptions("<br />");
                }

                // Detailbereich ermitteln
                bool prerequisitesSet = !currentVariant.IsEffectiveTestCasePrerequisitesDescriptionEmpty;
                // All three flags use the variant's effective texts, so no null check on a
                // separate variant object is needed here.
                bool testStepsSet = !currentVariant.IsEffectiveTestCaseTestStepsDescriptionEmpty;
                bool expectedResultsSet = !currentVariant.IsEffectiveTestCaseExpectedResultsDescriptionEmpty;
                // As in the TestCase overload, each section control is only switched on; sections
                // without text keep their markup state.
                if (prerequisitesSet || testStepsSet || expectedResultsSet)
                {
                    this.DetailsPanel.Visible = true;

                    // Vorbedingungen
                    if (prerequisitesSet)
                    {
                        // Prerequisites are expanded and image-adjusted against the variant.
                        this.PrerequisitesControl.Visible = true;
                        this.PrerequisitesControl.InnerHtml = InlineImageController.AdjustInlineImageUrls(
                            currentVariant,
                            AttributeRenderer.ExpandAttributes(
                                currentVariant.EffectiveTestCasePrerequisitesDescription,
                                currentVariant));
                    }

                    // Benutzerhandlungen
                    if (testStepsSet)
                    {
                        // Test steps follow the same pattern as the prerequisites.
                        this.TestStepsControl.Visible = true;
                        this.TestStepsControl.InnerHtml = InlineImageController.AdjustInlineImageUrls(
                            currentVariant,
                            AttributeRenderer.ExpandAttributes(
                                currentVariant.EffectiveTestCaseTestStepsDescription,

                                currentVariant));
                    }

                    // Erwartete Ergebnisse
                    if (expectedResultsSet)
                    {
                        // Expected results follow the same pattern.
                        this.ExpectedResultsControl.Visible = true;
                        this.ExpectedResultsControl.InnerHtml = InlineImageController.AdjustInlineImageUrls(
                            currentVariant,
                            AttributeRenderer.ExpandAttributes(
                                currentVariant.EffectiveTestCaseExpectedResultsDescription,
                                currentVariant));
                    }
                }

                // Bewertung / Review
                if ((testCase != null) && WebFormsHost.Current.CurrentProject.Settings.ReviewSettings.EnableReview)
                {
                    // Review data needs both an underlying test case and project-wide reviews
                    // enabled; it is read from the test case, not from the variant.
                    this.TestCaseReviewEditStateControl.InnerText = ((IReviewable)testCase).ReviewState.GetEnumDescription();
                    this.TestCaseReviewMostRecentCommentControl.InnerHtml = ((IReviewable)testCase).ReviewMostRecentComment.FormatMultiLine();
                    this.ReviewPanel.Visible = true;
                }
                else
                {
                    // Without a test case or with reviews disabled, the review section is hidden
                    // explicitly.
                    this.ReviewPanel.Visible = false;
                }

                // Laden der Anhänge
                AttachmentCollection attachements = plannedTestCase.Attachments;
                // Attachments belong to the planned test case, not to the variant or the
                // underlying test case.
                if (attachements.Count > 0)
                {
                    this.AttachmentsPanel.Visible = true;
                    var itemsToDataBind = new AttachmentRepeaterItemCollection();

                    // Zero-based running index in enumeration order, as in the TestCase overload.
                    int runningIndex = 0;
                    foreach (Attachment attachement in attachements)
                    {
                        itemsToDataBind.Add(new AttachmentRepeaterItem
                        {
                            RunningIndex = runningIndex,
                            Item = attachement
                        });
                        runningIndex++;
                    }

                    AttachmentsRepeater.DataSource = itemsToDataBind;
                    AttachmentsRepeater.DataBind();
                }

                // The invariant-culture count is written even when there are no attachments.
                AttachmentCountLabel.Text = attachements.Count.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Führt die CoreLoad aus.
        /// </summary>
        /// <param name="plannedTestCase">Gewählter und ggfs. geplanter Testfall</param>
        private void doCoreLoad(PlannedTestCase plannedTestCase)
        {
            // Kein Testfall vorhanden 
            if (plannedTestCase == null)
            {
                // A null planned test case shows the no-data panel and stops before the primary
                // variant is read.
                this.NoTestCaseToDisplayPanel.ClientVisible = true;
                this.TestCaseContentPanel.ClientVisible = false;
                return;
            }

            // in unserem Fall ist das immer die Primärvariante:
            PlannedTestCaseVariant currentVariant = plannedTestCase.PrimaryVariant;
            // Like the variant overload, the test case may be null, and only the tag and
            // dependency sections check it.
            TestCase testCase = plannedTestCase.TestCase;

            // Makes the content panel visible and the no-data panel hidden.
            this.NoTestCaseToDisplayPanel.ClientVisible = false;
            this.TestCaseContentPanel.ClientVisible = true;

            // Header
            this.TitleLabel.Text = HttpUtility.HtmlEncode(currentVariant.TitleIntelligent);

            // Kompaktanzeige
            if (this.contentcompact.Visible)
            {
                // Muster PN-TB-1122.1
                this.VisualPathControl.Text = HttpUtility.HtmlEncode(currentVariant.PlannedTestUnitVisualPath);
                // Muster PN-TB-1122.2
                this.EstimatedDurationControl.Text = SybeNixStringHelper.FormatTimeSpan(currentVariant.EffectiveTestCaseEstimatedDuration);

                // Attribute
                IAttributeAware aa = currentVariant;
                // Promoted attributes are taken from the primary variant.
                AttributeCollection attributes = aa.PromotedAttributes;
                if (attributes.Count > 0)
                {
                    // Muster PN-TB-1122.3
                    // So bleiben Repeater versteckt, die nicht angezeigt werden sollen.
                    var itemsToDataBind = new System.Collections.Generic.List<object>();
                    foreach (Runtime.Code.BusinessLogic.Attributes.Attribute attribute in attributes)
                    {
                        string formattedValue = attribute.ValueFormatted;
                        // ReSharper disable once ConvertIfStatementToConditionalTernaryExpression
                        if (!string.IsNullOrEmpty(formattedValue))
                        {
                            itemsToDataBind.Add(new AttributeRepeaterItem
                            { 
                                Item = attribute 
                            });
                        }
                    }

                    // The repeater is bound only when the variant has promoted attributes.
                    AttributesRepeater.DataSource = itemsToDataBind;
                    AttributesRepeater.DataBind();
                }

                // Tags
                if (testCase != null)
                {
                    // Tags again come from the underlying test case, joined with "; ".
                    var taggable = testCase as Runtime.Code.BusinessLogic.Tags.ITaggable;
                    var tags = taggable?.Tags;
                    if ((tags != null) && (tags.Count > 0))
                    {
                        var tagString = new System.Text.StringBuilder();
                        foreach (string item in tags)
                        {
                            tagString.Append(item);
                            tagString.Append("; ");
                        }

                        // ohne letztes Zeichen
                        string stringTags = tagString.ToString().Trim().TrimEnd(';').Trim();
                        // The trimmed tag string is HTML-encoded before it is shown.
                        this.TagControl.Text = HttpUtility.HtmlEncode(stringTags);
                        this.TagPanel.Visible = true;
                    }
                }

                // Muster PN-TB-1122.5
                bool dependsSet = false;
                if (testCase != null)
                {
                    // Only the first resolved dependency is linked.
                    TestCaseCollection dependsUpon = WebFormsHost.Current.CurrentProject.TestCaseManager.GetTestCasesByIDs(testCase.DependsUponTestCaseIDs);
                    if ((dependsUpon != null) && (dependsUpon.Count > 0))
                    {
                        dependsSet = true;
                        this.DependsControl.NavigateUrl = new QueryString { BeforeUrl = "~/testcase/{id}" }.SetFriendlyParameter("id", ConvertHelper.ToString(dependsUpon[0].ID)).AllUrl;
                        // The dependency link opens in a new window, as in the variant overload.
                        this.DependsControl.Target = "_blank";
                        this.DependsControl.Text = dependsUpon[0].Title;
                        this.DependsControl.ToolTip = dependsUpon[0].TitleIntelligent;
                    }
                }
                // Hides the row explicitly when no dependency was found.
                this.DependsPanel.Visible = dependsSet;

                // Muster PN-TB-1122.4
                if (!currentVariant.IsEffectiveTestCaseDescriptionEmpty)
                {
                    // The description panel is switched on only when the primary variant has an
                    // effective description.
                    this.DescriptionPanel.Visible = true;
                    this.DescriptionControl.InnerHtml = InlineImageController.AdjustInlineImageUrls(
                        currentVariant,
                        AttributeRenderer.ExpandAttributes(
                            currentVariant.EffectiveTestCaseDescription,
                            currentVariant));
                }

                // Variant headline is shown only when the project uses test variants.
                if (currentVariant.Project.Settings.UseTestVariants)
                {
                    this.TestVariantHeadlineControl.Visible = true;
                    this.TestVariantHeadlineControl.InnerHtml = currentVariant.GetTitleWithOptions("<br />");
                }

                // Detailbereich ermitteln
                bool prerequisitesSet = !currentVariant.IsEffectiveTestCasePrerequisitesDescriptionEmpty;
                bool testStepsSet = !currentVariant.IsEffectiveTestCaseTestStepsDescriptionEmpty;
                bool expectedResultsSet = !currentVariant.IsEffectiveTestCaseExpectedResultsDescriptionEmpty;
                if (prerequisitesSet || testStepsSet || expectedResultsSet)
                {
                    // The details panel is shown once at least one of the three texts is present.
                    this.DetailsPanel.Visible = true;

                    // Vorbedingungen
                    if (prerequisitesSet)
                    {
                        this.PrerequisitesControl.Visible = true;
                        this.PrerequisitesControl.InnerHtml = InlineImageController.AdjustInlineImageUrls(
                            currentVariant,
                            AttributeRenderer.ExpandAttributes(
                                currentVariant.EffectiveTestCasePrerequisitesDescription, 
                                currentVariant));
                    }
                    else
                    {
                        // Only this overload hides the prerequisites control explicitly when its
                        // text is empty; the test steps and expected results controls keep their
                        // markup state.
                        this.PrerequisitesControl.Visible = false;
                    }

                    // Benutzerhandlungen
                    if (testStepsSet)
                    {
                        // Test steps are expanded and image-adjusted against the primary variant.
                        this.TestStepsControl.Visible = true;
                        this.TestStepsControl.InnerHtml = InlineImageController.AdjustInlineImageUrls(
                            currentVariant,
                            AttributeRenderer.ExpandAttributes(
                                currentVariant.EffectiveTestCaseTestStepsDescription,
                                currentVariant));
                    }

                    // Erwartete Ergebnisse
                    if (expectedResultsSet)
                    {
                        // Expected results follow the same expand-then-adjust pattern.
                        this.ExpectedResultsControl.Visible = true;
                        this.ExpectedResultsControl.InnerHtml = InlineImageController.AdjustInlineImageUrls(
                            currentVariant,
                            AttributeRenderer.ExpandAttributes(
                                currentVariant.EffectiveTestCaseExpectedResultsDescription,
                                currentVariant));
                    }
                }
                
                // Bewertung / Review
                this.ReviewPanel.Visible = false;

                // Laden der Anhänge
                AttachmentCollection attachements = plannedTestCase.Attachments;
                // The review section has just been hidden unconditionally, so this view never
                // shows review data; attachments come from the planned test case.
                if (attachements.Count > 0)
                {
                    this.AttachmentsPanel.Visible = true;
                    var itemsToDataBind = new AttachmentRepeaterItemCollection();

                    // Zero-based running index assigned in enumeration order.
                    int runningIndex = 0;
                    foreach (Attachment attachement in attachements)
                    {
                        itemsToDataBind.Add(new AttachmentRepeaterItem
                        {
                            RunningIndex = runningIndex,
                            Item = attachement
                        });
                        runningIndex++;
                    }

                    AttachmentsRepeater.DataSource = itemsToDataBind;
                    AttachmentsRepeater.DataBind();
                }

                // The count label is always set, including "0" when nothing was bound.
                AttachmentCountLabel.Text = attachements.Count.ToString(CultureInfo.InvariantCulture);
            }
        }
    }
}
