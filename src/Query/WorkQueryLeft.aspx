<%@ Page language="c#" Codebehind="WorkQueryLeft.aspx.cs" AutoEventWireup="false" Inherits="WelteLio.Query.WorkQueryLeft" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.0 Transitional//EN">
<HTML>
	<HEAD>
		<title>经办查询</title>
		<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
	</HEAD>
	<body>
		<form method="post" action="WorkQuery.aspx?id=1" target="right">
			部门：<select id="DepList" runat="server"></select><br>
			类型：<select id="TypeList" runat="server"></select><br>
			状态：<select id="StateList" runat="server"></select><br>
			<input type="submit" value="查询">
		</form>
		<form method="post" action="WorkQuery.aspx?id=2" target="right">
			评审号：<input name="ContNO" type="text" size="12"><br>
			<input type="submit" value="查找">
		</form>
	</body>
</HTML>
