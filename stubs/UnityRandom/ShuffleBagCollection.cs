// Stand-in for the UnityRandom plug-in (namespace URandom): its shuffle bag, which hands out its items in random
// order without repeats and refills itself once every item has been drawn.
using System;
using System.Collections.Generic;

namespace URandom
{
	public class ShuffleBagCollection<T>
	{
		readonly List<T> items = new List<T>();
		int cursor = -1;

		public int Size
		{
			get { return items.Count; }
		}

		public void Add(T item)
		{
			Add(item, 1);
		}

		public void Add(T item, int count)
		{
			for (int i = 0; i < count; i++)
				items.Add(item);
			cursor = items.Count - 1;
		}

		public T Next()
		{
			if (cursor < 1)
			{
				// The last item of a round; the next call starts a new round with the whole bag.
				cursor = items.Count - 1;
				return items[0];
			}
			int pick = UnityEngine.Random.Range(0, cursor + 1);
			T item = items[pick];
			items[pick] = items[cursor];
			items[cursor] = item;
			cursor--;
			return item;
		}
	}
}
