/*
 * Tests the two-step login and what each role's landing page opens. A post with only name and
 * password either starts with the refusal text or answers with the user's roles as numbered
 * options. Browser.Login then lands on that role's frameset, whose frames and menu links must all
 * load without the refusal text. A browser that has no session gets the session-expired text
 * instead of any page, even on a form post.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace WelteLio.Tests
{
	[Collection("site")]
	public class LogonTests
	{
		readonly Site site;

		public LogonTests(Site site)
		{
			this.site=site;
		}

		[Fact]
		public void WrongPasswordIsRefusedAndTheRightOneListsRolesThenDraftingLandsOnItsFrameset()
		{
			Browser b=new Browser(site.BaseUrl);
			b.Get("/Logon.aspx");
			Assert.StartsWith("用户名或秘密错误！",b.PostBack(new Dictionary<string,string>{["name"]="dinggao1",["Password"]="bad",["hide1"]="0"}));

			b.Get("/Logon.aspx");
			b.PostBack(new Dictionary<string,string>{["name"]="dinggao1",["Password"]="123",["hide1"]="0"});
			// The options are compared in page order, so dinggao1 must have exactly these two
			// roles, with 起草人 first.
			Assert.Equal(new[]{"起草人","定稿员"},Regex.Matches(b.Text,"<option value=\"\\d+\">([^<]*)</option>").Select(m=>m.Groups[1].Value));

			b.Login("dinggao1","起草人","123");
			Assert.EndsWith("/draw/Main.aspx",b.Url);
			Assert.Contains("当前角色：起草人",b.Text);
		}

		[Fact]
		public void EachRoleLandsOnAFramesetWhoseFramesAndMenuLinksOpen()
		{
			// Each tuple holds the user, the role picked at login, the frameset path it must land
			// on, and the first frame it must list.
			foreach((string user,string role,string shell,string menu) in new[]{("drafter1","起草人","/draw/Main.aspx","menu0.htm"),("shenhe1","部门审核员","/vote/Main.aspx","menu1.htm"),("dinggao1","定稿员","/final/Main.aspx","menu1.htm"),("chayue1","查阅角色---查阅","/query/main.aspx","menu3.htm")})
			{
				Browser b=site.Login(user,role);
				Assert.EndsWith(shell,b.Url);
				string shellUrl=b.Url;
				List<string> frames=Regex.Matches(b.Text,"<frame name=\\w+ src='([^']+)'").Select(m=>m.Groups[1].Value).ToList();
				// Take(2) fixes only the first two frames; any further frames are still loaded and
				// checked by the loop below.
				Assert.Equal(new[]{menu,"sh.htm"},frames.Take(2));
				foreach(string frame in frames)
				{
					// Url goes back to the frameset before each Get, so every relative src
					// resolves from there and not from the page the last Get left behind.
					b.Url=shellUrl;
					b.Get(frame);
					Assert.Equal(200,b.Status);
					Assert.DoesNotContain("你无权查看该页",b.Text);
				}
				b.Url=shellUrl;
				b.Get(menu);
				string menuUrl=b.Url;
				foreach(Match link in Regex.Matches(b.Text,"href=\"([^\"]+)\""))
				{
					// The same reset for the menu's links, which resolve from the menu page's own
					// address.
					b.Url=menuUrl;
					b.Get(link.Groups[1].Value);
					Assert.Equal(200,b.Status);
					Assert.DoesNotContain("你无权查看该页",b.Text);
				}
			}
		}

		[Fact]
		public void PagesOpenedWithoutASessionAskForALoginAgain()
		{
			Browser b=new Browser(site.BaseUrl);
			foreach(string page in new[]{"/draw/main.aspx","/vote/Main.aspx","/final/Main.aspx","/query/main.aspx","/browse/AllMark.aspx"})
				Assert.StartsWith("session已过期",b.Get(page));
			b.Get("/manage/alterpsw.aspx");
			// The check must also cover the form's postback, not only the GET that loads it.
			Assert.StartsWith("session已过期",b.PostBack(new Dictionary<string,string>{["TextBox1"]="123",["TextBox2"]="456",["TextBox3"]="456",["Button1"]="修改"}));
		}
	}
}
