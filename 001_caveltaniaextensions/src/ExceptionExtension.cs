/*
 * Builds a multi-line text dump of an exception, one "Name=value" field per line, each preceded by
 * the caller's line-return string. ExceptionToString recurses down the InnerException chain and
 * nests each inner dump after "InnerException=". For a FaultException<ExceptionDetail> it also
 * appends the fault's ExceptionDetail chain, which ExceptionDetailToString renders the same way.
 * The parameterless ToVerboseString uses AppInfo.LineReturn as the separator.
 */
#nullable enable

using System;
using System.Linq;
using System.ServiceModel;

namespace ca.veltania.extensions
{
    public static class ExceptionExtension
    {
        public static string ToVerboseString(this Exception e, string lineReturnChars)
        {
            return ExceptionToString(e, lineReturnChars);
        }

		public	static string ToVerboseString(this Exception e)
		{
			return e.ToVerboseString(AppInfo.LineReturn);
		}

		public static string ExceptionToString(Exception e, string lineReturnChars)
		{
			string targetSite = string.Empty;
			if (e.TargetSite != null)
			{
				targetSite = e.TargetSite.Name;
			}
			string data = string.Empty;
			if (e.Data != null && e.Data.Count > 0)
			{
				string[] dataValues = new string[e.Data.Count];
				int i = 0;
				foreach (object key in e.Data.Keys)
				{
					// Entries follow the Data dictionary's key order, e.g. keys a and b with
					// values 1 and 2 give "a=>1;b=>2".
					dataValues[i++] = string.Format("{0}=>{1}", key, e.Data[key]);
				}
				data = string.Join(";", dataValues);
			}
			string innerException = string.Empty;
			if (e.InnerException != null)
			{
				innerException = ExceptionToString(e.InnerException, lineReturnChars);
			}
			string detail = string.Empty;
			// Only this fault form carries a detail chain; for any other exception
			// "ExceptionDetail=" stays empty.
			if (e is FaultException<ExceptionDetail>)
			{
				FaultException<ExceptionDetail> fault = e as FaultException<ExceptionDetail>;
				if (fault.Detail != null)
				{
					detail = ExceptionDetailToString(fault.Detail, lineReturnChars);
				}
			}

			// Because {0} starts every field, the text opens with a line return, and a nested dump
			// begins on its own line after "InnerException=".
			return string.Format(
				"{0}Type={1}{0}Message={2}{0}StackTrace={3}{0}Source={4}" + 
				"{0}TargetSite={5}{0}Data={6}" + 
				"{0}InnerException={7}{0}ExceptionDetail={8}",
				lineReturnChars,
				e.GetType().Name,
				e.Message,
				e.StackTrace,
				e.Source,
				targetSite,
				data,
				innerException,
				detail
				);
		}

		public static string ExceptionDetailToString(ExceptionDetail d, string lineReturnChars)
		{
			string innerException = string.Empty;
			if (d.InnerException != null)
			{
				innerException = ExceptionDetailToString(d.InnerException, lineReturnChars);
			}
			return string.Format(
				"{0}Type={1}{0}Message={2}{0}StackTrace={3}" +
				"{0}InnerException={4}",
				lineReturnChars,
				d.Type,
				d.Message,
				d.StackTrace,
				innerException
				);
		}

	}
}
