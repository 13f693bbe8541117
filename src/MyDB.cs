/*
 * Reads the connection string as the root element's text of Connection.xml in the application
 * folder, loading the file on every call.
 */
using System.Xml;
using System.Web;

namespace WelteLio
{
	/// <summary>
	/// MyDB 的摘要说明。
	/// </summary>
	public class MyDB
	{
		public MyDB()
		{

		}

		public string GetConnectionString()
		{
			string filePath = HttpContext.Current.Request.PhysicalApplicationPath.ToString()+"\\Connection.xml";
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.XmlResolver = null;
			xmlDoc.Load(filePath);
			XmlNode root = xmlDoc.DocumentElement;
			return ( root.InnerText );
		}
	}
}
