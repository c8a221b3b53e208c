<%@ Control Language="C#" AutoEventWireup="false" Inherits="pd.net.theme.StartService" %>
<div class="box">
<div id="divWait" runat="server">
Please wait, the service is being started...
<script type="text/javascript">location.replace("StartService.aspx?now=1");</script>
<noscript><a href="StartService.aspx?now=1">Continue</a></noscript>
</div>
<div id="divSuccess" runat="server">The service was started. <a href="StartService.aspx?done=1">Continue</a></div>
<div id="divFailure" runat="server">The service could not be started. <a href="StartService.aspx?done=1">Back</a></div>
</div>
