<%@ Control Language="C#" AutoEventWireup="false" Inherits="pd.net.Administrate.theme.AddUser" %>
<div class="box">
<h2>Add user</h2>
<p>User name <asp:TextBox ID="txtUserEmail" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtUserEmail" ErrorMessage="Enter a user name." /></p>
<p>Password <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="txtPassword" ErrorMessage="Enter a password." /></p>
<p>Repeat password <asp:TextBox ID="txtPasswordRpt" runat="server" TextMode="Password" />
<asp:CompareValidator ID="CompareValidator1" runat="server" ControlToValidate="txtPasswordRpt" ControlToCompare="txtPassword" ErrorMessage="The passwords differ." /></p>
<p><asp:CheckBox ID="cbAdmin" runat="server" Text="Admin" AutoPostBack="true" CausesValidation="false" />
<asp:CheckBox ID="cbUser" runat="server" Text="User" Checked="true" /></p>
<asp:RadioButtonList ID="rbServices" runat="server" AutoPostBack="true" CausesValidation="false">
<asp:ListItem Text="All services" Value="all" Selected="true" />
<asp:ListItem Text="The services chosen below" Value="chosen" />
</asp:RadioButtonList>
<asp:ListBox ID="lbServices" runat="server" SelectionMode="Multiple" Rows="8" DataTextField="Key" DataValueField="Value" Enabled="false" />
<p><asp:Button ID="btnAdd" runat="server" Text="Add" /></p>
</div>
