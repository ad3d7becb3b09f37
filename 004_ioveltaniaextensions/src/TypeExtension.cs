using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace io.veltania.extensions
{
	public static class TypeExtension
	{
		public static string CompactName(this Type type)
		{
			if (type.IsArray)
			{
				// Recursion gives "Int32[]" for int[]; jagged arrays nest, e.g. "Int32[][]".
				return string.Format("{0}[]", CompactName(type.GetElementType()));
			}

			if (type.IsGenericType == false)
			{
				return type.Name;
			}

			var sb = new StringBuilder();
			// Strips the generic arity suffix, e.g. "List`1" becomes "List". A type nested in a
			// generic one, such as List<int>.Enumerator, has none and keeps its whole name.
			int arityIndex = type.Name.IndexOf('`');
			sb.Append(arityIndex < 0 ? type.Name : type.Name.Substring(0, arityIndex));
			sb.Append("<");
			sb.Append(string.Join(", ", type.GetGenericArguments().Select(t => t.CompactName())));
			sb.Append(">");
			return sb.ToString();
		}

		public static IEnumerable<Tuple<string, int>> GetEnumNameValuePairs(this Type enumType)
		{
			// The cast to int[] only works for enums whose underlying type is int; others throw
			// InvalidCastException.
			return Array.ConvertAll((int[])enumType.GetEnumValues(), value => new Tuple<string, int>(Enum.GetName(enumType, value), value));
		}

		/// <summary>
		/// Returns all values of a given enum
		/// </summary>
		public static IEnumerable<T> GetEnumValues<T>(this Type enumType)
		{
			// Returns null unless T is exactly enumType.
			return enumType != typeof(T) ? null : ((T[])enumType.GetEnumValues()).AsEnumerable();
		}
	}
}
