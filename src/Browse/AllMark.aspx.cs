/*
 * Shows, on first load, a label text that RecRule builds for the contract number in session key
 * wzcontno, and ends the request with a re-login link when that key is missing.
 */
using System;
using WelteLio.BusinessRule;

namespace WelteLio.Browse
{
	public class AllMark : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label Label1;
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Response.End stops the request here, so the lines below never run with a null key.
			if(Session["wzcontno"]==null)
			{
				Response.Write("session已过期,请重新<a href='../logon.aspx' target='_top'>登陆</a>！");
				Response.End();
			}
			if(!IsPostBack)
			{
				RecRule rec=new RecRule();
				Label1.Text=rec.GetAllMarkLabelText(Session["wzcontno"].ToString());
				rec.Dispose();
			}
		}

		#region Web 窗体设计器生成的代码
		protected override void OnInit(EventArgs e)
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
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
