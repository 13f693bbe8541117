/*
 * Creates a new draft from a form with a name, a type chosen from a list, a main Word file and an
 * optional attachment. Page_Load fills the type list once through DDataBind, and Button1_Click
 * checks the form and the files before calling HandleDrawClick. HandleDrawClick gets a new number
 * for the chosen type, then writes the bill, the content record with both uploads, and a draft
 * work record inside one transaction. The click handler then redirects to draw.aspx.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using WelteLio.BusinessRule;
using System.Data.SqlClient;
using DataManager;
using System.IO;


namespace WelteLio.Draw
{
	public class Ffbdraw : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Button Button1;

		protected System.Web.UI.WebControls.DropDownList ContType;
	

		protected System.Web.UI.WebControls.TextBox ContName;
	

		protected System.Web.UI.HtmlControls.HtmlInputFile MainFile;
	
        protected System.Web.UI.HtmlControls.HtmlInputFile AppFile1;


		private void Page_Load(object sender, System.EventArgs e)
		{

			if(Session["wzactiveflow"]==null)
			{
				Response.Write("session已过期,请重新<a href='../logon.aspx' target='_top'>登陆</a>！");
				Response.End();
			}
			// The one-millisecond delay lets the click's own post start before the button is
			// disabled. After that, the button cannot be clicked again on this page.
			Button1.Attributes["onclick"] ="setTimeout('document.all.Button1.disabled=true',1);";
			
			if(!Page.IsPostBack)
				DDataBind();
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

		private void DDataBind()
		{
			RecRule rule=new RecRule();
			ArrayList Temp_ar=new ArrayList();
			// The list from RecRule is bound as it is; the selected item's text is later passed
			// on, trimmed, as the type.
			Temp_ar=rule.GetContTypeListFromViewSet();
			rule.Dispose();
			ContType.DataSource=Temp_ar;
			ContType.DataBind();
		}
		public void HandleDrawClick(string contname,string conttype,string curstate,string rolename,string username,string department,string flowname,string sourcefilepath,HttpPostedFile mainfs,HttpPostedFile app1fs)
		{
			string nextstate="";
			string Contno="";
			RecRule Rec_Rule=new RecRule();

			Rec_Rule.BeginTrans();
			try
			{
				// The number is taken inside the transaction, so two drafts never share one.
				Contno=Rec_Rule.GetContNo(conttype);


				// SaveToBillAndSetBillName fills nextstate through ref, and that value is then
				// stored with the content record.
				Rec_Rule.SaveToBillAndSetBillName(Contno,contname,conttype,ref nextstate);


				Rec_Rule.SaveToContBase(mainfs,app1fs,Contno,contname,conttype,curstate,username,department,flowname,nextstate,sourcefilepath,"0");


				Rec_Rule.LoginDrawWorkRec(Contno,contname,conttype,department,username,rolename,curstate,flowname,username);

				Rec_Rule.CommitTrans();

			}
			catch
			{
				// Any failure rolls back all writes and ends the request with an error, so the
				// redirect in Button1_Click is not reached.
				Rec_Rule.RollbackTrans();
				Response.Write("更新失败");
				Response.End();
			}
			finally
			{
				Rec_Rule.Dispose();
			}
		}

		private void Button1_Click(object sender, System.EventArgs e)
		{
			if(Session["wzactiveflow"]==null)
			{
				Response.Write("session已过期,请重新<a href='../logon.aspx' target='_top'>登陆</a>！");
				Response.End();
			}
			// An empty name or empty type text ends the request before any file is examined.
			if(ContName.Text==""||ContType.SelectedItem.Text=="")
			{
				Response.Write("各项都不能为空");
				Response.End();
			}
			// Both files are optional here; each is checked only when sent. The extension check
			// ignores case, so ".DOC" is taken too. The size limit is 2*1024*1024 = 2,097,152
			// bytes.
			if(MainFile.PostedFile.ContentLength>0)
			{
				if(Path.GetExtension(MainFile.PostedFile.FileName).ToLower()!=".doc")
				{
					Response.Write("正本必须是word文档");
					Response.End();
				}
				if(MainFile.PostedFile.ContentLength>1024*1024*2)
				{
					Response.Write("正本必须小于2M");
					Response.End();
				}
			}
			if(AppFile1.PostedFile.ContentLength>0)
			{
				if(Path.GetExtension(AppFile1.PostedFile.FileName).ToLower()!=".doc")
				{
					Response.Write("附件必须是word文档");
					Response.End();
				}
				if(AppFile1.PostedFile.ContentLength>1024*1024*2)
				{
					Response.Write("附件必须小于2M");
					Response.End();
				}
			}



			// A main file is required for saving. Without one, the page writes a message and
			// stays, even though the checks above passed.
			if((MainFile.PostedFile != null) && (MainFile.PostedFile.ContentLength > 0))
			{
				// State, role, user, department and flow come from the session, and the main
				// file's client-side name is passed as the source path.
				HandleDrawClick(ContName.Text,ContType.SelectedItem.Text.Trim(),Session["wzcurstate"].ToString(),Session["wzrole"].ToString(),Session["wzusername"].ToString(),Session["wzdepartment"].ToString(),Session["wzactiveflow"].ToString(),MainFile.PostedFile.FileName,MainFile.PostedFile,AppFile1.PostedFile);
				Response.Redirect("draw.aspx",true);

			}
			else
				Response.Write("Please select a file to upload.");	

		
		}
		}
	}
