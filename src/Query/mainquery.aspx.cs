/*
 * Shows the active flow's non-aborted contracts, filtered by the user's role and an optional
 * search, and opens a chosen contract for browsing. Page_Load checks the session and the
 * MainQueryFrame entry of wzpage, builds the query once with GetSQL and keeps it in
 * Session["wzgsql"]. ZDataBind runs whatever query it is given, so paging replays the stored query
 * instead of reading the form again. The browse command loads the contract's header fields into
 * the session and redirects to the browse page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections;
using WelteLio.BusinessRule;
using DataManager;

namespace WelteLio.Query
{
	/// <summary>
	/// MainQuery 的摘要说明。
	/// </summary>
	public class MainQuery : System.Web.UI.Page
	{

		protected System.Web.UI.WebControls.DataGrid DataGrid1;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用于呈现页的用户代码
			if(Session["wzactiveflow"] == null)
			{
				Response.Write("session已过期,请重新<a href='../logon.aspx' target='_top'>登陆</a>！");
				Response.End();
			}

			if(!IsPostBack)
			{
				PubRule pr=new PubRule();
				ArrayList sPage=pr.DeCode(Session["wzpage"].ToString());
				if(sPage.IndexOf("MainQueryFrame")<0)
				{
					Response.Write("你无权查看该页！");
					Response.End();
				}
				Session["wzgsql"]=GetSQL();
				ZDataBind(Session["wzgsql"].ToString());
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
			this.DataGrid1.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.DataGrid1_ItemCommand);
			this.DataGrid1.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.DataGrid1_PageIndexChanged);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void ZDataBind(string sqlstr)
		{
			DataManager.EntityData ed = new DataManager.EntityData();
			DataManager.DBCommon dbc=new DataManager.DBCommon(new MyDB().GetConnectionString());
			dbc.Open();    
			dbc.FillEntity(sqlstr, null,null,ed,"wzdt");
			dbc.Close();
			DataGrid1.DataSource=ed;
			DataGrid1.DataBind();
		}
		
		/// <summary>
		/// Doubles single quotes for use inside a SQL literal. Null stays null, and null
		/// concatenates as an empty string.
		/// </summary>
		private static string SqlText(string value)
		{
			return value==null ? null : value.Replace("'","''");
		}

		private string GetSQL()
		{
			string strSql,strDeps;
			string strType;
			string strState;
			string strContNo;
			strSql="select contno,contname,vilidcontno,conttype,curstate,drawtime,department from tcontbase where flowname='"+Session["wzactiveflow"].ToString()+"' and Aborted <> '1'";

			ArrayList al;
			int i;
			FlowRule rule=new FlowRule();
			// Tag 3 limits rows to the role's departments and tag 4 to its contract types; any
			// other tag adds no limit.
			string roleTypeTag=rule.GetRoleTypeTag(Session["wzrole"].ToString(),Session["wzactiveflow"].ToString());
			string flag=Request.QueryString["id"];
			//根据用户的角色，获取相应的规则进行限制
			if(flag == null)
			{
				if(roleTypeTag == "3")//--所属部门--
				{
					al=rule.GetDepList(Session["wzactiveflow"].ToString(),Session["wzrole"].ToString(),Session["wzusername"].ToString());
					// For departments A and B this appends and (department='A' or department='B').
					// An empty list appends nothing, leaving the flow-wide query.
					for(i=0;i<al.Count;i++)
					{
						if(i==0)
						  strSql=strSql+" and (department='" + al[i].ToString().Trim() + "'";
						else
						   strSql=strSql+" or department='" + al[i].ToString().Trim() + "'";
						if(i ==   al.Count - 1)
						   strSql+= ")";
					}
					
				}//if(roleTypeTag == "3")//--所属部门--
				else if(roleTypeTag == "4")//--合同类型--
				{
					al=rule.GetContTypeList(Session["wzactiveflow"].ToString(),Session["wzrole"].ToString(),Session["wzusername"].ToString());
					for(i=0;i<al.Count;i++)
					{
						if(i==0)
							strSql=strSql+" and (conttype='" + al[i].ToString().Trim() + "'";
						else
							strSql=strSql+" or conttype='" + al[i].ToString().Trim() + "'";
						if(i ==   al.Count - 1)
							strSql+= ")";
					}
				}//else if(roleTypeTag == "4")//--合同类型--	
			}
			// Query id 1 is the filter form. The role limit applies first, then each list narrows
			// the result further unless it holds its all-values option. StateList feeds curstate
			// and TypeList feeds conttype, whatever the variable names say.
			if(flag=="1")
			{
				strType=Request.Form["StateList"];
				strState=Request.Form["TypeList"];
				strDeps=Request.Form["DepList"];
				if(roleTypeTag == "3")//--所属部门--
				{
					al=rule.GetDepList(Session["wzactiveflow"].ToString(),Session["wzrole"].ToString(),Session["wzusername"].ToString());
					for(i=0;i<al.Count;i++)
					{
						if(i==0)
							strSql=strSql+" and (department='" + al[i].ToString().Trim() + "'";
						else
							strSql=strSql+" or department='" + al[i].ToString().Trim() + "'";
						if(i ==   al.Count - 1)
							strSql+= ")";
					}
					
				}//if(roleTypeTag == "3")//--所属部门--
				else if(roleTypeTag == "4")//--合同类型--
				{
					al=rule.GetContTypeList(Session["wzactiveflow"].ToString(),Session["wzrole"].ToString(),Session["wzusername"].ToString());
					for(i=0;i<al.Count;i++)
					{
						if(i==0)
							strSql=strSql+" and (conttype='" + al[i].ToString().Trim() + "'";
						else
							strSql=strSql+" or conttype='" + al[i].ToString().Trim() + "'";
						if(i ==   al.Count - 1)
							strSql+= ")";
					}
				}//else if(roleTypeTag == "4")//--合同类型--	

				// A field missing from the post is null, which differs from the all-values option,
				// so it adds a test against an empty string.
				if(strDeps!="所有部门")
					strSql=strSql+" and department='"+SqlText(strDeps)+"'";
				if(strState!="所有类型")
					strSql=strSql+" and conttype='"+SqlText(strState)+"'";
				if(strType!="所有状态")
					strSql=strSql+" and curstate='"+SqlText(strType)+"'";
			}
			// Query id 2 searches by a contract number substring and applies no role limit. Any
			// other id value leaves only the base filter.
			if(flag=="2")
			{
				strContNo=Request.Form["ContNO"];
				strSql=strSql+" and contno like '%"+SqlText(strContNo)+"%'";
			}
			
			// SQL SUBSTRING is 1-based, so this sorts by characters 6 to 10 read as a number,
			// highest first: ABCDE00123X sorts as 123. Non-numeric characters in that range make
			// CONVERT fail.
			strSql += " order by CONVERT(int, SUBSTRING(contno, 6, 5)) DESC";
			rule.Dispose();
			return strSql;
		}

		private void DataGrid1_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			if(Session["wzactiveflow"] == null)
			{
				Response.Write("session已过期,请重新<a href='../logon.aspx' target='_top'>登陆</a>！");
				Response.End();
			}
			if(e.CommandName == "browse")
			{
				Session["wzcontno"]=e.Item.Cells[0].Text;
				
				object contname,conttype,department,drafter;
					
				RecRule rr=new RecRule();
				// The four header fields are copied into session entries for the browse page. A
				// false result means the contract row was not found.
				if( rr.GetContbaseSessions(Session["wzcontno"].ToString(),out contname,out conttype,out department,out drafter))
				{
					rr.Dispose();
					Session["wzcontname"]=contname;
					Session["wzconttype"]=conttype;
					Session["wzcontdepartment"]=department;
					Session["wzcontdrafter"]=drafter;
				}
				else
				{
					rr.Dispose();
					Response.Write("没有找到该记录,该记录可能已经被删除");
					Response.End();
				}
				Response.Redirect("../browse/browsebill.aspx");
	
			}
		}

		private void DataGrid1_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
		{
			this.DataGrid1.CurrentPageIndex = e.NewPageIndex;
			// The stored SQL keeps the same filter across pages. Setting CurrentPageIndex first
			// makes the bind show the requested page.
			this.ZDataBind(Session["wzgsql"].ToString());
		}
	}
}
