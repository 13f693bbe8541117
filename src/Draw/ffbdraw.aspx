<%@ Page language="c#" Codebehind="ffbdraw.aspx.cs" AutoEventWireup="false" Inherits="WelteLio.Draw.Ffbdraw" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.0 Transitional//EN">
<HTML>
	<HEAD>
		<title>新建文件</title>
		<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
	</HEAD>
	<body>
		<form id="Form1" method="post" enctype="multipart/form-data" runat="server">
			<table>
				<tr><td>文件名称：</td><td><asp:TextBox id="ContName" runat="server" Width="300"></asp:TextBox></td></tr>
				<tr><td>文件类型：</td><td><asp:DropDownList id="ContType" runat="server"></asp:DropDownList></td></tr>
				<tr><td>正本（.doc）：</td><td><input id="MainFile" type="file" runat="server"></td></tr>
				<tr><td>附件（.doc）：</td><td><input id="AppFile1" type="file" runat="server"></td></tr>
				<tr><td colspan="2"><asp:Button id="Button1" runat="server" Text="保存"></asp:Button></td></tr>
			</table>
		</form>
	</body>
</HTML>
