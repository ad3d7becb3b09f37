/*
 * Both overloads return the exception's ToString text: type, message, inner exceptions and stack
 * trace.
 */
using System;

namespace io.veltania.extensions
{
	public static class ExceptionExtension
	{
		public static string ToVerboseString(this Exception e, string lineReturnChars)
		{
			return e.ToString();
		}

		public static string ToVerboseString(this Exception e)
		{
			return e.ToString();
		}
	}
}
