/*
 * Tests the review flow from the reviewer's side. The flow runs from browsing a queued document,
 * through approving it on Remark.aspx and routing by amount, to experts signing in turn. It goes
 * on to type reviewers and leaders waiting for each other, a rejection sending the document back
 * for a new round, a reviewer picking the next state, and stale or repeated reviews being refused.
 * Every document starts as drafter1's 技术部 采购合同 from Jobs.Submitted. A review's reply lists the
 * users it was sent to, each ending in ';'. A reply with no names means nothing moved yet, because
 * others in the same state still have to act.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace WelteLio.Tests
{
	[Collection("site")]
	public class ReviewTests
	{
		readonly Site site;

		public ReviewTests(Site site)
		{
			this.site=site;
		}

		[Fact]
		public void AReviewerBrowsesTheDocumentAndApprovesItIntoTheStateItsConditionPicks()
		{
			string contno=Jobs.Submitted(site,"评审浏览","20000");
			Browser b=site.Login("shenhe1");
			b.Get("/vote/vote.aspx");
			b.Click(contno,"浏览");
			// The browse row shows number, title, type, department, drafter and current state, in
			// that order.
			Assert.Contains("<td>"+contno+"</td><td>评审浏览</td><td>采购合同</td><td>技术部</td><td>drafter1</td><td>部门审核</td>",b.Text);
			Assert.Contains("金额：20000",b.Text);
			Assert.Contains("对方单位：某公司",b.Text);
			Assert.Contains("【起草附言———drafter1;",b.Text);
			// The Voting link shows while the viewer can still review. The later reload checks
			// that it is gone after the approval.
			Assert.Contains("id=\"Voting\" href=\"../vote/Remark.aspx\"",b.Text);
			Assert.DoesNotContain("id=\"HyperLink3\"",b.Text);
			// The browse address is kept so that Print.aspx, Remark.aspx and AllMark.aspx resolve
			// from it.
			string browse=b.Url;
			b.Get("Print.aspx");
			// Print.aspx is served with the Excel content type and carries the summary, the other
			// party and the drafter's remark.
			Assert.Equal("application/ms-excel",b.ContentType);
			Assert.Contains("文件简介",b.Text);
			Assert.Contains("某公司",b.Text);
			Assert.Contains("请审核",b.Text);

			b.Url=browse;
			b.Get("../vote/Remark.aspx");
			Assert.Contains("value=\"同意\"",b.Text);
			Assert.Contains("value=\"退回\"",b.Text);
			// amount>'10000' sends it to 领导会签: all staff of 领导, and the sub-role 秘书组's member.
			Assert.StartsWith("文件已经成功发送....lingdao1;lingdao2;mishu1;",b.PostBack(new Dictionary<string,string>{["MarkBox"]="同意上报",["Button1"]="同意"}));
			// The approval moves the document out of shenhe1's queue and into the queue of every
			// new recipient.
			Assert.DoesNotContain(contno,Jobs.Queue(site,"shenhe1"));
			Assert.Contains(contno,Jobs.Queue(site,"mishu1"));

			b.Url=browse;
			b.Get(browse);
			Assert.DoesNotContain("id=\"Voting\"",b.Text);
			b.Get("AllMark.aspx");
			// AllMark records the state, the reviewer and round 1 next to the remark typed on
			// approval.
			Assert.Contains("【部门审核———shenhe1;轮次：1;",b.Text);
			Assert.Contains("同意上报",b.Text);
		}

		[Fact]
		public void BelowTheLimitExpertsSignInTurnThenTypeReviewersWaitForEachOtherOnNo()
		{
			string contno=Jobs.Submitted(site,"专家评审","5000");
			// At 5000, below the 10000 limit, the document goes to 专家评审, and only zhuanjia1 gets
			// it.
			Assert.StartsWith("文件已经成功发送....zhuanjia1;",Jobs.Review(site,"shenhe1",contno,"同意"));
			// zhuanjia2 gets nothing until zhuanjia1 has signed, so the experts sign in turn.
			Assert.DoesNotContain(contno,Jobs.Queue(site,"zhuanjia2"));
			Assert.StartsWith("文件已经成功发送....zhuanjia2;",Jobs.Review(site,"zhuanjia1",contno,"通过"));
			// Role type 4: the members whose types include 采购合同.
			Assert.StartsWith("文件已经成功发送....leixing1;leixing2;",Jobs.Review(site,"zhuanjia2",contno,"通过"));
			// leixing1's no sends nothing on: the document waits in leixing2's queue.
			Assert.Equal("文件已经成功发送....",Jobs.Review(site,"leixing1",contno,"退回"));
			Assert.Contains(contno,Jobs.Queue(site,"leixing2"));
			// The last no routes on ifnosql: 5000 is not above 50000, so back to 部门审核.
			Assert.StartsWith("文件已经成功发送....shenhe1;",Jobs.Review(site,"leixing2",contno,"退回"));
			Assert.Contains(contno,Jobs.Queue(site,"shenhe1"));
		}

		[Fact]
		public void RejectingSendsTheDocumentBackToItsDrafterWhoStartsANewRound()
		{
			string contno=Jobs.Submitted(site,"退回起草","100");
			// The no goes back to drafter1 carrying the remark "请补充".
			Assert.StartsWith("文件已经成功发送....drafter1;",Jobs.Review(site,"shenhe1",contno,"退回","请补充"));
			Browser b=site.Login("drafter1");
			b.Get("/draw/Draw.aspx");
			// Sent back, the document shows in state 起草 on the drafter's list again.
			Assert.Contains("<td>"+contno+"</td><td>起草</td>",b.Text);
			// Submitting again goes straight to shenhe1, starting a second round.
			Assert.StartsWith("文件已经成功发送....shenhe1;",Jobs.Submit(b,contno,"已补充","100","0.1","2026-01-05","某公司"));
			b.Get("/draw/Draw.aspx");
			b.Click(contno,"浏览");
			Assert.Contains("已补充",b.Text);
			Assert.DoesNotContain("请补充",b.Text);
			b.Get("AllMark.aspx");
			// The browse page shows only the new remark, and AllMark counts the second round.
			Assert.Contains("轮次：2;",b.Text);

			// The second round's yes is recorded beside the first round's no, not over it.
			Jobs.Review(site,"shenhe1",contno,"同意");
			// Two rows with different viewres values must exist for shenhe1 on this document, one
			// per round. If the first row had been overwritten, only one value would remain.
			Assert.Equal("0,1",site.Read("select group_concat(viewres) from (select viewres from tworkrec where contno='"+contno+"' and conductor='shenhe1' order by viewres)"));
		}

		[Fact]
		public void WhenTheStateSaysSoTheReviewerPicksTheNextState()
		{
			string contno=Jobs.Submitted(site,"另选状态","5000");
			Jobs.Review(site,"shenhe1",contno,"同意");
			Jobs.Review(site,"zhuanjia1",contno,"通过");
			Browser b=site.Login("zhuanjia2");
			// The "另选" button leads to SelectNextState.aspx instead of sending the document on.
			Jobs.Review(b,contno,"另选");
			Assert.EndsWith("/SelectNextState.aspx",b.Url);
			// The state list must hold exactly seven options.
			Assert.Equal(7,Regex.Matches(b.Text,"<option").Count);
			// The chosen state is posted by name, and the document lands in that state's queue.
			b.PostBack(new Dictionary<string,string>{["DropDownList1"]="类型审核",["Button1"]="确定"});
			Assert.Contains(contno,Jobs.Queue(site,"leixing1"));

			b=site.Login("leixing1");
			Jobs.Review(b,contno,"另选");
			b.PostBack(new Dictionary<string,string>{["DropDownList1"]="领导会签",["Button1"]="确定"});
			Assert.Contains(contno,Jobs.Queue(site,"lingdao2"));
			// leixing1's pick moves the document on at once, without waiting for leixing2, whose
			// queue no longer holds it.
			Assert.DoesNotContain(contno,Jobs.Queue(site,"leixing2"));
		}

		[Fact]
		public void ALeaderWaitsForTheOtherLeadersAndASignedReviewIsRefused()
		{
			string contno=Jobs.Submitted(site,"会签","20000");
			Jobs.Review(site,"shenhe1",contno,"同意");
			Browser secretary=site.Login("mishu1");
			secretary.Get("/vote/vote.aspx");
			secretary.Click(contno,"浏览");
			// The secretary opens the Remark form before any leader signs, so its later post comes
			// from a stale page.
			secretary.Get("/vote/Remark.aspx");

			Browser leader=site.Login("lingdao1");
			// lingdao1's yes sends nothing, because the other leader must still sign. The document
			// is not yet on dinggao1's final list.
			Assert.Equal("文件已经成功发送....",Jobs.Review(leader,contno,"批准"));
			Assert.DoesNotContain(contno,site.Login("dinggao1","定稿员").Get("/final/final.aspx"));
			leader.Get("/vote/Remark.aspx");
			// Posting again from the same form is refused, because lingdao1 has already reviewed.
			Assert.StartsWith("你已经评审过该文件",leader.PostBack(new Dictionary<string,string>{["Button1"]="批准"}));

			// The last leader's yes moves the document on to dinggao1.
			Assert.StartsWith("文件已经成功发送....dinggao1;",Jobs.Review(site,"lingdao2",contno,"批准"));
			// The secretary's stale form is refused, since others have already reviewed the
			// document.
			Assert.StartsWith("已经有人评审过该文件",secretary.PostBack(new Dictionary<string,string>{["Button1"]="批准"}));
		}
	}
}
