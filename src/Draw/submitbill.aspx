<%@ Page language="c#" Codebehind="submitbill.aspx.cs" AutoEventWireup="false" Inherits="WelteLio.Draw.SubmitBill" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.0 Transitional//EN">
<HTML>
	<HEAD>
		<title>送审</title>
		<meta http-equiv="Content-Type" content="text/html; charset=utf-8">
		<script language="javascript">
		//确认后才提交
		function sure()
		{
			event.returnValue=confirm("确定要提交吗？");
		}
		</script>
	</HEAD>
	<body>
		<form id="Form1" method="post" runat="server">
			<asp:DataGrid id="DataGrid1" runat="server" AutoGenerateColumns="False" Width="100%">
				<Columns>
					<asp:BoundColumn DataField="name" HeaderText="项目"></asp:BoundColumn>
					<asp:TemplateColumn HeaderText="内容">
						<ItemTemplate>
							<asp:TextBox id="TextBox1" runat="server"></asp:TextBox>
						</ItemTemplate>
					</asp:TemplateColumn>
				</Columns>
			</asp:DataGrid>
			<p>附言：<br><asp:TextBox id="MarkBox" runat="server" TextMode="MultiLine" Rows="5" Columns="60"></asp:TextBox></p>
			<asp:Button id="Button1" runat="server" Text="提交"></asp:Button>
		</form>
	</body>
</HTML>
