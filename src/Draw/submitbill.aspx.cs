/*
 * Shows a document's bill fields for editing and sends the document on to the next step of its
 * flow. On first load, BillDataBind fills DataGrid1 with one row per field and puts each stored
 * value into that row's text box. Button1_Click refuses a second send of the same number within
 * the session. HandleClick then saves the edited fields through IsCorrectTypeAndUpdate and picks a
 * route: another member of the same role, a next state with its members, a page for choosing the
 * state, or only a record of the action. All inputs come from session keys set before this page
 * opens, mainly wzcontno, wzactiveflow, wzcurstate, wzrole and the document details.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using DataManager;
using WelteLio.BusinessRule;

namespace WelteLio.Draw
{
	public class SubmitBill : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.TextBox MarkBox;
		protected System.Web.UI.WebControls.DataGrid DataGrid1;
		protected System.Web.UI.WebControls.Button Button1;

		private void Page_Load(object sender, System.EventArgs e)
		{
			if(Session["wzusername"]==null)
			{
				Response.Write("session已过期,请重新<a href='../logon.aspx' target='_top'>登陆</a>！");
				Response.End();
			}
			this.Button1.Attributes["onclick"]="sure()";
			if(!Page.IsPostBack)
				BillDataBind();	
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


		private void BillDataBind()
		{
			RecRule rule=new RecRule();
			ArrayList txtar=new ArrayList();

			DataTable dt=rule.GetSubmitBillTable(Session["wzcontno"].ToString(),txtar);
			rule.Dispose();
			DataGrid1.DataSource=dt;
			DataGrid1.DataBind();
			// Value i goes into the text box of grid row i, so the table needs at least as many
			// rows as values. The text box hidden afterwards belongs to the second row, so at
			// least two rows are needed.
			for(int i=0;i<=txtar.Count-1;i++)
				((TextBox)DataGrid1.Items[i].Cells[1].Controls[1]).Text=txtar[i].ToString().Trim();
			((TextBox)DataGrid1.Items[1].Cells[1].Controls[1]).Visible=false;
		}

		private void Button1_Click(object sender, System.EventArgs e)
		{
			if(Session["wzcontno"]==null)
			{
				Response.Write("session已过期,请重新<a href='../logon.aspx' target='_top'>登陆</a>！");
				Response.End();
			}
			ArrayList temparray=new ArrayList();
			// wzsubmit holds each number sent from this session and is created on first use.
			ArrayList sessionarray=(ArrayList)Session["wzsubmit"];
			if(sessionarray==null)
				sessionarray=new ArrayList();
			// The number is recorded only after HandleClick returns. When HandleClick ends the
			// request with an error or redirects to the vote page, nothing is recorded and the
			// user can try again.
			if(!sessionarray.Contains(Session["wzcontno"].ToString()))
			{
				temparray=HandleClick("1");
				sessionarray.Add(Session["wzcontno"]);
				Session["wzsubmit"]=sessionarray;
			}
			else
			{
				Response.Write("你已经提交了该文件");
				Response.End();
			}

			Response.Write("文件已经成功发送....");
			// Each returned user name is followed by ";", so two users a and b are written as
			// "a;b;".
			for(int j=0;j<temparray.Count;j++)
				Response.Write(temparray[j].ToString()+";");
			Response.End();
			
		}
		/// <summary>
		/// Returns the user names that received the document; the list is empty when only the
		/// action is recorded. The steps run in order: save the fields, decide the route, then
		/// write in one transaction. Every error path disposes both rule objects before
		/// Response.End, because the method stops there and the disposals at its end would not run.
		/// </summary>
		private ArrayList HandleClick(string sign)
		{
			string nextstate="";
			string keystate="";
			string step="";
			bool iscorrent=true;
			bool isnewdept=false;
			string isIntender="";
			string notIntender="";
			ArrayList unameto=new ArrayList();
			ArrayList rnameto=new ArrayList();

			IsCorrectTypeAndUpdate(Session["wzcontno"].ToString());

			FlowRule Flow_Rule=new FlowRule();
			RecRule Rec_Rule=new RecRule();
			//部长判断此类型文件是否结束



			switch(Flow_Rule.GetLeaderTypeTag(Session["wzrole"].ToString().Trim(),Session["wzactiveflow"].ToString()))
			{
				// Leader tag "2" with sign "1", or "3" with sign "0", lets the document move on
				// only if IsEndState is true; otherwise iscorrent becomes false.
				case "2":
					if(sign=="1")
						if(!Rec_Rule.IsEndState(Session["wzactiveflow"].ToString(),Session["wzcontno"].ToString(),Session["wzrole"].ToString()))
							iscorrent=false;
					break;
				case "3":
					if(sign=="0")
						if(!Rec_Rule.IsEndState(Session["wzactiveflow"].ToString(),Session["wzcontno"].ToString(),Session["wzrole"].ToString()))
							iscorrent=false;
					break;
			}




			// For a role of type "1", the next person of the same role is found by sort order: a
			// sort id of "2" asks GetNextStuff for position 3. If someone is found, that person
			// becomes the only recipient, listed under the current role, and the normal state
			// routing is skipped.
			if(Flow_Rule.GetRoleTypeTag(Session["wzrole"].ToString(),Session["wzactiveflow"].ToString())=="1")
			{
				string tempsortid=Flow_Rule.GetSortid(Session["wzrole"].ToString().Trim(),Session["wzusername"].ToString(),Session["wzactiveflow"].ToString());
				string tempstuff="";
				int NextSortid=Convert.ToInt32(tempsortid)+1;
				if(Flow_Rule.GetNextStuff(Session["wzrole"].ToString().Trim(),Session["wzactiveflow"].ToString(),NextSortid,ref tempstuff))
				{
					unameto.Add(tempstuff);
					rnameto.Add(Session["wzrole"].ToString());
					iscorrent=false;
					isnewdept=true;
				}
			}



			if(iscorrent)
			{
				if(sign=="1")
				{
					// The intend value decides how the next state is found. "1" takes the fixed
					// yes-state, "2" asks GetStateFromSQL, and "3" redirects to a page for picking
					// the state, carrying the result and the remark in the session.
					isIntender=Flow_Rule.GetYesIntend(Session["wzactiveflow"].ToString(),Session["wzcurstate"].ToString());
					if(isIntender=="1")
						nextstate=Flow_Rule.FindYNextState(Session["wzcurstate"].ToString(),Session["wzactiveflow"].ToString());
					else if(isIntender=="2")
						nextstate=Flow_Rule.GetStateFromSQL(Session["wzactiveflow"].ToString(),Session["wzcurstate"].ToString(),sign,Session["wzcontno"].ToString(),out keystate);
					else if(isIntender=="3")
					{
						Session["wzresult"]="1";
						Session["wzremark"]=MarkBox.Text;
						Session["wzpage"]=Session["wzpage"].ToString()+"SelectNextState;";
						Flow_Rule.Dispose();
						Rec_Rule.Dispose();
						Response.Redirect("../vote/SelectNextState.aspx",true);
					}
				}
				else if(sign=="0")
				{
					notIntender=Flow_Rule.GetNoIntend(Session["wzactiveflow"].ToString(),Session["wzcurstate"].ToString());
					if(notIntender=="1")
						nextstate=Flow_Rule.FindNNextState(Session["wzcurstate"].ToString(),Session["wzactiveflow"].ToString());
					else if(notIntender=="2")
						nextstate=Flow_Rule.GetStateFromSQL(Session["wzactiveflow"].ToString(),Session["wzcurstate"].ToString(),sign,Session["wzcontno"].ToString(),out keystate);
					else if(notIntender=="3")
					{
						Session["wzresult"]="0";
						Session["wzremark"]=MarkBox.Text;
						Session["wzpage"]=Session["wzpage"].ToString()+"SelectNextState;";
						Flow_Rule.Dispose();
						Rec_Rule.Dispose();
						Response.Redirect("../vote/SelectNextState.aspx",true);
					}
				}
				// An empty next state, or an empty member list below, ends the request before any
				// write.
				if(nextstate=="")
				{
					Flow_Rule.Dispose();
					Rec_Rule.Dispose();
					Response.Write("没找到下一状态");
					Response.End();
				}
				// FindRole gives the step for the next state, and FindMemberList adds its members
				// to both lists, given the document's department, type and drafter.
				step=Flow_Rule.FindRole(nextstate,Session["wzactiveflow"].ToString());
				Flow_Rule.FindMemberList(nextstate,step,Session["wzactiveflow"].ToString(),Session["wzcontdepartment"].ToString(),Session["wzconttype"].ToString().Trim(),Session["wzcontdrafter"].ToString(),ref unameto,ref rnameto);
				if(unameto.Count==0)
				{
					Flow_Rule.Dispose();
					Rec_Rule.Dispose();
					Response.Write("下一状态没有成员");
					Response.End();
				}
				//更新数据库
				Rec_Rule.BeginTrans();
				try
				{
					//更新状态表
					Rec_Rule.UpdateWorkRec("1",Session["wzcontno"].ToString(),Session["wzusername"].ToString(),Session["wzoperator"].ToString());

					//登陆状态表
					Rec_Rule.LoginWorkRec(Session["wzcontno"].ToString(),Session["wzcontname"].ToString(),Session["wzconttype"].ToString(),Session["wzcontdepartment"].ToString(),Session["wzactiveflow"].ToString(),unameto,rnameto,nextstate,Session["wzcontdrafter"].ToString());

					//登陆附言
					Rec_Rule.LoginMark(Session["wzcontno"].ToString(),Session["wzcurstate"].ToString(),MarkBox.Text,Session["wzoperator"].ToString());

					// Only this branch moves the document itself to nextstate, inside the same
					// transaction as the work records and the remark.
					Rec_Rule.UpdateContBase(nextstate,Session["wzcontno"].ToString());


					Rec_Rule.CommitTrans();
				}
				catch
				{
					Rec_Rule.RollbackTrans();
					Flow_Rule.Dispose();
					Rec_Rule.Dispose();
					Response.Write("更新失败");
					Response.End();
				}
			}
			else if(isnewdept)
			{
				// In the same-role handoff, work records for the found user are added with an
				// empty nextstate, and the document's state is left unchanged.
				Rec_Rule.BeginTrans();
				try
				{
					//更新状态表
					Rec_Rule.UpdateWorkRec(sign,Session["wzcontno"].ToString(),Session["wzusername"].ToString(),Session["wzoperator"].ToString());

					//登陆状态表
					Rec_Rule.LoginWorkRec(Session["wzcontno"].ToString(),Session["wzcontname"].ToString(),Session["wzconttype"].ToString(),Session["wzcontdepartment"].ToString(),Session["wzactiveflow"].ToString(),unameto,rnameto,nextstate,Session["wzcontdrafter"].ToString());

					//登陆附言
					Rec_Rule.LoginMark(Session["wzcontno"].ToString(),Session["wzcurstate"].ToString(),MarkBox.Text,Session["wzoperator"].ToString());

					Rec_Rule.CommitTrans();
				}
				catch
				{
					Rec_Rule.RollbackTrans();
					Flow_Rule.Dispose();
					Rec_Rule.Dispose();
					Response.Write("更新失败");
					Response.End();
				}			
			}
			else
			{
				// With no next step, only the current work record and the remark are written, and
				// no recipients are returned.
				Rec_Rule.BeginTrans();
				try
				{
					//更新状态表
					Rec_Rule.UpdateWorkRec(sign,Session["wzcontno"].ToString(),Session["wzusername"].ToString(),Session["wzoperator"].ToString());

					//登陆附言
					Rec_Rule.LoginMark(Session["wzcontno"].ToString(),Session["wzcurstate"].ToString(),MarkBox.Text,Session["wzoperator"].ToString());
					Rec_Rule.CommitTrans();
				}
				catch
				{
					Rec_Rule.RollbackTrans();
					Flow_Rule.Dispose();
					Rec_Rule.Dispose();
					Response.Write("更新失败");
					Response.End();
				}



			}
			Rec_Rule.Dispose();
			Flow_Rule.Dispose();
			return unameto;
		}
		/// <summary>
		/// Saves the edited bill fields into the document's row after checking them. The field list
		/// is read from the table "D" plus the bill name, and field i is paired with grid row i.
		/// Fields from index 4 on must be non-empty and match their declared type. Both returns
		/// give true; a failed check ends the request instead.
		/// </summary>
		private bool IsCorrectTypeAndUpdate(string contno)
		{

			string sql;
			RecRule Rec_Rule=new RecRule();
			string billname=Rec_Rule.GetBillName(contno);
			Rec_Rule.Dispose();
			string detailname="D"+billname;
			string sql1="select * from "+detailname;
			string tablename="T"+billname;
			bool isneedsql=false;

			DBCommon dbc=new DBCommon(new MyDB().GetConnectionString());

			dbc.Open();
	

			ArrayList txtar=new ArrayList();
			ArrayList fiedar=new ArrayList();
			ArrayList fentar=new ArrayList();
			ArrayList typear=new ArrayList();

			SqlDataReader dr=dbc.GetSqlDataReader(sql1,null,null);
			while(dr.Read())
			{
				fiedar.Add(dr["FieldNameC"]);
				fentar.Add(dr["FieldNameE"]);
				typear.Add(dr["FieldType"]);
			}
			dr.Close();

			// Every field's text is copied, but the checks and the update below start at index 4,
			// so rows 0 to 3 are neither checked nor saved.
			for(int i=0;i<=fiedar.Count-1;i++)
				txtar.Add(((TextBox)DataGrid1.Items[i].Cells[1].Controls[1]).Text);

			//判断是否为空
			for(int j=4;j<=fiedar.Count-1;j++)
				if(((TextBox)DataGrid1.Items[j].Cells[1].Controls[1]).Text=="")
				{
					dbc.Close();
					Response.Write(fiedar[j].ToString()+"项的内容不能为空");
					Response.End();
				}

			//类型转换
			for(int i=4;i<=fiedar.Count-1;i++)
			{
				// Only "int", "float" and "datetime" are checked; other types pass as text. A date
				// is replaced by a DateTime and later stored through its string form.
				switch(typear[i].ToString().Trim())
				{
					case	"int":


						try
						{
							Convert.ToInt32(txtar[i].ToString().Trim());
						}
						catch
						{
							dbc.Close();
							Response.Write(fiedar[i].ToString().Trim()+"的类型不正确");
							Response.End();
						}

						break;
					case	"float":
						try
						{
							Convert.ToSingle(txtar[i].ToString().Trim());
						}
						catch
						{
							dbc.Close();
							Response.Write(fiedar[i].ToString().Trim()+"的类型不正确");
							Response.End();
						}
						break;
					case	"datetime":
						try
						{
							txtar[i]=Convert.ToDateTime(txtar[i].ToString().Trim());
						}
						catch
						{
							dbc.Close();
							Response.Write(fiedar[i].ToString().Trim()+"的类型不正确");
							Response.End();
						}
						break;
				}

			}
			ArrayList parnames=new ArrayList();
			ArrayList parvalues=new ArrayList();
			// The update gets one parameter per field. For example, fields 4 and 5 with English
			// names A and B give "update T… set A=@p4, B=@p5 where contno=@contno".
			StringBuilder sb=new StringBuilder("update "+tablename+" set ");
			for(int i=4;i<=fiedar.Count-1;i++)
			{
				isneedsql=true;
				if(i==4)
					sb.Append(fentar[i].ToString().Trim()+"=@p"+i.ToString());
				else
					sb.Append(", "+fentar[i].ToString().Trim()+"=@p"+i.ToString());
				parnames.Add("@p"+i.ToString());
				parvalues.Add(txtar[i].ToString().Trim());
			}
			//修改
			if(!isneedsql)
			{
				// With four or fewer fields there is nothing to set, so no update is run.
				dbc.Close();
				return true;
			}
			sql=sb.ToString()+" where contno=@contno";
			parnames.Add("@contno");
			parvalues.Add(contno);

			dbc.ExeSql(sql,(string[])parnames.ToArray(typeof(string)),parvalues.ToArray());
			dbc.Close();
			return true;
		}
	}
}
