<%@ Control Language="C#" AutoEventWireup="false" Inherits="pd.net.theme.Login" %>
<div class="box">
<h2>Sign in</h2>
<p>User name <asp:TextBox ID="txtUserEmail" runat="server" /></p>
<p>Password <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></p>
<asp:Button ID="btnLogin" runat="server" Text="Sign in" OnClick="btnLogin_Click" />
<asp:Label ID="lblMessage" runat="server" />
</div>
