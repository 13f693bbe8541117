/*
 * Fills the department, type and state drop-downs of the work query's left frame. Department and
 * type options are distinct tworkrec values under the same flow, role and conductor conditions
 * that WorkQuery.GetSQL always applies, so each option matches rows the user can list. States come
 * from non-aborted tcontbase rows of the flow. One table and one connection serve all three lists.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using DataManager;
namespace WelteLio.Query
{
	public class WorkQueryLeft : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlSelect StateList;
		protected System.Web.UI.HtmlControls.HtmlSelect TypeList;
		protected System.Web.UI.HtmlControls.HtmlSelect DepList;
		private void Page_Load(object sender, System.EventArgs e)
		{
			if(Session["wzactiveflow"]==null)
			{
				Response.Write("session已过期,请重新<a href='../logon.aspx' target='_top'>登陆</a>！");
				Response.End();
			}
			// Binding runs only on first load, so a postback does not rebuild the lists.
			if(!IsPostBack)
			{
				DownListDataBind();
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
		private void DownListDataBind()
		{
			DataTable dt=new DataTable();
			dt.Columns.Add(new DataColumn("mycol",System.Type.GetType("System.String")));
			string sqlstr;
			DataRow workrow;
			sqlstr="select distinct ssbm from tworkrec where flowname='"+Session["wzactiveflow"].ToString()+"' and rolename='"+Session["wzrole"].ToString()+"' and conductor='"+Session["wzusername"].ToString()+"'";
			// The "all" sentinel text must stay identical to the one GetSQL compares DepList
			// against, or choosing it would filter on that text.
			workrow=dt.NewRow();
			workrow["mycol"]="所有部门";	
			dt.Rows.Add(workrow);
			DBCommon mydb=new DBCommon(new MyDB().GetConnectionString());
			mydb.Open();		
			SqlDataReader myReader=mydb.GetSqlDataReader(sqlstr,null,null);
			while(myReader.Read())
			{
				workrow=dt.NewRow();
				workrow["mycol"]=myReader["ssbm"];	
				dt.Rows.Add(workrow);
			}
			myReader.Close();
			DepList.DataSource=dt;
			DepList.DataTextField="mycol";
			this.DepList.DataBind();
			// Clearing after DataBind empties the shared table for the next list, because the
			// bound items are already copied into DepList.
			dt.Clear();
			sqlstr="select distinct conttype from tworkrec where flowname='"+Session["wzactiveflow"].ToString()+"' and rolename='"+Session["wzrole"].ToString()+"' and conductor='"+Session["wzusername"].ToString()+"'";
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
			TypeList.DataSource=dt;
			TypeList.DataTextField="mycol";
			this.TypeList.DataBind();
			dt.Clear();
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
			// The connection is closed once, after the third reader.
			mydb.Close();
			StateList.DataSource=dt;
			StateList.DataTextField="mycol";
			this.StateList.DataBind();
			dt.Clear();
		}					
	}
}
