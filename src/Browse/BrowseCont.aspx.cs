/*
 * Sends a byte array that RecRule produces for the session's contract number as a Word attachment,
 * and ends the request once the bytes are written.
 */
using System;
using System.Web;
using WelteLio.BusinessRule;

namespace WelteLio.Browse
{
	public class BrowseCont : System.Web.UI.Page
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			if(Session["wzcontno"]==null)
			{
				Response.Write("session已过期,请重新<a href='../logon.aspx' target='_top'>登陆</a>！");
				Response.End();
			}
			if(!IsPostBack)
			{
				byte[] bt;
				RecRule rec=new RecRule();
				rec.GetContOutputBytes(Session["wzcontno"].ToString(),out bt );
				rec.Dispose();
				Response.ClearHeaders(); 
				// The file name is URL-encoded as UTF-8; yourfile.doc holds only letters and a
				// dot, so it passes through unchanged.
				Response.AppendHeader("Content-Disposition","attachment;filename="+HttpUtility.UrlEncode("yourfile.doc",System.Text.Encoding.UTF8)); 
				Response.ContentType ="Application/msword"; 
				Response.OutputStream.Write(bt,0,bt.Length);
				// Closing the output stream and then calling Response.End keeps any page markup
				// from following the bytes.
				Response.OutputStream.Close();
				Response.End();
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
