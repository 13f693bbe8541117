<%@ Page language="c#" Codebehind="mainquery.aspx.cs" AutoEventWireup="false" Inherits="WelteLio.Query.MainQuery" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.0 Transitional//EN">
<HTML>
	<HEAD>
		<title>文件查询</title>
		<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
	</HEAD>
	<body>
		<form id="Form1" method="post" runat="server">
			<asp:DataGrid id="DataGrid1" runat="server" AutoGenerateColumns="False" AllowPaging="True" PageSize="10" Width="100%">
				<Columns>
					<asp:BoundColumn DataField="contno" HeaderText="评审号"></asp:BoundColumn>
					<asp:BoundColumn DataField="contname" HeaderText="文件名称"></asp:BoundColumn>
					<asp:BoundColumn DataField="vilidcontno" HeaderText="文件编号"></asp:BoundColumn>
					<asp:BoundColumn DataField="conttype" HeaderText="文件类型"></asp:BoundColumn>
					<asp:BoundColumn DataField="curstate" HeaderText="状态"></asp:BoundColumn>
					<asp:BoundColumn DataField="drawtime" HeaderText="起草时间"></asp:BoundColumn>
					<asp:BoundColumn DataField="department" HeaderText="部门"></asp:BoundColumn>
					<asp:ButtonColumn Text="浏览" ButtonType="PushButton" CommandName="browse"></asp:ButtonColumn>
				</Columns>
				<PagerStyle Mode="NumericPages"></PagerStyle>
			</asp:DataGrid>
		</form>
	</body>
</HTML>
