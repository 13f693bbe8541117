/*
 * Drives the drafting pages end to end through Browser, against the site fixture shared by the
 * "site" collection. The tests cover creating documents and reading their files back, the checks
 * on uploads and submit fields, and rollback when a write fails partway. They also cover numbering
 * under simultaneous drafting, cancelling in each state, and paging of the draft list. Jobs
 * performs the multi-step actions and reads reviewers' queues, so each test is a sequence of pages
 * checked by the message or grid text they return.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace WelteLio.Tests
{
	[Collection("site")]
	public class DraftTests
	{
		readonly Site site;

		public DraftTests(Site site)
		{
			this.site=site;
		}

		[Fact]
		public void NewDocumentIsNumberedListedFirstAndKeepsItsTwoMegabyteFileByteForByte()
		{
			Browser b=site.Login("drafter1");
			// 2*1024*1024 bytes is the largest main file that is accepted; the next test shows
			// that one byte more is refused.
			byte[] main=Jobs.Doc(2*1024*1024),attachment=Jobs.Doc(3000);
			// The apostrophe in the title must come back unchanged in the grid row asserted below.
			string contno=Jobs.NewDocument(b,"O'Brien 的采购合同",main:main,attachment:attachment);
			Assert.Matches("^"+DateTime.Now.Year+"C\\d+$",contno);
			Assert.Contains("<td>"+contno+"</td><td>起草</td><td>O'Brien 的采购合同</td><td>采购合同</td>",b.Text);

			b.Click(contno,"浏览");
			// This resolves against the page reached by the click, so the file comes from that
			// document's browse page.
			b.Get("BrowseCont.aspx");
			Assert.Equal(main,b.Bytes);
			b.Get("BrowseApp1.aspx");
			Assert.Equal(attachment,b.Bytes);

			string older=contno;
			contno=Jobs.NewDocument(b,"第二份");
			// The newer document must sit above the older one, so its index in the grid is
			// smaller.
			Assert.True(b.Numbers().IndexOf(contno)<b.Numbers().IndexOf(older));
		}

		[Fact]
		public void FilesThatAreNotWordDocumentsAreRefusedAndAFailedSaveIsReported()
		{
			Browser b=site.Login("drafter1");
			b.Get("/draw/ffbdraw.aspx");
			string answer=b.PostBack(new Dictionary<string,string>{["ContName"]="图片",["ContType"]="采购合同",["Button1"]="保存"},
				new Dictionary<string,(string,byte[])>{["MainFile"]=("photo.jpg",new byte[]{1,2,3}),["AppFile1"]=("",new byte[0])});
			Assert.StartsWith("正本必须是word文档",answer);
			b.Get("/draw/ffbdraw.aspx");
			answer=b.PostBack(new Dictionary<string,string>{["ContName"]="太大",["ContType"]="采购合同",["Button1"]="保存"},
				new Dictionary<string,(string,byte[])>{["MainFile"]=("big.doc",Jobs.Doc(2*1024*1024+1)),["AppFile1"]=("",new byte[0])});
			Assert.StartsWith("正本必须小于2M",answer);
			// The title column holds 200 characters: the save fails and is rolled back.
			Assert.Null(Jobs.NewDocument(b,new string('长',201)));
			Assert.StartsWith("更新失败",b.Text);
		}

		[Fact]
		public void DraftsMadeAtTheSameMomentGetNumbersOfTheirOwn()
		{
			Browser[] drafters={site.Login("drafter1"),site.Login("drafter2")};
			for(int round=0;round<3;round++)
			{
				// Both drafters save at the same time on thread-pool tasks, each with a 2 MB main
				// file, in three rounds; equal numbers in any round fail the test.
				string[] numbers=Task.WhenAll(drafters.Select(b=>Task.Run(()=>Jobs.NewDocument(b,"同时起草",main:Jobs.Doc(2*1024*1024))))).Result;
				Assert.NotEqual(numbers[0],numbers[1]);
			}
		}

		[Fact]
		public void AlterContentReplacesTheMainFileAndTheAttachment()
		{
			Browser b=site.Login("drafter1");
			string contno=Jobs.NewDocument(b,"待修改");
			b.Click(contno,"修改");
			byte[] main=Jobs.Doc(5000),attachment=Jobs.Doc(700);
			b.PostBack(new Dictionary<string,string>{["Button1"]="保存"},new Dictionary<string,(string,byte[])>{["MainFile"]=("new.doc",main),["AppFile1"]=("new.doc",attachment)});
			b.Click(contno,"浏览");
			b.Get("BrowseCont.aspx");
			Assert.Equal(main,b.Bytes);
			b.Get("BrowseApp1.aspx");
			Assert.Equal(attachment,b.Bytes);
		}

		[Fact]
		public void SubmitChecksTheFieldsThenSendsTheDocumentToTheNextStateAndOnlyOnce()
		{
			Browser b=site.Login("drafter2");
			string contno=Jobs.NewDocument(b,"送审检查");
			// Each check is tried alone with the other values valid: an empty amount, a
			// non-numeric amount, a non-numeric tax rate and an unparsable date. Each refusal
			// leaves the document ready for the real submit that follows.
			Assert.StartsWith("金额项的内容不能为空",Jobs.Submit(b,contno,"","","0.1","2026-01-05","某公司"));
			Assert.StartsWith("金额的类型不正确",Jobs.Submit(b,contno,"","十万","0.1","2026-01-05","某公司"));
			Assert.StartsWith("税率的类型不正确",Jobs.Submit(b,contno,"","100","百分之十","2026-01-05","某公司"));
			Assert.StartsWith("签订日期的类型不正确",Jobs.Submit(b,contno,"","100","0.1","明天","某公司"));

			// The department decides the reviewer (role type 3): 财务部 goes to shenhe2.
			Assert.StartsWith("文件已经成功发送....shenhe2;",Jobs.Submit(b,contno,"财务部请审核","100","0.1","2026-01-05","某公司"));
			Assert.Contains(contno,Jobs.Queue(site,"shenhe2"));
			Assert.DoesNotContain(contno,Jobs.Queue(site,"shenhe1"));
			b.Get("/draw/Draw.aspx");
			Assert.Contains("<td>"+contno+"</td><td>部门审核</td>",b.Text);
			b.Click(contno,"浏览");
			b.Get("AllMark.aspx");
			Assert.Contains("【起草附言———drafter2;轮次：1;",b.Text);
			Assert.Contains("财务部请审核",b.Text);

			b.Get("/draw/submitbill.aspx");
			// Posting the submit page again for the same document is refused, so it cannot be sent
			// twice.
			Assert.StartsWith("你已经提交了该文件",b.PostBack(new Dictionary<string,string>{["Button1"]="提交"}));
		}

		[Fact]
		public void AFailedStepRollsTheWholeSubmitBack()
		{
			Browser b=site.Login("drafter1");
			string contno=Jobs.NewDocument(b,"回滚");
			// The remark column holds 2000 characters: the insert fails after the work records were written.
			Assert.StartsWith("更新失败",Jobs.Submit(b,contno,new string('长',2001),"100","0.1","2026-01-05","某公司"));
			// After the rollback, no reviewer's queue holds the document and its state is still
			// 起草, so an ordinary submit then succeeds.
			Assert.DoesNotContain(contno,Jobs.Queue(site,"shenhe1"));
			b.Get("/draw/Draw.aspx");
			Assert.Contains("<td>"+contno+"</td><td>起草</td>",b.Text);
			Assert.StartsWith("文件已经成功发送....shenhe1;",Jobs.Submit(b,contno,"重新提交","100","0.1","2026-01-05","某公司"));
		}

		[Fact]
		public void ASequentialDraftingRolePassesTheDocumentToItsNextMember()
		{
			Browser b=site.Login("huigao1");
			string contno=Jobs.NewDocument(b,"会稿");
			// This role sends the document on to the next member of the same role rather than to a
			// department reviewer.
			Assert.StartsWith("文件已经成功发送....huigao2;",Jobs.Submit(b,contno,"请会稿","100","0.1","2026-01-05","某公司"));
		}

		[Fact]
		public void CancelWithdrawsADraftAtOnceRefusesAnArchivedOneAndTakesANoteForOneUnderReview()
		{
			Browser b=site.Login("drafter1");
			string draft=Jobs.NewDocument(b,"撤销草稿");
			b.Click(draft,"撤销");
			Assert.DoesNotContain(draft,b.Numbers());

			string underReview=Jobs.Submitted(site,"撤销评审中","100");
			b.Get("/draw/Draw.aspx");
			b.Click(underReview,"撤销");
			// For a document under review, cancelling opens a page that asks for a note instead of
			// withdrawing it at once. A 2001-character note fails and must leave the document in
			// review for the second try.
			Assert.EndsWith("/canceldraw.aspx",b.Url,StringComparison.OrdinalIgnoreCase);
			Assert.StartsWith("更新失败",b.PostBack(new Dictionary<string,string>{["TextBox1"]=new string('长',2001),["Button1"]="撤销"}));
			b.Get("canceldraw.aspx");
			b.PostBack(new Dictionary<string,string>{["TextBox1"]="不再需要",["Button1"]="撤销"});
			b.Click(underReview,"浏览");
			b.Get("AllMark.aspx");
			Assert.Contains("【撤销附言———drafter1;",b.Text);
			Assert.Contains("不再需要",b.Text);
			Assert.DoesNotContain(underReview,Jobs.Queue(site,"shenhe1"));

			string archived=Jobs.Archived(site,"撤销已归档");
			b.Get("/draw/Draw.aspx");
			Assert.StartsWith("该文件已经归档",b.Click(archived,"撤销"));
		}

		[Fact]
		public void TheDraftListPages()
		{
			Browser b=site.Login("drafter2");
			for(int i=0;i<11;i++)
				Jobs.NewDocument(b,"分页"+i);
			// Eleven new drafts are more than the ten rows the first page is asserted to hold, so
			// a second page exists.
			List<string> first=b.Numbers();
			Assert.Equal(10,first.Count);
			// The pager link's postback target is read from its HTML-escaped javascript href and
			// posted as __EVENTTARGET, as the link's script would do.
			Match page2=Regex.Match(b.Text,"__doPostBack\\(&#39;([^&]+)&#39;,&#39;&#39;\\)\">2</a>");
			b.PostBack(new Dictionary<string,string>{["__EVENTTARGET"]=page2.Groups[1].Value,["__EVENTARGUMENT"]=""});
			Assert.NotEmpty(b.Numbers());
			Assert.Empty(b.Numbers().Intersect(first));
		}
	}
}
