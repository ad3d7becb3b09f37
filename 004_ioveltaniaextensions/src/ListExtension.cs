using System;
using System.Collections.Generic;
using System.Linq;

namespace io.veltania.extensions
{
	public static class ListExtension
	{
		/// <summary>
		///		Convenience method, initializes a list to a specific size (Number of Items to add)
		/// </summary>
		/// <typeparam name="T">Type of the list's elements</typeparam>
		/// <param name="list">Instance of list to initialize</param>
		/// <param name="itemCount">Number of items in list</param>
		public static void Initialize<T>(this List<T> list, int itemCount) where T : new()
		{
			list.Clear();
			for (int i = 0; i < itemCount; i++)
			{
				list.Add(new T());
			}
		}

		/// <summary>
		/// Every slot holds the same initialValue, so for a reference type all items share one
		/// instance.
		/// </summary>
		public static void Initialize<T>(this List<T> list, int itemCount, T initialValue) where T : new()
		{
			list.Clear();
			for (int i = 0; i < itemCount; i++)
			{
				list.Add(initialValue);
			}
		}

		public static void InitializeWithDefault<T>(this List<T> list, int itemCount)
		{
			list.Clear();
			for (int i = 0; i < itemCount; i++)
			{
				list.Add(default(T));
			}
		}

		public static List<T> PickRandom<T>(this List<T> c, int count)
		{
			List<T> tempList = new List<T>(c);
			List<T> randomItems = new List<T>();
			Random rnd = new Random();
			for (int i = 0; i < count; i++)
			{
				// count above list size throws ArgumentOutOfRangeException; a new Random is made
				// per call.
				int rndIndex = rnd.Next(c.Count - i);
				// add the item to the random list
				randomItems.Add(tempList[rndIndex]);
				// remove it from the temp list
				tempList.RemoveAt(rndIndex);
			}

			return randomItems;
		}

		public static void ForEachIndex<T>(this List<T> c, Action<T, int> action)
		{
			for (int i = 0; i < c.Count; i++)
			{
				action(c[i], i);
			}
		}

		public static bool TrueForAllIndex<T>(this List<T> c, Func<T, int, bool> predicate)
		{
			for (int i = 0; i < c.Count; i++)
			{
				if (predicate(c[i], i) == false)
				{
					return false;
				}
			}
			return true;
		}
	}
}
