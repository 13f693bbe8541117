/*
 * Answers workflow questions from the workflow, role, stuff, authorize, tusername, queryrole and
 * wflowbase tables over one DBCommon connection, which the constructor opens and Dispose closes.
 * Most lookups run one query, read only the first row, close the reader and return a trimmed
 * column, or "" when no row matches. Semicolon lists stored in stuff.department and stuff.conttype
 * are split by the same loop in GetDepList, GetContTypeList and IsContain. FindMemberList follows
 * role membership recursively to collect the people for a stage. GetStateFromSQL picks the next
 * state by testing condition clauses against the bill table, after GetFieldList and FieldInTable
 * confirm the fields exist.
 */
using System;
using System.Data;
using DataManager;
namespace WelteLio.BusinessRule
{
	/// <summary>
	///类名：FlowRule
	///描述：流程引擎
	/// </summary>
	public class FlowRule
	{
		public FlowRule()
		{
			// The connection is opened at once, and every method assumes db stays open until
			// Dispose is called.
			db=new DBCommon(new MyDB().GetConnectionString());
			db.Open();
		}
		/// <summary>
		/// Shared by all methods, which open readers on it one after another. FindMemberList swaps
		/// the active connection whenever it must query while another reader is still open.
		/// </summary>
		public DBCommon db;
		public void Dispose()
		{
			// Must be called explicitly to release the connection opened in the constructor.
			db.Close();
		}

		//转义SQL字符串中的单引号
		private string SqlStr(string value)
		{
			// Null becomes an empty string, so the query compares against '' instead of failing on
			// concatenation.
			if(value==null)
				return "";
			// Doubling each quote keeps the value inside the SQL literal: O'Neil becomes O''Neil.
			return value.Replace("'","''");
		}

		//目前的任务类型是否在collection集合里,collection格式：type1;type2;...;typen
		public bool ContTypeIsInCollection(string flowname,string state,string role,string username,string conttype)
		{
			bool boolresult=false;
			string strcollection="";
			// Only the first matching stuff row's conttype list is used. With no row the list
			// stays "", and IsContain then returns false for any conttype.
			string strsql="select * from stuff where flowname='"+SqlStr(flowname)+"' and role='"+SqlStr(role)+"' and member='"+SqlStr(username)+ "'";
			//使之支持多角色
			System.Data.SqlClient.SqlDataReader sqlResult=db.GetSqlDataReader(strsql,null,null);
			if(sqlResult.Read())
				strcollection=sqlResult["conttype"].ToString();
			sqlResult.Close();
			//以上，支持多角色
			if(IsContain(strcollection,conttype))
				boolresult=true;
			return boolresult;
		}

