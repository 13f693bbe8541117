/*
 * Plays a browser for the tests. Every request goes through Send, which stores the response's
 * final URL, status, body bytes, UTF-8 text and media type for later calls to read. Fields scrapes
 * the current Text for form values with regular expressions. PostBack overlays the test's values
 * on those and posts them to the form's action, and Resolve makes relative links follow the last
 * page reached.
 */
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace WelteLio.Tests
{
	/// <summary>
	/// A cookie-keeping client that posts a page's form back as a browser does: every input,
	/// select and textarea with its current value, plus what the test types or clicks.
	/// </summary>
	public sealed class Browser
	{
		readonly HttpClient http;
		public string Url;
		public string Text;
		public byte[] Bytes;
		public string ContentType;
		public int Status;

		public Browser(string baseUrl)
		{
			http=new HttpClient(new HttpClientHandler{CookieContainer=new CookieContainer()}){BaseAddress=new Uri(baseUrl)};
		}

		public string Get(string url)
		{
			return Send(new HttpRequestMessage(HttpMethod.Get,Resolve(url)));
		}

		Uri Resolve(string url)
		{
			// Before any request, relative URLs resolve against the base address; after one, they
			// resolve against the last response URL, so BrowseCont.aspx asked for from a page
			// under /draw/ goes to /draw/BrowseCont.aspx.
			return new Uri(Url==null?http.BaseAddress:new Uri(Url),url);
		}

		string Send(HttpRequestMessage request)
		{
			HttpResponseMessage response=http.Send(request);
			// HttpClientHandler follows redirects by default and updates RequestMessage, so Url is
			// the page actually shown.
			Url=response.RequestMessage.RequestUri.ToString();
			Status=(int)response.StatusCode;
			Bytes=response.Content.ReadAsByteArrayAsync().Result;
			ContentType=response.Content.Headers.ContentType?.MediaType;
			Text=Encoding.UTF8.GetString(Bytes);
			return Text;
		}

		public Dictionary<string,string> Fields()
		{
			Dictionary<string,string> fields=new Dictionary<string,string>();
			foreach(Match tag in Regex.Matches(Text,"<input[^>]*>"))
			{
				Dictionary<string,string> a=Regex.Matches(tag.Value,"(\\w+)=\"([^\"]*)\"").ToDictionary(m=>m.Groups[1].Value,m=>WebUtility.HtmlDecode(m.Groups[2].Value));
				string type=a.GetValueOrDefault("type","text");
				// Attributes are read only in name="value" form, so a checkbox counts as checked
				// only when written as checked="..."; a checked box with no value posts "on".
				// Submit buttons are never collected, which leaves the click to the caller.
				if(a.ContainsKey("name") && (type=="text" || type=="hidden" || type=="password" || (type=="checkbox" && a.ContainsKey("checked"))))
					fields[a["name"]]=a.GetValueOrDefault("value",type=="checkbox"?"on":"");
			}
			foreach(Match select in Regex.Matches(Text,"<select name=\"([^\"]+)\"[^>]*>(.*?)</select>",RegexOptions.Singleline))
			{
				// When no option is written exactly as selected="selected" followed by value, the
				// first option's value is posted, as a browser does for a list with nothing
				// selected.
				Match option=Regex.Match(select.Groups[2].Value,"<option selected=\"selected\" value=\"([^\"]*)\"");
				if(!option.Success)
					option=Regex.Match(select.Groups[2].Value,"<option value=\"([^\"]*)\"");
				if(option.Success)
					fields[select.Groups[1].Value]=WebUtility.HtmlDecode(option.Groups[1].Value);
			}
			// Leading line breaks are trimmed because HTML drops the newline that follows the
			// opening textarea tag.
			foreach(Match area in Regex.Matches(Text,"<textarea name=\"([^\"]+)\"[^>]*>(.*?)</textarea>",RegexOptions.Singleline))
				fields[area.Groups[1].Value]=WebUtility.HtmlDecode(area.Groups[2].Value.TrimStart('\r','\n'));
			return fields;
		}

		/// <summary>Posts the current page's form with these values set; files make it multipart.</summary>
		public string PostBack(Dictionary<string,string> set,Dictionary<string,(string name,byte[] data)> files=null)
		{
			Dictionary<string,string> fields=Fields();
			foreach(KeyValuePair<string,string> f in set)
				fields[f.Key]=f.Value;
			// A page without a form action yields an empty string, which resolves to the current
			// URL.
			string action=WebUtility.HtmlDecode(Regex.Match(Text,"<form [^>]*action=\"([^\"]*)\"").Groups[1].Value);
			return Post(action,fields,files);
		}

		public string Post(string url,Dictionary<string,string> fields,Dictionary<string,(string name,byte[] data)> files=null)
		{
			// With files, every field and every file becomes a multipart part, and each file is
			// labelled application/msword whatever its name; without files the fields go
			// URL-encoded.
			HttpContent content=new FormUrlEncodedContent(fields);
			if(files!=null)
			{
				string boundary="----welte"+Guid.NewGuid().ToString("N");
				MemoryStream body=new MemoryStream();
				void Write(string s) { byte[] b=Encoding.UTF8.GetBytes(s); body.Write(b,0,b.Length); }
				foreach(KeyValuePair<string,string> f in fields)
					Write("--"+boundary+"\r\nContent-Disposition: form-data; name=\""+f.Key+"\"\r\n\r\n"+f.Value+"\r\n");
				foreach(KeyValuePair<string,(string name,byte[] data)> f in files)
				{
					Write("--"+boundary+"\r\nContent-Disposition: form-data; name=\""+f.Key+"\"; filename=\""+f.Value.name+"\"\r\nContent-Type: application/msword\r\n\r\n");
					body.Write(f.Value.data,0,f.Value.data.Length);
					Write("\r\n");
				}
				Write("--"+boundary+"--\r\n");
				content=new ByteArrayContent(body.ToArray());
				content.Headers.TryAddWithoutValidation("Content-Type","multipart/form-data; boundary="+boundary);
			}
			return Send(new HttpRequestMessage(HttpMethod.Post,Resolve(url)){Content=content});
		}

		/// <summary>The two-step login: credentials first (hide1=0), then the chosen role (hide1=1).</summary>
		public string Login(string user,string role,string password)
		{
			Get("/Logon.aspx");
			PostBack(new Dictionary<string,string>{["name"]=user,["Password"]=password,["hide1"]="0"});
			// A null role takes the first option; a role text that no option shows makes First
			// throw.
			Match option=Regex.Matches(Text,"<option value=\"([^\"]*)\">([^<]*)</option>").First(m=>role==null || m.Groups[2].Value==role);
			return PostBack(new Dictionary<string,string>{["name"]=user,["Password"]="",["hide1"]="1",["RoleList"]=option.Groups[1].Value});
		}

		/// <summary>Clicks a grid's command button in the row that shows this key.</summary>
		public string Click(string key,string label)
		{
			// The key must be a whole cell's text, because it is searched for with > and < around
			// it.
			foreach(Match row in Regex.Matches(Text,"<tr.*?</tr>",RegexOptions.Singleline))
				if(row.Value.Contains(">"+key+"<"))
				{
					Match button=Regex.Match(row.Value,"<input type=\"submit\" name=\"([^\"]+)\" value=\""+label+"\"");
					Assert.True(button.Success,"no "+label+" button for "+key);
					return PostBack(new Dictionary<string,string>{[button.Groups[1].Value]=label});
				}
			throw new Xunit.Sdk.XunitException(key+" is not listed on "+Url);
		}

		/// <summary>The document numbers that the current grid lists, in order.</summary>
		public List<string> Numbers()
		{
			// Cells made of four digits, one capital letter and more digits, such as 2025C17,
			// count as document numbers.
			return Regex.Matches(Text,"<td>(\\d{4}[A-Z]\\d+)</td>").Select(m=>m.Groups[1].Value).ToList();
		}
	}
}
