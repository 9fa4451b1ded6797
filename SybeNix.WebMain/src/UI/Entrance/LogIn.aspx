<%@ Page Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.Entrance.LogIn" MasterPageFile="~/UI/Helper/MasterPages/AnonymousCleanPage.master" Title="Log in" %>
<asp:Content ContentPlaceHolderID="MCPH" runat="server">
    <div class="login-box">
        <h1><asp:Localize ID="Localize1" runat="server" Text="Log in" /></h1>
        <table>
            <tr>
                <td><asp:Localize ID="Localize2" runat="server" Text="Project" /></td>
                <td>
                    <dx:ASPxComboBox ID="projectComboBox" runat="server" TextField="Name" ValueField="BaseFolderPathFlat" Width="300px" />
                    <asp:Label ID="projectLabel" runat="server" />
                </td>
            </tr>
            <tr>
                <td><asp:Localize ID="Localize3" runat="server" Text="User name" /></td>
                <td><dx:ASPxTextBox ID="userNameTextBox" runat="server" Width="300px" /></td>
            </tr>
            <tr>
                <td><asp:Localize ID="Localize4" runat="server" Text="Password" /></td>
                <td><dx:ASPxTextBox ID="passwordTextBox" runat="server" Password="true" Width="300px" /></td>
            </tr>
            <tr>
                <td></td>
                <td><dx:ASPxButton ID="logInButton" runat="server" Text="Log in" OnClick="logInButton_Click" /></td>
            </tr>
        </table>
    </div>
</asp:Content>
