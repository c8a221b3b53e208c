<%@ Control Language="C#" AutoEventWireup="false" Inherits="pd.net.theme.Body" %>
<div class="toolbar">
<asp:ImageButton ID="ibtnSvcList" runat="server" AlternateText="List" CausesValidation="false" />
<asp:ImageButton ID="ibtnSvcStopStart" runat="server" AlternateText="Start/Stop" CausesValidation="false" />
<asp:ImageButton ID="ibtnSvcRestart" runat="server" AlternateText="Restart" CausesValidation="false" />
<asp:ImageButton ID="ibtnSvcStartAll" runat="server" AlternateText="Start all" CausesValidation="false" />
<asp:ImageButton ID="ibtnSvcStopAll" runat="server" AlternateText="Stop all" CausesValidation="false" />
<asp:ImageButton ID="ibtnFilter" runat="server" AlternateText="Filter" CausesValidation="false" />
<asp:ImageButton ID="ibtnRDP" runat="server" AlternateText="Remote desktop" ImageUrl="~/theme/images/button_rdp.gif" CausesValidation="false" />
<asp:ImageButton ID="ibtnAbout" runat="server" AlternateText="About" CausesValidation="false" />
<asp:ImageButton ID="ibtnLogOff" runat="server" AlternateText="Log off" CausesValidation="false" />
</div>
<div id="divServiceInfo" runat="server" class="stats">
Wrapped services running: <asp:Label ID="FDServicesRunning" runat="server" />,
stopped: <asp:Label ID="FDServicesStopped" runat="server" />.
All services running: <asp:Label ID="ServicesRunning" runat="server" />,
stopped: <asp:Label ID="ServicesStopped" runat="server" />.
<asp:HyperLink ID="lnkAdministrate" runat="server" NavigateUrl="~/Administrate/Default.aspx" Text="Users" />
</div>
<ul class="services">
<asp:Repeater ID="rptSvcs" runat="server">
<ItemTemplate>
<li><asp:Image runat="server" ImageUrl='<%# MakeUrl(Eval("State")) %>' AlternateText='<%# Eval("State") %>' />
<asp:HyperLink runat="server" NavigateUrl='<%# MakeLink(Eval("ServiceName")) %>' Text='<%# TrimFDText(Eval("DisplayName")) %>' /></li>
</ItemTemplate>
</asp:Repeater>
</ul>
