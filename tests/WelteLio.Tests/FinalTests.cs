/*
 * Checks the finalising pages. An archived document made through Jobs gets a number typed into its
 * grid row and sent, which moves it from final.aspx to the list in finalqm.aspx. There the number
 * can be changed, and the query result's browse page shows the changed number.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace WelteLio.Tests
{
	[Collection("site")]
	public class FinalTests
	{
		readonly Site site;

		public FinalTests(Site site)
		{
			this.site=site;
		}

		/// <summary>Types a number into the document's row and presses the row's button.</summary>
		static void Press(Browser b,string contno,string number,string label)
		{
			string row=Regex.Matches(b.Text,"<tr.*?</tr>",RegexOptions.Singleline).First(r=>r.Value.Contains(">"+contno+"<")).Value;
			// Row text boxes and buttons have generated names such as DataGrid1$ctl02$TextBox1, so
			// both are read from the document's own row.
			b.PostBack(new Dictionary<string,string>{
				[Regex.Match(row,"name=\"(DataGrid1\\$ctl\\d+\\$TextBox1)\"").Groups[1].Value]=number,
				[Regex.Match(row,"name=\"([^\"]+)\" value=\""+label+"\"").Groups[1].Value]=label});
		}

		[Fact]
		public void AValidNumberIsStoredAndSignedThenEditedInTheNumberList()
		{
			string contno=Jobs.Archived(site,"定稿编号");
			Browser b=site.Login("dinggao1","定稿员");
			b.Get("/final/final.aspx");
			Press(b,contno,"文-001","发送");
			Assert.DoesNotContain(contno,b.Numbers());
			b.Get("/final/finalqm.aspx");
			Assert.Contains("<td>"+contno+"</td><td>定稿编号</td><td>文-001</td>",b.Text);

			Press(b,contno,"文-002","修改");
			b.Get("/final/finalqm.aspx");
			Assert.Contains("<td>"+contno+"</td><td>定稿编号</td><td>文-002</td>",b.Text);
			b.Post("/query/mainquery.aspx?id=2",new Dictionary<string,string>{["ContNO"]=contno});
			b.Click(contno,"浏览");
			Assert.Contains("文件编号：文-002",b.Text);
		}
	}
}
