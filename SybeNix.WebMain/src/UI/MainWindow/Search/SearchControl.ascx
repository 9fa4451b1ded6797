<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.Search.SearchControl" %>
<asp:Panel ID="SearchPanel" runat="server" DefaultButton="CmdSearch">
<dx:ASPxTextBox ID="SearchTextControl" runat="server" Width="300px" />
<dx:ASPxButton ID="CmdSearch" runat="server" Text="Search" OnClick="CmdSearch_Click" />
</asp:Panel>
<dx:ASPxGridView ID="SearchResultControl" runat="server" ClientInstanceName="SearchResultControl" KeyFieldName="ID"
    OnCustomCallback="SearchResultControl_CustomCallback" OnFocusedRowChanged="SearchResultControl_FocusedRowChanged">
    <Columns>
        <dx:GridViewDataTextColumn FieldName="Name" Caption="Found" />
        <dx:GridViewDataTextColumn FieldName="UserReadableType" Caption="Type" />
        <dx:GridViewDataTextColumn FieldName="Path" Caption="Path" />
    </Columns>
</dx:ASPxGridView>
