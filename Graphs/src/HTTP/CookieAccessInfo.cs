/*
 * Holds the domain, path, secure flag and script-access flag that describe where a cookie may be
 * sent or read. Constructors that omit the flags leave secure false and scriptAccessible true; the
 * last constructor copies all four values from an existing Cookie.
 */
using UnityEngine;

namespace HTTP
{
	public class CookieAccessInfo
	{
		public string domain;
		public string path;
		public bool secure;
		public bool scriptAccessible = true;
		
		
		public CookieAccessInfo(string domain, string path)
		{
			this.domain = domain;
			this.path = path;
		}
		
		public CookieAccessInfo(string domain, string path, bool secure)
		{
			this.domain = domain;
			this.path = path;
			this.secure = secure;
		}
		
		public CookieAccessInfo(string domain, string path, bool secure, bool scriptAccessible)
		{
			this.domain = domain;
			this.path = path;
			this.secure = secure;
			this.scriptAccessible = scriptAccessible;
		}
		
		public CookieAccessInfo(Cookie cookie)
		{
			this.domain = cookie.domain;
			this.path = cookie.path;
			this.secure = cookie.secure;
			this.scriptAccessible = cookie.scriptAccessible;
		}
	}
}
