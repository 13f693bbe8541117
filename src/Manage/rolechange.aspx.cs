/*
 * Switches the signed-in user to a role in the active flow and opens the matching work area in a
 * new window. Page_Load fills RoleList from FlowRule.GetRoleList, using its text and value
 * columns. The click handler reads the first character of the selected value to choose between own
 * role, delegated role and manager. It sets the wzrole, wzcurstate and wzpage session entries,
 * then writes a script that opens that area's Main.aspx and closes the current top window.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using DataManager;
using WelteLio;
using WelteLio.BusinessRule;

namespace WelteLio.Manage
{
	/// <summary>
	/// 角色更改
	/// </summary>
	public class RoleChange : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.DropDownList RoleList;
		protected System.Web.UI.WebControls.Button Button1;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用于呈现页的用户代码
			if(Session["wzusername"] == null)
			{
				Response.Write("session已过期,请重新<a href='../logon.aspx' target='_top'>登陆</a>！");
				Response.End();
			}

			// An empty active flow leaves no roles to choose from, so the page stops here.
			if(Session["wzactiveflow"].ToString()=="")
			{
				Response.Write("没有活动流程！");
				Response.End();
			}
			if(!IsPostBack)
			{
				DataTable rolelist;
				FlowRule rule=new FlowRule();
				rolelist=rule.GetRoleList(Session["wzusername"].ToString(),Session["wzactiveflow"].ToString());
				rule.Dispose();

				RoleList.DataSource=rolelist;
				RoleList.DataTextField="text";
				RoleList.DataValueField="value";
				RoleList.DataBind();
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
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Button1.Click += new System.EventHandler(this.Button1_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void Button1_Click(object sender, System.EventArgs e)
		{
			if(Session["wzusername"] == null)
			{
				Response.Write("session已过期,请重新<a href='../logon.aspx' target='_top'>登陆</a>！");
				Response.End();
			}
			if(RoleList.Items.Count>0)
			{
				int pos;
				FlowRule rule=new FlowRule();
				string openwindow="";
				string role=RoleList.Items[RoleList.SelectedIndex].Value;
				// Value prefix 1 is one of the user's own roles: the text is the role name, and
				// the state is looked up from it.
				if(role[0]=='1')
				{
					Session["wzrole"]=RoleList.Items[RoleList.SelectedIndex].Text;
					Session["wzcurstate"]=rule.GetStateFromRole(RoleList.Items[RoleList.SelectedIndex].Text,Session["wzactiveflow"].ToString());
				}
				else if(role[0]=='0')
				{
					// Prefix 0 text has the form user---role. For userA---RoleB, pos is 5, the
					// session user becomes userA, and removing 8 characters leaves RoleB.
					pos=RoleList.Items[RoleList.SelectedIndex].Text.IndexOf("---");

					Session["wzusername"]=RoleList.Items[RoleList.SelectedIndex].Text.Substring(0,pos);
					Session["wzrole"]=RoleList.Items[RoleList.SelectedIndex].Text.Remove(0,pos+3);

					
					Session["wzcurstate"]=rule.GetStateFromRole(Session["wzrole"].ToString(),Session["wzactiveflow"].ToString());
				}
				else if(role[0]=='2')
				{
					Session["wzrole"] = "";

	
					// Prefix 2 marks a manager entry whose weight follows --- in the value. Only
					// weight a is accepted; it opens the query area with MainQueryFrame as the
					// only allowed page.
					Session["wzroleweight"]=role.Substring(role.IndexOf("---")+3);
					if(Session["wzroleweight"].ToString() == "a")
					{
						Session["wzpage"]="MainQueryFrame;";
						openwindow = "<script language='javascript'>";
						openwindow += "window.open('../query/Main.aspx');";
						openwindow += "window.top.opener=null;"; 
						openwindow += "window.top.close();"; 
						openwindow += "</script>";
						rule.Dispose();
						Response.Write(openwindow);
						Response.End();
					}
					else
					{
						rule.Dispose();
						Response.Write("error");
						Response.End();
					}
					//管理者，使主框架为查询状态


				}
				string strTagType;
				// The tag type of the current state picks the area and the page list stored in
				// wzpage, which the target pages decode to check access. An empty tag means the
				// state has no tag and is treated as an error.
				strTagType=rule.GetTagType(Session["wzcurstate"].ToString(),Session["wzactiveflow"].ToString());
				switch(strTagType)
				{
					case "":
						rule.Dispose();
						Response.Write("error");
						Response.End();
						break;
					case "0":
						Session["wzpage"]="Draw;";
						openwindow = "<script language='javascript'>";
						openwindow += "window.open('../draw/Main.aspx');";
						openwindow += "window.top.opener=null;"; 
						openwindow += "window.top.close();"; 
						openwindow += "</script>";		
						break;
					case "1":
						Session["wzpage"]="WorkQueryFrame;MainQueryFrame;";
						openwindow = "<script language='javascript'>";
						openwindow += "window.open('../vote/Main.aspx');";
						openwindow += "window.top.opener=null;"; 
						openwindow += "window.top.close();"; 
						openwindow += "</script>";
						break;
					case "2":
						Session["wzpage"]="Final;WorkQueryFrame;MainQueryFrame;";
						openwindow = "<script language='javascript'>";
						openwindow += "window.open('../final/Main.aspx');";
						openwindow += "window.top.opener=null;"; 
						openwindow += "window.top.close();"; 
						openwindow += "</script>";
						break;
				}

				// A tag value outside 0 to 2 leaves openwindow empty, so an empty response is
				// written.
				rule.Dispose();
				Response.Write(openwindow);
				Response.End();
			}
			else
			{
				Response.Write("没有角色");
				Response.End();
			}
		}
	}
}
