/*
 * Extension methods for Collection<T>. They can reset it to a given number of items, iterate with
 * or without indices, and test a predicate over a range or over all items. They can also draw
 * random items without replacement and remove items that match a condition. Each Initialize
 * variant clears existing contents before adding.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace io.veltania.extensions
{
	public static class CollectionExtension
	{
		public static void Initialize<T>(this Collection<T> c, int itemCount) where T : new()
		{
			c.Clear();
			for (int i = 0; i < itemCount; i++)
			{
				c.Add(new T());
			}
		}

		public static void InitializeToDefault<T>(this Collection<T> c, int itemCount)
		{
			c.Clear();
			for (int i = 0; i < itemCount; i++)
			{
				c.Add(default(T));
			}
		}

		public static void InitializeWithValue<T>(this Collection<T> c, int itemCount, T initialValue)
		{
			c.Clear();
			for (int i = 0; i < itemCount; i++)
			{
				c.Add(initialValue);
			}
		}

		public static void ForEach<T>(this Collection<T> c, Action<T> action)
		{
			foreach (var item in c)
			{
				action(item);
			}
		}

		public static void ForEachIndex<T>(this Collection<T> c, Action<T, int> action)
		{
			for (int i = 0; i < c.Count; i++)
			{
				action(c[i], i);
			}
		}

		#region TrueForAll

		/// <summary>
		/// startIndex + count must not exceed Count, or the indexer throws; a count of zero or less
		/// does nothing.
		/// </summary>
		public static void ForIndexRange<T>(this Collection<T> c, int startIndex, int count, Action<T, int> action)
		{
			for (int i = startIndex; i < startIndex + count; i++)
			{
				action(c[i], i);
			}
		}

		public static bool TrueForIndexRange<T>(this Collection<T> c, int startIndex, int count, Predicate<T> p)
		{
			for (int i = startIndex; i < startIndex + count; i++)
			{
				if (p(c[i]) == false)
				{
					return false;
				}
			}
			return true;
		}

		public static bool TrueForAll<T>(this Collection<T> c, Predicate<T> p)
		{
			// Empty collections return true, since the range loop never runs.
			return TrueForIndexRange(c, 0, c.Count, p);
		}

		#endregion

		/// <summary>
		/// Draws without replacement from a copy, so the collection itself is untouched. count must
		/// not exceed the collection's size.
		/// </summary>
		public static List<T> PickRandom<T>(this Collection<T> c, int count)
		{
			List<T> tempList = new List<T>(c);
			List<T> randomItems = new List<T>();
			Random rnd = new Random();
			for (int i = 0; i < count; i++)
			{
				// The bound shrinks by one each pass to match the copy's current length after each
				// RemoveAt.
				int rndIndex = rnd.Next(c.Count - i);
				// add the item to the random list
				randomItems.Add(tempList[rndIndex]);
				// remove it from the temp list
				tempList.RemoveAt(rndIndex);
			}

			return randomItems;
		}

		public static void RemoveIf<T>(this Collection<T> collection,
			Predicate<T> condition)
		{
			// build a list of items to remove
			List<T> itemsToBeRemoved = new List<T>();
			// Matches are gathered first because removing from the collection inside this foreach
			// would throw InvalidOperationException.
			foreach (T item in collection)
			{
				if (condition(item) == true)
				{
					itemsToBeRemoved.Add(item);
				}
			}

			// remove the items without another iteration
			itemsToBeRemoved.ForEach(item => collection.Remove(item));
		}

	}
}
