/*
 * Fills, samples and walks List<T> instances. The Initialize methods clear the list first, so they
 * replace its contents rather than append to them. PickRandom draws without replacement from a
 * copy and leaves the source list unchanged.
 */
#nullable enable

using System;
using System.Collections.Generic;

namespace ca.veltania.extensions
{
	public static class ListExtension
	{
		public static void Initialize<T>(this List<T> list, int itemCount) where T : new()
		{
			list.Clear();
			for (int i = 0; i < itemCount; i++)
				list.Add(new T());
		}

		public static void Initialize<T>(this List<T> list, int itemCount, T initialValue) where T : new()
		{
			list.Clear();
			// For a reference type, every slot holds the same instance, so changing one item
			// changes all of them.
			for (int i = 0; i < itemCount; i++)
				list.Add(initialValue);
		}

		public static void InitializeWithDefault<T>(this List<T> list, int itemCount)
		{
			list.Clear();
			for (int i = 0; i < itemCount; i++)
				list.Add(default(T));
		}


		public static List<T> PickRandom<T>(this List<T> list, int count)
		{
			int i;
			List<T> copyOfList = new List<T>(list);
			List<T> randomList = new List<T>();
			Random random = new Random();
			// Applies the fischer-yates algorithm
			// to pick items in a list at random
			// http://en.wikipedia.org/wiki/Fisher-Yates_shuffle
			for (i = 0; i < count; i++)
			{
				// list.Count - i equals the copy's current size because one item is removed per
				// pass, and removing the pick means no position is drawn twice.
				int r = random.Next(list.Count - i);
                randomList.Add(copyOfList[r]);
				copyOfList.RemoveAt(r);

			}

			return randomList;
		}

        public static void ForEachIndex<T>(this List<T> list, Action<T,int> action)
        {
            for (int i = 0; i < list.Count; i++)
            {
                action(list[i], i);
            }
        }

        public static bool TrueForAllIndex<T>(this List<T> list, Func<T,int, bool> predicate)
        {
            for (int i = 0; i < list.Count; i++)
            {
                // Stops at the first false, so later items are not tested; an empty list yields
                // true.
                if(!predicate(list[i], i))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
