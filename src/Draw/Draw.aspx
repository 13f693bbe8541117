<%@ Page language="c#" Codebehind="Draw.aspx.cs" AutoEventWireup="false" Inherits="WelteLio.Draw.Draw" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.0 Transitional//EN">
<HTML>
	<HEAD>
		<title>我的起草</title>
		<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
	</HEAD>
	<body>
		<form id="Form1" method="post" runat="server">
			<asp:DataGrid id="DataGrid1" runat="server" AutoGenerateColumns="False" AllowPaging="True" PageSize="10" Width="100%">
				<Columns>
					<asp:BoundColumn DataField="contno" HeaderText="评审号"></asp:BoundColumn>
					<asp:BoundColumn DataField="curstate" HeaderText="状态"></asp:BoundColumn>
					<asp:BoundColumn DataField="contname" HeaderText="文件名称"></asp:BoundColumn>
					<asp:BoundColumn DataField="conttype" HeaderText="文件类型"></asp:BoundColumn>
					<asp:ButtonColumn Text="浏览" ButtonType="PushButton" CommandName="browse"></asp:ButtonColumn>
					<asp:ButtonColumn Text="修改" ButtonType="PushButton" CommandName="modify"></asp:ButtonColumn>
					<asp:ButtonColumn Text="提交" ButtonType="PushButton" CommandName="submit"></asp:ButtonColumn>
					<asp:ButtonColumn Text="撤销" ButtonType="PushButton" CommandName="cancel"></asp:ButtonColumn>
				</Columns>
				<PagerStyle Mode="NumericPages"></PagerStyle>
			</asp:DataGrid>
		</form>
	</body>
</HTML>