		//当姓名密码符合时返回部门字符串，否则返回空串
		public bool IsInTusername(string username,string psw,out object department)
		{
			bool flag=false;
			department=null;
			// The row is fetched by username alone and the password is checked in code, so both
			// hashed and older plain stored values are accepted.
			string strsql="select username,department,password from tusername where username='"+SqlStr(username)+"'";
			System.Data.SqlClient.SqlDataReader sqlResult=db.GetSqlDataReader(strsql,null,null);
			// A null psw is compared as "". With no row the comparison is skipped, and department
			// stays null.
			if(sqlResult.Read() && new PubRule().PasswordMatches(psw??"",sqlResult["password"].ToString()))
			{
				// The raw column object is returned, so it is DBNull.Value when the column is
				// null.
				department=sqlResult["department"];
				flag=true;
			}
			sqlResult.Close();
			return flag;
		}

		
		//返回当前操作员能承担的角色值列表
		public DataTable GetRoleList(string username,string flowname)
		{
			// The value column's first character marks where a row came from: "1" for the user's
			// own role, "0" for a role delegated through authorize, "2" for a query role. The
			// counter i runs across all three parts so every value is distinct: with two own roles
			// and one delegated role the values are "11", "12" and "03".
			DataTable dt=new DataTable();
			int i=1;
			dt.Columns.Add(new DataColumn("text",System.Type.GetType("System.String")));
			dt.Columns.Add(new DataColumn("value",System.Type.GetType("System.String")));

			string strsql="select role from stuff where member='"+SqlStr(username)+"' and flowname='"+SqlStr(flowname)+"'";
			DataRow dr;
			System.Data.SqlClient.SqlDataReader sqlResult=db.GetSqlDataReader(strsql,null,null);
			while(sqlResult.Read())
			{
				dr=dt.NewRow();
				dr["text"]=sqlResult["role"].ToString();
				dr["value"]="1"+i.ToString();
				dt.Rows.Add(dr);
				i=i+1;
			}
			sqlResult.Close();

			strsql="select * from authorize where operator='"+SqlStr(username)+"' and flowname='"+SqlStr(flowname)+"'";
			sqlResult=db.GetSqlDataReader(strsql,null,null);
			//如果当前操作员代理了别人的角色
			while(sqlResult.Read())
			{
				dr=dt.NewRow();
				// Delegated rows show the delegating user and the role, for example "u1---R".
				dr["text"]=sqlResult["username"].ToString()+"---"+sqlResult["role"].ToString();
				dr["value"]="0"+i.ToString();
				dt.Rows.Add(dr);
				i=i+1;
			}
			sqlResult.Close();
			
			//查阅角色
			strsql="select * from tusername where username='"+SqlStr(username)+"'";
			sqlResult=db.GetSqlDataReader(strsql,null,null);
			string queryrolename="";
			// With no tusername row the else branch below closes the reader and returns only the
			// role rows already collected.
			if(sqlResult.Read())
				if(sqlResult.IsDBNull(6))
				{
					sqlResult.Close();
					return dt;
				}
				else
				{
					queryrolename=sqlResult["queryrole"].ToString();
					sqlResult.Close();
					// An empty query role name adds no row.
					if(queryrolename!="")
					{
						strsql="select * from queryrole where queryrole='"+SqlStr(queryrolename)+"'";
						sqlResult=db.GetSqlDataReader(strsql,null,null);
						if(sqlResult.Read())
						{
							dr=dt.NewRow();
							dr["text"]="查阅角色---"+sqlResult["queryrole"].ToString();
							// The value also carries the query weight after "---", for example
							// "24---<weight>" when three rows came before it.
							dr["value"]="2"+i.ToString()+"---"+sqlResult["queryweight"].ToString();
							dt.Rows.Add(dr);
							i=i+1;
						}
						sqlResult.Close();
					}
				}
			else
			{
				sqlResult.Close();
				return dt;
			}
			return dt;
		}

		//返回该流程过程中用户在某角色下的部门值列表,collection格式：dep1;dep2;..;depn
		public System.Collections.ArrayList GetDepList(string flowname,string role,string username)
		{
			// The first matching row's department list is split on ';'. Empty pieces are dropped,
			// and only the final piece is trimmed: "A;;B ;C " gives "A", "B " and "C".
			string strcollection="";	//部门列表
			string strtemp="";
			int intpos=-1;
			System.Collections.ArrayList arrlist=new System.Collections.ArrayList();
			string strsql="select * from stuff where flowname='"+SqlStr(flowname)+"' and role='"+SqlStr(role)+"' and member='"+SqlStr(username)+ "'";
			System.Data.SqlClient.SqlDataReader sqlResult=db.GetSqlDataReader(strsql,null,null);
			if(sqlResult.Read())
				strcollection=sqlResult["department"].ToString();
			sqlResult.Close();
			while(strcollection.IndexOf(";")>=0)
			{
				intpos=strcollection.IndexOf(";");
				strtemp=strcollection.Substring(0,intpos);
				strcollection=strcollection.Remove(0,intpos+1);
				if(strtemp!="" )
					arrlist.Add(strtemp);
			}
			if(strcollection.Length>0)
				arrlist.Add(strcollection.Trim());
			return arrlist;
		}

