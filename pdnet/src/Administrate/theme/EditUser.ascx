<%@ Control Language="C#" AutoEventWireup="false" Inherits="pd.net.Administrate.theme.EditUser" %>
<div class="box">
<h2>Edit user</h2>
<div id="divWait" runat="server">
<p>User name <asp:TextBox ID="txtUserEmail" runat="server" /></p>
<p>New password <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></p>
<p>Repeat password <asp:TextBox ID="txtPasswordRpt" runat="server" TextMode="Password" />
<asp:CompareValidator ID="CompareValidator1" runat="server" ControlToValidate="txtPasswordRpt" ControlToCompare="txtPassword" ErrorMessage="The passwords differ." /></p>
<p><asp:CheckBox ID="cbAdmin" runat="server" Text="Admin" AutoPostBack="true" CausesValidation="false" />
<asp:CheckBox ID="cbUser" runat="server" Text="User" /></p>
<asp:RadioButtonList ID="rbServices" runat="server" AutoPostBack="true" CausesValidation="false">
<asp:ListItem Text="All services" Value="all" />
<asp:ListItem Text="The services chosen below" Value="chosen" />
</asp:RadioButtonList>
<asp:ListBox ID="lbServices" runat="server" SelectionMode="Multiple" Rows="8" DataTextField="Key" DataValueField="Value" />
<p><asp:Button ID="btnAdd" runat="server" Text="Save" /></p>
</div>
<div id="divSuccess" runat="server">The user was saved. <a href="EditUser.aspx?done=1">Continue</a></div>
<div id="divFailure" runat="server">The user could not be saved. <a href="EditUser.aspx?done=1">Back</a></div>
</div>
