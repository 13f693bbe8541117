/*
 * Lists the active flow's non-aborted contracts that already have a non-empty vilidcontno and lets
 * the user edit that value row by row. Page_Load checks access against the decoded
 * Session["wzpage"] list, then binds page 0. Paging re-runs the same query through FQDataBind,
 * which also copies each row's vilidcontno into the grid's text boxes. The modify command writes
 * the edited value back through RecRule.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using DataManager;
using WelteLio;
using WelteLio.BusinessRule;

namespace WelteLio.Final
{
	/// <summary>
	/// finalqm 的摘要说明。
	/// </summary>
	public class FinalQM : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.DataGrid DataGrid1;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用于呈现页的用户代码
			if (!IsPostBack)
			{
				FlowRule myRule = new FlowRule();
				PubRule pr = new PubRule();
				// Session["wzpage"] is set when a role is chosen, for example
				// "Final;WorkQueryFrame;MainQueryFrame;". Only a decoded list that contains
				// MainQueryFrame lets the user in here.
				System.Collections.ArrayList sPage = pr.DeCode(Session["wzpage"].ToString());                
				if (sPage.IndexOf("MainQueryFrame")<0)
				{
					Response.Write("你无权查看该页！");
					Response.End();
				}
				myRule.Dispose();
				this.FQDataBind(0);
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
			this.DataGrid1.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.DataGrid1_ItemCommand);
			this.DataGrid1.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.DataGrid1_PageIndexChanged);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void FQDataBind(int i)
		{
			DataManager.EntityData ed = new DataManager.EntityData();
			string strSql="select contno,contname,vilidcontno,conttype,curstate,department from tcontbase where flowname='"+Session["wzactiveflow"].ToString()+"' and Aborted <> '1' and len(vilidcontno)>0";
			DataManager.DBCommon dbc=new DataManager.DBCommon(new MyDB().GetConnectionString());
			dbc.Open();    
			dbc.FillEntity(strSql, null,null,ed,"wzdt");
			DataGrid1.DataSource=ed;
			DataGrid1.DataBind();
			dbc.Close();
			
			// The rows of page i start at i*10 in the table. For i=2 and 25 rows, k runs from 0 to
			// 4 and fills grid items 0 to 4 from rows 20 to 24. Control 1 of cell 6 is the text
			// box, and column 2 is vilidcontno.
			int temp=i*10;
			for(int k=0;temp+k<ed.Tables["wzdt"].Rows.Count && k<10;k++)
			{
				((TextBox)DataGrid1.Items[k].Cells[6].Controls[1]).Text=ed.Tables["wzdt"].Rows[(temp+k)][2].ToString();
			}
		}
		
		private void DataGrid1_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			if(Session["wzactiveflow"] == null)
			{
				Response.Write("session已过期,请重新<a href='../logon.aspx' target='_top'>登陆</a>！");
				Response.End();
			}	
			if(e.CommandName == "modify")
			{
				// Cell 0 carries contno, which is kept in the session before the edited text is
				// saved against it.
				Session["wzcontno"]=e.Item.Cells[0].Text;		
				string contNo=((TextBox)e.Item.Cells[6].Controls[1]).Text;
				RecRule rr=new RecRule();
				rr.SetContNo(Session["wzcontno"].ToString(),contNo);
				rr.Dispose();
			}
		}
		
		private void DataGrid1_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
		{
			if(Session["wzactiveflow"] == null)
			{
				Response.Write("session已过期,请重新<a href='../logon.aspx' target='_top'>登陆</a>！");
				Response.End();
			}
			this.DataGrid1.CurrentPageIndex = e.NewPageIndex;
			this.FQDataBind(e.NewPageIndex);
		}
	}
}
