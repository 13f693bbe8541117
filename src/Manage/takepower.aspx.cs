/*
 * Lets the operator revoke grants. DDatabind lists every authorize row whose username is the
 * current operator as a check box labelled role----operator, with the row id as its value. The
 * click handler deletes the checked ids within the active flow. It then redirects back so the list
 * is rebuilt from the table.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using DataManager;

namespace WelteLio.Manage
{
	/// <summary>
	/// TakePower 的摘要说明。
	/// </summary>
	public class TakePower : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Button Button1;
		protected System.Web.UI.WebControls.CheckBoxList RMCBList;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			if(Session["wzusername"] == null)
			{
				Response.Write("error");
				Response.End();				
			}
			if(!IsPostBack)
				DDatabind();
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

		private void DDatabind()
		{
			// The table is built by hand so that each label can join two columns.
			System.Data.DataTable dt=new DataTable();
			dt.Columns.Add(new DataColumn("id",System.Type.GetType("System.String")));
			dt.Columns.Add(new DataColumn("descripe",System.Type.GetType("System.String")));

			DataRow row;
			string strSql="select * from authorize where username='"+Session["wzoperator"].ToString()+"'";
			DataManager.DBCommon dbc=new DataManager.DBCommon(new MyDB().GetConnectionString());
			dbc.Open();    
			System.Data.SqlClient.SqlDataReader dr=dbc.GetSqlDataReader(strSql,null,null);
			while(dr.Read())
			{
				row=dt.NewRow();
				row["id"]=dr["id"];
				row["descripe"]=dr["role"]+"----"+dr["operator"];
				dt.Rows.Add(row);
			}
			dr.Close();
			dbc.Close();
			RMCBList.DataSource=dt;
			RMCBList.DataTextField="descripe";
			RMCBList.DataValueField="id";
			RMCBList.DataBind();
		}

		private void Button1_Click(object sender, System.EventArgs e)
		{
			int i=0;
			if(RMCBList.SelectedIndex>=0)
			{
				string strSql="delete from authorize where flowname='"+Session["wzactiveflow"].ToString()+"'";
				// Removing each selected item moves SelectedIndex to the next checked one, and it
				// reaches -1 when none remain. For checked ids 3 and 7 the filter becomes and
				// (id='3' or id='7').
				while(RMCBList.SelectedIndex>=0)
				{
					if(i==0)
					{
						strSql=strSql+" and (id='"+RMCBList.SelectedItem.Value.Replace("'","''")+"'";
						RMCBList.Items.Remove(RMCBList.SelectedItem);
					}
					else
					{
						strSql=strSql+" or id='"+RMCBList.SelectedItem.Value.Replace("'","''")+"'";
						RMCBList.Items.Remove(RMCBList.SelectedItem);
					}
					i++;
				}
				// Only the first pass opens the parenthesis, so it is closed once after the loop.
				strSql=strSql+")";
				DataManager.DBCommon dbc=new DataManager.DBCommon(new MyDB().GetConnectionString());
				dbc.Open();    
				System.Data.SqlClient.SqlDataReader dr=dbc.GetSqlDataReader(strSql,null,null);
				dbc.Close();
			}
			// Redirecting ends the request and reloads the page without a postback, so DDatabind
			// runs again.
			Response.Redirect("takepower.aspx",true);
		}
	}
}
