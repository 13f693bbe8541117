/*
 * Runs a two-step sign-in on one page, choosing the step by the posted hide1 field. With "0" it
 * checks the posted name and password through FlowRule and fills the role list. With "1" it
 * re-checks the chosen role, stores role and state in session, and redirects by the state's tag
 * type. The session keys written in step one are read in step two, so the steps must run in that
 * order.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using WelteLio.BusinessRule;


namespace WelteLio
{
	/// <summary>
	/// Logon 的摘要说明。
	/// </summary>
	public class Logon : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlInputText Password;
		protected System.Web.UI.HtmlControls.HtmlSelect RoleList;
		protected System.Web.UI.HtmlControls.HtmlInputButton Button1;
		protected System.Web.UI.HtmlControls.HtmlInputText name;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Any other value, including a missing field, runs neither step and just renders the
			// page.
			string hidestate=Request.Form["hide1"];
			if(hidestate=="0")
			{
				string strname,strpwd;
				strname=Request.Form["name"];
				strpwd=Request.Form["Password"];
				WelteLio.BusinessRule.FlowRule fr =new FlowRule();
				Session["wzactiveflow"]=fr.GetActiveFlow();
				if(Session["wzactiveflow"].ToString()=="")
				{
					fr.Dispose();
					Response.Write("没有活动流程！");
					Response.End();
					
				}
				
				object department;
				if(fr.IsInTusername(strname,strpwd,out department))
				{
					Session["wzusername"]=strname;
					// wzoperator keeps the signed-in name, while wzusername may be replaced in
					// step two by the user named in a '0' role.
					Session["wzoperator"]=strname;
					Session["wzdepartment"]=department;
					// The table needs text and value columns, bound as each option's label and
					// value.
					System.Data.DataTable dt=fr.GetRoleList(strname,Session["wzactiveflow"].ToString());
					this.RoleList.DataSource=dt;
					this.RoleList.DataTextField="text";
					this.RoleList.DataValueField="value";
					this.RoleList.DataBind();
					fr.Dispose();
				}
				else
				{
					fr.Dispose();
					Session["wzpsw"]=null;
					Response.Write("用户名或秘密错误！");
					Response.End();
				}

			}
			else if(hidestate=="1")
			{
				if(RoleList.Value=="")
				{
					Response.Write("请先选择角色!");
					Response.End();
				}
				if(this.RoleList.Items.Count>=0)
				{
					WelteLio.BusinessRule.FlowRule fr=new FlowRule();
					// The posted option must match, on both value and text, a row that GetRoleList
					// returns for the signed-in operator.
					if(Session["wzoperator"]==null || !IsListedRole(fr,Session["wzoperator"].ToString(),RoleList.Items[RoleList.SelectedIndex]))
					{
						fr.Dispose();
						Response.Write("error");
						Response.End();
					}
					string strroletype;
					strroletype=RoleList.Items[RoleList.SelectedIndex].Value;
					// The first character of the option value picks the role kind: '1' a role of
					// the user itself, '0' a role taken on as the user named in the text, '2' a
					// voting user.
					if(strroletype[0]=='1')
					{
						Session["wzrole"]=this.RoleList.Items[RoleList.SelectedIndex].Text;
						Session["wzcurstate"]=fr.GetStateFromRole(RoleList.Items[RoleList.SelectedIndex].Text,Session["wzactiveflow"].ToString());
					}
					else if(strroletype[0]=='0')
					{
						// The text has the form user---role; for example u1---R1 gives pos 2,
						// username u1 and, after removing five characters, role R1.
						int pos=this.RoleList.Items[RoleList.SelectedIndex].Text.IndexOf("---");
						Session["wzusername"]=this.RoleList.Items[RoleList.SelectedIndex].Text.Substring(0,pos);
						Session["wzrole"]=RoleList.Items[RoleList.SelectedIndex].Text.Remove(0,pos+3);
						Session["wzcurstate"]=fr.GetStateFromRole(Session["wzrole"].ToString(),Session["wzactiveflow"].ToString());
					}
					else if(strroletype[0]=='2')///票决人员
					{
						fr.Dispose();
						Session["wzrole"]="hello";///票决人员稿管理角色为空，这里设成两个非空，目前没用，下不为例
						// The weight is whatever follows --- in the value; only "a" is accepted,
						// and it leads to the query area.
						Session["wzroleweight"]=strroletype.Substring(strroletype.IndexOf("---")+3);
						if(Session["wzroleweight"].ToString()=="a")
						{
							/// vote user only can look info.
							Session["wzpage"]="MainQueryFrame;";
							Response.Redirect("query/main.aspx",true);						
						}
						else
						{
							Response.Write("error");
							Response.End();	
						}
					}


					string strstatetype;
					// A null tag type falls through without a redirect, as does any value other
					// than the four handled, so the logon page renders again.
					if((strstatetype=fr.GetTagType(Session["wzcurstate"].ToString(),Session["wzactiveflow"].ToString()))==null)
					{
					}
					else
					{
						// Released here, because the redirects below end the request before the Dispose further down.
						fr.Dispose();
						if (strstatetype=="")
						{
							Response.Write("error");
							Response.End();
						}
						else if(strstatetype=="0")///入库
						{
							Session["wzpage"]="Draw;";
							Response.Redirect("draw/Main.aspx",true);
						}
						else if(strstatetype=="1")///发文
						{
							Session["wzpage"]="WorkQueryFrame;MainQueryFrame;";
							Response.Redirect("vote/Main.aspx",true);
						}
						else if(strstatetype=="2")///定稿
						{
							Session["wzpage"]="Final;WorkQueryFrame;MainQueryFrame;";
							Response.Redirect("final/Main.aspx",true);
						}
					}
					
					fr.Dispose();
				}
				else
				{
					Response.Write("没有角色");
					Response.End();
				}
			}
		}

		/// <summary>
		/// Fetches the role list again for the user and returns true only when one row matches the
		/// item on both value and text; an empty table gives false.
		/// </summary>
		private bool IsListedRole(FlowRule fr,string username,ListItem item)
		{
			System.Data.DataTable dt=fr.GetRoleList(username,Session["wzactiveflow"].ToString());
			foreach(System.Data.DataRow row in dt.Rows)
			{
				if(row["value"].ToString()==item.Value && row["text"].ToString()==item.Text)
				{
					return true;
				}
			}
			return false;
		}

		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
	}
}
