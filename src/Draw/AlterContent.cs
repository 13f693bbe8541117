/*
 * Lets a user replace the main document and the attachment of the document held in the session. On
 * submit, the page checks that the session is still alive. Each non-empty upload must have a .doc
 * extension and be at most 2 MB. Both uploads are then written through
 * RecRule.UpdateBytesToContBase, and the page redirects to draw.aspx.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using DataManager;
using WelteLio.BusinessRule;

namespace WelteLio.Draw
{
	/// <summary>
	/// AlterContent 的摘要说明。
	/// </summary>
	public class AlterContent : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlInputFile MainFile;
		protected System.Web.UI.WebControls.Button Button1;
		protected System.Web.UI.HtmlControls.HtmlInputFile AppFile1;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!IsPostBack)
			{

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
			//检测session过期
			if(Session["wzactiveflow"]==null)  
			{
				Response.Write("session已过期,请重新<a href='../logon.aspx' target='_top'>登陆</a>！");
				// Response.End stops the request here, so none of the later checks or the update
				// run.
				Response.End();
			}

			// An empty upload skips the checks but is still passed on, so it overwrites the stored
			// bytes with an empty array.
			if (MainFile.PostedFile.ContentLength>0)
			{
				// The extension comparison ignores case, so ".DOC" is taken too. The limit of
				// 2097152 bytes equals 2 MB.
				if(System.IO.Path.GetExtension(MainFile.PostedFile.FileName).ToLower()!=".doc")
				{
					Response.Write("正本必须是word文档");
					Response.End();
				}
				if(MainFile.PostedFile.ContentLength>2097152)
				{
					Response.Write("正本必须小于2M");
					Response.End();
				}
			}

			if (AppFile1.PostedFile.ContentLength>0)
			{
				if(System.IO.Path.GetExtension(AppFile1.PostedFile.FileName).ToLower()!=".doc")
				{
					Response.Write("附件必须是word文档");
					Response.End();
				}
				if(AppFile1.PostedFile.ContentLength>2097152)
				{
					Response.Write("附件必须小于2M");
					Response.End();
				}
			}
			
			//更新正本与附件
			RecRule rr=new RecRule();
			// The document is chosen by Session["wzcontno"], not by the flow key checked above.
			rr.UpdateBytesToContBase(MainFile.PostedFile,AppFile1.PostedFile,Session["wzcontno"].ToString());
			rr.Dispose();
			Response.Redirect("draw.aspx",true);
		}
	}
}
