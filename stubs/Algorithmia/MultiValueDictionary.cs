// Stand-in for the Algorithmia library (SD.Tools.Algorithmia): its MultiValueDictionary, a dictionary that keeps
// a set of values per key.
using System;
using System.Collections.Generic;

namespace SD.Tools.Algorithmia.GeneralDataStructures
{
	public class MultiValueDictionary<TKey, TValue> : Dictionary<TKey, HashSet<TValue>>
	{
		public void Add(TKey key, TValue value)
		{
			GetValues(key, true).Add(value);
		}

		/// The values kept under the key; null if there are none and createIfNotFound is false.
		public HashSet<TValue> GetValues(TKey key, bool createIfNotFound)
		{
			HashSet<TValue> values;
			if (!TryGetValue(key, out values) && createIfNotFound)
			{
				values = new HashSet<TValue>();
				this[key] = values;
			}
			return values;
		}
	}
}

namespace SD.Tools.Algorithmia.Timers
{
	// The game only names this namespace in a using; a namespace needs a type to exist.
	internal static class NamespaceMarker
	{
	}
}
