#nullable enable

using System.Collections;
using System.Collections.Generic;

namespace ca.veltania.collections.generic
{
	/// <summary>
	/// Read-only view of a live set: changes to the wrapped set show through it.
	/// </summary>
	public class ReadOnlyHashSet<T> : IReadOnlyCollection<T>
	{
		private readonly ISet<T> _set;

		public ReadOnlyHashSet(ISet<T> set)
		{
			_set = set;
		}

		public int Count => _set.Count;

		public bool Contains(T item)
		{
			return _set.Contains(item);
		}

		public IEnumerator<T> GetEnumerator()
		{
			return _set.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
