/*
 * Runs start.sh, found by walking up from the test output folder, with fixed ports and WELTE_DB
 * pointing into a new temp folder. The constructor reads the script's output until the line
 * announcing the logon page, then takes BaseUrl from it. Through the collection fixture below, one
 * instance serves every class marked "site", so all tests share the same site and data. Read
 * queries the database file directly, Login hands back a browser already logged in, and Dispose
 * stops the script and deletes the folder.
 */
using System.Diagnostics;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using Xunit;

namespace WelteLio.Tests
{
	/// <summary>
	/// One running site for the whole run: start.sh on its own ports and a fresh database.
	/// </summary>
	public sealed class Site : IDisposable
	{
		public readonly string BaseUrl;
		readonly Process process;
		/// <summary>
		/// The field initializer runs before the constructor body, so the folder exists before
		/// WELTE_DB points at it.
		/// </summary>
		readonly string dataDir=Directory.CreateTempSubdirectory("welte-test").FullName;

		public Site()
		{
			string root=AppContext.BaseDirectory;
			// This climbs one parent folder at a time. If no ancestor holds start.sh, root turns
			// null at the top and Path.Combine throws.
			while(!File.Exists(Path.Combine(root,"start.sh")))
				root=Path.GetDirectoryName(root);
			ProcessStartInfo info=new ProcessStartInfo("bash",Path.Combine(root,"start.sh")){RedirectStandardOutput=true,RedirectStandardError=true};
			info.Environment["WELTE_PORT"]="18080";
			info.Environment["WELTE_FASTCGI_PORT"]="19000";
			info.Environment["WELTE_DB"]=Path.Combine(dataDir,"welte.db");
			process=Process.Start(info);
			string output="";
			// Standard error is drained in the background while standard output is read line by
			// line, so a full error pipe cannot stall the script. Its text is used only in the
			// failure message.
			Task<string> errors=process.StandardError.ReadToEndAsync();
			string line;
			while((line=process.StandardOutput.ReadLine())!=null)
			{
				output+=line+"\n";
				Match m=Regex.Match(line,@"running: (http://\S+/)Logon\.aspx");
				if(m.Success)
				{
					BaseUrl=m.Groups[1].Value;
					return;
				}
			}
			// This is reached only when standard output closes without the announcing line.
			// errors.Result waits for standard error to end, so the message carries both streams.
			throw new InvalidOperationException("start.sh did not start the site:\n"+output+errors.Result);
		}

		/// <summary>One value read straight from the stand-in's database file, for what no page shows.</summary>
		public string Read(string sql)
		{
			using SqliteConnection c=new SqliteConnection("Data Source="+Path.Combine(dataDir,"welte.db")+";Pooling=False");
			// With Pooling=False the file is released when the connection is disposed, instead of
			// staying open in a pool.
			c.Open();
			// This returns the first column of the first row. Convert.ToString turns a null or
			// DBNull result into an empty string.
			return Convert.ToString(new SqliteCommand(sql,c).ExecuteScalar());
		}

		/// <summary>
		/// The default password "123" is the one every test user logs in with, which is why
		/// ManageTests restores it.
		/// </summary>
		public Browser Login(string user,string role=null,string password="123")
		{
			Browser b=new Browser(BaseUrl);
			b.Login(user,role,password);
			return b;
		}

		public void Dispose()
		{
			// This sends TERM to the script through the kill command and waits up to 30 seconds
			// for it to exit. Only then is the data folder deleted, with its contents.
			Process.Start("kill",new[]{"-TERM",process.Id.ToString()}).WaitForExit();
			process.WaitForExit(30000);
			Directory.Delete(dataDir,true);
		}
	}

	/// <summary>
	/// This binds the name "site" to the Site fixture. xUnit builds one Site before the
	/// collection's first test and disposes it after the last, and it does not run tests within one
	/// collection in parallel.
	/// </summary>
	[CollectionDefinition("site")]
	public class SiteCollection : ICollectionFixture<Site>
	{
	}
}
