<%@ Page language="c#" Codebehind="Logon.aspx.cs" AutoEventWireup="false" Inherits="WelteLio.Logon" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.0 Transitional//EN">
<HTML>
	<HEAD>
		<title>E会流程管理软件</title>
		<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
		<script language="javascript">
		//先提交用户名和密码（hide1=0），列出角色后再提交所选的角色（hide1=1）
		function logon()
		{
			var form=document.forms[0];
			form.hide1.value=form.RoleList.options.length>0?"1":"0";
			form.submit();
		}
		</script>
	</HEAD>
	<body>
		<form id="Form1" method="post" runat="server">
			<table align="center">
				<tr><td>用户名：</td><td><input id="name" type="text" runat="server"></td></tr>
				<tr><td>密码：</td><td><input id="Password" type="password" runat="server"></td></tr>
				<tr><td>角色：</td><td><select id="RoleList" runat="server"></select></td></tr>
				<tr><td colspan="2" align="center"><input id="Button1" type="button" value="登录" onclick="logon()" runat="server"></td></tr>
			</table>
			<input type="hidden" name="hide1" value="0">
		</form>
	</body>
</HTML>
