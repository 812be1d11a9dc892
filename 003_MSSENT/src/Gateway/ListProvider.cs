/*
 * Serves the count and copied slices of a given list through IItemsProvider, so callers can page
 * through items in ranges.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MS.SENT.Gateway
{
	public class ListProvider<T> : IItemsProvider<T>
	{
		IList<T> _innerList;

		public ListProvider(IList<T> items)
		{
			if (items == null)
			{
				throw new ArgumentNullException("items");
			}

			_innerList = items;
		}

		public int FetchCount()
		{
			return _innerList.Count;
		}

		public IList<T> FetchRange(int startIndex, int count)
		{
			// A start index past the end gives an empty list, and a count that runs past the end
			// is cut short.
			return _innerList.Skip(startIndex).Take(count).ToList();
		}
	}
}
