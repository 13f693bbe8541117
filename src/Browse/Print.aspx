<%@ Page language="c#" Codebehind="Print.aspx.cs" AutoEventWireup="false" Inherits="WelteLio.Browse.Print" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.0 Transitional//EN">
<HTML>
	<HEAD>
		<title>打印</title>
		<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
	</HEAD>
	<body>
		<form id="Form1" method="post" runat="server">
			<asp:Table id="Table1" runat="server"></asp:Table>
		</form>
	</body>
</HTML>
