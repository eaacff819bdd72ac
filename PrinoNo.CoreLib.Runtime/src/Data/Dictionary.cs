/*
 * Two-level map keyed first by TKey0 and then by TKey1. Every operation reaches the inner
 * dictionary for key0 through GetDictionary, which calls CollectionsUtil.GetOrAddNew. Get hands
 * out that inner dictionary itself as a read-only view, so later Set, Remove or Clear calls show
 * through it.
 */
using System.Collections.Generic;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;

namespace PrinoNo.CoreLib.Runtime.Data
{
  public class Dictionary<TKey0, TKey1, TValue>
  {
    /// <summary>
    /// With two type arguments this name resolves to the System.Collections.Generic dictionary, not
    /// to this three-parameter class.
    /// </summary>
    private readonly Dictionary<TKey0, Dictionary<TKey1, TValue>> _dictionary = new Dictionary<TKey0, Dictionary<TKey1, TValue>>();

    public IReadOnlyDictionary<TKey1, TValue> Get(TKey0 key0)
    {
      return GetDictionary(key0);
    }

    public void Set(TKey0 key0, TKey1 key1, TValue value)
    {
      var dictionary = GetDictionary(key0);
      dictionary[key1] = value;
    }

    public bool TryGetValue(TKey0 key0, TKey1 key1, out TValue value)
    {
      var dictionary = GetDictionary(key0);
      return dictionary.TryGetValue(key1, out value);
    }

    public void Clear(TKey0 key0)
    {
      Dictionary<TKey1, TValue> elems = GetDictionary(key0);
      elems.Clear();
    }

    public void Remove(TKey0 key0, TKey1 key1)
    {
      Dictionary<TKey1, TValue> elems = GetDictionary(key0);
      elems.Remove(key1);
    }

    private Dictionary<TKey1, TValue> GetDictionary(TKey0 key0) => CollectionsUtil.GetOrAddNew(key0, _dictionary);
  }
}
