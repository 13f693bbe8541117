/*
 * Fills the department, type and state drop-downs of the main query's left frame for the active
 * flow. Page_Load stops the response when the session has lapsed or when the decoded wzpage list
 * lacks MainQueryFrame, and otherwise binds once on first load. ListDataBind reuses one
 * single-column table for all three lists, each starting with an "all" entry. Department and type
 * options come either from FlowRule, depending on the role type, or from distinct tcontbase
 * values.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections;
using DataManager;
using WelteLio.BusinessRule;
namespace WelteLio.Query
{
	public class MainQueryLeft : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlSelect DepList;
		protected System.Web.UI.HtmlControls.HtmlSelect TypeList;
		protected System.Web.UI.HtmlControls.HtmlSelect StateList;
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Response.End halts the page here, so nothing below reads session keys that would be
			// null.
			if(Session["wzactiveflow"]==null)
			{
				Response.Write("session已过期,请重新<a href='../logon.aspx' target='_top'>登陆</a>！");
				Response.End();
			}
			if(!IsPostBack)
			{
				// DeCode's result is assigned to an ArrayList in SelectNextState, so IndexOf here
				// looks for a whole "MainQueryFrame" entry, not a substring.
				if(new PubRule().DeCode(Session["wzpage"].ToString()).IndexOf("MainQueryFrame")<0)
				{
					Response.Write("你无权查看该页！");
					Response.End();
				}
				ListDataBind();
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
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void ListDataBind()
		{
			DataTable dt=new DataTable();
			dt.Columns.Add(new DataColumn("mycol",System.Type.GetType("System.String")));
			DataRow workrow;
			
			DBCommon mydb=new DBCommon(new MyDB().GetConnectionString());
			mydb.Open();		
			string sqlstr="";
			SqlDataReader myReader;
			int i;
			ArrayList alist=new ArrayList();
			FlowRule rule=new FlowRule();
			// Role type tag "3" takes department options from FlowRule.GetDepList, and "4" takes
			// type options from GetContTypeList; any other tag uses the flow's distinct tcontbase
			// values for both lists.
			string roletype=rule.GetRoleTypeTag(Session["wzrole"].ToString(),Session["wzactiveflow"].ToString());
			if(roletype=="3")
			{
			  // The first row is the "all" sentinel; its text is the same one WorkQuery.GetSQL
			  // treats as no department filter.
			  workrow=dt.NewRow();
			  workrow["mycol"]="所有部门";	
			  dt.Rows.Add(workrow);
			  alist=rule.GetDepList(Session["wzactiveflow"].ToString(),Session["wzrole"].ToString(),Session["wzusername"].ToString());
			  for(i=0;i<alist.Count;i++)
			  {
				workrow=dt.NewRow();
				workrow["mycol"]=alist[i];	
				dt.Rows.Add(workrow);
				}
			}
			else
			{
			  // Aborted rows are excluded, so a department used only by aborted contracts never
			  // appears.
			  sqlstr="select distinct department from tcontbase where flowname='"+Session["wzactiveflow"].ToString()+"' and Aborted <> '1'";
			  workrow=dt.NewRow();
			  workrow["mycol"]="所有部门";	
			  dt.Rows.Add(workrow);
			  myReader=mydb.GetSqlDataReader(sqlstr,null,null);
			  while(myReader.Read())
			  {
				workrow=dt.NewRow();
				workrow["mycol"]=myReader["department"];	
				dt.Rows.Add(workrow);
			  }
			  myReader.Close();
			}
			DepList.DataSource=dt;
			DepList.DataTextField="mycol";
			this.DepList.DataBind();
			// HtmlSelect.DataBind copies the rows into its items, so clearing the table afterwards
			// keeps the list intact and lets the next list start from an empty table.
			dt.Clear();

			if(roletype=="4")
			{
			  workrow=dt.NewRow();
			  workrow["mycol"]="所有类型";	
			  dt.Rows.Add(workrow);
			  alist=rule.GetContTypeList(Session["wzactiveflow"].ToString(),Session["wzrole"].ToString(),Session["wzusername"].ToString());
			  for(i=0;i<alist.Count;i++)
			  {
				workrow=dt.NewRow();
				workrow["mycol"]=alist[i];	
				dt.Rows.Add(workrow);
				}
			}
			else
			{
			  sqlstr="select distinct conttype from tcontbase where flowname='"+Session["wzactiveflow"].ToString()+"' and Aborted <> '1'";
			  workrow=dt.NewRow();
			  workrow["mycol"]="所有类型";	
			  dt.Rows.Add(workrow);
			  myReader=mydb.GetSqlDataReader(sqlstr,null,null);
			  while(myReader.Read())
			  {
				workrow=dt.NewRow();
				workrow["mycol"]=myReader["conttype"];	
				dt.Rows.Add(workrow);
			  }
			  myReader.Close();
			}
			TypeList.DataSource=dt;
			TypeList.DataTextField="mycol";
			this.TypeList.DataBind();
			dt.Clear();
					
			// States are always read from tcontbase, whatever the role type.
			sqlstr="select distinct curstate from tcontbase where flowname='"+Session["wzactiveflow"].ToString()+"' and Aborted <> '1'";
			workrow=dt.NewRow();
			workrow["mycol"]="所有状态";	
			dt.Rows.Add(workrow);
			myReader=mydb.GetSqlDataReader(sqlstr,null,null);
			while(myReader.Read())
			{
				workrow=dt.NewRow();
				workrow["mycol"]=myReader["curstate"];	
				dt.Rows.Add(workrow);
			}
			myReader.Close();
			// The connection stays open across all three readers and is closed only after the last
			// one.
			mydb.Close();
			StateList.DataSource=dt;
			StateList.DataTextField="mycol";
			this.StateList.DataBind();
			dt.Clear();
			rule.Dispose();
		}
	}
}
