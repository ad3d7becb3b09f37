/*
 * Adds per-element iteration and appending a sequence to ObservableCollection<T>.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace io.veltania.extensions
{
	public static class ObservableCollectionExtension
	{
		public static void ForEach<T>(this ObservableCollection<T> collection, System.Action<T> action)
		{
			foreach (var element in collection)
			{
				action(element);
			}
		}

		public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> range)
		{
			foreach (var element in range)
			{
				// Each Add raises its own CollectionChanged notification, one per appended
				// element.
				collection.Add(element);
			}
		}
	}
}
