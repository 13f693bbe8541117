/*
 * Tests the manage pages: switching role, changing a password, and lending a role to another user
 * and taking it back. LoginRoles runs only the first login step in a fresh browser and reads the
 * role options it offers. That shows from outside whether a password still works (an empty list
 * means it was refused) and which lent roles a user now has. Everything runs against the shared
 * Site, so changes such as a new password are undone before the test ends.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace WelteLio.Tests
{
	[Collection("site")]
	public class ManageTests
	{
		readonly Site site;

		public ManageTests(Site site)
		{
			this.site=site;
		}

		/// <summary>
		/// Returns the role labels in page order. An empty list means the post got no options back,
		/// for example because the password was refused.
		/// </summary>
		static List<string> LoginRoles(Site site,string user,string password="123")
		{
			Browser b=new Browser(site.BaseUrl);
			b.Get("/Logon.aspx");
			b.PostBack(new Dictionary<string,string>{["name"]=user,["Password"]=password,["hide1"]="0"});
			return Regex.Matches(b.Text,"<option value=\"\\d+\">([^<]*)</option>").Select(m=>m.Groups[1].Value).ToList();
		}

		[Fact]
		public void SwitchingRoleOpensTheChosenRolesFramesetAndActsInIt()
		{
			Browser b=site.Login("dinggao1","起草人");
			b.Get("/manage/rolechange.aspx");
			// The option is found by its label, because its numeric value is not known beforehand.
			string value=Regex.Match(b.Text,"<option value=\"(\\d+)\">定稿员</option>").Groups[1].Value;
			b.PostBack(new Dictionary<string,string>{["RoleList"]=value,["Button1"]="切换"});
			// The switch answers with a script that opens the new frameset rather than a redirect,
			// so the test follows it with its own Get.
			Assert.Contains("window.open('../final/Main.aspx')",b.Text);
			b.Get("../final/Main.aspx");
			Assert.Contains("当前角色：定稿员",b.Text);
			Assert.DoesNotContain("你无权查看该页",b.Get("/final/final.aspx"));
			// After the switch the drafting page is refused, so access follows the current role,
			// not every role the user holds.
			Assert.StartsWith("你无权查看该页！",b.Get("/draw/Draw.aspx"));

			// A query role whose weight is not "a" opens nothing, as at login.
			b=site.Login("zhuanjia2");
			b.Get("/manage/rolechange.aspx");
			// This pattern takes any value, not only digits, since query roles need not carry a
			// numeric value.
			value=Regex.Match(b.Text,"<option value=\"([^\"]+)\">查阅角色---审阅</option>").Groups[1].Value;
			Assert.StartsWith("error",b.PostBack(new Dictionary<string,string>{["RoleList"]=value,["Button1"]="切换"}));
		}

		[Fact]
		public void APasswordChangeNeedsTheOldPasswordAndAMatchingConfirmation()
		{
			Browser b=site.Login("mishu1");
			// Change loads the form again before each post, so every attempt starts from a fresh
			// page.
			string Change(string old,string password,string again)
			{
				b.Get("/manage/alterpsw.aspx");
				return b.PostBack(new Dictionary<string,string>{["TextBox1"]=old,["TextBox2"]=password,["TextBox3"]=again,["Button1"]="修改"});
			}
			Assert.StartsWith("旧密码错误！",Change("bad","456","456"));
			Assert.StartsWith("新密码和确认新密码不一致",Change("123","456","789"));
			Assert.StartsWith("修改密码成功！",Change("123","456","456"));
			// The stored column must not hold the new password as it was typed.
			Assert.NotEqual("456",site.Read("select password from tusername where username='mishu1'"));
			// The old password now gets no role options at all.
			Assert.Empty(LoginRoles(site,"mishu1"));
			Assert.Equal(new[]{"秘书组"},LoginRoles(site,"mishu1","456"));
			// The password goes back to "123" because other tests log in as mishu1 with
			// Site.Login's default password.
			Assert.StartsWith("修改密码成功！",Change("456","123","123"));
		}

		[Fact]
		public void ALentRoleIsOfferedAtLoginActsForItsOwnerAndIsTakenBack()
		{
			Browser owner=site.Login("drafter1");
			string contno=Jobs.NewDocument(owner,"代理起草");
			owner.Get("/manage/lendpower.aspx");
			Assert.StartsWith("授权成功",owner.PostBack(new Dictionary<string,string>{["RoleList"]="起草人",["UserList"]="huigao2",["Button1"]="授权"}));
			owner.Get("/manage/lendpower.aspx");
			// Lending the same role to the same user a second time is answered with "已授权" rather
			// than a second grant.
			Assert.StartsWith("已授权",owner.PostBack(new Dictionary<string,string>{["RoleList"]="起草人",["UserList"]="huigao2",["Button1"]="授权"}));
			// The lent role is offered after huigao2's own role, labelled with its owner and the
			// role as "drafter1---起草人".
			Assert.Equal(new[]{"会稿人","drafter1---起草人"},LoginRoles(site,"huigao2"));

			Browser deputy=site.Login("huigao2","drafter1---起草人");
			Assert.Contains("当前角色：起草人",deputy.Text);
			deputy.Get("/draw/Draw.aspx");
			// Acting in the lent role, the deputy sees the owner's draft on the draft list.
			Assert.Contains(contno,deputy.Numbers());

			owner.Get("/manage/takepower.aspx");
			// takepower lists each lent role as a checkbox labelled role----user. The match takes
			// that box's name and value, so the post ticks only this grant.
			Match item=Regex.Match(owner.Text,"name=\"(RMCBList\\$\\d+)\" value=\"(\\d+)\" /><label[^>]*>起草人----huigao2<");
			owner.PostBack(new Dictionary<string,string>{[item.Groups[1].Value]=item.Groups[2].Value,["Button1"]="收回"});
			Assert.DoesNotContain("起草人----huigao2",owner.Text);
			// Once taken back, only huigao2's own role is offered at login.
			Assert.Equal(new[]{"会稿人"},LoginRoles(site,"huigao2"));
		}
	}
}
