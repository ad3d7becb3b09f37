using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace io.veltania.extensions
{
	public static class DictionaryExtension
	{
		/// <summary>
		///		Converts an IDictionary<> object to the ReadOnlyDictionary equivalent
		/// </summary>
		/// <typeparam name="T">Key parameter type of the dictionary</typeparam>
		/// <typeparam name="V">Value parameter type of the dictionary</typeparam>
		/// <param name="dict">IDictionary<>Read/Write instance to be converted!</param>
		/// <returns>
		///		A ReadOnlyDictionary<> which is essentially a 'copy-restricted' view of the original
		///		IDictionary<> container.
		/// </returns>
		public static ReadOnlyDictionary<T, V> AsReadOnly<T, V>(this IDictionary<T, V> dict)
		{
			// The result wraps dict rather than copying it, so later changes to dict show through.
			return new ReadOnlyDictionary<T, V>(dict);
		}

		/// <summary>
		///		Converts an IDictionary object to an enumerable collection of tuple objects
		///		representing each key-value pair as a Tuple
		/// </summary>
		/// <typeparam name="T">Dictionary's key type</typeparam>
		/// <typeparam name="V">Dictionary's value type</typeparam>
		/// <param name="dict">IDictionary instance</param>
		/// <returns>
		///		A enumerable collection representing each key-value pair in the original IDictionary as a tuple
		/// </returns>
		public static IEnumerable<Tuple<T, V>> ToTupleEnumerable<T, V>(this IDictionary<T, V> dict)
		{
			// Lazy: dict is read on each enumeration, not at this call.
			return dict.Select(kvp => Tuple.Create(kvp.Key, kvp.Value));
		}

		public static List<Tuple<T, V>> ToTupleList<T, V>(this IDictionary<T, V> dict)
		{
			return dict.Select(kvp => Tuple.Create(kvp.Key, kvp.Value)).ToList();
		}

		public static Dictionary<T, V> FromTupleList<T, V>(this List<Tuple<T, V>> list)
		{
			Dictionary<T, V> dict = new Dictionary<T, V>();
			// Duplicate keys throw ArgumentException from Dictionary.Add, as do null keys.
			list.ForEach(tpl => dict.Add(tpl.Item1, tpl.Item2));
			return dict;
		}

		public static List<Tuple<U, V>> ToTupleList<T, V, U>(this IDictionary<T, V> dict, Func<T, U> keyConverter)
		{
			return dict.Select(kvp => Tuple.Create(keyConverter(kvp.Key), kvp.Value)).ToList();
		}

		public static Dictionary<T, V> FromTupleList<T, V, U>(this List<Tuple<U, V>> list, Func<U, T> keyConverter)
		{
			Dictionary<T, V> dict = new Dictionary<T, V>();
			// Two source keys that convert to the same key throw on Add.
			list.ForEach(tpl => dict.Add(keyConverter(tpl.Item1), tpl.Item2));
			return dict;
		}

		/// <summary>
		/// Type parameters are ordered differently from the key-converting overload; U is the key
		/// and T the original value type.
		/// </summary>
		public static List<Tuple<U, V>> ToTupleList<T, V, U>(this IDictionary<U, T> dict, Func<T, V> valConverter)
		{
			return dict.Select(kvp => Tuple.Create(kvp.Key, valConverter(kvp.Value))).ToList();
		}

		public static Dictionary<U, T> FromTupleList<T, V, U>(this List<Tuple<U, V>> list, Func<V, T> valConverter)
		{
			Dictionary<U, T> dict = new Dictionary<U, T>();
			list.ForEach(tpl => dict.Add(tpl.Item1, valConverter(tpl.Item2)));
			return dict;
		}
	}
}
