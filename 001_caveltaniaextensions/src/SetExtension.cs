#nullable enable

using ca.veltania.collections.generic;
using System.Collections.Generic;


namespace ca.veltania.extensions
{
	public static class SetExtension
	{
		/// <summary>
		/// Returns a read-only wrapper
		/// </summary>
		public static ReadOnlyHashSet<T> AsReadOnly<T>(this ISet<T> s)
		{
			// The wrapper is built over the given set, not a snapshot taken now.
			return new ReadOnlyHashSet<T>(s);
		}

		/// <summary>
		/// Add elements to the set using the IEnumerable interface.
		/// </summary>
		public static void Add<T>(this HashSet<T> s, IEnumerable<T> elements)
		{
			// Duplicates, within elements or already present, are skipped by HashSet.Add.
			foreach (var item in elements)
				s.Add(item);
		}
	}
}
