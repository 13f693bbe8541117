/*
 * Lists the current user's work records for the active flow in a paged grid and opens a selected
 * contract for browsing. On first load, after the session and page checks, GetSQL builds the query
 * from session identity plus optional query-string and form filters. The query is kept in
 * Session["wzgsql"], and GetWorkQueryTable turns its rows into one row per contract number. Paging
 * reuses the stored query, while the browse command copies contract details into session keys and
 * redirects.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using	DataManager;
using WelteLio.BusinessRule;
namespace WelteLio.Query
{
	public class WorkQuery : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.DataGrid DataGrid1;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			
			if(Session["wzactiveflow"]==null)
			{
				Response.Write("session已过期,请重新<a href='../logon.aspx' target='_top'>登陆</a>！");
				Response.End();
			}
			if(!IsPostBack)
			{
				if(new PubRule().DeCode(Session["wzpage"].ToString()).IndexOf("WorkQueryFrame")<0)
				{
					Response.Write("你无权查看该页！");
					Response.End();
				}
				Session["wzgsql"]=GetSQL();
				QDataBind(Session["wzgsql"].ToString());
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
			this.DataGrid1.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.DataGrid1_ItemCommand);
			this.DataGrid1.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.DataGrid1_PageIndexChanged);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
		private void QDataBind(string sqlstr)
		{
			DataTable dt=new DataTable();
			dt=GetWorkQueryTable(sqlstr);
			DataGrid1.DataSource=dt;
			DataGrid1.DataBind();
		}
		/// <summary>
		/// Some result columns are renamed from the query's: submittime becomes subtime and
		/// drawername becomes drawer; every value is stored as text.
		/// </summary>
		public DataTable GetWorkQueryTable(string sqlstr)
		{
			DataTable dt=new DataTable();
			ArrayList al=new ArrayList();
			dt.Columns.Add(new DataColumn("contno",System.Type.GetType("System.String")));
			dt.Columns.Add(new DataColumn("contname",System.Type.GetType("System.String")));
			dt.Columns.Add(new DataColumn("conttype",System.Type.GetType("System.String")));
			dt.Columns.Add(new DataColumn("ssbm",System.Type.GetType("System.String")));
			dt.Columns.Add(new DataColumn("conductor",System.Type.GetType("System.String")));
			dt.Columns.Add(new DataColumn("curstate",System.Type.GetType("System.String")));
			dt.Columns.Add(new DataColumn("subtime",System.Type.GetType("System.String")));
			dt.Columns.Add(new DataColumn("drawer",System.Type.GetType("System.String")));
			DataRow workrow;
			DBCommon mydb=new DBCommon(new MyDB().GetConnectionString());
			mydb.Open();
			SqlDataReader myReader=mydb.GetSqlDataReader(sqlstr,null,null);
			try
			{
				while(myReader.Read())
				{
					// al remembers contract numbers already added, so a contract with several work
					// records keeps only its first row in query order; rows for contracts A, B, A
					// give two rows, A then B.
					if(al.IndexOf(myReader["contno"].ToString())<0)
					{
						al.Add(myReader["contno"].ToString());
						workrow=dt.NewRow();
						workrow["contno"]=myReader["contno"].ToString();
						workrow["contname"]=myReader["contname"].ToString();
						workrow["conttype"]=myReader["conttype"].ToString();
						workrow["ssbm"]=myReader["ssbm"].ToString();
						workrow["conductor"]=myReader["conductor"].ToString();
						workrow["curstate"]=myReader["curstate"].ToString();
						workrow["subtime"]=myReader["submittime"].ToString();
						workrow["drawer"]=myReader["drawername"].ToString();
						dt.Rows.Add(workrow);
					}
				}
			}
			finally
			{
				// The reader and connection are closed even if reading a column throws.
				myReader.Close();
				mydb.Close();
			}
			return dt;
		}
		/// <summary>
		/// Doubles each single quote so a value can sit inside a SQL string literal; null passes
		/// through and then concatenates as an empty string.
		/// </summary>
		private static string QuoteSql(string value)
		{
			if(value==null)
				return null;
			return value.Replace("'","''");
		}
		private string GetSQL()
		{
			string sqlstr,id,statestr,typestr,depstr,CONTNO;
			sqlstr="select tworkrec.*,tcontbase.curstate from tworkrec "+
					" left join tcontbase on tworkrec.contno=tcontbase.contno "+
					"where tworkrec.flowname='"+Session["wzactiveflow"].ToString()+
					"' and tworkrec.rolename='"+Session["wzrole"].ToString()+
					"' and tworkrec.conductor='"+Session["wzusername"].ToString()+"'";
			// id "1" applies the posted list filters, id "2" a contract-number substring match,
			// and any other value keeps only the flow, role and conductor conditions.
			id=Request.QueryString["id"];
			if(id=="1")
			{
				statestr=Request.Form["StateList"];
				typestr=Request.Form["TypeList"];
				depstr=Request.Form["DepList"];
				// Each list's "all" sentinel means no filter; a field missing from the form is
				// null, which differs from the sentinel and so adds a match on an empty string.
				if(depstr!="所有部门")
					sqlstr+=" and ssbm='"+QuoteSql(depstr)+"'";
				if(typestr!="所有类型")
					sqlstr+=" and tworkrec.conttype='"+QuoteSql(typestr)+"'";
				if(statestr!="所有状态")
					sqlstr+=" and tcontbase.curstate='"+QuoteSql(statestr)+"'";
			}		
			else if(id=="2")
			{
				CONTNO=Request.Form["ContNO"];
				sqlstr+=" and Tworkrec.contno like '%"+QuoteSql(CONTNO)+"%'";

			}									
			// 通过合同编号排序
			sqlstr+= " order by CONVERT(int, SUBSTRING(tworkrec.contno, 6, 5)) DESC";
			// The appended ORDER BY reads characters 6 to 10 of contno as an int, since SQL
			// SUBSTRING is 1-based, so "XXXXX00042" sorts as 42; every contno needs digits there
			// or the conversion fails.
			return sqlstr;

		}
		private void DataGrid1_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			if(Session["wzactiveflow"]==null)
			{
				Response.Write("session已过期,请重新<a href='../logon.aspx' target='_top'>登陆</a>！");
				Response.End();
			}
			if(e.CommandName=="browse")
			{
				// The contract number is taken from the first grid cell, so that column must stay
				// first and hold contno.
				Session["wzcontno"]=e.Item.Cells[0].Text;
				string sqlstr="select contno,contname,conttype,department,draftby from tcontbase where contno='"+QuoteSql(Session["wzcontno"].ToString())+"'";
				DBCommon mydb=new DBCommon(new MyDB().GetConnectionString());
				mydb.Open();
				SqlDataReader myReader=mydb.GetSqlDataReader(sqlstr,null,null);
				// A missing contract ends the response after closing the reader and connection,
				// and the four session keys keep their previous values.
				if(myReader.Read())
				{
					Session["wzcontname"]=myReader["contname"];
					Session["wzconttype"]=myReader["conttype"];
					Session["wzcontdepartment"]=myReader["department"];
					Session["wzcontdrafter"]=myReader["draftby"];
				}
				else
				{
					myReader.Close();
					mydb.Close();
					Response.Write("没有找到该记录,该记录可能已经被删除");
					Response.End();
				}
				myReader.Close();
				mydb.Close();				
				Response.Redirect("../browse/browsebill.aspx");
			}

		}

		private void DataGrid1_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
		{
			if(Session["wzactiveflow"]==null)
			{
				Response.Write("session已过期,请重新<a href='../logon.aspx' target='_top'>登陆</a>！");
				Response.End();
			}
			// The new index is set before rebinding, so the bind renders that page.
			this.DataGrid1.CurrentPageIndex=e.NewPageIndex;
			// The left frame's filter is not posted with a page change: the query of the first load serves.
			QDataBind(Session["wzgsql"].ToString());
		}
	}
}
