<%@ Page language="c#" Codebehind="lendpower.aspx.cs" AutoEventWireup="false" Inherits="WelteLio.Manage.LendPower" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.0 Transitional//EN">
<HTML>
	<HEAD>
		<title>授权</title>
		<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
	</HEAD>
	<body>
		<form id="Form1" method="post" runat="server">
			把角色 <asp:DropDownList id="RoleList" runat="server"></asp:DropDownList>
			授权给 <asp:DropDownList id="UserList" runat="server"></asp:DropDownList>
			<asp:Button id="Button1" runat="server" Text="授权"></asp:Button>
		</form>
	</body>
</HTML>
