<%@ Control Language="C#" AutoEventWireup="false" Inherits="pd.net.Administrate.theme.DeleteUser" %>
<div class="box">
<h2>Delete user</h2>
<div id="divWait" runat="server">
Delete the user <asp:Label ID="lblUserName" runat="server" />?
<asp:Button ID="btnOk" runat="server" Text="OK" />
<asp:Button ID="btnCancel" runat="server" Text="Cancel" />
</div>
<div id="divSuccess" runat="server">The user was deleted. <a href="DeleteUser.aspx?done=1">Continue</a></div>
<div id="divFailure" runat="server">The user could not be deleted. <a href="DeleteUser.aspx?done=1">Back</a></div>
</div>
