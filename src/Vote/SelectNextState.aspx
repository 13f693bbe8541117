<%@ Page language="c#" Codebehind="SelectNextState.aspx.cs" AutoEventWireup="false" Inherits="WelteLio.Vote.SelectNextState" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.0 Transitional//EN">
<HTML>
	<HEAD>
		<title>选择下一状态</title>
		<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
	</HEAD>
	<body>
		<form id="Form1" method="post" runat="server">
			下一状态：<asp:DropDownList id="DropDownList1" runat="server"></asp:DropDownList>
			<asp:Button id="Button1" runat="server" Text="确定"></asp:Button>
		</form>
	</body>
</HTML>
