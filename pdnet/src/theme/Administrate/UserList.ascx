<%@ Control Language="C#" AutoEventWireup="true" Inherits="pd.net.theme.Administrate.UserList" %>
<div class="box">
<h2>Users</h2>
<asp:GridView ID="gvSvcList" runat="server" AutoGenerateColumns="false" OnRowCommand="gvSvcList_RowCommand">
<Columns>
<asp:BoundField DataField="UserEmail" HeaderText="User" />
<asp:BoundField DataField="Roles" HeaderText="Roles" />
<asp:BoundField DataField="Services" HeaderText="Services" />
<asp:ButtonField ButtonType="Link" CommandName="Edit" Text="Edit" />
<asp:ButtonField ButtonType="Link" CommandName="Delete" Text="Delete" />
</Columns>
</asp:GridView>
<asp:LinkButton ID="btnAddUser" runat="server" Text="Add user" OnClick="btnAddUser_Click" />
</div>
