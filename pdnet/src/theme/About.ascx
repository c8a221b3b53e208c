<%@ Control Language="C#" AutoEventWireup="false" Inherits="pd.net.theme.About" %>
<div class="box">
<h2>About</h2>
<p>A web panel for the services of this machine: list them, start, stop and restart them, and edit the parameters of a wrapped service.</p>
</div>
