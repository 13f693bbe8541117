/*
 * Lists the work records for the signed-in user under the current role and active flow, and lets
 * the user open one for browsing. Access needs a live session and, on first load, a current state
 * whose tag type is "1". Browsing copies the chosen record's details into session before
 * redirecting.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using DataManager;
using WelteLio.BusinessRule;

namespace WelteLio.Vote
{
	/// <summary>
	/// Vote 的摘要说明。
	/// </summary>
	public class Vote : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.DataGrid DataGrid1;

		private void Page_Load(object sender, System.EventArgs e)
		{
			if(Session["wzactiveflow"] == null)
			{
				Response.Write("session已过期,请重新<a href='../logon.aspx' target='_top'>登陆</a>！");
				Response.End();
			}
			
			if (!IsPostBack)
			{
				WelteLio.BusinessRule.FlowRule fr=new FlowRule();
				// Tag type "1" is the one the logon page sends to the vote area, so users in other
				// states are refused.
				if(fr.GetTagType(Session["wzcurstate"].ToString(),Session["wzactiveflow"].ToString())!="1")
				{
					fr.Dispose();
					Response.Write("你无权查看该页！");
					Response.End();		
				}
				fr.Dispose();

				VDataBind();
			}		
		}

		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{
			this.DataGrid1.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.DataGrid1_ItemCommand);
			this.DataGrid1.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.DataGrid1_PageIndexChanged);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		private void VDataBind()
		{
			// Only rows whose viewres is empty or null are listed, so a record drops out of this
			// grid once viewres holds a value.
			string strsql="select * from tworkrec where flowname=@flowname and rolename=@rolename and conductor=@conductor and (viewres='' or viewres is null)";
			string[] paramNames=new string[]{"@flowname","@rolename","@conductor"};
			object[] paramValues=new object[]{Session["wzactiveflow"].ToString(),Session["wzrole"].ToString(),Session["wzusername"].ToString()};
			EntityData ds=new EntityData();
			DBCommon dbc=new DBCommon(new MyDB().GetConnectionString());
			dbc.Open();
			dbc.FillEntity(strsql,paramNames,paramValues,ds,"wzdt");
			this.DataGrid1.DataSource=ds.Tables["wzdt"];
			this.DataGrid1.DataBind();
			dbc.Close();
		}
		private void DataGrid1_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			if(Session["wzactiveflow"] == null)
			{
				Response.Write("session已过期,请重新<a href='../logon.aspx' target='_top'>登陆</a>！");
				Response.End();
			}
			
			if (e.CommandName =="browse")
			{
				// The first grid cell's text is taken as the contno and kept in session along with
				// the fields read below.
				Session["wzcontno"]=e.Item.Cells[0].Text;
				string strsql="select contno,contname,conttype,department,draftby from tcontbase where contno=@contno";
				DBCommon dbc=new DBCommon(new MyDB().GetConnectionString());
				dbc.Open();
				SqlDataReader dr=dbc.GetSqlDataReader(strsql,new string[]{"@contno"},new object[]{Session["wzcontno"].ToString()});
				if(dr.Read())
				{
					Session["wzcontname"]=dr["contname"];
					Session["wzconttype"]=dr["conttype"];
					Session["wzcontdepartment"]=dr["department"];
					Session["wzcontdrafter"]=dr["draftby"];
				}
				else
				{
					// Reader and connection are closed before Response.End, because ending the
					// response skips the closes after this block.
					dr.Close();
					dbc.Close();
					Response.Write("没有找到该记录,该记录可能已经被删除");
					Response.End();
				}
				dr.Close();
				dbc.Close();

				Response.Redirect("../browse/browsebill.aspx",true);
			}
		}

		private void DataGrid1_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
		{
			if(Session["wzactiveflow"] == null)
			{
				Response.Write("session已过期,请重新<a href='../logon.aspx' target='_top'>登陆</a>！");
				Response.End();
			}
			
			// Paging needs the data source again, and Page_Load binds only on the first request,
			// so the grid is rebound here.
			this.DataGrid1.CurrentPageIndex = e.NewPageIndex;
			VDataBind();
		}
	}
}
