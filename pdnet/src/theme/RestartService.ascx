<%@ Control Language="C#" AutoEventWireup="false" Inherits="pd.net.theme.RestartService" %>
<div class="box">
<div id="divWait" runat="server">
Please wait, the service is being restarted...
<script type="text/javascript">location.replace("RestartService.aspx?now=1");</script>
<noscript><a href="RestartService.aspx?now=1">Continue</a></noscript>
</div>
<div id="divSuccess" runat="server">The service was restarted. <a href="RestartService.aspx?done=1">Continue</a></div>
<div id="divFailure" runat="server">The service could not be restarted. <a href="RestartService.aspx?done=1">Back</a></div>
</div>
