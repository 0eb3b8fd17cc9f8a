// Stands in for the HTTP kit's Request (namespace HTTP; the kit's own CookieAccessInfo, DiskCacheOperation and
// HTTPException sit in Graphs/src/HTTP). It hands the request on to System.Net.Http.HttpClient on a worker
// thread; the caller polls isDone (e.g. from a coroutine) and then reads response or exception.
// The stand-in reaches only loopback services (the online service's stand-in); any other host fails as a network failure.
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace HTTP
{
	public class Request
	{
		static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false }) { Timeout = TimeSpan.FromSeconds(40) };

		readonly string method;
		readonly string uri;
		readonly byte[] bytes;
		public Response response;
		public Exception exception;

		volatile bool done;
		readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public bool isDone { get { return done; } }

		public Request(string method, string uri, byte[] bytes)
		{
			this.method = method;
			this.uri = uri;
			this.bytes = bytes;
		}

		public void SetHeader(string name, string value)
		{
			headers[name] = value;
		}

		public void Send()
		{
			try
			{
				Uri target = new Uri(uri);
				if (!target.IsLoopback)
				{
					throw new HTTPException("only loopback hosts are reachable: " + target.Host);
				}
				HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), target);
				if (bytes != null)
				{
					message.Content = new ByteArrayContent(bytes);
				}
				foreach (KeyValuePair<string, string> header in headers)
				{
					if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
					{
						message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
					}
				}
				using (HttpResponseMessage answer = client.Send(message))
				{
					response = new Response(answer);
				}
			}
			catch (Exception e)
			{
				exception = e;
			}
			done = true;
		}
	}
}
