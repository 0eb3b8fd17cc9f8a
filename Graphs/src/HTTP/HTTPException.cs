/*
 * Exception type for HTTP errors that carries only a message.
 */
using System;

namespace HTTP
{
	public class HTTPException : Exception
	{
        public HTTPException(string message): base(message) {}
	}
}
