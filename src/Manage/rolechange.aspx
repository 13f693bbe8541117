<%@ Page language="c#" Codebehind="rolechange.aspx.cs" AutoEventWireup="false" Inherits="WelteLio.Manage.RoleChange" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.0 Transitional//EN">
<HTML>
	<HEAD>
		<title>切换角色</title>
		<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
	</HEAD>
	<body>
		<form id="Form1" method="post" runat="server">
			角色：<asp:DropDownList id="RoleList" runat="server"></asp:DropDownList>
			<asp:Button id="Button1" runat="server" Text="切换"></asp:Button>
		</form>
	</body>
</HTML>
