/*
 * Lists the signed-in user's own drafts in the active flow and turns each grid row command into a
 * move to another page. Page_Load and the paging handler fill DataGrid1 through DrawDataBind,
 * which reads tcontbase using the flow and drafter taken from the session. Row commands put the
 * chosen row's number into Session["wzcontno"] and redirect: browse goes to the viewer, modify to
 * AlterContent.aspx, submit to submitbill.aspx, and cancel either back to this page or to
 * canceldraw.aspx. Before the submit and cancel redirects, the document's name, type, department
 * and drafter are copied into session keys that the target pages read.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using WelteLio.BusinessRule;
using DataManager;


namespace WelteLio.Draw {
	public class Draw : System.Web.UI.Page {
		protected System.Web.UI.WebControls.DataGrid DataGrid1;

		private void Page_Load(object sender, System.EventArgs e) {
			// This check runs before any session value is read, and Response.End stops the request
			// at once.
			if (Session["wzactiveflow"] == null) {
				Response.Write("session已过期,请重新<a href='../logon.aspx' target='_top'>登陆</a>！");
				Response.End();
			}
			FlowRule Flow_Rule = new FlowRule();
			if (!Page.IsPostBack) {
				// Only a current state with tag type "0" may see the list. FlowRule is disposed
				// here because Response.End skips the Dispose call further down.
				if (Flow_Rule.GetTagType(Session["wzcurstate"].ToString(), Session["wzactiveflow"].ToString()) != "0") {
					Flow_Rule.Dispose();
					Response.Write("你无权查看该页！");
					Response.End();
				}

				//检取当前人的起草件
				DrawDataBind();
			}
			Flow_Rule.Dispose();
		}

		#region Web 窗体设计器生成的代码

		override protected void OnInit(EventArgs e) {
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
		private void InitializeComponent() {
			this.DataGrid1.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.DataGrid1_ItemCommand);
			this.DataGrid1.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.DataGrid1_PageIndexChanged);
			this.Load += new System.EventHandler(this.Page_Load);

		}

		#endregion

		private void DrawDataBind() {

			// Rows whose Aborted column is '1' are left out, and the newest record (highest id)
			// comes first.
			string SqlStr = "select contno,contname,conttype,curstate from tcontbase where flowname=@flowname and draftby=@draftby and Aborted <> '1' order by id desc";

			EntityData Et = new EntityData();
			DBCommon Common = new DBCommon(new MyDB().GetConnectionString());
			Common.Open();
			// Names and values are paired by position, so @flowname gets wzactiveflow and @draftby
			// gets wzusername.
			Common.FillEntity(SqlStr, new string[] { "@flowname", "@draftby" }, new object[] { Session["wzactiveflow"].ToString(), Session["wzusername"].ToString() }, Et, "wzdt");
			Common.Close();
			DataGrid1.DataSource = Et;
			DataGrid1.DataBind();
		}

		private void DataGrid1_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e) {

			if (Session["wzactiveflow"] == null) {
				Response.Write("session已过期,请重新<a href='../logon.aspx' target='_top'>登陆</a>！");
				Response.End();
			}
			// Browse needs no state check, so it leaves before the FlowRule and RecRule objects
			// are created.
			if (e.CommandName == "browse") {
				Session["wzcontno"] = e.Item.Cells[0].Text;
				Response.Redirect("../browse/browsebill.aspx", true);
			}
			object contname, conttype, contdepartment, contdrafter;
			FlowRule Flow_Rule = new FlowRule();
			RecRule Rec_Rule_tempRole = new RecRule();
			try {
				if (e.CommandName == "modify") {
					// The text of cell 1 is passed to GetTagType as the row's state. Only tag type
					// "0" allows editing or submitting.
					if (Flow_Rule.GetTagType(e.Item.Cells[1].Text, Session["wzactiveflow"].ToString()) == "0") {
						Session["wzcontno"] = e.Item.Cells[0].Text;
						Response.Redirect("AlterContent.aspx", true);
					} else {
						Response.Write("非起草状态不能修改！");
						Response.End();
					}
				}
				if (e.CommandName == "submit") {

					if (Flow_Rule.GetTagType(e.Item.Cells[1].Text, Session["wzactiveflow"].ToString()) != "0") {
						Response.Write("非起草状态不能提交评审！");
						Response.End();
					} else {
						Session["wzcontno"] = e.Item.Cells[0].Text;
						// Submitbill reads these session keys; if the lookup fails the request ends
						// here, so they never keep values from a previously chosen document.
						if (Rec_Rule_tempRole.GetContbaseSessions(Session["wzcontno"].ToString(), out contname, out conttype, out contdepartment, out contdrafter)) {
							Session["wzcontname"] = contname;
							Session["wzconttype"] = conttype;
							Session["wzcontdepartment"] = contdepartment;
							Session["wzcontdrafter"] = contdrafter;
						} else {
							Response.Write("没有找到该记录,该记录可能已经被删除");
							Response.End();
						}
						Response.Redirect("submitbill.aspx", true);
					}
				}
				// Cancel has three outcomes by tag type. "0" withdraws the draft at once and
				// reloads this list, "2" is refused, and any other value loads the document
				// details into the session and goes to canceldraw.aspx.
				if (e.CommandName == "cancel") {
					Session["wzcontno"] = e.Item.Cells[0].Text;
					if (Flow_Rule.GetTagType(e.Item.Cells[1].Text, Session["wzactiveflow"].ToString()) == "0") {
						Rec_Rule_tempRole.WithDraw(Session["wzcontno"].ToString());
						Response.Redirect("draw.aspx");
					} else if (Flow_Rule.GetTagType(e.Item.Cells[1].Text, Session["wzactiveflow"].ToString()) == "2") {
						Response.Write("该文件已经归档，不能对它进行此项操作");
						Response.End();
					} else {
						if (Rec_Rule_tempRole.GetContbaseSessions(Session["wzcontno"].ToString(), out contname, out conttype, out contdepartment, out contdrafter)) {
							Session["wzcontname"] = contname;
							Session["wzconttype"] = conttype;
							Session["wzcontdepartment"] = contdepartment;
							Session["wzcontdrafter"] = contdrafter;
						} else {
							Response.Write("没有找到该记录,该记录可能已经被删除");
							Response.End();
						}

						Response.Redirect("canceldraw.aspx");
					}
				}
			} finally {
				// Also when a command redirects or ends the response.
				Flow_Rule.Dispose();
				Rec_Rule_tempRole.Dispose();
			}
		}

		private void DataGrid1_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e) {
			if (Session["wzactiveflow"] == null) {
				Response.Write("session已过期,请重新<a href='../logon.aspx' target='_top'>登陆</a>！");
				Response.End();
			}

			// Changing the page re-runs the query, because the grid's data source is not kept
			// between requests.
			DataGrid1.CurrentPageIndex = e.NewPageIndex;
			this.DrawDataBind();
		}

	}
}
