/*
 * Adds ForEach and AddRange to ObservableCollection<T>; AddRange calls Add once per item, so
 * subscribers get one change notification per added element.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ca.veltania.extensions
{
	public static class ObservableCollectionExtension
	{
		public static void ForEach<T>(this ObservableCollection<T> collection, Action<T> action)
		{
			foreach(T item in collection)
			{
				action(item);
			}
		}

		public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> range)
		{
			foreach (T item in range)
			{
				collection.Add(item);
			}
		}
	}
}
