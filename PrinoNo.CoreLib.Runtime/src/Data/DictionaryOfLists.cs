/*
 * Groups elements into per-key lists while also keeping one flat list of everything added, in
 * insertion order. Add appends to both lists. Clear(key) removes that key's elements from the flat
 * list before emptying the key's own list. RemoveAt takes an index into the flat list and removes
 * that element from every key list.
 */
using System;
using System.Collections.Generic;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;

namespace PrinoNo.CoreLib.Runtime.Data
{
  public class DictionaryOfLists<TKey, TElem>
  {
    private readonly List<TElem> _allElems = new List<TElem>();

    private readonly Dictionary<TKey, List<TElem>> _dictionary = new Dictionary<TKey, List<TElem>>();
    private readonly Dictionary<TKey, Predicate<TElem>> _matchesContains = new Dictionary<TKey, Predicate<TElem>>();

    public IReadOnlyList<TElem> AllElems {get{ return _allElems; }}

    public void Add(TKey key, TElem elem)
    {
      GetElemsImpl(key).Add(elem);
      _allElems.Add(elem);
    }

    public void Clear(TKey key)
    {
      List<TElem> elems = GetElemsImpl(key);
      Predicate<TElem> match = GetMatchContains(key);
      // The predicate reads the key's list, so this must run before the Clear below. It drops
      // every flat entry equal to any element of that key, including entries added under other
      // keys.
      _allElems.RemoveAll(match);
      elems.Clear();
    }

    public void ClearAll()
    {
      foreach (List<TElem> elems in _dictionary.Values)
        elems.Clear();

      _allElems.Clear();
    }

    public IReadOnlyList<TElem> GetElems(TKey key) => GetElemsImpl(key);

    public bool HasElems(TKey key) => GetElemsImpl(key).Count > 0;

    public void RemoveAt(int indexInAllElems)
    {
      TElem elem = _allElems[indexInAllElems];
      foreach (List<TElem> elems in _dictionary.Values)
        elems.Remove(elem);

      _allElems.RemoveAt(indexInAllElems);
    }

    private List<TElem> GetElemsImpl(TKey key) => CollectionsUtil.GetOrAddNew(key, _dictionary);

    private Predicate<TElem> GetMatchContains(TKey key)
    {
      if (!_matchesContains.ContainsKey(key))
      {
        List<TElem> elems = GetElemsImpl(key);
        // Caches Contains bound to this key's list instance; the cache stays valid because Clear
        // empties that list and does not replace it.
        _matchesContains[key] = elems.Contains;
      }

      return _matchesContains[key];
    }
  }
}
