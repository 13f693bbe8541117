/*
 * Tests the query pages: the document query with its department, type, state and number filters,
 * the narrower views of department and type roles, the work query of documents a user handled
 * together with its paging, and the refusal of pages outside a role's frames. Documents are made
 * first through Jobs. Because every class shares one site and database, results are cut down to
 * this test's own documents with Where or Intersect rather than compared whole. Options reads a
 * filter list from the left-hand page, and Query posts the filters straight to a result page and
 * reads the numbers back.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace WelteLio.Tests
{
	[Collection("site")]
	public class QueryTests
	{
		readonly Site site;

		public QueryTests(Site site)
		{
			this.site=site;
		}

		/// <summary>
		/// Singleline lets .*? run across lines, and being lazy it stops at this list's own
		/// &lt;/select&gt;. Returns the option values in page order, or an empty list if no select
		/// has that name.
		/// </summary>
		static List<string> Options(Browser b,string list)
		{
			string select=Regex.Match(b.Text,"<select name=\""+list+"\".*?</select>",RegexOptions.Singleline).Value;
			return Regex.Matches(select,"<option value=\"([^\"]*)\"").Select(m=>m.Groups[1].Value).ToList();
		}

		/// <summary>
		/// The ?id=1 post carries the three filter lists; the number search further down posts
		/// ContNO with ?id=2 instead.
		/// </summary>
		static List<string> Query(Browser b,string page,string department,string type,string state)
		{
			b.Post("/query/"+page+"?id=1",new Dictionary<string,string>{["DepList"]=department,["TypeList"]=type,["StateList"]=state});
			return b.Numbers();
		}

		[Fact]
		public void TheDocumentQueryFiltersByDepartmentTypeStateAndNumber()
		{
			string archived=Jobs.Archived(site,"查询归档");
			Browser drafter=site.Login("drafter2");
			// drafter2's unsubmitted 服务合同 is the contrast case. The finance filter below returns
			// it but not the archived one, which drafter1 wrote in 技术部.
			string service=Jobs.NewDocument(drafter,"服务查询","服务合同");

			Browser b=site.Login("chayue1","查阅角色---查阅");
			Assert.EndsWith("/query/main.aspx",b.Url);
			Assert.Contains("src='MainQueryFrame.htm'",b.Text);
			b.Get("/query/MainQueryLeft.aspx");
			Assert.Contains("财务部",Options(b,"DepList"));
			Assert.Contains("定稿",Options(b,"StateList"));
			// Sorting the two numbers expects the archived document, made first, to sort before
			// the service one.
			Assert.Equal(new[]{archived,service},Query(b,"mainquery.aspx","所有部门","所有类型","所有状态").Where(n=>n==archived || n==service).OrderBy(n=>n));
			Assert.Equal(new[]{service},Query(b,"mainquery.aspx","财务部","所有类型","所有状态").Intersect(new[]{archived,service}));
			Assert.Equal(new[]{service},Query(b,"mainquery.aspx","所有部门","服务合同","所有状态").Intersect(new[]{archived,service}));
			// Only the archived document is in state 定稿, after both leaders approved it in
			// Jobs.Archived.
			Assert.Equal(new[]{archived},Query(b,"mainquery.aspx","所有部门","所有类型","定稿").Intersect(new[]{archived,service}));
			b.Post("/query/mainquery.aspx?id=2",new Dictionary<string,string>{["ContNO"]=service});
			Assert.Contains(service,b.Numbers());
			Assert.DoesNotContain(archived,b.Numbers());
			b.Click(service,"浏览");
			Assert.Contains("<td>"+service+"</td><td>服务查询</td><td>服务合同</td>",b.Text);
		}

		[Fact]
		public void DepartmentAndTypeRolesSeeOnlyTheirOwnDepartmentsAndTypes()
		{
			string finance=Jobs.NewDocument(site.Login("drafter2"),"财务部文件","服务合同");
			string technical=Jobs.Submitted(site,"技术部文件","100");

			Browser b=site.Login("shenhe1");
			b.Get("/query/MainQueryLeft.aspx");
			// shenhe1's department list offers its own department and nothing else besides the
			// all-departments entry.
			Assert.Equal(new[]{"所有部门","技术部"},Options(b,"DepList"));
			b.Get("/query/mainquery.aspx");
			Assert.Contains(technical,b.Numbers());
			Assert.DoesNotContain(finance,b.Numbers());
			// Even choosing all departments does not widen the view beyond shenhe1's department.
			Assert.DoesNotContain(finance,Query(b,"mainquery.aspx","所有部门","所有类型","所有状态"));

			b=site.Login("leixing1");
			b.Get("/query/MainQueryLeft.aspx");
			// leixing1 is limited to 采购合同, so it sees the technical purchase contract but not the
			// 服务合同.
			Assert.Equal(new[]{"所有类型","采购合同"},Options(b,"TypeList"));
			b.Get("/query/mainquery.aspx");
			Assert.Contains(technical,b.Numbers());
			Assert.DoesNotContain(finance,b.Numbers());
		}

		[Fact]
		public void TheWorkQueryListsTheDocumentsThisUserHandled()
		{
			string handled=Jobs.Submitted(site,"经办","100");
			string other=Jobs.Submitted(site,"未经办","100");
			// A yes on an amount of 100 sends the document to zhuanjia1 in 专家评审. The other
			// document stays with shenhe1 and never reaches zhuanjia1.
			Jobs.Review(site,"shenhe1",handled,"同意");

			Browser b=site.Login("zhuanjia1");
			b.Get("/query/WorkQueryLeft.aspx");
			Assert.Contains("技术部",Options(b,"DepList"));
			Assert.Contains(handled,Query(b,"WorkQuery.aspx","所有部门","所有类型","所有状态"));
			// b.Numbers() still reads the page that the Query call just loaded.
			Assert.DoesNotContain(other,b.Numbers());
			Assert.Contains(handled,Query(b,"WorkQuery.aspx","技术部","采购合同","专家评审"));
			// The handled document is still in 专家评审, so the 定稿 filter drops it.
			Assert.DoesNotContain(handled,Query(b,"WorkQuery.aspx","所有部门","所有类型","定稿"));
			// The number search narrows the list first, so the row to be clicked is on the page.
			b.Post("/query/WorkQuery.aspx?id=2",new Dictionary<string,string>{["ContNO"]=handled});
			b.Click(handled,"浏览");
			Assert.Contains("<td>"+handled+"</td><td>经办</td>",b.Text);
		}

		[Fact]
		public void TheFilteredWorkQueryPagesThroughTheSameFilter()
		{
			Browser drafter=site.Login("drafter2");
			// Eleven documents is one more than the ten rows a page holds, so the filtered list
			// spills onto a second page.
			for(int i=0;i<11;i++)
			{
				string contno=Jobs.NewDocument(drafter,"经办分页"+i);
				Jobs.Submit(drafter,contno,"请审核","100","0.1","2026-01-05","某公司");
				// Withdrawn again: shenhe2 handled it, yet its review queue stays as it was.
				drafter.Get("/draw/Draw.aspx");
				drafter.Click(contno,"撤销");
				drafter.PostBack(new Dictionary<string,string>{["TextBox1"]="撤回",["Button1"]="撤销"});
			}

			Browser b=site.Login("shenhe2");
			List<string> first=Query(b,"WorkQuery.aspx","财务部","所有类型","所有状态");
			Assert.Equal(10,first.Count);
			// The pager link for page 2 is a __doPostBack call whose quotes are HTML-escaped as
			// &#39;. The match takes its event target.
			Match page2=Regex.Match(b.Text,"__doPostBack\\(&#39;([^&]+)&#39;,&#39;&#39;\\)\">2</a>");
			// Posting that target turns the page. The second page must not be empty and must share
			// no number with the first, which it can only do if the 财务部 filter carries over.
			b.PostBack(new Dictionary<string,string>{["__EVENTTARGET"]=page2.Groups[1].Value,["__EVENTARGUMENT"]=""});
			Assert.NotEmpty(b.Numbers());
			Assert.Empty(b.Numbers().Intersect(first));
		}

		[Fact]
		public void APageOutsideTheRolesFramesIsRefused()
		{
			// Each pair logs in as a role whose frameset does not hold the page, and every one
			// must get the refusal text.
			Assert.StartsWith("你无权查看该页！",site.Login("drafter1").Get("/query/mainquery.aspx"));
			Assert.StartsWith("你无权查看该页！",site.Login("drafter1").Get("/query/MainQueryLeft.aspx"));
			Assert.StartsWith("你无权查看该页！",site.Login("chayue1","查阅角色---查阅").Get("/query/WorkQuery.aspx"));
			Assert.StartsWith("你无权查看该页！",site.Login("shenhe1").Get("/final/final.aspx"));
			Assert.StartsWith("你无权查看该页！",site.Login("drafter1").Get("/final/finalqm.aspx"));
			Assert.StartsWith("你无权查看该页！",site.Login("shenhe1").Get("/draw/Draw.aspx"));
			Assert.StartsWith("你无权查看该页！",site.Login("drafter1").Get("/vote/vote.aspx"));
		}
	}
}
