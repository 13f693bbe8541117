<%@ Page language="c#" Codebehind="AllMark.aspx.cs" AutoEventWireup="false" Inherits="WelteLio.Browse.AllMark" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.0 Transitional//EN">
<HTML>
	<HEAD>
		<title>全部附言</title>
		<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
	</HEAD>
	<body>
		<form id="Form1" method="post" runat="server">
			<asp:Label id="Label1" runat="server"></asp:Label>
		</form>
	</body>
</HTML>
