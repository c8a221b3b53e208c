<%@ Control Language="C#" AutoEventWireup="false" Inherits="pd.net.theme.theme_Trailer" %>
</body>
</html>
