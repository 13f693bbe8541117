using System.Text.RegularExpressions;

namespace WelteLio.Tests
{
	/// <summary>
	/// The steps a user takes through the pages, shared by the tests of several jobs.
	/// </summary>
	public static class Jobs
	{
		static int seed;

		/// <summary>A Word file's bytes: the OLE signature, then bytes that differ per call.</summary>
		public static byte[] Doc(int length)
		{
			byte[] b=new byte[length];
			new Random(++seed).NextBytes(b);
			new byte[]{0xD0,0xCF,0x11,0xE0}.CopyTo(b,0);
			return b;
		}

		/// <summary>ffbdraw.aspx: a new document; returns its number, the newest on the draft list.</summary>
		public static string NewDocument(Browser b,string title,string type="采购合同",byte[] main=null,byte[] attachment=null,string fileName="main.doc")
		{
			b.Get("/draw/ffbdraw.aspx");
			b.PostBack(new Dictionary<string,string>{["ContName"]=title,["ContType"]=type,["Button1"]="保存"},
				new Dictionary<string,(string,byte[])>{["MainFile"]=(fileName,main??Doc(600)),["AppFile1"]=(attachment==null?"":"app.doc",attachment??new byte[0])});
			return b.Numbers().FirstOrDefault();
		}

		/// <summary>submitbill.aspx from the draft list: fills the type's own fields in order and sends.</summary>
		public static string Submit(Browser b,string contno,string mark,params string[] values)
		{
			b.Get("/draw/Draw.aspx");
			b.Click(contno,"提交");
			// Row 1 (the valid number) is hidden, so the type's own fields start at the fourth box.
			List<string> boxes=Regex.Matches(b.Text,"name=\"(DataGrid1\\$ctl\\d+\\$TextBox1)\"").Select(m=>m.Groups[1].Value).ToList();
			Dictionary<string,string> set=new Dictionary<string,string>{["MarkBox"]=mark,["Button1"]="提交"};
			for(int i=0;i<values.Length;i++)
				set[boxes[3+i]]=values[i];
			return b.PostBack(set);
		}

		/// <summary>A purchase contract drafted by drafter1 and sent on to review with this amount.</summary>
		public static string Submitted(Site site,string title,string amount)
		{
			Browser b=site.Login("drafter1");
			string contno=NewDocument(b,title);
			Submit(b,contno,"请审核",amount,"0.13","2026-01-05","某公司");
			return contno;
		}

		/// <summary>A document that both leaders approved: it waits in the final state (tag type 2).</summary>
		public static string Archived(Site site,string title)
		{
			string contno=Submitted(site,title,"20000");
			Review(site,"shenhe1",contno,"同意");
			Review(site,"lingdao1",contno,"批准");
			Review(site,"lingdao2",contno,"批准");
			return contno;
		}

		/// <summary>Opens the document from the review queue, then Remark.aspx, and presses the button with this label.</summary>
		public static string Review(Browser b,string contno,string button,string mark="意见")
		{
			b.Get("/vote/vote.aspx");
			b.Click(contno,"浏览");
			b.Get("/vote/Remark.aspx");
			string name=Regex.Match(b.Text,"name=\"(Button\\d)\" value=\""+button+"\"").Groups[1].Value;
			return b.PostBack(new Dictionary<string,string>{["MarkBox"]=mark,[name]=button});
		}

		public static string Review(Site site,string user,string contno,string button,string mark="意见")
		{
			return Review(site.Login(user),contno,button,mark);
		}

		/// <summary>The documents waiting in this user's review queue.</summary>
		public static List<string> Queue(Site site,string user,string role=null)
		{
			Browser b=site.Login(user,role);
			b.Get("/vote/vote.aspx");
			return b.Numbers();
		}
	}
}
