/*
 * Lists the work records waiting for the current user at the current state of the active flow, and
 * lets the user send each one on. Opening the page requires the decoded wzpage value to contain
 * "Final". The "send" command takes the mark typed into the row and runs one transaction that
 * calls SetContNo with it, updates the work record with sign "1" and calls HandleViewRes. It then
 * reloads this page.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using WelteLio.BusinessRule;
using DataManager;

namespace WelteLio.Final
{
	public class Final : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.DataGrid DataGrid1;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			if(Session["wzactiveflow"]==null)
			{
				Response.Write("session已过期,请重新<a href='../logon.aspx' target='_top'>登陆</a>！");
				Response.End();
			}
			
			if(!Page.IsPostBack)
			{
				FlowRule Flow_Rule=new FlowRule();
				//is Final??
				if(new PubRule().DeCode(Session["wzpage"].ToString()).IndexOf("Final")<0)
				{
					// The check is a substring match on the decoded value, so any page list that
					// contains "Final" is let in.
					Response.Write("你无权查看该页！");
					Response.End();
				}

				Flow_Rule.Dispose();
				FDataBind();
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
		/// 设计器支持所需的方法 -- 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.DataGrid1.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.DataGrid1_ItemCommand);
			this.DataGrid1.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.DataGrid1_PageIndexChanged);
			this.Load += new System.EventHandler(this.Page_Load);
		}

		#endregion
		private void FDataBind()
		{

			// Only records whose viewres is empty or null are shown, matched to the session's
			// flow, state and user.
			string TempStr="select * from tworkrec where flowname=@flowname"
				+" and statename=@statename"
				+" and conductor=@conductor"
				+" and (viewres='' or viewres is null)";

			DBCommon Common=new DBCommon(new MyDB().GetConnectionString());
			EntityData et=new EntityData();
			Common.Open();
			Common.FillEntity(TempStr,new string[]{"@flowname","@statename","@conductor"},new object[]{Session["wzactiveflow"].ToString(),Session["wzcurstate"].ToString(),Session["wzusername"].ToString()},et,"wzdt");
			DataGrid1.DataSource=et;
			DataGrid1.DataBind();
			Common.Close();
		}
		private void DataGrid1_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			if(Session["wzactiveflow"]==null)
			{
				Response.Write("session已过期,请重新<a href='../logon.aspx' target='_top'>登陆</a>！");
				Response.End();
			}
			if(e.CommandName=="send")
			{
				string tempmark="";
				string sign="1";
				RecRule rule=new RecRule();
				Session["wzcontno"]=e.Item.Cells[0].Text;
				// The mark is read from the second control in cell 6 of the clicked row, which
				// must be a TextBox.
				tempmark=((TextBox)e.Item.Cells[6].Controls[1]).Text;
				rule.BeginTrans();
				// A failure rolls back and ends the request with an error, so the row stays in the
				// list.
				try
				{
					rule.SetContNo(Session["wzcontno"].ToString(),tempmark);
					rule.UpdateWorkRec(sign,Session["wzcontno"].ToString(),Session["wzusername"].ToString(),Session["wzoperator"].ToString());
					rule.HandleViewRes(Session["wzcontno"].ToString());
					rule.CommitTrans();
			}
				catch
				{
					rule.RollbackTrans();
					Response.Write("更新失败");
					Response.End();
				}
				finally
				{
					rule.Dispose();
				}
				// The redirect reloads the list from the database instead of rebinding on this
				// postback.
				Response.Redirect("final.aspx");

			}

		

		}
		private void DataGrid1_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
		{
			if(Session["wzactiveflow"]==null)
			{
				Response.Write("session已过期,请重新<a href='../logon.aspx' target='_top'>登陆</a>！");
				Response.End();
			}
			// Changing the page re-runs the query, because the grid's data is not kept between
			// requests.
			DataGrid1.CurrentPageIndex=e.NewPageIndex;
			FDataBind();
		}


		
	
	}
}
