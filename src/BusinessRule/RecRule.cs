/*
 * Gives data access for a document review workflow. The constructor opens one DBCommon connection
 * and keeps it in the public field db. Every method runs its parameterised commands through that
 * connection, so callers can group writes with BeginTrans, CommitTrans or RollbackTrans, and must
 * call Dispose to close it. tcontbase holds each document's base row with the main and attachment
 * bytes. tworkrec holds per-conductor sign rows, where an empty or NULL viewres means not yet
 * signed. viewrmk holds remarks by round. Per-document form data lives in a table named "T" plus
 * billdtname, with its field list in "D" plus billdtname.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections; 
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using DataManager;

namespace WelteLio.BusinessRule
{
	/// <summary>
	/// 记录规则用户接口
	/// </summary>
	public class RecRule
	{
		#region 起草业务

		//pms数据库连接
		public DBCommon db;
		/// <summary>
		/// Opens the connection as soon as the object is made, so each instance holds an open
		/// connection until Dispose is called.
		/// </summary>
		public RecRule()
		{
			MyDB mydb=new MyDB();
			db = new DBCommon(mydb.GetConnectionString());
			db.Open();
		}

		/// <summary>
		/// 事物处理
		/// </summary>
		public void BeginTrans(){db.BeginTrans();}

		/// <summary>
		/// 事物处理
		/// </summary>
		public void CommitTrans(){db.CommitTrans();}

		/// <summary>
		/// 事物回滚
		/// </summary>
		public void RollbackTrans(){db.RollbackTrans();}

		/// <summary>
		/// 释放对象
		/// </summary>
		public void Dispose(){db.Close();}

		/// <summary>
		/// 获取附件流
		/// </summary>
		/// <param name="contno"></param>
		/// <param name="b"></param>
		public void GetAppOutputBytes(string contno,out byte[] b)
		{
			// contno is selected only so that appfile1 sits at ordinal 1 for GetBytes. A null
			// contno is sent as an empty string, as in every query of this class.
			string sql="select contno,appfile1 from tcontbase where contno=@contno";
			SqlDataReader sr=db.GetSqlDataReader(sql,new string[]{"@contno"},new object[]{contno??""});
			sr.Read();
			// Passing a null buffer to GetBytes returns the total length of the field, which sizes
			// the array before the second call copies the bytes. If no row matched, Read returned
			// false and this call throws, after the reader is closed.
			try
			{
				b=new byte[sr.GetBytes(1,0,null,0,int.MaxValue)];
				sr.GetBytes(1,0,b,0,b.Length);
			}
			finally
			{
				sr.Close();
			}
		}

		/// <summary>
		/// 获取正本流
		/// </summary>
		/// <param name="contno"></param>
		/// <param name="b"></param>
		public void GetContOutputBytes(string contno,out byte[] b)
		{
			// diskaddress holds the main document bytes written by SaveToContBase and
			// UpdateBytesToContBase, not a path.
			string sql="select contno,diskaddress from tcontbase where contno=@contno";
			SqlDataReader sr=db.GetSqlDataReader(sql,new string[]{"@contno"},new object[]{contno??""});
			sr.Read();
			// Same two-step read as the attachment: the first call gets the length, the second
			// fills the buffer. A missing row or a NULL field throws here instead of returning an
			// empty array, after the reader is closed.
			try
			{
				b=new byte[sr.GetBytes(1,0,null,0,int.MaxValue)];
				sr.GetBytes(1,0,b,0,b.Length);
			}
			finally
			{
				sr.Close();
			}
		}
		
		/// <summary>
		/// 获取所有附言
		/// </summary>
		/// <param name="contno"></param>
		/// <returns></returns>
		public string GetAllMarkLabelText(string contno)
		{

			// Builds one HTML string with all remarks of the document. Values are HTML-encoded,
			// and only the literal br and hr tags are raw markup.
			StringBuilder remarkstr=new StringBuilder(); 
			// Carries the submit time of the previous row. It starts empty, so a non-draft first
			// row shows an empty receive time.
			string sblogintime="";
			// Only turnno is sorted, so rounds appear in ascending order.
			string sql="select * from viewrmk where contno=@contno order by turnno";
			SqlDataReader sr=db.GetSqlDataReader(sql,new string[]{"@contno"},new object[]{contno??""});
			while(sr.Read())
			{
				// Draft entries show their own login time, while review entries show the previous
				// entry's submit time as their receive time, so the rows are read round by round.
				if(sr["viewstate"].ToString()=="起草")
				{
					// Example: a draft row submitted at time T1 followed by a review row makes the
					// review heading show T1 as its receive time.
					remarkstr.Append("【"+ HttpUtility.HtmlEncode(sr["viewstate"].ToString()) + "附言———");
					remarkstr.Append(HttpUtility.HtmlEncode(sr["author"].ToString()) + ";");
					remarkstr.Append("轮次：" + HttpUtility.HtmlEncode(sr["turnno"].ToString()) + ";");
					remarkstr.Append("起草时间：" + HttpUtility.HtmlEncode(sr["logintime"].ToString()) + ";");
					remarkstr.Append("提交时间：" + HttpUtility.HtmlEncode(sr["submittime"].ToString()) + "】<br>");
					remarkstr.Append(HttpUtility.HtmlEncode(sr["remark"].ToString()) + "<br><hr><br>");
					sblogintime=sr["submittime"].ToString();
				}
				else
				{
					remarkstr.Append("【"+ HttpUtility.HtmlEncode(sr["viewstate"].ToString()) + "———");
					remarkstr.Append(HttpUtility.HtmlEncode(sr["author"].ToString()) + ";");
					remarkstr.Append("轮次：" + HttpUtility.HtmlEncode(sr["turnno"].ToString()) + ";");
					remarkstr.Append("接收时间：" + HttpUtility.HtmlEncode(sblogintime) + ";");
					remarkstr.Append("提交时间：" + HttpUtility.HtmlEncode(sr["submittime"].ToString()) + "】<br>");
					remarkstr.Append(HttpUtility.HtmlEncode(sr["remark"].ToString()) + "<br><hr><br>");
					sblogintime=sr["submittime"].ToString();
				}
			}
			sr.Close();
			return remarkstr.ToString();
		}

		/// <summary>
		/// 获取标识码
		/// </summary>
		/// <param name="hthstr"></param>
		/// <returns></returns>
		public string GetBillName(string hthstr)
		{
			// Returns an empty string when no base row exists for the number. Callers prefix the
			// result with T or D to name the form tables.
			string sql="select contno,billdtname from tcontbase where contno=@contno";
			string s="";
			SqlDataReader sr=db.GetSqlDataReader(sql,new string[]{"@contno"},new object[]{hthstr??""});
			if(sr.Read())
			{
				s=sr.GetString(1);
			}
			sr.Close();
			return s;
		}

		/// <summary>
		/// 处理签署
		/// </summary>
		/// <param name="contno"></param>
		public void HandleViewRes(string contno)
		{
			// Marks every still-unsigned row of the document with -1. Rows that already carry a
			// result keep it, and ViewresIsUse and IsEndState no longer count the marked rows as
			// pending.
			string sql="update tworkrec set viewres=-1 where contno=@contno and (viewres='' or viewres is null)";
			db.ExeSql(sql,new string[]{"@contno"},new object[]{contno??""});
		}

		/// <summary>
		/// 是否有附件
		/// </summary>
		/// <param name="contno"></param>
		/// <returns></returns>
		public bool HaveAppFile(string contno)
		{
			// f starts true and is cleared only for a found row whose attachment is NULL or
			// zero-length, so a number with no base row reports true.
			bool f=true;
			string sql="select contno,appfile1 from tcontbase where contno=@contno";
			SqlDataReader sr=db.GetSqlDataReader(sql,new string[]{"@contno"},new object[]{contno??""});
			if(sr.Read())
			{
				if(sr.IsDBNull(1))
				{
					f=false;
				}
				else
				{
					// Only the length is needed: the null-buffer call returns the field size
					// without copying any bytes.
					byte[] b=new byte[sr.GetBytes(1,0,null,0,int.MaxValue)];
					if(b.Length==0)
					{
						f=false;
					}
				}
			}
			sr.Close();
			return f;
		}

		/// <summary>
		/// 获取上一个附言
		/// </summary>
		/// <param name="contno">评审号</param>
		/// <returns></returns>
		public string GetLastRemarkLabelText(string contno)
		{
			StringBuilder remarkstr=new StringBuilder(); 
			string sblogintime="";
			//获取最后一个轮次的业务记录
			string sql="select * from viewrmk where contno=@contno and turnno=(select max(turnno) from viewrmk where contno=@contno)";
			SqlDataReader sr=db.GetSqlDataReader(sql,new string[]{"@contno"},new object[]{contno??""});
			while(sr.Read())
			{
				// Same heading format as GetAllMarkLabelText, without the round number.
				if(sr["viewstate"].ToString()=="起草")
				{
					remarkstr.Append("【"+ HttpUtility.HtmlEncode(sr["viewstate"].ToString()) + "附言———");
					remarkstr.Append(HttpUtility.HtmlEncode(sr["author"].ToString()) + ";");
					remarkstr.Append("起草时间：" + HttpUtility.HtmlEncode(sr["logintime"].ToString()) + ";");
					remarkstr.Append("提交时间：" + HttpUtility.HtmlEncode(sr["submittime"].ToString()) + "】<br>");
					remarkstr.Append(HttpUtility.HtmlEncode(sr["remark"].ToString()) + "<br><hr><br>");
					sblogintime=sr["submittime"].ToString();
				}
				else
				{
					remarkstr.Append("【"+ HttpUtility.HtmlEncode(sr["viewstate"].ToString()) + "———");
					remarkstr.Append(HttpUtility.HtmlEncode(sr["author"].ToString()) + ";");
					remarkstr.Append("接收时间：" + HttpUtility.HtmlEncode(sblogintime) + ";");
					remarkstr.Append("提交时间：" + HttpUtility.HtmlEncode(sr["submittime"].ToString()) + "】<br>");
					remarkstr.Append(HttpUtility.HtmlEncode(sr["remark"].ToString()) + "<br><hr><br>");
					sblogintime=sr["submittime"].ToString();
				}
			}
			sr.Close();
			return remarkstr.ToString();
		}

		/// <summary>
		/// 获取标识码单体构成（查看表单）
		/// </summary>
		/// <param name="contno"></param>
		/// <param name="dt"></param>
		public void GetBrowseBillTable(string contno,DataTable dt)
		{

			// A second RecRule with its own connection reads the bill name and is disposed before
			// this object's readers are opened.
			RecRule rr=new RecRule();
			string billname=rr.GetBillName(contno);
			rr.Dispose();
			// With billdtname "ABC", values come from table TABC and the field list from DABC.
			string billst="T"+billname;
			string billsc="D"+billname;
			//查询字段名表
			string sqld="select FieldNameE,FieldNameC from "+ billsc;
			string sql="select * from "+ billst +" where contno=@contno";
			//字段中文名数组
			ArrayList fal=new ArrayList();
			//字段值数组
			ArrayList fla=new ArrayList();
			//字段英文名数组
			ArrayList ealys=new ArrayList();
			// Each D row adds its label to fal and its column name to ealys at the same index,
			// which the later loops rely on.
			SqlDataReader sr=db.GetSqlDataReader(sqld,null,null);
			while(sr.Read())
			{
				fal.Add(sr.GetValue(1));
				ealys.Add(sr.GetValue(0));
			}
			sr.Close();
			//查询标识码表
			sr=db.GetSqlDataReader(sql,new string[]{"@contno"},new object[]{contno??""});
			// Only the first matching T row is read.
			sr.Read();
			for(int i=0;i<=fal.Count-1;i++)
			{
				// The NULL test uses column ordinal i, while the value is fetched by the name in
				// ealys[i]. This presumes that the i-th D row names the i-th column of the T
				// table.
				if(!sr.IsDBNull(i))
				{	
					fla.Add(sr[ealys[i].ToString().Trim()]);
				}
				else
				{
					fla.Add("");
				}
			}
			sr.Close();
			//构造表格数据
			DataColumn dyt=new DataColumn("name",Type.GetType("System.String"));
			dt.Columns.Add(dyt);
			DataColumn drt=new DataColumn("content",Type.GetType("System.String"));
			dt.Columns.Add(drt);
			// One output row per field, in D table order, pairing the label with its value or an
			// empty string.
			for(int i=0;i<=fal.Count-1;i++)
			{
				DataRow row=dt.NewRow();
				row["name"]=fal[i].ToString();
				row["content"]=fla[i].ToString();
				dt.Rows.Add(row);
			}
		}

		/// <summary>
		/// ViewRes是否被使用
		/// 轮到该用户，则需要展现签署菜单
		/// 判断用户轮次，没有用户则加入
		/// 轮到该用户，并且没有Viewres为空才展现签署菜单
		/// </summary>
		/// <param name="contno"></param>
		/// <param name="rolename"></param>
		/// <param name="conductor"></param>
		/// <returns></returns>
		public bool ViewresIsUse(string contno,string rolename,string conductor)
		{
			bool s=false;
			// Returns true when this conductor, under this role, still has an unsigned row for the
			// document.
			string sql="select viewres from tworkrec where contno=@contno and rolename=@rolename and conductor=@conductor and (viewres is null or viewres='')";
			SqlDataReader sr=db.GetSqlDataReader(sql,new string[]{"@contno","@rolename","@conductor"},new object[]{contno??"",rolename??"",conductor??""});
			if(sr.Read())
			{
				s=true;
			}
			sr.Close();
			return s;
		}

		/// <summary>
		/// 判断状态是否为最后一个状态
		/// </summary>
		/// <param name="flowname"></param>
		/// <param name="contno"></param>
		/// <param name="rolename"></param>
		/// <returns></returns>
		public bool IsEndState(string flowname,string contno,string rolename)
		{
			bool f=true;
			DataManager.EntityData ds=new EntityData();
			// Counts the unsigned rows of this flow, document and role.
			string sql="select * from tworkrec where flowname=@flowname and contno=@contno and rolename=@rolename and (viewres='' or viewres is null)";
			//取值表达
			db.FillEntity(sql,new string[]{"@flowname","@contno","@rolename"},new object[]{flowname??"",contno??"",rolename??""},ds,"wzdt");
			// Example: two pending rows return false. One or zero pending rows return true,
			// meaning the caller's own row is the last one left.
			if(ds.Tables["wzdt"].Rows.Count>1)
			{
				f=false;
			}
			ds.Dispose();
			return f;
		}

		/// <summary>
		/// 登陆起草履历表
		/// </summary>
		/// <param name="contno"></param>
		/// <param name="contname"></param>
		/// <param name="conttype"></param>
		/// <param name="contdepartment"></param>
		/// <param name="conductor"></param>
		/// <param name="rolename"></param>
		/// <param name="flowname"></param>
		/// <param name="statename"></param>
		/// <param name="drawer"></param>
		public void LoginDrawWorkRec(string contno,string contname,string conttype,string contdepartment,string conductor,string rolename,string statename,string flowname,string drawer)
		{
			// Writes one draft record with viewres empty, so it counts as pending for
			// ViewresIsUse. Both times are set to the current server time as culture-formatted
			// text.
			string sql="insert into tworkrec(contno,contname,conttype,ssbm,logintime,submittime,conductor,viewres,rolename,statename,flowname,drawername)values(@contno,@contname,@conttype,@ssbm,@logintime,@submittime,@conductor,'',@rolename,@statename,@flowname,@drawername)";
			string[] s=new string[]{"@contno","@contname","@conttype","@ssbm","@logintime","@submittime","@conductor","@rolename","@statename","@flowname","@drawername"};
			object[] v=new object[]{contno??"",contname??"",conttype??"",contdepartment??"",System.DateTime.Now.ToString(),System.DateTime.Now.ToString(),conductor??"",rolename??"",statename??"",flowname??"",drawer??""};
			db.ExeSql(sql,s,v);
		}

		/// <summary>
		/// 登陆附言表
		/// </summary>
		/// <param name="contno"></param>
		/// <param name="statename"></param>
		/// <param name="remark"></param>
		/// <param name="executor"></param>
		public void LoginMark(string contno,string statename,string remark,string executor)
		{
			int i;
			// The descending sort puts the latest round first.
			string sql="select * from viewrmk where contno=@contno order by turnno desc";
			SqlDataReader sd=db.GetSqlDataReader(sql,new string[]{"@contno"},new object[]{contno??""});
			if(sd.Read())
			{
				// i takes ordinal 6 of the first row in that order.
				i=sd.GetInt32(6);
			}
			else
			{
				i=0;
			}
			// A draft opens a new round, while other states join the current one. Example: with a
			// latest round of 2, a draft is stored as round 3 and a review as round 2. With no
			// rows, a draft gets 1 and a review 0.
			if(statename=="起草")
			{
				i++;
			}
			// The reader must be closed before ExeSql runs on the same connection, since a
			// connection without multiple active result sets allows only one open reader.
			sd.Close();
			sql="insert into viewrmk(contno,viewstate,remark,author,turnno,logintime,submittime)values(@contno,@viewstate,@remark,@author,@turnno,@logintime,@submittime)";
			string[] s=new string[]{"@contno","@viewstate","@remark","@author","@turnno","@logintime","@submittime"};
			object[] v=new object[]{contno??"",statename??"",remark??"",executor??"",i.ToString(),System.DateTime.Now.ToString(),System.DateTime.Now.ToString()};
			db.ExeSql(sql,s,v);
		}

		/// <summary>
		/// 登陆履历表
		/// </summary>
		/// <param name="contno"></param>
		/// <param name="contname"></param>
		/// <param name="conttype"></param>
		/// <param name="contdepartment"></param>
		/// <param name="flowname"></param>
		/// <param name="affectal"></param>
		/// <param name="roleal"></param>
		/// <param name="state"></param>
		/// <param name="drawer"></param>
		public void LoginWorkRec(string contno,string contname,string conttype,string contdepartment,string flowname,System.Collections.ArrayList affectal,System.Collections.ArrayList roleal,string state,string drawer)
		{
			string sql="";
			// Inserts one row per entry of affectal, taking the role from roleal at the same
			// index, so roleal needs at least as many items. viewres and the times are not
			// supplied here; UpdateWorkRec fills them when the conductor signs.
			for(int i=0;i<=affectal.Count-1;i++)
			{
				sql="insert into tworkrec(contno,contname,conttype,Ssbm,FlowName,Conductor,RoleName,StateName,DrawerName)values(@contno,@contname,@conttype,@ssbm,@flowname,@conductor,@rolename,@statename,@drawername)";
				string[] s=new string[]{"@contno","@contname","@conttype","@ssbm","@flowname","@conductor","@rolename","@statename","@drawername"};
				object[] v=new object[]{contno??"",contname??"",conttype??"",contdepartment??"",flowname??"",affectal[i].ToString(),roleal[i].ToString(),state??"",drawer??""};
				db.ExeSql(sql,s,v);
			}
		}

		/// <summary>
		/// 更新文件状态
		/// </summary>
		/// <param name="state"></param>
		/// <param name="contno"></param>
		public void UpdateContBase(string state,string contno)
		{
			// Sets curstate on the document's base row. A number that matches no row changes
			// nothing.
			string sql="update tcontbase set curstate=@curstate where contno=@contno";
			db.ExeSql(sql,new string[]{"@curstate","@contno"},new object[]{state??"",contno??""});
		}

		/// <summary>
		/// 更新履历状态
		/// </summary>
		/// <param name="sign"></param>
		/// <param name="contno"></param>
		/// <param name="conductor"></param>
		/// <param name="executor"></param>
		public void UpdateWorkRec(string sign,string contno,string conductor,string executor)
		{
			// Only this conductor's still-unsigned rows of the document are signed; earlier rounds
			// keep their own results and times.
			string sql="update tworkrec set viewres=@viewres, logintime=@logintime,submittime=@submittime,operator=@operator where contno=@contno and conductor=@conductor and (viewres='' or viewres is null)";
			string[] s=new string[]{"@viewres","@logintime","@submittime","@operator","@contno","@conductor"};
			// logintime and submittime both receive the same current time text.
			object[] v=new object[]{sign??"",System.DateTime.Now.ToString(),System.DateTime.Now.ToString(),executor??"",contno??"",conductor??""};
			db.ExeSql(sql,s,v);
		}
		#endregion
		
		#region 业务相关
		
		/// <summary>
		/// 获取正本表格格式
		/// </summary>
		/// <param name="contno"></param>
		/// <returns></returns>
		public Table GetPrintContBaseTable(string contno)
		{
			// Returns an empty Table when the document is not found; styling and rows are added
			// only for a found row.
			Table Otb=new Table();
			string sql="select contno,contname,conttype,department,draftby,curstate from tcontbase where contno=@contno";
			SqlDataReader sr=db.GetSqlDataReader(sql,new string[]{"@contno"},new object[]{contno??""});
			if(sr.Read())
			{
				Otb.BorderColor=System.Drawing.Color.Black;
				Otb.BorderWidth=1;
				Otb.Width=500;
				Otb.GridLines=GridLines.Both;

				TableRow row0=new TableRow();
				TableCell cells00=new TableCell();
				cells00.Text="<FONT size='2'>评审号：</font>";
				cells00.Width=250;
				cells00.Wrap=true;
				row0.Cells.Add(cells00);

				TableCell cells01=new TableCell();
				// Labels are literal markup, while each database value is HTML-encoded before
				// being placed in a cell.
				cells01.Text="<FONT size='2'>"+ HttpUtility.HtmlEncode(sr["contno"].ToString()) +"</font>";
				row0.Cells.Add(cells01);

				Otb.Rows.Add(row0);

				TableRow row1=new TableRow();
				TableCell cells10=new TableCell();
				cells10.Text="<FONT size='2'>部门：</font>";
				row1.Cells.Add(cells10);

				TableCell cells11=new TableCell();
				cells11.Text="<FONT size='2'>"+ HttpUtility.HtmlEncode(sr["department"].ToString()) +"</font>";
				row1.Cells.Add(cells11);

				Otb.Rows.Add(row1);

				TableRow row2=new TableRow();
				TableCell cells20=new TableCell();
				cells20.Text="<FONT size='2'>文件名称：</font>";
				row2.Cells.Add(cells20);

				TableCell cells21=new TableCell();
				cells21.Text="<FONT size='2'>"+ HttpUtility.HtmlEncode(sr["contname"].ToString()) +"</font>";
				row2.Cells.Add(cells21);

				Otb.Rows.Add(row2);

				TableRow row3=new TableRow();
				TableCell cells30=new TableCell();
				cells30.Text="<FONT size='2'>起草人：</font>";
				row3.Cells.Add(cells30);

				TableCell cells31=new TableCell();
				cells31.Text="<FONT size='2'>"+ HttpUtility.HtmlEncode(sr["draftby"].ToString()) +"</font>";
				row3.Cells.Add(cells31);

				Otb.Rows.Add(row3);

				TableRow row4=new TableRow();
				TableCell cells40=new TableCell();
				cells40.Text="<FONT size='2'>文件类型：</font>";
				row4.Cells.Add(cells40);

				TableCell cells41=new TableCell();
				cells41.Text="<FONT size='2'>"+ HttpUtility.HtmlEncode(sr["conttype"].ToString()) +"</font>";
				row4.Cells.Add(cells41);

				Otb.Rows.Add(row4);
			}
			sr.Close();
			
			return Otb;
		}

		/// <summary>
		/// 获取标识码表格格式
		/// </summary>
		/// <param name="contno"></param>
		/// <returns></returns>
		public Table GetPrintBillTable(string contno)
		{
			// Bill name lookup and field reading follow the same steps as GetBrowseBillTable.
			RecRule rr=new RecRule();
			string billname=rr.GetBillName(contno);
			rr.Dispose();

			string billst="T"+billname;
			string billsc="D"+billname;

			//查询字段名表
			string sqld="select FieldNameE,FieldNameC from "+ billsc;

			string sql="select * from "+ billst +" where contno=@contno";

			//字段中文名数组
			ArrayList fal=new ArrayList();
			//字段值数组
			ArrayList fla=new ArrayList();
			//字段英文名数组
			ArrayList ealys=new ArrayList();

			SqlDataReader sr=db.GetSqlDataReader(sqld,null,null);
			while(sr.Read())
			{
				fal.Add(sr.GetValue(1));
				ealys.Add(sr.GetValue(0));
			}
			sr.Close();
			
			//查询标识码表
			sr=db.GetSqlDataReader(sql,new string[]{"@contno"},new object[]{contno??""});
			sr.Read();

			for(int i=0;i<=fal.Count-1;i++)
			{
				if(!sr.IsDBNull(i))
				{	
					fla.Add(sr[ealys[i].ToString().Trim()]);
				}
				else
				{
					fla.Add("");
				}
			}
			sr.Close();
			
			Table tb=new Table();
			tb.BorderColor=System.Drawing.Color.Black;
			tb.BorderWidth=1;
			tb.Width=500;
			tb.GridLines=GridLines.Both;

			//构造文件的标识码
			if(fla[1].ToString()!="")
			{
				TableRow row=new TableRow();
				
				TableCell cells01=new TableCell();
				cells01.Text="<FONT size='2'>文件编号：</font>";
				row.Cells.Add(cells01);
				
				TableCell cells02=new TableCell();
				cells02.Text="<FONT size='2'>"+ HttpUtility.HtmlEncode(fla[1].ToString()) +"</font>";
				row.Cells.Add(cells02);
					
				tb.Rows.Add(row);
			}
			//构造表格
			for(int i=2;i<=fal.Count-1;i++)
			{
				TableRow row=new TableRow();
				
				TableCell cells1=new TableCell();
				cells1.Text="<FONT size='2'>"+ HttpUtility.HtmlEncode(fal[i].ToString()) +"</font>";
				row.Cells.Add(cells1);
				
				TableCell cells2=new TableCell();
				cells2.Text="<FONT size='2'>"+ HttpUtility.HtmlEncode(fla[i].ToString()) +"</font>";
				row.Cells.Add(cells2);
					
				tb.Rows.Add(row);
			}

			return tb;
		}

		/// <summary>
		/// 获取附言表格式
		/// </summary>
		/// <param name="contno"></param>
		/// <returns></returns>
		public Table GetPrintMarkTable(string contno)
		{
			string stable="";
			string sblogintime="";

			// Latest round only, as in GetLastRemarkLabelText, but laid out as one table row per
			// remark.
			string sql="select * from viewrmk where contno=@contno and turnno=(select max(turnno) from viewrmk where contno=@contno)";
			SqlDataReader sr=db.GetSqlDataReader(sql,new string[]{"@contno"},new object[]{contno??""});
			
			//构造表格
			Table tb=new Table();
			tb.BorderColor=System.Drawing.Color.Black;
			tb.BorderWidth=1;
			tb.Width=500;
			tb.GridLines=GridLines.Both;

			while(sr.Read())
			{
				if(sr["viewstate"].ToString()=="起草")
				{
					stable="【"+ HttpUtility.HtmlEncode(sr["viewstate"].ToString()) + "附言———"+ HttpUtility.HtmlEncode(sr["author"].ToString())+ ";起草时间："+ HttpUtility.HtmlEncode(sr["logintime"].ToString()) +";提交时间："+ HttpUtility.HtmlEncode(sr["submittime"].ToString()) + "】";
					
					TableRow row=new TableRow();
				
					TableCell cells1=new TableCell();
					cells1.Text="<FONT size='2'>"+ stable +"</FONT>";
					cells1.Width=250;
					// break-all lets long unbroken text wrap inside the 250-wide heading cell.
					cells1.Style.Add("word-break","break-all");
					row.Cells.Add(cells1);

					stable=HttpUtility.HtmlEncode(sr["remark"].ToString());
				
					TableCell cells2=new TableCell();
					cells2.Text="<FONT size='2'>"+ stable +"</FONT>";
					row.Cells.Add(cells2);
					
					tb.Rows.Add(row);
					sblogintime=sr["submittime"].ToString();
				}
				else
				{
					// The receive time is the previous remark's submit time in this round, and
					// stays empty if the round starts with a non-draft row.
					stable="【"+ HttpUtility.HtmlEncode(sr["viewstate"].ToString()) + "———"+ HttpUtility.HtmlEncode(sr["author"].ToString())+ ";接收时间："+ HttpUtility.HtmlEncode(sblogintime) +";提交时间："+ HttpUtility.HtmlEncode(sr["submittime"].ToString()) + "】";
					TableRow row=new TableRow();
				
					TableCell cells1=new TableCell();
					cells1.Text="<FONT size='2'>"+ stable +"</FONT>";
					cells1.Width=250;
					cells1.Style.Add("word-break","break-all");
					row.Cells.Add(cells1);

					stable=HttpUtility.HtmlEncode(sr["remark"].ToString());

					TableCell cells2=new TableCell();
					cells2.Text="<FONT size='2'>"+ stable +"</FONT>";
					row.Cells.Add(cells2);
					
					tb.Rows.Add(row);
					sblogintime=sr["submittime"].ToString();
				}
			}
			sr.Close();
			
			return tb;
		}
		
		/// <summary>
		/// 撤消
		/// </summary>
		/// <param name="contno"></param>
		public void WithDraw(string contno)
		{
			// Flags the document as withdrawn. SaveToContBase stores an empty Aborted value for
			// new documents.
			string sql="update tcontbase set Aborted='1'  where contno=@contno";
			db.ExeSql(sql,new string[]{"@contno"},new object[]{contno??""});
		}
		
		/// <summary>
		/// 获取文件基础信息
		/// </summary>
		/// <param name="contno">伦文编号</param>
		/// <param name="contname">伦文名称</param>
		/// <param name="conttype">类型</param>
		/// <param name="department">部门</param>
		/// <param name="draftby">起草</param>
		/// <returns></returns>
		public bool GetContbaseSessions(string contno,out object contname,out object conttype,out object department,out object draftby)
		{
			string sql="";
			bool b=false;
			// The out values default to empty strings, and the method returns false when the
			// number is not found. Found values are raw column objects and can be DBNull.
			contname="";
			conttype="";
			department="";
			draftby="";
			sql="select contno,contname,conttype,department,draftby from tcontbase where contno=@contno";
			SqlDataReader sr=db.GetSqlDataReader(sql,new string[]{"@contno"},new object[]{contno??""});
			if(sr.Read())
			{
				contname=sr["contname"];
				conttype=sr["conttype"];
				department=sr["department"];
				draftby=sr["draftby"];
				b=true;
			}
			sr.Close();
			return b;
		}

		/// <summary>
		/// 获取审批类型
		/// </summary>
		/// <returns></returns>
		public ArrayList GetContTypeListFromViewSet()
		{
			ArrayList al=new ArrayList();
			string sql="select * from viewset";
			SqlDataReader sr=db.GetSqlDataReader(sql,null,null);
			while(sr.Read())
			{
				// Collects ordinal 1 of every viewset row.
				al.Add(sr.GetString(1));
			}
			sr.Close();
			return al;
		}

		/// <summary>
		/// 设定评审号
		/// </summary>
		/// <param name="contno">本文件评审号</param>
		/// <param name="vcont">有效评审号</param>
		public void SetContNo(string contno,string vcont)
		{
			string sql="update tcontbase set vilidcontno=@vcont where contno=@contno";
			RecRule rr=new RecRule();
			// The bill table name is built with a lowercase t, using the same bill name as the
			// other lookups.
			string billname="t"+rr.GetBillName(contno);
			rr.Dispose();
			// The valid number is written both to the base row and to the document's form table.
			db.ExeSql(sql,new string[]{"@vcont","@contno"},new object[]{vcont??"",contno??""});
			sql="update "+ billname +" set validno=@vcont where contno=@contno";
			db.ExeSql(sql,new string[]{"@vcont","@contno"},new object[]{vcont??"",contno??""});
		}

		/// <summary>
		/// 取标识码页（送审标识）
		/// </summary>
		/// <param name="contno"></param>
		/// <param name="fal"></param>
		/// <returns></returns>
		public DataTable GetSubmitBillTable(string contno,ArrayList fal)
		{
			// Fills the caller's fal with the form values and returns a one-column table of labels
			// in the same order.
			RecRule rr=new RecRule();
			string billname=rr.GetBillName(contno);
			rr.Dispose();
				
			string billst="T"+billname;			//标识码表名
			string billsc="D"+billname;			//字段明表名
			// Unlike the other lookups, this selects all D columns: ordinal 1 gives the column
			// name used to read the value, and ordinal 2 gives the label.
			string sqld="select * from "+ billsc;		//字段名
			string sql="select * from "+ billst +" where contno=@contno";
			DataTable dt=new DataTable();				//标识码表
			//字段英文名命名数组
			ArrayList files=new ArrayList();
			//字段中文名命名数组
			ArrayList fcls=new ArrayList();

			SqlDataReader sr=db.GetSqlDataReader(sqld,null,null);
			while(sr.Read())
			{
				files.Add(sr.GetValue(1));
				fcls.Add(sr.GetValue(2));
			}
			sr.Close();
			
			sr=db.GetSqlDataReader(sql,new string[]{"@contno"},new object[]{contno??""});
			sr.Read();
			
			for(int i=0;i<=files.Count-1;i++)
			{
				if(!sr.IsDBNull(i))
				{	
					// fal is appended to, not cleared, so a non-empty list shifts every index
					// against the returned rows.
					fal.Add((Object)sr[files[i].ToString().Trim()]);//字段目值	
				}
				else
				{
					fal.Add("");
				}
			}
			sr.Close();
							
			//构造表格数据
			dt.Columns.Add(new DataColumn("name"));
			for(int i=0;i<=files.Count-1;i++)
			{
				DataRow row=dt.NewRow();
				row[0]=fcls[i].ToString();
				dt.Rows.Add(row);
			}
			return dt;
		}
		
		/// <summary>
		/// 评审表单输入文件资料到表单主表,设定表单标识码
		/// </summary>
		/// <param name="contno"></param>
		/// <param name="contname"></param>
		/// <param name="conttype"></param>
		/// <param name="billstr"></param>
		public void SaveToBillAndSetBillName(string contno,string contname,string conttype,ref string billstr)
		{
			string sql="";
			string[] s=null;
			object[] v=null;
			// The review type picks a viewset row whose viewtbl becomes the bill name returned
			// through billstr.
			string sqls="select * from viewset where jobtype=@jobtype";
			SqlDataReader sr=db.GetSqlDataReader(sqls,new string[]{"@jobtype"},new object[]{conttype??""});
			if(sr.Read())
			{
				billstr=sr["viewtbl"].ToString();
				// Creates the document's row in its form table, holding only the number, name and
				// type.
				sql="insert into T"+ billstr +"(contno,contname,conttype)values(@contno,@contname,@conttype)";
				s=new string[]{"@contno","@contname","@conttype"};
				v=new object[]{contno??"",contname??"",conttype??""};
			}
			// Closed before ExeSql for the same single-reader reason as in LoginMark. If no
			// viewset row matched, billstr keeps its incoming value and ExeSql is still called
			// with an empty command and null arrays.
			sr.Close();
			db.ExeSql(sql,s,v);
		}

		/// <summary>
		/// 更新正本与附件原件到文件数据库表
		/// </summary>
		/// <param name="mainfs"></param>
		/// <param name="app1fs"></param>
		/// <param name="contno"></param>
		public void UpdateBytesToContBase(System.Web.HttpPostedFile mainfs,System.Web.HttpPostedFile app1fs,string contno)
		{
			int i=3;
			string[] s=new string[i];
			object[] v=new object[i];
			string sql="update tcontbase set diskaddress=@diskaddress,appfile1=@appfile1 where contno=@contno";
			// Both files replace the stored bytes. An empty upload stores a zero-length array,
			// which HaveAppFile reports as no attachment.
			byte[] bmain=new byte[mainfs.InputStream.Length];
			mainfs.InputStream.Read(bmain,0,bmain.Length);
			mainfs.InputStream.Close();

			byte[] bapp1=new byte[app1fs.InputStream.Length];
			app1fs.InputStream.Read(bapp1,0,bapp1.Length);
			app1fs.InputStream.Close();

			// Parameters are matched by name, so their order need not follow the SQL text.
			s[0]="@contno";
			v[0]=contno;
			s[1]="@diskaddress";
			v[1]=bmain;
			s[2]="@appfile1";
			v[2]=bapp1;
			
			db.ExeSql(sql,s,v);
		}

		/// <summary>
		/// 保存基础信息到文件基础表
		/// </summary>
		/// <param name="mainfs"></param>
		/// <param name="app1fs"></param>
		/// <param name="contno"></param>
		/// <param name="contname"></param>
		/// <param name="conttype"></param>
		/// <param name="curstate"></param>
		/// <param name="draftby"></param>
		/// <param name="department"></param>
		/// <param name="flowname"></param>
		/// <param name="billname"></param>
		/// <param name="sourcefilepath"></param>
		/// <param name="hastmplate"></param>
		public void SaveToContBase(System.Web.HttpPostedFile mainfs,System.Web.HttpPostedFile app1fs,string contno,string contname,string conttype,string curstate,string draftby,string department,string flowname,string billname,string sourcefilepath,string hastmplate)
		{
			// Fourteen parameters, one for each inserted column.
			int i=14;
			string[] s=new string[i];
			object[] v=new object[i];
			string sql="Insert into tcontbase(contno,contname,conttype,curstate,draftby,drawtime,department,diskaddress,vtsfilepath,hastmplate,flowname,billdtname,appfile1,aborted)values(@contno,@contname,@conttype,@curstate,@draftby,@drawtime,@department,@diskaddress,@vtsfilepath,@hastmplate,@flowname,@workbill,@appfile1,@aborted)";
			byte[] bmin=new byte[mainfs.InputStream.Length];
			mainfs.InputStream.Read(bmin,0,bmin.Length);
			mainfs.InputStream.Close();

			byte[] bapp1=new byte[app1fs.InputStream.Length];
			app1fs.InputStream.Read(bapp1,0,bapp1.Length);
			app1fs.InputStream.Close();
					
			s[0]="@contno";
			v[0]=contno;
			s[1]="@contname";
			v[1]=contname;
			s[2]="@conttype";
			v[2]=conttype;
			s[3]="@curstate";
			v[3]=curstate;
			s[4]="@draftby";
			v[4]=draftby;
			s[5]="@drawtime";
			// drawtime is passed as a DateTime value, while the work record methods pass times as
			// text.
			v[5]=System.DateTime.Now;
			s[6]="@department";
			v[6]=department;
			s[7]="@diskaddress";
			v[7]=bmin;
			s[8]="@vtsfilepath";
			v[8]=sourcefilepath;
			s[9]="@hastmplate";
			v[9]=hastmplate;
			s[10]="@flowname";
			v[10]=flowname;
			// @workbill fills billdtname, which GetBillName later reads to choose the T and D
			// tables.
			s[11]="@workbill";
			v[11]=billname;
			s[12]="@appfile1";
			v[12]=bapp1;
			s[13]="@aborted";
			v[13]="";
			db.ExeSql(sql,s,v);
		}

		/// <summary>
		/// 获取评审号
		/// </summary>
		/// <param name="conttype">源评审类型</param>
		/// <returns></returns>
		public string GetContNo(string conttype)
		{
			// Called inside the caller's transaction: the locks hold until it ends, so a second draft
			// made at the same moment waits and reads the new highest ID.
			string sql="SELECT id,contno FROM TContBase WITH (UPDLOCK, HOLDLOCK) WHERE ID =(SELECT MAX(ID) FROM TContBase WITH (UPDLOCK, HOLDLOCK))";
			string sid="";
			string svcont="";
			SqlDataReader sr=db.GetSqlDataReader(sql,null,null);
			if(sr.Read())
			{
				// The new number is the current highest ID plus one. An empty table starts at 1.
				sid=(sr.GetInt32(0)+1).ToString();
			}
			else
			{
				sid="1";
			}
			sr.Close();

			sql="select * from viewset where jobtype=@jobtype";
			sr=db.GetSqlDataReader(sql,new string[]{"@jobtype"},new object[]{conttype??""});
			if(sr.Read())
			{
				// Ordinal 4 of the matching viewset row, trimmed, forms the middle part of the
				// number. With no matching row, the middle part is empty.
				svcont=sr.GetString(4).Trim();
			}
			sr.Close();

			// Example: with a highest ID of 41 and a middle part P, the result is the four-digit
			// current year followed by P42.
			return System.DateTime.Now.Year.ToString()+ svcont + sid;
		}
		#endregion
	}
}
