<%@ Control Language="C#" AutoEventWireup="false" Inherits="pd.net.theme.Header" %>
<!DOCTYPE html>
<html>
<head>
<title id="cTitle" runat="server">PanelDaemon</title>
</head>
<body>
