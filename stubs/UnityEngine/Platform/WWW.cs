// Stand-in for Unity: UnityEngine.WWW, only its URL escaping.
using System.Text;

namespace UnityEngine
{
	public class WWW
	{
		public static string EscapeURL(string s)
		{
			StringBuilder sb = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(s))
			{
				if (b == ' ')
					sb.Append('+');
				else if (b < 32 || b > 126 || "@&;:<>=?\"'/\\!#%+$,{}|^[]`".IndexOf((char)b) >= 0)
					sb.Append('%').Append(b.ToString("x2"));
				else
					sb.Append((char)b);
			}
			return sb.ToString();
		}
	}
}
