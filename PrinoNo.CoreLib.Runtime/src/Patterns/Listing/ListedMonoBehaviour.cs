/*
 * Keeps static registries of the live instances of T. Awake adds to InternalAll and OnDestroy
 * removes from it, while OnEnable and OnDisable do the same for InternalAllEnabled. Each step
 * raises its static event after the list has changed. Statics exist per closed generic type, so
 * each T has its own lists and events. Overrides of the four lifecycle methods must call base to
 * stay listed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace PrinoNo.CoreLib.Runtime.Patterns.Listing
{
  public abstract class ListedMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
  {
    /// <summary>
    /// Each event starts with a no-op handler, so it can be raised without a null check.
    /// </summary>
    public static event Action<T> OnAwake       = _ => { };
    public static event Action<T> OnEnabled     = _ => { };
    public static event Action<T> OnDisabled    = _ => { };
    public static event Action<T> OnDestroyed   = _ => { };

    public static int NumAll => InternalAll.Count;
    public static int NumAllEnabled => InternalAllEnabled.Count;

    /// <summary>
    /// The as cast gives null unless this object is a T, so T is meant to be the deriving class
    /// itself.
    /// </summary>
    private T ThisAsT => this as T;

    /// <summary>
    /// AsReadOnly wraps the live list, so this view follows later enables and disables; the Where
    /// variants return snapshots built by FindAll.
    /// </summary>
    public static ReadOnlyCollection<T> GetAllEnabled() => InternalAllEnabled.AsReadOnly();
    public static ReadOnlyCollection<T> GetAllEnabledWhere(Predicate<T> match) => InternalAllEnabled.FindAll(match).AsReadOnly();

    public static ReadOnlyCollection<T> GetAll() => InternalAll.AsReadOnly();
    public static ReadOnlyCollection<T> GetAllWhere(Predicate<T> match) => InternalAll.FindAll(match).AsReadOnly();

    public static T Find(Predicate<T> match) => InternalAll.Find(match);
    public static T FindEnabled(Predicate<T> match) => InternalAllEnabled.Find(match);

    public static T GetFirstOrNull() => InternalAll.Count > 0 ? InternalAll[0] : null;
    public static T GetFirstEnabledOrNull() => InternalAllEnabled.Count > 0 ? InternalAllEnabled[0] : null;

    /// <summary>
    /// An index past the end gives null, for example Get(3) with three entries; a negative index
    /// passes the check and throws from the list.
    /// </summary>
    public static T Get(int index) => InternalAll.Count > index ? InternalAll[index] : null;
    public static T GetEnabled(int index) => InternalAllEnabled.Count > index ? InternalAllEnabled[index] : null;

    public static void ForEach(Action<T> action) => InternalAll.ForEach(action);
    public static void ForEachEnabled(Action<T> action) => InternalAllEnabled.ForEach(action);

    public static void ForEachWhere(Predicate<T> match, Action<T> action) => InternalAll.FindAll(match).ForEach(action);
    public static void ForEachEnabledWhere(Predicate<T> match, Action<T> action) => InternalAllEnabled.FindAll(match).ForEach(action);

    public static ReadOnlyCollection<TOutput> ConvertAll<TOutput>(Converter<T, TOutput> converter) => InternalAll.ConvertAll(converter).AsReadOnly();
    public static ReadOnlyCollection<TOutput> ConvertAllEnabled<TOutput>(Converter<T, TOutput> converter) => InternalAllEnabled.ConvertAll(converter).AsReadOnly();

    protected virtual void Awake()
    {
      InternalAll.Add(ThisAsT);
      OnAwake(ThisAsT);
    }

    protected virtual void OnEnable()
    {
      InternalAllEnabled.Add(ThisAsT);
      OnEnabled(ThisAsT);
    }

    protected virtual void OnDisable()
    {
      InternalAllEnabled.Remove(ThisAsT);
      OnDisabled(ThisAsT);
    }

    protected virtual void OnDestroy()
    {
      InternalAll.Remove(ThisAsT);
      OnDestroyed(ThisAsT);
    }

    private static readonly List<T> InternalAllEnabled = new List<T>();
    private static readonly List<T> InternalAll = new List<T>();
  }
}
