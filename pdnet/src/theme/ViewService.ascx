<%@ Control Language="C#" AutoEventWireup="false" Inherits="pd.net.theme.ViewService" %>
<div class="box">
<h2><asp:Image ID="imgSvcLogo" runat="server" AlternateText="Service" /> <asp:Label ID="txtDisplayName" runat="server" /></h2>
<table>
<tr><th>Service name</th><td><asp:Label ID="txtServiceName" runat="server" /></td></tr>
<tr><th>State</th><td><asp:Image ID="imgState" runat="server" AlternateText="State" /> <asp:Label ID="txtState" runat="server" /> <asp:Label ID="lblProcessID" runat="server" /></td></tr>
<tr><th>Start mode</th><td><asp:Label ID="txtStartMode" runat="server" /></td></tr>
<tr><th>Log on as</th><td><asp:Label ID="txtUser" runat="server" /></td></tr>
<tr><th>Description</th><td><asp:Label ID="txtDescription" runat="server" /></td></tr>
<tr><th><div id="divServiceParamsLeft" runat="server">Parameters</div></th>
<td><div id="divServiceParamsRight" runat="server">
<asp:TextBox ID="tbxServiceParams" runat="server" Columns="60" />
<asp:Button ID="btnServiceParamsUpdate" runat="server" Text="Update" OnClick="btnServiceParamsUpdate_Click" />
<asp:Label ID="lbUpdateResult" runat="server" />
</div></td></tr>
</table>
<asp:LinkButton ID="lbReloadCache" runat="server" Text="Reload" />
</div>
