/*
 * Builds Table1 from three sections that RecRule fetches for the session's contract number, and
 * sends its rendered HTML as an Excel attachment. Each section adds a centered heading row, then a
 * row whose single cell holds the nested table RecRule returns. PDataBind must fill Table1 before
 * ToExcel runs, because ToExcel ends the response.
 */
using System;
using WelteLio.BusinessRule;


namespace WelteLio.Browse
{
	public class Print : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Table Table1;

		private void Page_Load(object sender, System.EventArgs e)
		{
			if(Session["wzcontno"]==null)
			{
				Response.Write("session已过期,请重新<a href='../logon.aspx' target='_top'>登陆</a>！");
				Response.End();
			}
			if(!IsPostBack)
			{
				PDataBind();
				ToExcel(Table1);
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

		/// <summary>
		/// Renders ctl to a string through an HtmlTextWriter and writes that markup as the body, so
		/// Excel opens HTML served under an xls name with a UTF-8 charset; Response.End then stops
		/// the normal page render.
		/// </summary>
		public void ToExcel(System.Web.UI.Control ctl)
		{ 
			Response.AppendHeader("Content-Disposition","attachment;filename=mm.xls");
			Response.Charset="UTF-8"; 
			Response.ContentEncoding=System.Text.Encoding.UTF8; 
			Response.ContentType = "application/ms-excel"; 
			ctl.Page.EnableViewState = false; 
			System.IO.StringWriter tw = new System.IO.StringWriter(); 
			System.Web.UI.HtmlTextWriter hw = new System.Web.UI.HtmlTextWriter(tw); 
			ctl.RenderControl(hw); 
			Response.Write(tw.ToString()); 
			Response.End(); 
		}

		/// <summary>
		/// Sections appear in call order: contract base, bill content, then review remarks.
		/// </summary>
		private void PDataBind()
		{
			GetContBase();
			GetBillContent();
			GetMark();
		}

		/// <summary>
		/// Adds the contract-base section: a heading row, then a row holding the table RecRule
		/// builds; the rule object is disposed as soon as the table is returned.
		/// </summary>
		public void GetContBase()
		{
			System.Web.UI.WebControls.TableRow tr=new System.Web.UI.WebControls.TableRow();
			System.Web.UI.WebControls.TableCell tc=new System.Web.UI.WebControls.TableCell();
			tc.Text="<div align='center'>文件简介</div>";
			tr.Cells.Add(tc);
			Table1.Rows.Add(tr);

			RecRule rec=new RecRule();
			System.Web.UI.WebControls.Table tab=rec.GetPrintContBaseTable(Session["wzcontno"].ToString());
			rec.Dispose();

			System.Web.UI.WebControls.TableRow tr1=new System.Web.UI.WebControls.TableRow();
			System.Web.UI.WebControls.TableCell tc1=new System.Web.UI.WebControls.TableCell();
			tc1.Controls.Add(tab);
			tr1.Cells.Add(tc1);
			Table1.Rows.Add(tr1);
		}

		/// <summary>
		/// Uses the same two-row pattern as GetContBase, with the bill table from
		/// GetPrintBillTable.
		/// </summary>
		public void GetBillContent()
		{
			System.Web.UI.WebControls.TableRow tr=new System.Web.UI.WebControls.TableRow();
			System.Web.UI.WebControls.TableCell tc=new System.Web.UI.WebControls.TableCell();
			tc.Text="<div align='center'>项目介绍</div>";
			tr.Cells.Add(tc);
			Table1.Rows.Add(tr);

			RecRule rec=new RecRule();
			System.Web.UI.WebControls.Table tab=rec.GetPrintBillTable(Session["wzcontno"].ToString());
			rec.Dispose();

			System.Web.UI.WebControls.TableRow tr1=new System.Web.UI.WebControls.TableRow();
			System.Web.UI.WebControls.TableCell tc1=new System.Web.UI.WebControls.TableCell();
			tc1.Controls.Add(tab);
			tr1.Cells.Add(tc1);
			Table1.Rows.Add(tr1);
		}

		/// <summary>
		/// Uses the same two-row pattern for review remarks; only this heading sets a font size.
		/// </summary>
		public void GetMark()
		{
			System.Web.UI.WebControls.TableRow tr=new System.Web.UI.WebControls.TableRow();
			System.Web.UI.WebControls.TableCell tc=new System.Web.UI.WebControls.TableCell();
			tc.Text="<div align='center'><FONT size='3'>评审意见/起草附言</FONT></div>";
			tr.Cells.Add(tc);
			Table1.Rows.Add(tr);

			RecRule rec=new RecRule();
			System.Web.UI.WebControls.Table tab=rec.GetPrintMarkTable(Session["wzcontno"].ToString());
			rec.Dispose();

			System.Web.UI.WebControls.TableRow tr1=new System.Web.UI.WebControls.TableRow();
			System.Web.UI.WebControls.TableCell tc1=new System.Web.UI.WebControls.TableCell();
			tc1.Controls.Add(tab);
			tr1.Cells.Add(tc1);
			Table1.Rows.Add(tr1);
		}

	}
}
