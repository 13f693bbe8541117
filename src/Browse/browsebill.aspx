<%@ Page language="c#" Codebehind="BrowseBill.aspx.cs" AutoEventWireup="false" Inherits="WelteLio.Browse.BrowseBill" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.0 Transitional//EN">
<HTML>
	<HEAD>
		<title>文件浏览</title>
		<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
	</HEAD>
	<body>
		<form id="Form1" method="post" runat="server">
			<asp:DataGrid id="ContGrid" runat="server" AutoGenerateColumns="False" Width="100%">
				<Columns>
					<asp:BoundColumn DataField="contno" HeaderText="评审号"></asp:BoundColumn>
					<asp:BoundColumn DataField="contname" HeaderText="文件名称"></asp:BoundColumn>
					<asp:BoundColumn DataField="conttype" HeaderText="文件类型"></asp:BoundColumn>
					<asp:BoundColumn DataField="department" HeaderText="部门"></asp:BoundColumn>
					<asp:BoundColumn DataField="draftby" HeaderText="起草人"></asp:BoundColumn>
					<asp:BoundColumn DataField="curstate" HeaderText="状态"></asp:BoundColumn>
				</Columns>
			</asp:DataGrid>
			<asp:DataList id="DataList1" runat="server">
				<ItemTemplate><%# DataBinder.Eval(Container.DataItem,"name") %>：<%# DataBinder.Eval(Container.DataItem,"content") %></ItemTemplate>
			</asp:DataList>
			<p>
				<asp:HyperLink id="Contbrowse" runat="server" NavigateUrl="BrowseCont.aspx">正本</asp:HyperLink>
				<asp:HyperLink id="HyperLink3" runat="server" NavigateUrl="BrowseApp1.aspx" Visible="False">附件</asp:HyperLink>
				<asp:HyperLink id="Voting" runat="server" NavigateUrl="../vote/Remark.aspx" Visible="False">评审</asp:HyperLink>
				<asp:HyperLink id="HyperLink1" runat="server" NavigateUrl="AllMark.aspx">全部附言</asp:HyperLink>
				<asp:HyperLink id="HyperLink2" runat="server" NavigateUrl="Print.aspx">打印</asp:HyperLink>
			</p>
			<asp:Label id="Label1" runat="server"></asp:Label>
		</form>
	</body>
</HTML>
