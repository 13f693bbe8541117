<%@ Page language="c#" Codebehind="AlterContent.cs" AutoEventWireup="false" Inherits="WelteLio.Draw.AlterContent" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.0 Transitional//EN">
<HTML>
	<HEAD>
		<title>修改正本与附件</title>
		<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
	</HEAD>
	<body>
		<form id="Form1" method="post" enctype="multipart/form-data" runat="server">
			<table>
				<tr><td>正本（.doc）：</td><td><input id="MainFile" type="file" runat="server"></td></tr>
				<tr><td>附件（.doc）：</td><td><input id="AppFile1" type="file" runat="server"></td></tr>
				<tr><td colspan="2"><asp:Button id="Button1" runat="server" Text="保存"></asp:Button></td></tr>
			</table>
		</form>
	</body>
</HTML>