		//返回该流程过程中用户在某角色下的类型值列表,collection格式：type1;type2;..;typen
		public System.Collections.ArrayList GetContTypeList(string flowname,string role,string username)
		{
			string strcollection="";	//类型列表
			string strtemp="";
			int intpos=-1;
			System.Collections.ArrayList arrlist=new System.Collections.ArrayList();
			// Splits the conttype column the same way GetDepList splits department, with the same
			// trimming and empty-piece rules.
			string strsql="select * from stuff where flowname='"+SqlStr(flowname)+"' and role='"+SqlStr(role)+"' and member='"+SqlStr(username)+ "'";
			System.Data.SqlClient.SqlDataReader sqlResult=db.GetSqlDataReader(strsql,null,null);
			if(sqlResult.Read())
				strcollection=sqlResult["conttype"].ToString();
			sqlResult.Close();
			while(strcollection.IndexOf(";")>=0)
			{
				intpos=strcollection.IndexOf(";");
				strtemp=strcollection.Substring(0,intpos);
				strcollection=strcollection.Remove(0,intpos+1);
				if(strtemp!="" )
					arrlist.Add(strtemp);
			}
			if(strcollection.Length>0)
				arrlist.Add(strcollection.Trim());
			return arrlist;
		}



		//检查当前用户的部门是否在角色的部门里面
		public bool DepIsInCollection(string flowname,string state,string role,string username,string department)
		{
			bool boolresult=false;
			string strcollection="";
			// Reads the first matching row's department list and checks it with IsContain, so the
			// match is exact and case-sensitive.
			string strsql="select * from stuff where flowname='"+SqlStr(flowname)+"' and role='"+SqlStr(role)+"' and member='"+SqlStr(username)+ "'";
			System.Data.SqlClient.SqlDataReader sqlResult=db.GetSqlDataReader(strsql,null,null);
			if(sqlResult.Read())
				strcollection=sqlResult["department"].ToString();
			sqlResult.Close();
			if(IsContain(strcollection,department))
				boolresult=true;
			return boolresult;
		}

