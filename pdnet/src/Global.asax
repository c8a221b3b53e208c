<%@ Application Inherits="ASP.global_asax" ClassName="pd_global" %>
