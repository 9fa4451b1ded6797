<%@ Page Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.TestUnitsAndCases.TestCases.TestCaseEdit" MasterPageFile="~/UI/Helper/MasterPages/AuthenticatedCleanMasterPage.master" Title="Edit test case" %>
<%@ Register Src="~/UI/TestUnitsAndCases/TestCases/TestCaseEdit-AttachmentsControl.ascx" TagPrefix="uc" TagName="TestCaseEditAttachmentsControl" %>
<%@ Register Src="~/UI/TestUnitsAndCases/TestCases/TestCaseEdit-AttributesControl.ascx" TagPrefix="uc" TagName="TestCaseEditAttributesControl" %>
<%@ Register Src="~/UI/TestUnitsAndCases/TestCases/TestCaseEdit-DescriptionControl.ascx" TagPrefix="uc" TagName="TestCaseEditDescriptionControl" %>
<%@ Register Src="~/UI/TestUnitsAndCases/TestCases/TestCaseEditInformationControl.ascx" TagPrefix="uc" TagName="TestCaseEditInformationControl" %>
<%@ Register Src="~/UI/TestUnitsAndCases/TestCases/TestCaseEdit-ReviewControl.ascx" TagPrefix="uc" TagName="TestCaseEditReviewControl" %>
<%@ Register Src="~/UI/TestUnitsAndCases/TestCases/TestCaseEdit-TestCaseControl.ascx" TagPrefix="uc" TagName="TestCaseEditTestCaseControl" %>
<asp:Content ContentPlaceHolderID="MCPH" runat="server">
<dx:ASPxPageControl ID="TabControl" runat="server">
  <dx:TabPage runat="server" Name="Tab1" Text="Test case">
    <dx:ContentControl ID="ContentControl1" runat="server">
      <uc:TestCaseEditTestCaseControl ID="TestCaseEditTestCaseControl" runat="server" />
    </dx:ContentControl>
  </dx:TabPage>
  <dx:TabPage runat="server" Name="Tab2" Text="Description">
    <dx:ContentControl ID="ContentControl2" runat="server">
      <uc:TestCaseEditDescriptionControl ID="TestCaseEditDescriptionControl" runat="server" />
    </dx:ContentControl>
  </dx:TabPage>
  <dx:TabPage runat="server" Name="Tab3" Text="Attachments">
    <dx:ContentControl ID="ContentControl3" runat="server">
      <uc:TestCaseEditAttachmentsControl ID="TestCaseEditAttachmentsControl" runat="server" />
    </dx:ContentControl>
  </dx:TabPage>
  <dx:TabPage runat="server" Name="Tab4" Text="Attributes">
    <dx:ContentControl ID="ContentControl4" runat="server">
      <uc:TestCaseEditAttributesControl ID="TestCaseEditAttributesControl" runat="server" />
    </dx:ContentControl>
  </dx:TabPage>
  <dx:TabPage runat="server" Name="Tab5" Text="Review">
    <dx:ContentControl ID="ContentControl5" runat="server">
      <uc:TestCaseEditReviewControl ID="TestCaseEditReviewControl" runat="server" />
    </dx:ContentControl>
  </dx:TabPage>
  <dx:TabPage runat="server" Name="Tab6" Text="Information">
    <dx:ContentControl ID="ContentControl6" runat="server">
      <uc:TestCaseEditInformationControl ID="TestCaseEditInformationControl" runat="server" />
    </dx:ContentControl>
  </dx:TabPage>
</dx:ASPxPageControl>
</asp:Content>
<asp:Content ContentPlaceHolderID="FooterContentPlaceHolder" runat="server">
  <dx:ASPxButton ID="OKButton" runat="server" Text="OK" OnClick="OKButton_Click" />
  <dx:ASPxButton ID="CancelButton" runat="server" Text="Cancel" AutoPostBack="false" ClientSideEvents-Click="function (s, e) { window.close(); }" />
</asp:Content>