		//在某流程阶段求出所有可以担当这个阶段任务的人员;
		//contdepartment 所属部门，null时为纯分配流程（不判断部门）
		//conttype 合同任务类型，null时为纯分配流程（不判断合同任务类型）
		//建议数值：NULL,，NULL，0
		//大总监分转时,应该判断所属部门，及对应任务类型。
		//经理人进行分转时，contdepartment填null，conttype为根据需要而定
		public void FindMemberList(string state,string role,string flowname,string contdepartment,string conttype,string contdrafter,ref System.Collections.ArrayList affectal,ref System.Collections.ArrayList roleal)
		{
			string strcolumn="";
			System.Collections.ArrayList tag=new System.Collections.ArrayList();
			System.Collections.ArrayList tempal=new System.Collections.ArrayList();
            string strtable="stuff";
			// The roletype of the first role row, by roleid, for this state and role decides how
			// members are searched. A value that matches no case collects nobody at this level.
			string strsql="select * from role where flowname='"+SqlStr(flowname)+"' and state='"+SqlStr(state)+"' and role='"+SqlStr(role)+"' order by roleid";
			System.Data.SqlClient.SqlDataReader sqlResult=db.GetSqlDataReader(strsql,null,null);
			if(sqlResult.Read())
				strcolumn=sqlResult["roletype"].ToString().Trim();
			sqlResult.Close();

			switch (strcolumn)
			{
					//主谈人的查找特别，不支持一个人在同一阶段参与多个角色
				case "1":      //主谈人 1
					// Type "1" takes only members whose sortid is '1'.
					strsql="select * from "+strtable+" where flowname='"+SqlStr(flowname)+"' and role='"+SqlStr(role)+"' and sortid='1'";
					sqlResult=db.GetSqlDataReader(strsql,null,null);
					while(sqlResult.Read())
					{
						// Every member goes into tempal with its endtag in tag at the same index,
						// so the loop after the switch can pair them.
						tempal.Add(sqlResult["member"].ToString());
						tag.Add(sqlResult["endtag"].ToString().Trim());
						// Endtag "1" marks a final person, who is appended to the caller's lists.
						// Any other member value is treated as a role name and expanded later.
						// Results are appended, not deduplicated.
						if(sqlResult["endtag"].ToString().Trim()=="1")
						{
							affectal.Add(sqlResult["member"].ToString());
							roleal.Add(sqlResult["role"].ToString());
						}
					}
					sqlResult.Close();
					break;

				case "4":      //只按类型查找 4
					strsql="select * from "+strtable+" where flowname='"+SqlStr(flowname)+"' and role='"+SqlStr(role)+"'";
					sqlResult=db.GetSqlDataReader(strsql,null,null);
					//在sqlResult并发中，用ContTypeIsInCollection中GetSqlDataReader，连接的i/o必然会有很多错误
					db.ChangeActiveConnection(new MyDB().GetConnectionString());
					while(sqlResult.Read())
						if(ContTypeIsInCollection(flowname,state,role,sqlResult["member"].ToString(),conttype))
						{
							tempal.Add(sqlResult["member"].ToString());
							tag.Add(sqlResult["endtag"].ToString().Trim());
							if(sqlResult["endtag"].ToString().Trim()=="1")
							{
								affectal.Add(sqlResult["member"].ToString());
								roleal.Add(sqlResult["role"].ToString());
							}
						}
					db.RestoreActiveConnection();
					sqlResult.Close();
					break;
				case "3":     //只按部门查找 3
					strsql="select * from "+strtable+" where flowname='"+SqlStr(flowname)+"' and role='"+SqlStr(role)+"'";
					sqlResult=db.GetSqlDataReader(strsql,null,null);
					//在sqlResult并发中，用DepIsInCollection中GetSqlDataReader，连接的i/o必然会有很多错误
					db.ChangeActiveConnection(new MyDB().GetConnectionString());
					while(sqlResult.Read())
						if(DepIsInCollection(flowname,state,role,sqlResult["member"].ToString(),contdepartment))
						{
							tempal.Add(sqlResult["member"].ToString());
							tag.Add(sqlResult["endtag"].ToString().Trim());
							if(sqlResult["endtag"].ToString().Trim()=="1")
							{
								affectal.Add(sqlResult["member"].ToString());
								roleal.Add(sqlResult["role"].ToString());
							}
						}
					db.RestoreActiveConnection();
					sqlResult.Close();
					break;
				
				case "5":       //可反馈，要按部门和类型一起查找 5
					// Type "5" only considers the row whose member is contdrafter. That member
					// must pass both the department check and the type check.
					strsql="select * from "+strtable+" where flowname='"+SqlStr(flowname)+"' and role='"+SqlStr(role)+"' and member='"+SqlStr(contdrafter)+"'";
					sqlResult=db.GetSqlDataReader(strsql,null,null);
					//在sqlResult并发中，用DepIsInCollection中GetSqlDataReader，连接的i/o必然会有很多错误
					db.ChangeActiveConnection(new MyDB().GetConnectionString());
					while(sqlResult.Read())
						if(DepIsInCollection(flowname,state,role,sqlResult["member"].ToString(),contdepartment) && ContTypeIsInCollection(flowname,state,role,sqlResult["member"].ToString(),conttype))
						{
							tempal.Add(sqlResult["member"].ToString());
							tag.Add(sqlResult["endtag"].ToString().Trim());
							if(sqlResult["endtag"].ToString().Trim()=="1")
							{
								affectal.Add(sqlResult["member"].ToString());
								roleal.Add(sqlResult["role"].ToString());
							}
						}
					db.RestoreActiveConnection();
					sqlResult.Close();
					break;
				case "2":      //按sortid排序 2
					// Type "2" takes every member of the role in whatever order the query returns;
					// this query neither filters nor sorts by sortid.
					strsql="select * from "+strtable+" where flowname='"+SqlStr(flowname)+"' and role='"+SqlStr(role)+"'";
					sqlResult=db.GetSqlDataReader(strsql,null,null);
					while(sqlResult.Read())
					{
						tempal.Add(sqlResult["member"].ToString());
						tag.Add(sqlResult["endtag"].ToString().Trim());
						if(sqlResult["endtag"].ToString().Trim()=="1")
						{
							affectal.Add(sqlResult["member"].ToString());
							roleal.Add(sqlResult["role"].ToString());
						}
					}
					sqlResult.Close();
					break;
			}

			// Recursion runs after the reader is closed, so nested calls never overlap readers.
			// Example: if role R has members u1 with endtag 1 and R2 with endtag 0, then u1 is
			// added directly, and R2 is searched as a role in the same state, its final members
			// appended after u1.
			for(int i=0;i<=tempal.Count-1;i=i+1)
				if(tag[i].ToString().Trim()!="1")
					FindMemberList(state,tempal[i].ToString(),flowname,contdepartment,conttype,contdrafter,ref affectal,ref roleal);
			return;
		}

