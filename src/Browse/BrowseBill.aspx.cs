/*
 * Shows the contract's bill list, its base record and the latest remark for the contract number in
 * session, and reveals the Voting and HyperLink3 links when RecRule and FlowRule allow it. The
 * visibility checks run on every request, while the data binding runs only on first load. Both
 * rule objects are released in finally, even when a check throws.
 */
using System;
using System.Data;
using WelteLio.BusinessRule;

namespace WelteLio.Browse
{
	public class BrowseBill : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.DataGrid ContGrid;
		protected System.Web.UI.WebControls.HyperLink HyperLink3;
		protected System.Web.UI.WebControls.HyperLink HyperLink2;
		protected System.Web.UI.WebControls.HyperLink HyperLink1;
		protected System.Web.UI.WebControls.HyperLink Voting;
		protected System.Web.UI.WebControls.HyperLink Contbrowse;
		protected System.Web.UI.WebControls.DataList DataList1;

		private void Page_Load(object sender, System.EventArgs e)
		{
			if(Session["wzcontno"]==null)
			{
				Response.Write("session已过期,请重新<a href='../logon.aspx' target='_top'>登陆</a>！");
				Response.End();
			}
			RecRule rec=new RecRule();
			FlowRule flow=new FlowRule();
			try
			{
				// Voting shows only when ViewresIsUse is true and GetTagType returns "1"; the four
				// session keys read here have no null check, so each must be set.
				if(rec.ViewresIsUse(Session["wzcontno"].ToString(),Session["wzrole"].ToString(),Session["wzusername"].ToString())&&flow.GetTagType(Session["wzcurstate"].ToString(),Session["wzactiveflow"].ToString())=="1"){Voting.Visible=true;}
				if(rec.HaveAppFile(Session["wzcontno"].ToString())){HyperLink3.Visible=true;}

				if(!IsPostBack)
				{
					BillDataBind();
					ContBaseDataBind();
					Label1.Text=rec.GetLastRemarkLabelText(Session["wzcontno"].ToString());
				}
			}
			finally
			{
				flow.Dispose();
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

		private void BillDataBind()
		{
			DataTable dt=new DataTable();
			RecRule rec=new RecRule();
			rec.GetBrowseBillTable(Session["wzcontno"].ToString(),dt);
			DataList1.DataSource=dt;
			DataList1.DataBind();
			rec.Dispose();
		}

		private void ContBaseDataBind()
		{
			// Doubling single quotes keeps the contract number inside the SQL string literal, so
			// ab'c becomes ab''c.
			string sql="select contno,contname,conttype,department,draftby,curstate from tcontbase where contno='"+Session["wzcontno"].ToString().Replace("'","''")+"'";
			DataManager.EntityData et= new DataManager.EntityData();
			DataManager.DBCommon dc=new DataManager.DBCommon(new MyDB().GetConnectionString());
			dc.Open();
			// The connection is opened just for this fill and closed before binding, so the grid
			// binds to the already filled EntityData.
			dc.FillEntity(sql,null,null,et,"wzdt");
			dc.Close();
			ContGrid.DataSource=et;
			ContGrid.DataBind();
		}

	}
}
