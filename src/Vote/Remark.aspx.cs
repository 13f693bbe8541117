/*
 * Records a reviewer's yes or no on the contract held in session and moves it along the flow.
 * Page_Load labels the two buttons from FlowRule for the current state. Each click checks that
 * this session has not already submitted the contract and that RecRule.ViewresIsUse allows it,
 * then calls HandleClick with "1" or "0" and prints the returned members. HandleClick either
 * completes the state, passes to the next member of the same role, or only records the vote,
 * writing records in one RecRule transaction. When the flow wants the next state picked by hand,
 * it hands off to SelectNextState.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using WelteLio.BusinessRule;
namespace WelteLio.Vote
{
	public class Remark : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.WebControls.Button Button2;
		protected System.Web.UI.WebControls.Button Button1;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.HtmlControls.HtmlInputHidden Hidden1;
		protected System.Web.UI.WebControls.TextBox MarkBox;
		private void Page_Load(object sender, System.EventArgs e)
		{
			if(Session["wzcontno"]==null)
			{
				Response.Write("session已过期,请重新<a href='../logon.aspx' target='_top'>登陆</a>！");
				Response.End();
			}

			// Both buttons also run the client-side sure() on click before posting back.
			Button1.Attributes["onclick"]="sure()";
			Button2.Attributes["onclick"]="sure()";
			if(!IsPostBack)
			{
				string btnval="";
				FlowRule rule=new FlowRule();
				btnval=rule.GetYesBtnValue(Session["wzcurstate"].ToString(),Session["wzactiveflow"].ToString());
				// An empty label from FlowRule keeps the button's designer text.
				if(btnval!="")
					Button1.Text=btnval;
				btnval=rule.GetNoBtnValue(Session["wzcurstate"].ToString(),Session["wzactiveflow"].ToString());
				if(btnval!="")
					Button2.Text=btnval;
				rule.Dispose();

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
			this.Button2.Click += new System.EventHandler(this.Button2_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void Button1_Click(object sender, System.EventArgs e)
		{
			if(Session["wzcontno"]==null)
			{
				Response.Write("session已过期,请重新<a href='../logon.aspx' target='_top'>登陆</a>！");
				Response.End();
			}				
			ArrayList spArr;
			RecRule rule=new RecRule();
			ArrayList localalist=new ArrayList();
			// wzsubmit holds contract numbers already submitted in this session and blocks a
			// second vote on the same contract.
			spArr=(ArrayList)Session["wzsubmit"];
			if(spArr==null)
				spArr=new ArrayList();
			// The else further down belongs to this outer Contains test, because the inner if has
			// its own else.
			if(!spArr.Contains(Session["wzcontno"].ToString()))
				if(rule.ViewresIsUse(Session["wzcontno"].ToString(),Session["wzrole"].ToString(),Session["wzusername"].ToString()))
				{
					rule.Dispose();
					localalist=HandleClick("1");
					// wzcontno is added only after HandleClick returns; if HandleClick redirects
					// or ends the response, the contract is not recorded here.
					spArr.Add(Session["wzcontno"]);
					Session["wzsubmit"]=spArr;				
				}
				else
				{
					rule.Dispose();
					Response.Write("已经有人评审过该文件");
					Response.End();
				}
			else
			{
				rule.Dispose();
				Response.Write("你已经评审过该文件");
				Response.End();
			}
			Response.Write("文件已经成功发送....");
			// Members returned by HandleClick are echoed separated by semicolons; a vote that is
			// only recorded returns an empty list, so just the message is written.
			for(int i=0;i<localalist.Count;i++)
				Response.Write(localalist[i].ToString()+";");
			Response.End();
		}

		/// <summary>
		/// Same checks as Button1_Click, passing sign "0".
		/// </summary>
		private void Button2_Click(object sender, System.EventArgs e)
		{
			if(Session["wzcontno"]==null)
			{
				Response.Write("session已过期,请重新<a href='../logon.aspx' target='_top'>登陆</a>！");
				Response.End();
			}				
			ArrayList spArr;
			RecRule rule=new RecRule();
			ArrayList localalist=new ArrayList();
			spArr=(ArrayList)Session["wzsubmit"];
			if(spArr==null)
				spArr=new ArrayList();
			if(!spArr.Contains(Session["wzcontno"].ToString()))
				if(rule.ViewresIsUse(Session["wzcontno"].ToString(),Session["wzrole"].ToString(),Session["wzusername"].ToString()))
				{
					rule.Dispose();
					localalist=HandleClick("0");
					spArr.Add(Session["wzcontno"]);
					Session["wzsubmit"]=spArr;				
				}
				else
				{
					rule.Dispose();
					Response.Write("已经有人评审过该文件");
					Response.End();
				}
			else
			{
				rule.Dispose();
				Response.Write("你已经评审过该文件");
				Response.End();
			}
			Response.Write("文件已经成功发送....");
			for(int i=0;i<localalist.Count;i++)
				Response.Write(localalist[i].ToString()+";");
			Response.End();
		}
		/// <summary>
		/// completed starts true and is cleared when a leader still awaits an end state or when the
		/// same role has a next member; forward marks that second case.
		/// </summary>
		private ArrayList HandleClick(string sign)
		{			
			bool completed=true;
			bool forward=false;
			ArrayList alist=new ArrayList();
			ArrayList rolelist=new ArrayList();
			string nextstate=Session["wzcurstate"].ToString();
			string nextrole="";
			string gstr="";
			string intend="";
			FlowRule rule=new FlowRule();
			RecRule recrule=new RecRule();
			// Leader tag "2" keeps the state open on a "1" vote, and tag "3" on a "0" vote, unless
			// IsEndState reports true; other tags and the opposite vote leave completed unchanged.
			switch(rule.GetLeaderTypeTag(Session["wzrole"].ToString().Trim(),Session["wzactiveflow"].ToString()))
				{
					case "2":
						if(sign=="1")
						{
							if(!recrule.IsEndState(Session["wzactiveflow"].ToString(),Session["wzcontno"].ToString(),Session["wzrole"].ToString()))
								completed=false;
						}
						break;
					case "3":
						if(sign=="0")
						{
							if(!recrule.IsEndState(Session["wzactiveflow"].ToString(),Session["wzcontno"].ToString(),Session["wzrole"].ToString()))
								completed=false;
						}
						break;

					default:
						break;
				}
			// Role type "1" passes the contract member by member in sort order. A sortid of "2"
			// looks for sortid 3, and if GetNextStuff finds one, that member under the same role
			// becomes the only recipient while nextstate stays the current state.
			if(rule.GetRoleTypeTag(Session["wzrole"].ToString(),Session["wzactiveflow"].ToString())=="1")
			{
				string mysortid=rule.GetSortid(Session["wzrole"].ToString().Trim(),Session["wzusername"].ToString(),Session["wzactiveflow"].ToString());
				string mymember="";
				int nextsortid=Convert.ToInt32(mysortid)+1;
				if(rule.GetNextStuff(Session["wzrole"].ToString().Trim(),Session["wzactiveflow"].ToString(),nextsortid,ref mymember))
				{
					alist.Add(mymember);
					rolelist.Add(Session["wzrole"].ToString());
					completed=false;
					forward=true;
				}
			}
			if(completed)
			{
				if(sign=="1")
				{
					intend=rule.GetYesIntend(Session["wzactiveflow"].ToString(),Session["wzcurstate"].ToString());
					// Intend "1" uses the fixed next state, "2" computes it through
					// GetStateFromSQL, and "3" lets the user choose; any other value leaves
					// nextstate at the current state.
					if(intend=="1")
						nextstate=rule.FindYNextState(Session["wzcurstate"].ToString(),Session["wzactiveflow"].ToString());
					else if(intend=="2")
						nextstate=rule.GetStateFromSQL(Session["wzactiveflow"].ToString(),Session["wzcurstate"].ToString(),sign,Session["wzcontno"].ToString(),out gstr);	
					else  if(intend=="3")
					{
						// The vote and remark are parked in the session, and a one-time
						// SelectNextState grant is appended to wzpage. Response.Redirect ends the
						// response, so the caller never marks the contract as submitted.
						Session["wzresult"]="1";
						Session["wzremark"]=MarkBox.Text;						
						Session["wzpage"]=Session["wzpage"].ToString()+"SelectNextState;";
						rule.Dispose();
						recrule.Dispose();
						Response.Redirect("SelectNextState.aspx");
					}
				
				}
				else if(sign=="0")
				{ 
					intend=rule.GetNoIntend(Session["wzactiveflow"].ToString(),Session["wzcurstate"].ToString());

					if(intend=="1")
						nextstate=rule.FindNNextState(Session["wzcurstate"].ToString(),Session["wzactiveflow"].ToString());
					else if(intend=="2")
						nextstate=rule.GetStateFromSQL(Session["wzactiveflow"].ToString(),Session["wzcurstate"].ToString(),sign,Session["wzcontno"].ToString(),out gstr);	
					else if(intend=="3")
					{
						Session["wzresult"]="0";
						Session["wzremark"]=MarkBox.Text;						
						Session["wzpage"]=Session["wzpage"].ToString()+"SelectNextState;";
						rule.Dispose();
						recrule.Dispose();
						Response.Redirect("SelectNextState.aspx");
					}
				}
				// An empty next state stops the request before any record is written.
				if(nextstate=="")
				{
					rule.Dispose();
					recrule.Dispose();
					Response.Write("没找到下一状态");
					Response.End();
				}
				nextrole=rule.FindRole(nextstate,Session["wzactiveflow"].ToString());
				rule.FindMemberList(nextstate,nextrole,Session["wzactiveflow"].ToString(),Session["wzcontdepartment"].ToString(),Session["wzconttype"].ToString().Trim(),Session["wzcontdrafter"].ToString(),ref alist,ref rolelist);
				// An empty member list is accepted only when the next state's tag type is "2".
				if(alist.Count==0&&rule.GetTagType(nextstate,Session["wzactiveflow"].ToString())!="2")
				{
					rule.Dispose();
					recrule.Dispose();
					Response.Write("下一状态没有成员");
					Response.End();
				}
				// All five calls share one transaction; any exception rolls it back and ends the
				// response with an error message.
				recrule.BeginTrans();
				try
				{
					recrule.UpdateWorkRec(sign,Session["wzcontno"].ToString(),Session["wzusername"].ToString(),Session["wzoperator"].ToString());
					recrule.HandleViewRes(Session["wzcontno"].ToString());
					recrule.LoginWorkRec(Session["wzcontno"].ToString(),Session["wzcontname"].ToString(),Session["wzconttype"].ToString(),Session["wzcontdepartment"].ToString(),Session["wzactiveflow"].ToString(),alist,rolelist,nextstate,Session["wzcontdrafter"].ToString());
					recrule.LoginMark(Session["wzcontno"].ToString(),Session["wzcurstate"].ToString(),MarkBox.Text,Session["wzoperator"].ToString());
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
			}
			else if(forward)
			{
				// Passing to the next member of the same role skips HandleViewRes and
				// UpdateContBase, and it sends the unchanged current state to LoginWorkRec.
				recrule.BeginTrans();
				try
				{
					recrule.UpdateWorkRec(sign,Session["wzcontno"].ToString(),Session["wzusername"].ToString(),Session["wzoperator"].ToString());
					recrule.LoginWorkRec(Session["wzcontno"].ToString(),Session["wzcontname"].ToString(),Session["wzconttype"].ToString(),Session["wzcontdepartment"].ToString(),Session["wzactiveflow"].ToString(),alist,rolelist,nextstate,Session["wzcontdrafter"].ToString());
					recrule.LoginMark(Session["wzcontno"].ToString(),Session["wzcurstate"].ToString(),MarkBox.Text,Session["wzoperator"].ToString());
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
			}
			else
			{
				// When the vote neither completes the state nor forwards, only UpdateWorkRec and
				// LoginMark run, and alist stays empty.
				recrule.BeginTrans();
				try
				{
					recrule.UpdateWorkRec(sign,Session["wzcontno"].ToString(),Session["wzusername"].ToString(),Session["wzoperator"].ToString());
					recrule.LoginMark(Session["wzcontno"].ToString(),Session["wzcurstate"].ToString(),MarkBox.Text,Session["wzoperator"].ToString());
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
			}
			rule.Dispose();
			recrule.Dispose();
			return alist;
		}
	}
}
