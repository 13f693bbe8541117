/*
 * Lets a reviewer pick the next state by hand after Remark's HandleClick deferred the choice here.
 * Page_Load accepts each grant once by removing SelectNextState from the decoded wzpage list, then
 * lists every state of the active flow. Button1_Click applies the vote stored in wzresult, with
 * the remark in wzremark, through one RecRule transaction. It then marks the contract as submitted
 * in wzsubmit and redirects according to the current state's tag type.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using DataManager;
using WelteLio.BusinessRule;
namespace WelteLio.Vote
{
	public class SelectNextState : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Button Button1;
		protected System.Web.UI.WebControls.DropDownList DropDownList1;
		private void Page_Load(object sender, System.EventArgs e)
		{
			if(Session["wzcontno"]==null)
			{
				Response.Write("session已过期,请重新<a href='../logon.aspx' target='_top'>登陆</a>！");
				Response.End();
			}
			if(!IsPostBack)
			{
				string syspagestr="";
				PubRule pupubrule=new PubRule();
				ArrayList pageArr=pupubrule.DeCode(Session["wzpage"].ToString());
				if(pageArr.IndexOf("SelectNextState")<0)
				{
					Response.Write("你无权查看该页！");
					Response.End();
				}
				else
				{
					// The grant is consumed before binding, and the remaining entries are rejoined
					// with trailing semicolons, the same form Remark uses when appending
					// "SelectNextState;".
					pageArr.Remove("SelectNextState");
					for(int i=0;i<pageArr.Count;i++)
						syspagestr+=pageArr[i].ToString()+";";
					Session["wzpage"]=syspagestr;
				}
				DDataBind();
			}
		}

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		设计器支持所需的方法 - 不要使用代码编辑器修改
		///		此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Button1.Click += new System.EventHandler(this.Button1_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
		private void DDataBind()
		{
			EntityData dat=new EntityData();
			string sqlstr="select state from workflow where flowname='"+Session["wzactiveflow"].ToString()+"'"; 
			DBCommon mydb=new DBCommon(new MyDB().GetConnectionString());
			mydb.Open();
			try
			{
				// The connection is closed even if filling fails.
				mydb.FillEntity(sqlstr,null,null,dat,"wzdt");
			}
			finally
			{
				mydb.Close();
			}
			DropDownList1.DataSource=dat.Tables["wzdt"];
			DropDownList1.DataTextField="state";
			DropDownList1.DataBind();
		}

		private void Button1_Click(object sender, System.EventArgs e)
		{						
			if(Session["wzcontno"]==null)
			{
				Response.Write("session已过期,请重新<a href='../logon.aspx' target='_top'>登陆</a>！");
				Response.End();
			}				
			// wzresult is the sign Remark stored, "1" or "0".
			string tag=Session["wzresult"].ToString();
			string url="";
			ArrayList spArr=(ArrayList)Session["wzsubmit"];
			if(spArr==null)
				spArr=new ArrayList();
			if(!spArr.Contains(Session["wzcontno"].ToString()))
			{
				HandleClick(tag);
				spArr.Add(Session["wzcontno"]);
				Session["wzsubmit"]=spArr;
			}
			else
			{
				Response.Write("你已经评审过该文件");
				Response.End();
			}
			FlowRule rule=new FlowRule();
			
			// Tag type "1" returns to vote.aspx and "0" to Draw.aspx; any other value sends no
			// redirect, and the page renders again.
			url=rule.GetTagType(Session["wzcurstate"].ToString(),Session["wzactiveflow"].ToString());
			rule.Dispose();
			if(url=="1")
				Response.Redirect("../vote/vote.aspx");
			else if(url=="0")
				Response.Redirect("../Draw/Draw.aspx");
		}
		private void HandleClick(string sign)
		{			
			string nextstate="";
			string nextrole="";
			ArrayList alist=new ArrayList();
			ArrayList rolelist=new ArrayList();
			FlowRule rule=new FlowRule();
			RecRule recrule=new RecRule();
			// The selection survives the postback because the list is bound only on first load.
			nextstate=DropDownList1.SelectedItem.Text.Trim();
			nextrole=rule.FindRole(nextstate,Session["wzactiveflow"].ToString());
			rule.FindMemberList(nextstate,nextrole,Session["wzactiveflow"].ToString(),Session["wzcontdepartment"].ToString(),Session["wzconttype"].ToString().Trim(),Session["wzcontdrafter"].ToString(),ref alist,ref rolelist);
			// Unlike Remark, an empty member list always stops here, whatever the next state's tag
			// type.
			if(alist.Count==0)
			{
				rule.Dispose();
				recrule.Dispose();
				Response.Write("下一状态没有成员");
				Response.End();
			}
			// These are the same five calls as Remark's completed branch, but the remark comes
			// from wzremark because this page has no remark box.
			recrule.BeginTrans();
			try
			{
				recrule.UpdateWorkRec(sign,Session["wzcontno"].ToString(),Session["wzusername"].ToString(),Session["wzoperator"].ToString());
				recrule.HandleViewRes(Session["wzcontno"].ToString());
				recrule.LoginWorkRec(Session["wzcontno"].ToString(),Session["wzcontname"].ToString(),Session["wzconttype"].ToString(),Session["wzcontdepartment"].ToString(),Session["wzactiveflow"].ToString(),alist,rolelist,nextstate,Session["wzcontdrafter"].ToString());
				recrule.LoginMark(Session["wzcontno"].ToString(),Session["wzcurstate"].ToString(),Session["wzremark"].ToString(),Session["wzoperator"].ToString());
				recrule.UpdateContBase(nextstate,Session["wzcontno"].ToString());
				recrule.CommitTrans();
			}
			catch
			{
				recrule.RollbackTrans();
				rule.Dispose();
				recrule.Dispose();
				Response.Write("更新失败");
				Response.End();
			}
			rule.Dispose();
			recrule.Dispose();
		}
	}
}
