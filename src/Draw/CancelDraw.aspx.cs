using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using WelteLio.BusinessRule;
using System.Data.SqlClient;


namespace WelteLio.Draw
{
	/// <summary>
	/// Page that records a withdrawal note on a draft that has left the draft state; every input
	/// comes from session values set by Draw.aspx before redirecting here.
	/// </summary>
	public class CancelDraw : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Button Button1;
        protected System.Web.UI.WebControls.TextBox TextBox1;


		private void Page_Load(object sender, System.EventArgs e)
		{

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
		/// 设计器支持所需的方法 -- 不要使用代码编辑器修改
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
			// Response.End stops the request, so the session reads below only run with an active
			// flow set.
			if(Session["wzactiveflow"]==null)
			{
				Response.Write("session已过期,请重新<a href='../logon.aspx' target='_top'>登陆</a>！");
				Response.End();
			}
			this.HandleCancelClick(Session["wzcontno"].ToString(),Session["wzrole"].ToString(),Session["wzcurstate"].ToString(),Session["wzactiveflow"].ToString(),Session["wzusername"].ToString(),Session["wzoperator"].ToString(),Session["wzcontname"].ToString(),Session["wzconttype"].ToString(),Session["wzcontdepartment"].ToString(),this.TextBox1.Text);
			Response.Redirect("draw.aspx");
		}
		public void HandleCancelClick(string contno,string rolename,string curstate,string flowname,string username,string operatorname,string contname,string conttype,string contdepartment,string remark)
		{
			// Label stored with the note so it is recorded as a withdrawal note rather than as a
			// state name.
			string statename="撤销附言";


			RecRule Rec_Rule=new RecRule();
			// The four writes share one transaction; any failure rolls back all of them and ends
			// the request with an error, so the caller does not redirect to the draft list.
			try
			{
				//开始处理事务
				Rec_Rule.BeginTrans();

				//命令记录表
				Rec_Rule.HandleViewRes(contno);

				//命令记录表
				Rec_Rule.LoginDrawWorkRec(contno,contname,conttype,contdepartment,username,rolename,curstate,flowname,username);

				//更新文件主表
				Rec_Rule.UpdateContBase(curstate,contno);

				//登陆附言
				Rec_Rule.LoginMark(contno,statename,remark,operatorname);
					
				//提交事务
				Rec_Rule.CommitTrans();
			}
			catch
			{
				//撤消事务
				Rec_Rule.RollbackTrans();
				Response.Write("更新失败");
				Response.End();
			}
			finally
			{
				Rec_Rule.Dispose();
			}
		}
 
	}
}
