/*
 * Changes the signed-in user's password. Button1_Click reads the stored password for
 * Session["wzusername"] and checks the old-password box against it with PubRule.PasswordMatches.
 * It then requires the new and confirm boxes to agree and stores PubRule.HashPassword of the new
 * value. Every outcome writes a message and ends the request.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using DataManager;
using WelteLio.BusinessRule;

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
			if(Session["wzusername"] == null)
			{
				Response.Write("session已过期,请重新<a href='../logon.aspx' target='_top'>登陆</a>！");
				Response.End();
			}
			string sql;
			PubRule pr=new PubRule();
			DBCommon myDBC=new DBCommon(new MyDB().GetConnectionString());
			myDBC.Open();
			sql ="select password from tusername where username=@username";
			System.Data.SqlClient.SqlDataReader dr=myDBC.GetSqlDataReader(sql,new string[]{"@username"},new object[]{Session["wzusername"].ToString()});	 
			// A missing user row gives null, which leads to the wrong-old-password branch. Both
			// branches close the reader before the connection is used again.
			string stored=dr.Read()?dr["password"].ToString():null;
			if(stored!=null && pr.PasswordMatches(TextBox1.Text,stored))
			 {
				 dr.Close();
				 if (TextBox2.Text == TextBox3.Text)		
				 {
					 // Matching on the old stored value as well means the row is updated only if
					 // the password has not changed since it was read. The success message is
					 // written either way.
					 sql ="update tusername set password=@password where username=@username and password=@oldpassword";
					 myDBC.ExeSql(sql,new string[]{"@password","@username","@oldpassword"},new object[]{pr.HashPassword(TextBox2.Text),Session["wzusername"].ToString(),stored});
					 myDBC.Close();
					 Response.Write("修改密码成功！");
					 Response.End();
				 }
				else
				 {
					 myDBC.Close();
					 Response.Write("新密码和确认新密码不一致");
					 Response.End();
				 }
			 }
			 else
			 {
				 dr.Close();
				 myDBC.Close();
				 Response.Write("旧密码错误！");
				 Response.End();
			}
			myDBC.Close();
		}
	}
}