		//根据给出的状态查找当前状态的ifno属性，即返回当前状态的nstate（操作员按否）,如找不到就返回""
		//这个状态是由前提状态state给出的
		public string FindNNextState(string state,string flowname)
		{
			string strresult="";
			// Reads the state that follows when the operator answers no; "" if the state has no
			// workflow row.
			string strsql="select * from workflow where flowname='"+SqlStr(flowname)+"' and state='"+SqlStr(state)+"'";
			System.Data.SqlClient.SqlDataReader sqlResult=db.GetSqlDataReader(strsql,null,null);
			if(sqlResult.Read())
				strresult=sqlResult["ifno"].ToString().Trim();
			sqlResult.Close();
			return strresult;
		}

		//根据给出的状态和流程名称状态查找当前状态的Role属性，如找不到role就返回""
		//这个状态是由前提状态state给出的
		public string FindRole(string state,string flowname)
		{
			string strresult="";
			// Ordering by roleid makes the first role of the state the one returned.
			string strsql="select * from role where flowname='"+SqlStr(flowname)+"' and state='"+SqlStr(state)+"' order by roleid";
			System.Data.SqlClient.SqlDataReader sqlResult=db.GetSqlDataReader(strsql,null,null);
			if(sqlResult.Read())
				strresult=sqlResult["role"].ToString();
			sqlResult.Close();
			return strresult;
		}

		//根据给出的状态查找当前状态的ifyes属性，即返回当前状态的nstate（操作员按是）,如找不到就返回""
		//这个状态是由前提状态state给出的
		public string FindYNextState(string state,string flowname)
		{
			string strresult="";
			// Like FindNNextState but for the yes answer.
			string strsql="select * from workflow where flowname='"+SqlStr(flowname)+"' and state='"+SqlStr(state)+"'";
			System.Data.SqlClient.SqlDataReader sqlResult=db.GetSqlDataReader(strsql,null,null);
			if(sqlResult.Read())
				strresult=sqlResult["ifyes"].ToString().Trim();
			sqlResult.Close();
			return strresult;
		}
		
		//返回某角色的领导类型标志
		public string GetLeaderTypeTag(string role,string flowname)
		{
			string strresult="";
			// No ordering is given, so if a role has several rows the server decides which
			// leadertype is read.
			string strsql="select * from role where role='"+SqlStr(role)+"' and flowname='"+SqlStr(flowname)+"'";
			System.Data.SqlClient.SqlDataReader sqlResult=db.GetSqlDataReader(strsql,null,null);
			if(sqlResult.Read())
				strresult=sqlResult["leadertype"].ToString().Trim();
			sqlResult.Close();
			return strresult;
		}
		
		//返回某角色中指定sortid值的member
		public bool GetNextStuff(string role,string flowname,int id,ref string member)
		{
			bool boolresult=false;
			// The integer id is compared to sortid as a string literal. member is left unchanged
			// when no row matches.
			string strsql="select * from stuff where flowname='"+SqlStr(flowname)+"' and role='"+SqlStr(role)+ "' and sortid='"+id+"'";
			System.Data.SqlClient.SqlDataReader sqlResult=db.GetSqlDataReader(strsql,null,null);
			if(sqlResult.Read())
			{
				boolresult=true;
				member=sqlResult["member"].ToString();
			}
			sqlResult.Close();
			return boolresult;
		}

		//根据给出的状态查找当前状态的ifnodes属性，即返回当前按钮上名字,如找不到就返回""
		//这个状态是由前提状态state给出的
		public string GetNoBtnValue(string state,string flowname)
		{
			string strresult="";
			// Returns the no button caption stored for the state.
			string strsql="select * from workflow where flowname='"+SqlStr(flowname)+"' and state='"+SqlStr(state)+"'";
			System.Data.SqlClient.SqlDataReader sqlResult=db.GetSqlDataReader(strsql,null,null);
			if(sqlResult.Read())
				strresult=sqlResult["ifnodes"].ToString().Trim();
			sqlResult.Close();
			return strresult;
		}
		
