<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.TestPlansAndRuns.PlannedTestCases.PlannedTestCaseVariantsSequenceControl" %>
<sn:PersistentStateGridView ID="VariantsGridView" runat="server" />
<dx:ASPxButton ID="buttonMoveUp" runat="server" Text="Move up" />
<dx:ASPxButton ID="buttonMoveDown" runat="server" Text="Move down" />
