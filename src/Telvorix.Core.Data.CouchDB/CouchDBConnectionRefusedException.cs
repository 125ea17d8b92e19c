/*
 * Exception subclass with no state of its own: each constructor passes its message and inner
 * exception straight to Exception.
 */
using System;

namespace Telvorix.Core.Data.CouchDB
{
	public class CouchDBConnectionRefusedException : Exception
	{
		public CouchDBConnectionRefusedException(string message) : base(message) { }
		public CouchDBConnectionRefusedException(string message, Exception innerException) : base(message, innerException) { }
		/// <summary>
		/// Message then falls back to Exception's default text.
		/// </summary>
		public CouchDBConnectionRefusedException() { }
	}
}
