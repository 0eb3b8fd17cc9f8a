// Stands in for the HTTP kit's Cookie (namespace HTTP): a cookie read from a Set-Cookie header
// ("name=value; Domain=..; Path=..; Secure; HttpOnly"), with the access fields the kit's CookieAccessInfo copies.
using System;

namespace HTTP
{
	public class Cookie
	{
		public string name;
		public string value;
		public string domain;
		public string path = "/";
		public bool secure;
		public bool scriptAccessible = true;

		public Cookie(string cookieString)
		{
			string[] parts = cookieString.Split(';');
			int eq = parts[0].IndexOf('=');
			name = (eq < 0 ? parts[0] : parts[0].Substring(0, eq)).Trim();
			value = eq < 0 ? string.Empty : parts[0].Substring(eq + 1).Trim();
			for (int i = 1; i < parts.Length; i++)
			{
				string part = parts[i].Trim();
				int at = part.IndexOf('=');
				string key = at < 0 ? part : part.Substring(0, at);
				string arg = at < 0 ? string.Empty : part.Substring(at + 1);
				if (key.Equals("domain", StringComparison.OrdinalIgnoreCase)) domain = arg;
				else if (key.Equals("path", StringComparison.OrdinalIgnoreCase)) path = arg;
				else if (key.Equals("secure", StringComparison.OrdinalIgnoreCase)) secure = true;
				else if (key.Equals("httponly", StringComparison.OrdinalIgnoreCase)) scriptAccessible = false;
			}
		}
	}
}
