<%@ Control Language="C#" AutoEventWireup="true" Inherits="pd.net.theme.ServiceList" %>
<asp:GridView ID="gvSvcList" runat="server" AutoGenerateColumns="false" AllowSorting="true" DataKeyNames="Running"
	OnRowCommand="gvSvcList_RowCommand" OnSorting="gvSvcList_Sorting" OnRowCreated="gvSvcList_RowCreated">
<SelectedRowStyle CssClass="selected" />
<Columns>
<asp:TemplateField>
<ItemTemplate><asp:Image runat="server" ImageUrl='<%# GetImageUrl(GetServiceImage(Eval("PathName"))) %>' AlternateText='<%# GetServiceImage(Eval("PathName")) %>' /></ItemTemplate>
</asp:TemplateField>
<asp:BoundField DataField="DisplayName" HeaderText="Display name" SortExpression="DisplayName" />
<asp:BoundField DataField="ServiceName" HeaderText="Service name" SortExpression="ServiceName" />
<asp:TemplateField HeaderText="State" SortExpression="State">
<ItemTemplate><asp:Image runat="server" ImageUrl='<%# MakeUrl(Eval("State")) %>' AlternateText='<%# Eval("State") %>' /></ItemTemplate>
</asp:TemplateField>
<asp:BoundField DataField="StartMode" HeaderText="Start mode" SortExpression="StartMode" />
<asp:TemplateField HeaderText="Process ID" SortExpression="ProcessID">
<ItemTemplate><%# CleanProcessID(Eval("ProcessID")) %></ItemTemplate>
</asp:TemplateField>
<asp:ButtonField ButtonType="Link" CommandName="Select" Text="Select" />
<asp:ButtonField ButtonType="Link" CommandName="View" Text="View" />
</Columns>
</asp:GridView>