		//返回某角色的角色类型
		public string GetRoleTypeTag(string role,string flowname)
		{
			string strresult="";
			// Returns roletype, the same column that selects the search case in FindMemberList.
			string strsql="select * from role where role='"+SqlStr(role)+"' and flowname='"+SqlStr(flowname)+"'";
			System.Data.SqlClient.SqlDataReader sqlResult=db.GetSqlDataReader(strsql,null,null);
			if(sqlResult.Read())
				strresult=sqlResult["roletype"].ToString().Trim();
			sqlResult.Close();
			return strresult;
		}
		
		//返回指定角色指定成员的sortid
		public string GetSortid(string role,string member,string flowname)
		{
			string strresult="";
			// "" means the member is not in the role for this flow.
			string strsql="select * from stuff where flowname='"+SqlStr(flowname)+"' and role='"+SqlStr(role)+"' and member='"+SqlStr(member)+"'";
			System.Data.SqlClient.SqlDataReader sqlResult=db.GetSqlDataReader(strsql,null,null);
			if(sqlResult.Read())
				strresult=sqlResult["sortid"].ToString().Trim();
			sqlResult.Close();
			return strresult;
		}
		
		//通过角色在表角色中查找所属状态
		public string GetStateFromRole(string role,string flowname)
		{
			string strresult="";
			// The state is returned untrimmed, unlike most other lookups here.
			string strsql="select * from role where role='"+SqlStr(role)+"' and flowname='"+SqlStr(flowname)+"'";
			System.Data.SqlClient.SqlDataReader sqlResult=db.GetSqlDataReader(strsql,null,null);
			if(sqlResult.Read())
				strresult=sqlResult["state"].ToString();
			sqlResult.Close();
			return strresult;
		}

		//返回当前状态的是按钮时所做的工作类型标识
		public string GetYesIntend(string flowname,string state)
		{
			string strresult="";
			// Reads the yes intent flag for the state, trimmed; "" when no row.
			string strsql="select * from workflow where flowname='"+SqlStr(flowname)+"' and state='"+SqlStr(state)+"'";
			System.Data.SqlClient.SqlDataReader sqlResult=db.GetSqlDataReader(strsql,null,null);
			if(sqlResult.Read())
				strresult=sqlResult["yesintend"].ToString().Trim();
			sqlResult.Close();
			return strresult;
		}
		
		//返回当前状态的否按钮时所做的工作类型标识
		public string GetNoIntend(string flowname,string state)
		{
			string strresult="";
			// Reads the no intent flag for the state, trimmed; "" when no row.
			string strsql="select * from workflow where flowname='"+SqlStr(flowname)+"' and state='"+SqlStr(state)+"'";
			System.Data.SqlClient.SqlDataReader sqlResult=db.GetSqlDataReader(strsql,null,null);
			if(sqlResult.Read())
				strresult=sqlResult["nointend"].ToString().Trim();
			sqlResult.Close();
			return strresult;
		}
		
		//根据给出的状态查找当前状态的tagtype属性,如找不到就返回""
		//这个状态是由前提状态state给出的
		public string GetTagType(string state,string flowname)
		{
			string strresult="";
			// Reads tagtype for the state, trimmed; "" when no row.
			string strsql="select * from workflow where flowname='"+SqlStr(flowname)+"' and state='"+SqlStr(state)+"'";
			System.Data.SqlClient.SqlDataReader sqlResult=db.GetSqlDataReader(strsql,null,null);
			if(sqlResult.Read())
				strresult=sqlResult["tagtype"].ToString().Trim();
			sqlResult.Close();
			return strresult;
		}
		
