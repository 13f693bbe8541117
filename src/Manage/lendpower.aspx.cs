/*
 * Lets the current operator grant one of their roles in the active flow to another user by adding
 * a row to the authorize table. BindList fills the user list with every username and the role list
 * with the operator's roles from stuff. It runs only on first load, so selections survive a
 * postback. Button1_Click inserts the grant unless a row with the same flow, operator, user and
 * role already exists.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using DataManager;

namespace WelteLio.Manage
{
	/// <summary>
	/// LendPower 的摘要说明。
	/// </summary>
	public class LendPower : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.DropDownList UserList;
		protected System.Web.UI.WebControls.DropDownList RoleList;
		protected System.Web.UI.WebControls.Button Button1;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Without a signed-in user the page writes only error and stops.
			if(Session["wzusername"] == null)
				{
					Response.Write("error");
					Response.End();				
				}

			if(!IsPostBack)
				BindList();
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

		private void BindList()
		{
			//Bind UserList
			DataManager.EntityData ed = new DataManager.EntityData();//具体到内存的变量，即变量。小数据量可以使用这种方式处理数据
			string strSql="select username from tusername order by username";
			DataManager.DBCommon dbc=new DataManager.DBCommon(new MyDB().GetConnectionString());
			dbc.Open();     
			dbc.FillEntity(strSql, null,null,ed,"wzdt");
			UserList.DataSource = ed.Tables["wzdt"];
			UserList.DataTextField = "username";
			UserList.DataBind();
			// Clearing the entity empties the wzdt rows before the role query reuses that table
			// name.
			ed.Clear();
			
			// Bind RoleList
			strSql="select role from stuff where flowname='"+Session["wzactiveflow"].ToString()+"' and member='"+Session["wzoperator"].ToString()+"'";
			dbc.FillEntity(strSql, null,null,ed,"wzdt");
			RoleList.DataSource =ed.Tables["wzdt"];
			RoleList.DataTextField = "role";
			RoleList.DataBind();
			
			dbc.Close();
		}

		private void Button1_Click(object sender, System.EventArgs e)
		{
			// If either list has nothing selected, nothing is written. The authorize username
			// column holds the granting operator, and its operator column holds the receiving
			// user.
			if((RoleList.SelectedItem!=null)&&(UserList.SelectedItem!=null))
			{
				string sql;
				sql="select * from authorize where flowname='"+Session["wzactiveflow"].ToString()+"' and username='"+Session["wzoperator"].ToString()+"' and operator='"+UserList.SelectedItem.Text.Replace("'","''")+"' and role='"+RoleList.SelectedItem.Text.Replace("'","''")+"'";
				DataManager.DBCommon dbc=new DataManager.DBCommon(new MyDB().GetConnectionString());
				dbc.Open();
				System.Data.SqlClient.SqlDataReader dr=dbc.GetSqlDataReader(sql,null,null);
				if(dr.Read())
				{
					dr.Close();
					dbc.Close();
					Response.Write("已授权");
					Response.End();
				}
				else
				{
					dr.Close();
					// Single quotes in the selected texts are doubled so they stay inside the SQL
					// literals.
					sql="insert into authorize(flowname,username,operator,role)values('"+Session["wzactiveflow"].ToString()+"','"+Session["wzoperator"].ToString()+"','"+UserList.SelectedItem.Text.Replace("'","''")+"','"+RoleList.SelectedItem.Text.Replace("'","''")+"')";		
					dbc.ExeSql(sql,null,null);
					dbc.Close();
					Response.Write("授权成功");
					Response.End();
				}
			}
			
		}
	}
}
