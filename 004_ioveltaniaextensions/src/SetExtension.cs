using System.Collections.Generic;
using io.veltania.collections.generic;

namespace io.veltania.extensions
{
	public static class SetExtension
	{
		/// <summary>
		///		Converts an ISet<> instance to it's read-only variant
		/// </summary>
		/// <typeparam name="T">Type of ISet which this method is invoked upon</typeparam>
		/// <param name="s">Instance of ISet which this method is invoked upon</param>
		/// <returns>
		///		A read-only instance of the original set in the form of an ReadOnlyHashSet<>
		/// </returns>
		public static ReadOnlyHashSet<T> AsReadOnly<T>(this ISet<T> s)
		{
			return new ReadOnlyHashSet<T>(s);
		}

		/// <summary>
		/// Duplicates, in the set or in elements, are ignored by HashSet.Add.
		/// </summary>
		public static void Add<T>(this HashSet<T> s, IEnumerable<T> elements)
		{
			foreach (var element in elements)
			{
				s.Add(element);
			}
		}
	}
}
