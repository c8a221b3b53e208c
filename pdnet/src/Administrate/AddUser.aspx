<%@ Page Language="C#" %>
<%@ Register TagPrefix="pd" TagName="Header" Src="~/theme/Header.ascx" %>
<%@ Register TagPrefix="pd" TagName="Body" Src="~/theme/Body.ascx" %>
<%@ Register TagPrefix="pd" TagName="AddUser" Src="~/Administrate/theme/AddUser.ascx" %>
<%@ Register TagPrefix="pd" TagName="Trailer" Src="~/theme/Trailer.ascx" %>
<pd:Header ID="pdHeader" runat="server" />
<form id="frmMain" runat="server">
<pd:Body ID="pdBody" runat="server" />
<pd:AddUser ID="pdAddUser" runat="server" />
</form>
<pd:Trailer ID="pdTrailer" runat="server" />