		//根据给出的状态查找当前状态的ifyesdes属性，即返回当前按钮上名字,如找不到就返回""
		//这个状态是由前提状态state给出的
		public string GetYesBtnValue(string state,string flowname)
		{
			string strresult="";
			// Returns the yes button caption stored for the state.
			string strsql="select * from workflow where flowname='"+SqlStr(flowname)+"' and state='"+SqlStr(state)+"'";
			System.Data.SqlClient.SqlDataReader sqlResult=db.GetSqlDataReader(strsql,null,null);
			if(sqlResult.Read())
				strresult=sqlResult["ifyesdes"].ToString().Trim();
			sqlResult.Close();
			return strresult;
		}
		
		//判断一个字符串是否被一个分号为分隔符的字符串所包含，如果是，返回true，否则返回false，如果给出的单个字符里包含;则
		//也返回false
		public bool IsContain(string muti_str,string substr)
		{
			// Matching uses ArrayList.IndexOf, so it is exact and case-sensitive. Only the last
			// piece is trimmed: IsContain("A;B ;C ","C") is true, but IsContain("A;B ;C ","B") is
			// false. A substr containing ';' can never equal a piece.
			int index;
			System.Collections.ArrayList alstr=new System.Collections.ArrayList();
			string temp="";
			
			while(muti_str.IndexOf(";")>=0)
			{
				index=muti_str.IndexOf(";");
				temp=muti_str.Substring(0,index);
				muti_str=muti_str.Remove(0,index+1);
				if(temp!="")
					alstr.Add(temp);
			}
			if(muti_str.Length>0)
				alstr.Add(muti_str.Trim());
			if(alstr.IndexOf(substr)>=0)
				return true;
			else
				return false;
		}
		
		//返回一个操作符的状态，但操作符的状态由SQL触发器得出，errorcode参数代表着SQL语句是否可执行
		//errorcode=1,则有非法的SQL语句，
		public string GetStateFromSQL(string flowname,string state,string sign,string contno,out string errorcode)
		{
			string result="";
			string sql="";
			string temp="";
			
			// The stored text is a list of "condition@state;" entries, tested in order, and the
			// first one that holds wins.
			string strsql="select ifyessql,ifnosql from workflow where flowname='"+SqlStr(flowname)+"' and state='"+SqlStr(state)+"'";
			int pos=-1;
			errorcode="0";
			RecRule recrule=new RecRule();
			System.Data.SqlClient.SqlDataReader sqlResult=db.GetSqlDataReader(strsql,null,null);
			// sign "1" reads the yes text and "0" the no text. Any other sign leaves sql empty, so
			// "" is returned.
			if(sqlResult.Read())
				if(sign=="1")
					sql=sqlResult["ifyessql"].ToString();
				else if(sign=="0")
					sql=sqlResult["ifnosql"].ToString();
			sqlResult.Close();
			
			pos=sql.IndexOf("@");
			while(pos>=0)
			{
				temp=sql.Substring(0,pos);
				// "*" is a default entry: its state is returned without any test. Example:
				// "amount>1000@S3;*@S2;" returns S3 when the bill row has amount above 1000, and
				// S2 otherwise.
				if(temp=="*")
				{
					sql=sql.Remove(0,pos+1);
					pos=sql.IndexOf(";");
					result=sql.Substring(0,pos);
					return result;
				}
				else if(FieldInTable(contno,temp))
				{
					sql=sql.Remove(0,pos+1);
					pos=sql.IndexOf(";");
					// The table name is "t" plus the bill name of contno, and the condition is
					// appended to the where clause as stored.
					strsql="select contno from t"+recrule.GetBillName(contno)+" where contno='"+SqlStr(contno)+"' and "+temp;
					try
					{
						sqlResult=db.GetSqlDataReader(strsql,null,null);
					}
					catch
					{
						sqlResult.Close();
						recrule.Dispose();
						// A failing condition query reports errorcode "1" and returns "", since
						// result has not been set yet.
						errorcode="1";
						return result;
					}
					if(sqlResult.Read())
					{
						sqlResult.Close();
						result=sql.Substring(0,pos);
						return result;
					}
					else
					{
						sqlResult.Close();
					}
					// The condition did not hold, so this entry's state and ';' are dropped before
					// the next '@' is searched.
					sql=sql.Remove(0,pos+1);
				}
				else
				{
					pos=sql.IndexOf(";");
					if(pos>=0)
						sql=sql.Remove(0,pos+1);
					else
						sql="";
				}
				pos=sql.IndexOf("@");
			}
			// When no '@' remains, the leftover text is returned: "" after every entry was
			// skipped, or the whole stored text if it had no '@' at all.
			result=sql;
			recrule.Dispose();
			return result;
		}
		
