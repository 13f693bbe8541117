<%@ Page language="c#" Codebehind="takepower.aspx.cs" AutoEventWireup="false" Inherits="WelteLio.Manage.TakePower" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.0 Transitional//EN">
<HTML>
	<HEAD>
		<title>收回授权</title>
		<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
	</HEAD>
	<body>
		<form id="Form1" method="post" runat="server">
			<asp:CheckBoxList id="RMCBList" runat="server"></asp:CheckBoxList>
			<asp:Button id="Button1" runat="server" Text="收回"></asp:Button>
		</form>
	</body>
</HTML>
