/*
 * Splits semicolon-terminated lists, and hashes and verifies passwords for FlowRule.IsInTusername.
 */
namespace WelteLio.BusinessRule
{
	public class PubRule
	{
		public PubRule()
		{
			
		}
		//返回一个解码的ArrayList
		public System.Collections.ArrayList DeCode(string ss)
		{
			System.Collections.ArrayList tempal=new System.Collections.ArrayList();
			string temps="";
			// Only pieces ended by ';' are returned, and empty pieces are kept: "a;;b" gives "a"
			// and "", and the trailing "b" is dropped.
			for(int i=0;i<ss.Length;i++)
			{
				if(ss[i]!=';')
					temps=temps+ss[i];
				else
				{
					tempal.Add(temps);
					temps="";
				}
			}
			return tempal;
		}

		//口令以加盐的 PBKDF2 散列保存："pbkdf2$盐$散列"，合起来不超过 tusername.password 的 50 个字符
		public string HashPassword(string password)
		{
			// An 8-byte salt is 12 Base64 characters and the 20-byte digest is 28, so the stored
			// value is 48 characters.
			byte[] salt=new byte[8];
			new System.Security.Cryptography.RNGCryptoServiceProvider().GetBytes(salt);
			return "pbkdf2$"+System.Convert.ToBase64String(salt)+"$"+Digest(password,salt);
		}

		private string Digest(string password,byte[] salt)
		{
			return System.Convert.ToBase64String(new System.Security.Cryptography.Rfc2898DeriveBytes(password,salt,10000).GetBytes(20));
		}

		//口令是否与保存的值相符；不是散列的（早先以明文保存的）照旧直接比较
		public bool PasswordMatches(string password,string stored)
		{
			string[] parts=stored.Split('$');
			// A value not in the three-part pbkdf2 form is compared as plain text.
			if(parts.Length!=3 || parts[0]!="pbkdf2")
				return password==stored;
			return Digest(password,System.Convert.FromBase64String(parts[1]))==parts[2];
		}


		
	}
}
