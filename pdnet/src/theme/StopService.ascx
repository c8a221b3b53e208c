<%@ Control Language="C#" AutoEventWireup="false" Inherits="pd.net.theme.StopService" %>
<div class="box">
<div id="divWait" runat="server">
Please wait, the service is being stopped...
<script type="text/javascript">location.replace("StopService.aspx?now=1");</script>
<noscript><a href="StopService.aspx?now=1">Continue</a></noscript>
</div>
<div id="divSuccess" runat="server">The service was stopped. <a href="StopService.aspx?done=1">Continue</a></div>
<div id="divFailure" runat="server">The service could not be stopped. <a href="StopService.aspx?done=1">Back</a></div>
</div>
