// Stands in for the HTTP kit's Response (namespace HTTP): the status, the body and the headers of an answer
// that the Request stand-in got from System.Net.Http.HttpClient.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace HTTP
{
	public class Response
	{
		public int status;
		public byte[] bytes;

		readonly Dictionary<string, List<string>> headers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

		public string Text { get { return Encoding.UTF8.GetString(bytes); } }

		public Response(HttpResponseMessage answer)
		{
			status = (int)answer.StatusCode;
			bytes = answer.Content.ReadAsByteArrayAsync().Result;
			foreach (var header in answer.Headers.Concat(answer.Content.Headers))
			{
				headers[header.Key] = header.Value.ToList();
			}
		}

		public List<string> GetHeaders(string name)
		{
			List<string> values;
			return headers.TryGetValue(name, out values) ? values : new List<string>();
		}
	}
}
