#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ca.veltania.extensions
{
	public static class TypeExtension
	{
		public static string CompactName(this Type type)
		{
			string compactName;
			if (type.IsArray)
			{
				// Recursion handles nested arrays: int[][] gives "Int32[][]".
				compactName = string.Format("{0}[]", CompactName(type.GetElementType()));
			}
			else if (type.IsGenericType)
			{
				StringBuilder compactNameBuilder = new StringBuilder();
				// Removes the backtick arity suffix: "Dictionary`2" becomes "Dictionary". A type nested
				// in a generic one, such as List<int>.Enumerator, has none and keeps its whole name.
				int arityIndex = type.Name.IndexOf('`');
				compactNameBuilder.Append(type.Name, 0, arityIndex < 0 ? type.Name.Length : arityIndex);
				compactNameBuilder.Append('<');
				// Arguments recurse, so nested generics read e.g. "List<List<Int32>>".
				compactNameBuilder.Append(string.Join(", ", type.GetGenericArguments().Select(x => x.CompactName())));
				compactNameBuilder.Append('>');
				compactName = compactNameBuilder.ToString();
			}
			else
			{
				compactName = type.Name;
			}
			return compactName;
		}

		public static IEnumerable<Tuple<string, int>> GetEnumNameValuePairs(this Type enumType)
		{
			// The cast to int[] only works for enums whose underlying type is int.
			return Array.ConvertAll((int[])enumType.GetEnumValues(),
			   value => Tuple.Create(Enum.GetName(enumType, value), value));
		}

		public static IEnumerable<T>? GetEnumValues<T>(this Type enumType)
		{
			// Returns null when T is not the given enum type itself.
			if (enumType != typeof(T))
				return null;
			return enumType.GetEnumValues() as T[];
		}
	}
}
