<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.TestPlansAndRuns.TestRuns.ConfirmFinishTestRun" %>
<dx:ASPxPopupControl ID="ConfirmCloseFinishPopupControl" runat="server" ClientInstanceName="ConfirmFinishDialog" HeaderText="Finish the test run?" Modal="true">
    <dx:PopupControlContentControl ID="PopupControlContentControl1" runat="server">
        <p><asp:Localize ID="Localize1" runat="server" Text="Every test case has a result. Finish the test run now?" /></p>
        <button type="button" onclick="performTests.finish(true)">Finish</button>
        <button type="button" onclick="performTests.finish(false)">Keep open</button>
    </dx:PopupControlContentControl>
</dx:ASPxPopupControl>
