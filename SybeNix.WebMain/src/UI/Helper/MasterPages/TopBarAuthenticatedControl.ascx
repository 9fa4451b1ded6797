<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.Helper.MasterPages.TopBarAuthenticatedControl" %>
<div class="top-bar">
    <asp:Image ID="Image1" runat="server" AlternateText="SybeNix" Visible="false" />
    <asp:HyperLink ID="HyperLink1" runat="server" NavigateUrl="~/start" CssClass="brand" Text="SybeNix" />
    <asp:Label ID="ProjectLabel" runat="server" CssClass="project" />
    <dx:ASPxHyperLink ID="ChangeProjectLink" runat="server" NavigateUrl="javascript:ChangeProjectPopupControl.Show();ChangeProjectPopUpCallbackPanel.PerformCallback('');" CssClass="project" />
    <span class="top-bar-links">
        <asp:HyperLink ID="RemoteSupportLink" runat="server" Target="_blank" Text="Remote support" />
        <asp:HyperLink ID="HyperLink2" runat="server" NavigateUrl="~/login?logoff=true" Text="Log off" />
    </span>
    <dx:ASPxPopupControl ID="ChangeProjectPopupControl" runat="server" ClientInstanceName="ChangeProjectPopupControl" HeaderText="Change project" Modal="true">
        <dx:PopupControlContentControl ID="PopupControlContentControl" runat="server">
            <dx:ASPxCallbackPanel ID="ChangeProjectPopUpCallbackPanel" runat="server" ClientInstanceName="ChangeProjectPopUpCallbackPanel" OnCallback="ChangeProjectPopUpCallbackPanel_CallBack">
                <dx:PanelContent ID="PanelContent1" runat="server">
                    <dx:ASPxGridView ID="ChangeProjectContentGridView" runat="server" KeyFieldName="UniqueID" OnHtmlRowPrepared="ChangeProjectContentGridView_HtmlRowPrepared">
                        <Columns>
                            <dx:GridViewDataTextColumn FieldName="Name" Caption="Project">
                                <DataItemTemplate><dx:ASPxHyperLink ID="Link" runat="server" Text='<%# Eval("Name") %>' /></DataItemTemplate>
                            </dx:GridViewDataTextColumn>
                        </Columns>
                    </dx:ASPxGridView>
                </dx:PanelContent>
            </dx:ASPxCallbackPanel>
        </dx:PopupControlContentControl>
    </dx:ASPxPopupControl>
</div>
