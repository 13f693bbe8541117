/*
 * Keeps one active SQL Server connection and at most one current transaction, and runs
 * parameterised readers, non-queries and DataSet fills on them. It can also swap in a second,
 * freshly opened connection while a reader still holds the first. Open must come before any
 * command, and BeginTrans before CommitTrans. ChangeActiveConnection and RestoreActiveConnection
 * must come in pairs, because one saved slot holds only the previous connection and transaction.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace DataManager
{
	/// <summary>
	/// 数据库访问：一个活动连接，参数化的命令，事务，以及在读取器未关闭时临时换用第二个连接。
	/// names 与 values 按下标配对，都可为 null；null 值作为 NULL 传给数据库。
	/// </summary>
	public class DBCommon
	{
		private SqlConnection conn;
		private SqlTransaction trans;
		private SqlConnection savedconn;
		private SqlTransaction savedtrans;

		public DBCommon(string connectionString)
		{
			conn=new SqlConnection(connectionString);
		}

		public void Open()
		{
			conn.Open();
		}

		public void Close()
		{
			conn.Close();
		}

		//构造命令，事务中的命令随事务执行
		private SqlCommand CreateCommand(string sql,string[] names,object[] values)
		{
			// Passing trans, which is null outside a transaction, enlists the command; SqlClient
			// refuses to execute a command on a connection that has a pending local transaction
			// unless the command is given that transaction.
			SqlCommand cmd=new SqlCommand(sql,conn,trans);
			// When names is null, no parameters are added and values is ignored; otherwise values
			// needs at least names.Length entries, or indexing it throws.
			if(names!=null)
				for(int i=0;i<names.Length;i++)
					cmd.Parameters.AddWithValue(names[i],values[i]??DBNull.Value);
			return cmd;
		}

		public SqlDataReader GetSqlDataReader(string sql,string[] names,object[] values)
		{
			return CreateCommand(sql,names,values).ExecuteReader();
		}

		public int ExeSql(string sql,string[] names,object[] values)
		{
			return CreateCommand(sql,names,values).ExecuteNonQuery();
		}

		public void FillEntity(string sql,string[] names,object[] values,EntityData entity,string tableName)
		{
			new SqlDataAdapter(CreateCommand(sql,names,values)).Fill(entity,tableName);
		}

		public void BeginTrans()
		{
			trans=conn.BeginTransaction();
		}

		public void CommitTrans()
		{
			trans.Commit();
			trans=null;
		}

		public void RollbackTrans()
		{
			if(trans!=null)
				trans.Rollback();
			trans=null;
		}

		//当前连接上还有打开的读取器时，之后的命令在新连接上执行，直到 RestoreActiveConnection
		public void ChangeActiveConnection(string connectionString)
		{
			savedconn=conn;
			savedtrans=trans;
			conn=new SqlConnection(connectionString);
			trans=null;
			conn.Open();
		}

		public void RestoreActiveConnection()
		{
			conn.Close();
			conn=savedconn;
			trans=savedtrans;
			savedconn=null;
			savedtrans=null;
		}
	}
}
