<%@ Page Language="C#" %>
<%@ Register TagPrefix="pd" TagName="Login" Src="~/theme/Login.ascx" %>
<!DOCTYPE html>
<html>
<head><title>PanelDaemon - Sign in</title></head>
<body>
<form id="frmLogin" runat="server">
<pd:Login ID="pdLogin" runat="server" />
</form>
</body>
</html>
