// STAND-IN FOR MICROSOFT SQL SERVER, not the real product. SQL Server can't be had on this
// machine, so this small TDS 7.4 server takes what WelteLio's System.Data.SqlClient sends
// (PRELOGIN without encryption, LOGIN7, SQL batches, RPC sp_executesql, transaction manager
// requests, attention) and runs each statement on SQLite, answering with real result sets.
// It rewrites only the T-SQL that the project's SQL uses and SQLite lacks, and makes nvarchar(n)
// columns refuse longer text as SQL Server does. No authentication,
// no TLS, no general T-SQL translation.
//
// Usage: SqlServerStandIn <port> <database file> [script.sql ...]
// The scripts run once, when the database file does not exist yet.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
	public static class Program
	{
		static string connectionString;

		public static void Main(string[] args)
		{
			int port=int.Parse(args[0]);
			bool create=!File.Exists(args[1]);
			connectionString=new SqliteConnectionStringBuilder{DataSource=args[1],Pooling=false}.ToString();
			using(SqliteConnection c=OpenDatabase())
			{
				new SqliteCommand("PRAGMA journal_mode=WAL",c).ExecuteNonQuery();
				for(int i=2;create && i<args.Length;i++)
					new SqliteCommand(Schema(File.ReadAllText(args[i])),c).ExecuteNonQuery();
			}
			TcpListener listener=new TcpListener(IPAddress.Loopback,port);
			listener.Start();
			Console.WriteLine("SQL Server stand-in listening on 127.0.0.1,"+port+" over "+args[1]);
			while(true)
			{
				TcpClient client=listener.AcceptTcpClient();
				new Thread(()=>new Session(client).Run()){IsBackground=true}.Start();
			}
		}

		public static SqliteConnection OpenDatabase()
		{
			SqliteConnection c=new SqliteConnection(connectionString);
			c.Open();
			// T-SQL's LEN ignores trailing spaces; CONVERT(int, x) fails on text that is no number.
			c.CreateFunction<string,long?>("len",s=>s==null?(long?)null:s.TrimEnd(' ').Length);
			c.CreateFunction<object,long?>("convert_int",v=>v==null?(long?)null:long.Parse(Convert.ToString(v).Trim()));
			return c;
		}

		//建库脚本：IDENTITY 列、(max) 类型，以及 SQL Server 对 nvarchar(n) 长度的检查（超长时语句失败）
		static string Schema(string sql)
		{
			sql=Regex.Replace(sql,@"\bint\s+IDENTITY\s*\(\s*1\s*,\s*1\s*\)","INTEGER PRIMARY KEY AUTOINCREMENT",RegexOptions.IgnoreCase);
			sql=Regex.Replace(sql,@"\(\s*max\s*\)","",RegexOptions.IgnoreCase);
			return Regex.Replace(sql,@"\b(\w+)\s+(n?varchar\s*\(\s*(\d+)\s*\))","$1 $2 check(length($1)<=$3)",RegexOptions.IgnoreCase);
		}

		//T-SQL that the project's SQL uses and SQLite lacks
		public static string Translate(string sql)
		{
			sql=Regex.Replace(sql,@"\bCONVERT\s*\(\s*int\s*,","convert_int(",RegexOptions.IgnoreCase);
			// Table lock hints: a transaction here already holds the write lock from its start.
			sql=Regex.Replace(sql,@"\bWITH\s*\(\s*(UPDLOCK|HOLDLOCK)[\w\s,]*\)","",RegexOptions.IgnoreCase);
			Match top=Regex.Match(sql,@"^\s*select\s+top\s+(\d+)\s+",RegexOptions.IgnoreCase);
			if(top.Success)
				sql="select "+sql.Substring(top.Length)+" limit "+top.Groups[1].Value;
			return sql;
		}
	}

	/// <summary>
	/// One client connection: its own SQLite connection and at most one open transaction.
	/// </summary>
	class Session
	{
		const byte ColInt=1,ColBigInt=2,ColFloat=3,ColText=4,ColBinary=5;
		static readonly byte[] Collation={0x09,0x04,0xD0,0x00,0x34};
		static long lastTransaction;

		readonly TcpClient client;
		readonly Stream stream;
		int packetSize=4096;
		SqliteConnection db;
		SqliteTransaction transaction;
		long transactionId;

		public Session(TcpClient client)
		{
			this.client=client;
			stream=client.GetStream();
		}

		public void Run()
		{
			try
			{
				byte type,status;
				byte[] data;
				while(ReadMessage(out type,out status,out data))
				{
					// A pooled connection taken again: its session starts clean.
					if((status&0x18)!=0 && transaction!=null)
						EndTransaction(false);
					switch(type)
					{
						case 0x12: SendPrelogin(); break;
						case 0x10: Login(data); break;
						case 0x01: Execute(Encoding.Unicode.GetString(data,HeadersLength(data),data.Length-HeadersLength(data)),null,false); break;
						case 0x03: Rpc(data); break;
						case 0x0E: TransactionRequest(data); break;
						case 0x06: Send(new Tokens().Done(0xFD,0x20,0).ToArray()); break;
					}
				}
			}
			catch(IOException)
			{
			}
			finally
			{
				if(transaction!=null)
					EndTransaction(false);
				if(db!=null)
					db.Dispose();
				client.Close();
			}
		}

		static int HeadersLength(byte[] data)
		{
			return BitConverter.ToInt32(data,0);
		}

		bool ReadMessage(out byte type,out byte status,out byte[] data)
		{
			MemoryStream message=new MemoryStream();
			byte[] header=new byte[8];
			type=status=0;
			bool first=true;
			while(true)
			{
				if(!ReadFully(header,8))
				{
					data=null;
					return false;
				}
				if(first)
				{
					type=header[0];
					status=header[1];
					first=false;
				}
				byte[] body=new byte[(header[2]<<8|header[3])-8];
				if(!ReadFully(body,body.Length))
				{
					data=null;
					return false;
				}
				message.Write(body,0,body.Length);
				if((header[1]&0x01)!=0)
					break;
			}
			data=message.ToArray();
			return true;
		}

		bool ReadFully(byte[] buffer,int count)
		{
			int read=0;
			while(read<count)
			{
				int n=stream.Read(buffer,read,count-read);
				if(n<=0)
					return false;
				read+=n;
			}
			return true;
		}

		//回复按协商的包大小分包
		void Send(byte[] payload)
		{
			int chunk=packetSize-8,offset=0;
			byte id=1;
			do
			{
				int n=Math.Min(chunk,payload.Length-offset);
				byte[] packet=new byte[n+8];
				packet[0]=0x04;
				packet[1]=(byte)(offset+n>=payload.Length?1:0);
				packet[2]=(byte)((n+8)>>8);
				packet[3]=(byte)(n+8);
				packet[6]=id++;
				Buffer.BlockCopy(payload,offset,packet,8,n);
				stream.Write(packet,0,packet.Length);
				offset+=n;
			}
			while(offset<payload.Length);
		}

		void SendPrelogin()
		{
			// VERSION, ENCRYPTION (2 = not supported), INSTOPT, MARS (off).
			byte[] p={0x00,0,21,0,6, 0x01,0,27,0,1, 0x02,0,28,0,1, 0x04,0,29,0,1, 0xFF,
				15,0,0x07,0xD0,0,0, 0x02, 0x00, 0x00};
			Send(p);
		}

		void Login(byte[] data)
		{
			int requested=BitConverter.ToInt32(data,8);
			// Any client gets in: this stub never reads the user name or password from the login
			// record, unlike SQL Server, which rejects logins it cannot authenticate.
			db=Program.OpenDatabase();
			Tokens t=new Tokens();
			// The database is always reported as welte, whatever the login asks for; SQL Server
			// switches to the database the login requests and reports that one.
			t.EnvChange(1,Tokens.BVarChar("welte"),Tokens.BVarChar("master"));
			t.EnvChange(7,Tokens.BVarByte(Collation),Tokens.BVarByte(new byte[0]));
			if(requested>=512)
			{
				t.EnvChange(4,Tokens.BVarChar(requested.ToString()),Tokens.BVarChar(packetSize.ToString()));
			}
			byte[] name=Tokens.BVarChar("Microsoft SQL Server");
			t.Byte(0xAD).UShort(9+name.Length).Byte(1).Bytes(new byte[]{0x74,0,0,0x04}).Bytes(name).Bytes(new byte[]{15,0,0x07,0xD0});
			t.Done(0xFD,0,0);
			Send(t.ToArray());
			if(requested>=512)
				packetSize=requested;
		}

		void TransactionRequest(byte[] data)
		{
			int request=BitConverter.ToUInt16(data,HeadersLength(data));
			Tokens t=new Tokens();
			byte[] id=BitConverter.GetBytes(transactionId);
			if(request==5)
			{
				// BEGIN IMMEDIATE: concurrent writers wait their turn, as SQL Server's do, instead of
				// failing to take the write lock after another connection has written.
				transaction=db.BeginTransaction(false);
				transactionId=Interlocked.Increment(ref lastTransaction);
				t.EnvChange(8,Tokens.BVarByte(BitConverter.GetBytes(transactionId)),Tokens.BVarByte(new byte[0]));
			}
			else if(request==7 || request==8)
			{
				EndTransaction(request==7);
				t.EnvChange(request==7?(byte)9:(byte)10,Tokens.BVarByte(new byte[0]),Tokens.BVarByte(id));
			}
			t.Done(0xFD,0,0);
			Send(t.ToArray());
		}

		void EndTransaction(bool commit)
		{
			if(transaction!=null)
			{
				if(commit)
					transaction.Commit();
				else
					transaction.Rollback();
				transaction.Dispose();
			}
			transaction=null;
			transactionId=0;
		}

		//RPC：只有 sp_executesql（过程号 10）
		void Rpc(byte[] data)
		{
			Reader r=new Reader(data,HeadersLength(data));
			int nameLength=r.UShort();
			string proc=nameLength==0xFFFF?(r.UShort()==10?"sp_executesql":"?"):r.Text(nameLength*2);
			r.UShort();
			List<KeyValuePair<string,object>> values=new List<KeyValuePair<string,object>>();
			while(r.More)
			{
				string name=r.Text(r.Byte()*2);
				r.Byte();
				values.Add(new KeyValuePair<string,object>(name,r.Value()));
			}
			if(proc.ToLowerInvariant()!="sp_executesql" || values.Count==0)
			{
				// Only sp_executesql runs here, and any other procedure, defined or not, gets this
				// error; SQL Server runs the stored procedures defined in its database.
				Send(new Tokens().Error("Could not find stored procedure '"+proc+"'.").Done(0xFE,0x02,0).ToArray());
				return;
			}
			Execute((string)values[0].Value,values.Count>2?values.GetRange(2,values.Count-2):null,true);
		}

		void Execute(string sql,List<KeyValuePair<string,object>> parameters,bool rpc)
		{
			Tokens t=new Tokens();
			long affected=0;
			bool failed=false;
			try
			{
				using(SqliteCommand cmd=db.CreateCommand())
				{
					cmd.Transaction=transaction;
					cmd.CommandText=Program.Translate(sql);
					// A DateTime parameter becomes text to the whole second, so its milliseconds
					// are lost; SQL Server keeps datetime values with their fraction of a second.
					if(parameters!=null)
						foreach(KeyValuePair<string,object> p in parameters)
							cmd.Parameters.AddWithValue(p.Key,p.Value is DateTime?((DateTime)p.Value).ToString("yyyy-MM-dd HH:mm:ss"):p.Value??DBNull.Value);
					using(SqliteDataReader reader=cmd.ExecuteReader())
					{
						do
						{
							if(reader.FieldCount>0)
							{
								string[] names=new string[reader.FieldCount],declared=new string[reader.FieldCount];
								for(int i=0;i<names.Length;i++)
								{
									names[i]=reader.GetName(i);
									try
									{
										declared[i]=reader.GetDataTypeName(i).ToUpperInvariant();
									}
									catch(InvalidOperationException)
									{
										declared[i]="";
									}
								}
								List<object[]> rows=new List<object[]>();
								while(reader.Read())
								{
									object[] row=new object[reader.FieldCount];
									reader.GetValues(row);
									rows.Add(row);
								}
								WriteResult(t,names,declared,rows);
								t.Done(rpc?(byte)0xFF:(byte)0xFD,0x11,rows.Count);
							}
						}
						while(reader.NextResult());
						affected=Math.Max(reader.RecordsAffected,0);
					}
				}
			}
			catch(Exception e)
			{
				// Every failure is sent as error 50000, severity 16, state 1 with SQLite's
				// message, whereas SQL Server sends the number and text of the error that actually
				// occurred.
				t.Error(e.Message);
				failed=true;
			}
			if(rpc)
				t.Byte(0x79).Int(0);
			t.Done(rpc?(byte)0xFE:(byte)0xFD,(ushort)(failed?0x02:0x10),affected);
			Send(t.ToArray());
		}

		//列的类型由值决定：整数、浮点、文本（nvarchar(max)）、二进制（varbinary(max)）
		static void WriteResult(Tokens t,string[] names,string[] declared,List<object[]> rows)
		{
			// Column types come from the returned values, and from the declared type only when a
			// column holds no non-null value. So an nvarchar(200) column is described as
			// nvarchar(max), and an int column as bigint once a value passes int's range; SQL
			// Server describes each column by its declared type.
			int n=names.Length;
			byte[] kinds=new byte[n];
			for(int i=0;i<n;i++)
			{
				foreach(object[] row in rows)
					kinds[i]=Merge(kinds[i],KindOf(row[i]));
				if(kinds[i]==0)
					kinds[i]=declared[i].Contains("INT")?ColInt:declared[i].Contains("BINARY")||declared[i].Contains("IMAGE")?ColBinary:declared[i].Contains("FLOA")||declared[i].Contains("REAL")?ColFloat:ColText;
			}
			t.Byte(0x81).UShort(n);
			for(int i=0;i<n;i++)
			{
				t.Int(0).UShort(0x0001);
				switch(kinds[i])
				{
					case ColInt: t.Byte(0x26).Byte(4); break;
					case ColBigInt: t.Byte(0x26).Byte(8); break;
					case ColFloat: t.Byte(0x6D).Byte(8); break;
					case ColBinary: t.Byte(0xA5).UShort(0xFFFF); break;
					default: t.Byte(0xE7).UShort(0xFFFF).Bytes(Collation); break;
				}
				t.Bytes(Tokens.BVarChar(names[i]));
			}
			foreach(object[] row in rows)
			{
				t.Byte(0xD1);
				for(int i=0;i<n;i++)
				{
					object v=row[i];
					bool isNull=v==null || v is DBNull;
					switch(kinds[i])
					{
						case ColInt: if(isNull) t.Byte(0); else t.Byte(4).Int(Convert.ToInt32(v)); break;
						case ColBigInt: if(isNull) t.Byte(0); else t.Byte(8).Bytes(BitConverter.GetBytes(Convert.ToInt64(v))); break;
						case ColFloat: if(isNull) t.Byte(0); else t.Byte(8).Bytes(BitConverter.GetBytes(Convert.ToDouble(v))); break;
						case ColBinary: t.Plp(isNull?null:v as byte[]??Encoding.UTF8.GetBytes(Convert.ToString(v))); break;
						default: t.Plp(isNull?null:Encoding.Unicode.GetBytes(v is byte[]?Encoding.UTF8.GetString((byte[])v):Convert.ToString(v,System.Globalization.CultureInfo.InvariantCulture))); break;
					}
				}
			}
		}

		static byte KindOf(object v)
		{
			if(v==null || v is DBNull)
				return 0;
			if(v is long)
				return (long)v>=int.MinValue && (long)v<=int.MaxValue?ColInt:ColBigInt;
			if(v is double)
				return ColFloat;
			return v is byte[]?ColBinary:ColText;
		}

		static byte Merge(byte a,byte b)
		{
			if(a==0 || a==b)
				return b==0?a:b;
			if(b==0)
				return a;
			if(a<=ColFloat && b<=ColFloat)
				return Math.Max(a,b);
			return a==ColBinary || b==ColBinary?ColBinary:ColText;
		}
	}

	/// <summary>
	/// Builds a reply's token stream, little-endian as TDS wants.
	/// </summary>
	class Tokens
	{
		readonly MemoryStream s=new MemoryStream();

		public Tokens Byte(byte b) { s.WriteByte(b); return this; }
		public Tokens Bytes(byte[] b) { s.Write(b,0,b.Length); return this; }
		public Tokens UShort(int v) { return Bytes(BitConverter.GetBytes((ushort)v)); }
		public Tokens Int(int v) { return Bytes(BitConverter.GetBytes(v)); }
		public byte[] ToArray() { return s.ToArray(); }

		public static byte[] BVarChar(string text)
		{
			byte[] b=Encoding.Unicode.GetBytes(text);
			byte[] r=new byte[b.Length+1];
			r[0]=(byte)text.Length;
			Buffer.BlockCopy(b,0,r,1,b.Length);
			return r;
		}

		public static byte[] BVarByte(byte[] b)
		{
			byte[] r=new byte[b.Length+1];
			r[0]=(byte)b.Length;
			Buffer.BlockCopy(b,0,r,1,b.Length);
			return r;
		}

		public Tokens EnvChange(byte type,byte[] newValue,byte[] oldValue)
		{
			return Byte(0xE3).UShort(1+newValue.Length+oldValue.Length).Byte(type).Bytes(newValue).Bytes(oldValue);
		}

		public Tokens Done(byte token,ushort status,long count)
		{
			return Byte(token).UShort(status).UShort(0xC1).Bytes(BitConverter.GetBytes(count));
		}

		public Tokens Error(string message)
		{
			byte[] text=Encoding.Unicode.GetBytes(message);
			byte[] server=BVarChar("welte");
			Byte(0xAA).UShort(4+1+1+2+text.Length+server.Length+1+4);
			return Int(50000).Byte(1).Byte(16).UShort(message.Length).Bytes(text).Bytes(server).Byte(0).Int(1);
		}

		//PLP：总长度，一个数据块，结束标记；NULL 为全 1
		public Tokens Plp(byte[] value)
		{
			if(value==null)
				return Bytes(BitConverter.GetBytes(ulong.MaxValue));
			Bytes(BitConverter.GetBytes((ulong)value.Length));
			if(value.Length>0)
				Int(value.Length).Bytes(value);
			return Int(0);
		}
	}

	/// <summary>
	/// Reads an RPC request's parameters: nvarchar, int, datetime and varbinary (PLP when long),
	/// and NULL.
	/// </summary>
	class Reader
	{
		readonly byte[] d;
		int p;

		public Reader(byte[] data,int offset)
		{
			d=data;
			p=offset;
		}

		public bool More { get { return p<d.Length; } }
		public byte Byte() { return d[p++]; }
		public int UShort() { p+=2; return BitConverter.ToUInt16(d,p-2); }
		public string Text(int bytes) { p+=bytes; return Encoding.Unicode.GetString(d,p-bytes,bytes); }

		byte[] Take(int n)
		{
			byte[] b=new byte[n];
			Buffer.BlockCopy(d,p,b,0,n);
			p+=n;
			return b;
		}

		public object Value()
		{
			byte type=Byte();
			if(type==0x26 || type==0x6F)
			{
				Byte();
				int n=Byte();
				if(n==0)
					return null;
				byte[] b=Take(n);
				if(type==0x6F)
					return new DateTime(1900,1,1).AddDays(BitConverter.ToInt32(b,0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(b,4)*10/3.0));
				return n==1?b[0]:n==2?BitConverter.ToInt16(b,0):n==4?BitConverter.ToInt32(b,0):(object)BitConverter.ToInt64(b,0);
			}
			if(type==0xE7 || type==0xA5)
			{
				int max=UShort();
				if(type==0xE7)
					p+=5;
				byte[] b;
				if(max==0xFFFF)
					b=Plp();
				else
				{
					int n=UShort();
					b=n==0xFFFF?null:Take(n);
				}
				return b==null || type==0xA5?(object)b:Encoding.Unicode.GetString(b);
			}
			throw new InvalidDataException("TDS type 0x"+type.ToString("X2")+" is not handled by this stand-in");
		}

		byte[] Plp()
		{
			ulong total=BitConverter.ToUInt64(d,p);
			p+=8;
			if(total==ulong.MaxValue)
				return null;
			MemoryStream m=new MemoryStream();
			while(true)
			{
				int n=BitConverter.ToInt32(d,p);
				p+=4;
				if(n==0)
					break;
				m.Write(d,p,n);
				p+=n;
			}
			return m.ToArray();
		}
	}
}
