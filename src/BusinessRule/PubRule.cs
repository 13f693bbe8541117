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


		
	}
}
