using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using DataManager;

namespace WelteLio.Manage
{
	/// <summary>
	/// 修改个人密码
	/// </summary>
	public class AlterPsw : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.TextBox TextBox1;
		protected System.Web.UI.WebControls.TextBox TextBox2;
		protected System.Web.UI.WebControls.TextBox TextBox3;
		protected System.Web.UI.WebControls.Button Button1;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用于呈现页的用户代码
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
			string sql;
			DBCommon myDBC=new DBCommon(new MyDB().GetConnectionString());
			myDBC.Open();
			sql ="select * from tusername where username='"+Session["wzusername"].ToString().Replace("'","''")+"' and password='"+TextBox1.Text.Replace("'","''")+"'";
			System.Data.SqlClient.SqlDataReader dr=myDBC.GetSqlDataReader(sql,null,null);	 
			if(dr.Read())
			 {
				 dr.Close();
				 if (TextBox2.Text == TextBox3.Text)		
				 {
					 sql ="update tusername set password='"+TextBox2.Text.Replace("'","''")+"' where username='"+Session["wzusername"].ToString().Replace("'","''")+"' and password='"+TextBox1.Text.Replace("'","''")+"'";
					 myDBC.ExeSql(sql,null,null);
					 Response.Write("修改密码成功！");
					 Response.End();
				 }
				else
				 {
					 Response.Write("新密码和确认新密码不一致");
					 Response.End();
				 }
			 }
			 else
			 {
				 dr.Close();
				 Response.Write("旧密码错误！");
				 Response.End();
			}
			myDBC.Close();
		}
	}
}