		//返回查询条件字符串条件中所有字段的集合
		public System.Collections.ArrayList GetFieldList(string conditionstr)
		{
			string temp="";
			int index;
			System.Collections.ArrayList arrlist=new System.Collections.ArrayList();
			// Operators and the keywords and, or, is, in become spaces, leaving words to split.
			// Example: "Amount>=100 and Dept='A'" becomes "amount  100 dept 'a'", which yields
			// amount and dept.
			conditionstr=conditionstr.ToLower();
			conditionstr=conditionstr.Replace(">"," ");
			conditionstr=conditionstr.Replace("<"," ");
			conditionstr=conditionstr.Replace("="," ");
			conditionstr=conditionstr.Replace(" and "," ");
			conditionstr=conditionstr.Replace(" or "," ");
			conditionstr=conditionstr.Replace(" is "," ");
			conditionstr=conditionstr.Replace(" in "," ");
			conditionstr=conditionstr.Trim();
			while(conditionstr.IndexOf(" ")>=0)
			{
				index=conditionstr.IndexOf(" ");
				temp=conditionstr.Substring(0,index);
				conditionstr=conditionstr.Remove(0,index+1);
				conditionstr=conditionstr.Trim();
				// Quoted text, numbers, null and not are skipped. Every other word is taken as a
				// field name.
				if(!(temp.EndsWith("'") || temp.StartsWith("'") || IsLiteralWord(temp)))
				arrlist.Add(temp);
			}
			if(!(conditionstr.EndsWith("'") || conditionstr.StartsWith("'") || IsLiteralWord(conditionstr)))
			arrlist.Add(conditionstr);
			return arrlist;
		}

		//条件里的数字与 null、not 不是字段名
		private bool IsLiteralWord(string word)
		{
			// Matches a whole word that is null, not, or an optional minus sign followed by digits
			// and dots, such as "-1.5" or "3".
			return System.Text.RegularExpressions.Regex.IsMatch(word,"^(null|not|-?[0-9.]+)$");
		}

		//返回当前流程的名称
		public string GetActiveFlow()
		{
			string strsql,result="";
			// Returns the first flow marked isused=1, or "" if none is.
			strsql="select flowname from wflowbase where isused=1";
			System.Data.SqlClient.SqlDataReader sqlResult=db.GetSqlDataReader(strsql,null,null);
			if(sqlResult.Read())
				result=sqlResult["flowname"].ToString();
			sqlResult.Close();
			return result;
		}

		//判断条件字符串中的字段是否都包含于conttype表的字段中
		public bool FieldInTable(string contno,string conditionstr)
		{

			System.Collections.ArrayList arrsql;
			// Field names come lowercased from GetFieldList and are compared case-sensitively with
			// the column names, so a match needs lowercase column names.
			arrsql=GetFieldList(conditionstr);
			string strsql,fieldstr;
			bool isinable=true;
			System.Collections.ArrayList arrlist=new System.Collections.ArrayList();
			RecRule recrule=new RecRule();
			// top 1 is enough, because column names are available from the reader even when the
			// table has no rows.
			strsql="select top 1 * from t"+recrule.GetBillName(contno);
			recrule.Dispose();
			System.Data.SqlClient.SqlDataReader sqlResult=db.GetSqlDataReader(strsql,null,null);
			for(int i=0;i<sqlResult.FieldCount;i++)
				arrlist.Add(sqlResult.GetName(i));
			sqlResult.Close();
			// A condition with no fields passes, but an empty condition yields one empty field
			// name and fails.
			for(int j=0;j<arrsql.Count;j++)
				if(arrlist.IndexOf(arrsql[j])<0)
				{
					isinable=false;
					break;
				}
			return isinable;
		}

	}
}
