<%@ Page language="c#" Codebehind="Remark.aspx.cs" AutoEventWireup="false" Inherits="WelteLio.Vote.Remark" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.0 Transitional//EN">
<HTML>
	<HEAD>
		<title>评审</title>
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
			<p>评审意见：<br><asp:TextBox id="MarkBox" runat="server" TextMode="MultiLine" Rows="5" Columns="60"></asp:TextBox></p>
			<asp:Button id="Button1" runat="server" Text="同意"></asp:Button>
			<asp:Button id="Button2" runat="server" Text="不同意"></asp:Button>
		</form>
	</body>
</HTML>
