/*
 * Writes a complete frameset page by hand instead of rendering the form. It contains a script that
 * shows the current role in the top window's status bar, a 120-pixel menu frame, a 16-pixel
 * divider frame and a main frame that opens Draw.aspx. Response.End at the end keeps the page's
 * own markup from being sent after it.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace WelteLio.Draw
{
	public class Main : System.Web.UI.Page
	{
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Only wzrole is checked, because it is the one session value this page reads.
			if(Session["wzrole"]==null)
			{
				Response.Write("session已过期,请重新<a href='../logon.aspx' target='_top'>登陆</a>！");
				Response.End();
			}
			///显示页面
			Response.Write("<HTML>");
				Response.Write("<head><TITLE>E会流程管理软件</TITLE></head>");
				Response.Write("<script language='javascript'>");
				Response.Write("function doTimer()");
				Response.Write("{");
				// Repaints the role in the browser status bar every 100 ms so other scripts cannot
				// overwrite it for long.
				Response.Write("window.top.status='当前角色："+Session["wzrole"].ToString()+"';");
				Response.Write("setTimeout('doTimer();', 100);");
				Response.Write("}");
				Response.Write("doTimer();");
			Response.Write("</SCRIPT>");

			Response.Write("<frameset cols='120,16,*'  frameborder='NO' border='0' id=oa_frame>");
			Response.Write("<frame name=leftarea src='menu0.htm' MARGINWIDTH=0 MARGINHEIGHT=0 SCROLLING='NO' noresize>");
			Response.Write("<frame name=middleframe src='sh.htm' scrolling='NO' frameborder='NO' noresize>");
			Response.Write("<frame name=main src='Draw.aspx' MARGINWIDTH=0 MARGINHEIGHT=0 SCROLLING='NO' noresize>");

			Response.Write("</frameset>");
			Response.Write("</HTML>");
			Response.End();
	
						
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
			this.Load += new System.EventHandler(this.Page_Load);
		}

		#endregion
		}
	}
