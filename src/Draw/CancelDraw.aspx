<%@ Page language="c#" Codebehind="CancelDraw.aspx.cs" AutoEventWireup="false" Inherits="WelteLio.Draw.CancelDraw" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.0 Transitional//EN">
<HTML>
	<HEAD>
		<title>撤销</title>
		<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
	</HEAD>
	<body>
		<form id="Form1" method="post" runat="server">
			<p>撤销附言：<br><asp:TextBox id="TextBox1" runat="server" TextMode="MultiLine" Rows="5" Columns="60"></asp:TextBox></p>
			<asp:Button id="Button1" runat="server" Text="撤销"></asp:Button>
		</form>
	</body>
</HTML>
