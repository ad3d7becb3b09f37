/*
 * Extension methods over IEnumerable<T>. ExceptElementsOf, FindAll and Append use yield return, so
 * their work happens only when the result is enumerated. The remaining helpers walk the sequence
 * immediately to run actions, find an index, check a predicate or count elements.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace io.veltania.extensions
{
	public static class EnumerableExtension
	{
		#region ExceptElementsOf

		public static IEnumerable<T> ExceptElementsOf<T>(this IEnumerable<T> enumerable, IEnumerable<T> exceptions)
		{
			// Materialized once when enumeration starts. Each lookup then uses the default
			// equality and scans the list linearly.
			var exceptionList = exceptions.ToList();
			foreach (var element in enumerable)
			{
				if (!exceptionList.Contains(element))
				{
					yield return element;
				}
			}
		}

		#endregion

		#region ForEach

		public static void ForEach<T>(this IEnumerable<T> enumerable, Action<T> action)
		{
			foreach (var element in enumerable)
			{
				action(element);
			}
		}

		#endregion

		#region FindAll

		public static IEnumerable<T> FindAll<T>(this IEnumerable<T> enumerable, Predicate<T> predicate)
		{
			foreach (var element in enumerable)
			{
				if (predicate(element))
				{
					yield return element;
				}
			}
		}

		#endregion

		#region Append

		/// <summary>
		/// Yields all of first, then all of second, lazily and without copying either sequence.
		/// </summary>
		public static IEnumerable<T> Append<T>(this IEnumerable<T> first, IEnumerable<T> second)
		{
			foreach (var element in first)
			{
				yield return element;
			}

			foreach (var element in second)
			{
				yield return element;
			}
		}

		#endregion

		public static bool AllEquals<T>(this IEnumerable<T> enumerable)
		{
			// The unqualified call binds to this class's non-generic Count, which walks the whole
			// sequence. Together with First and All, the input may be enumerated up to three
			// times.
			if (Count(enumerable) == 0)
			{
				return true;
			}

			var first = enumerable.First();
			// {2, 2, 2} compares each element to the first 2 and returns true; an empty sequence
			// already returned true.
			return enumerable.All(t => t.Equals(first));
		}

		public static int IndexOfFirst<T>(this IEnumerable<T> enumerable, Predicate<T> predicate)
		{
			int index = 0;
			foreach (var element in enumerable)
			{
				if (predicate(element))
				{
					return index;
				}
				index++;
			}
			// -1 means no element matched, including for an empty sequence.
			return -1;
		}

		/// <summary>
		/// generic and highly efficient way of iterating through an IEnumerable with index checking
		/// </summary>
		/// <typeparam name="T">enumerable type to validate items against</typeparam>
		/// <param name="enumerable">IEnumerable instance</param>
		/// <param name="predicate">predicate with index</param>
		/// <returns>whether predicate is true for all items with their current index</returns>
		public static bool TrueForAllIndex<T>(this IEnumerable<T> enumerable, Func<T, int, bool> predicate)
		{
			int index = 0;
			foreach (var element in enumerable)
			{
				// Stops at the first failing element, so later elements are never passed to the
				// predicate.
				if (predicate(element, index) == false)
				{
					return false;
				}
				index++;
			}
			return true;
		}

		public static int Count(this IEnumerable enumerable)
		{
			int count = 0;
			foreach (var element in enumerable)
			{
				count++;
			}
			return count;
		}

	}
}
