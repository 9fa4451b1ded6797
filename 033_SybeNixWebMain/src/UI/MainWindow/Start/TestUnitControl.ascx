<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.Start.DisplayTestUnitControl" %>
<asp:Localize ID="Localize1" runat="server" Text="" />
<asp:Literal ID="TitleLiteral" runat="server" />
<asp:Localize ID="Localize2" runat="server" Text="" />
<asp:Literal ID="ParentPathLiteral" runat="server" />
<asp:Localize ID="Localize3" runat="server" Text="" />
<asp:Literal ID="ModifiedLiteral" runat="server" />
<asp:Localize ID="Localize4" runat="server" Text="" />
<asp:Literal ID="CreatedLiteral" runat="server" />
<div id="DescriptionPanel" runat="server"></div>
<asp:Localize ID="Localize5" runat="server" Text="" />
<div id="DescriptionControl" runat="server"></div>
<asp:Panel ID="ChildTestCasesPanel" runat="server" />
<asp:Literal ID="TestCasesHeadlineLiteral" runat="server" />
<asp:Localize ID="Localize6" runat="server" Text="" />
<asp:Repeater ID="ChildTestCasesRepeater" runat="server"><ItemTemplate><div><%# HttpUtility.HtmlEncode(Eval("TitleIntelligent")) %></div></ItemTemplate></asp:Repeater>
<asp:Localize ID="Localize7" runat="server" Text="" />
<asp:Literal ID="TotalDurationLiteral" runat="server" />
<asp:Panel ID="AttachmentsPanel" runat="server" />
<asp:Localize ID="Localize8" runat="server" Text="" />
<asp:Repeater ID="AttachmentRepeater" runat="server"><ItemTemplate><div class='<%# Eval("RowCssClass") %>'><a class='<%# Eval("HyperLinkCssClass") %>' href='<%# Eval("DownloadUrl") %>'><%# HttpUtility.HtmlEncode(Eval("UserReadableName")) %></a> <%# Eval("PrintableFileSize") %> <%# Eval("FileChangeDate") %></div></ItemTemplate></asp:Repeater>
<asp:Literal ID="AttachmentCount" runat="server" />
<asp:Localize ID="Localize11" runat="server" Text="" />
