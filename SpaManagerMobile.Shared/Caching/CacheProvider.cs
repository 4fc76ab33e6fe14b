/*
 * Keeps an in-memory store of BaseItem-derived objects, grouped by the static type used at the
 * call site and keyed by Id, behind one lazily created instance. Every public member is static and
 * reaches the same dictionary through CacheDictionary, so all callers share one state. Update and
 * UpdateCache create a type's inner dictionary on first write through GetCacheInternal, while
 * GetItemCache and ClearCache only read or drop it. A null from GetItemCache therefore means
 * nothing was ever stored for that type, not that its items were removed.
 */
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace	Net.Cysavo.SpaManager.Mobile.Shared.Caching
{
  public sealed class CacheProvider
  {
    /// <summary>
    /// Value builds the instance on first access; Lazy's default mode runs the factory only once
    /// even when threads race.
    /// </summary>
    static readonly Lazy<CacheProvider> Instance = new Lazy<CacheProvider>(() => new CacheProvider());
    /// <summary>
    /// The outer key is typeof(T) at the call site, so the same object stored as Customer and as
    /// BaseItem ends up in two separate inner dictionaries; ClearAllCaches replaces this field, so
    /// it cannot be readonly.
    /// </summary>
    IDictionary<Type, IDictionary<int, BaseItem>> _caches;

    /// <summary>
    /// Reads _caches again on each access, so after ClearAllCaches every method works on the new
    /// dictionary.
    /// </summary>
    static IDictionary<Type, IDictionary<int, BaseItem>> CacheDictionary { get { return Instance.Value._caches; } }

    CacheProvider()
    {
      _caches = new Dictionary<Type, IDictionary<int, BaseItem>>();
    }

    /// <summary>
    /// Builds a new list, so changing it leaves the cache untouched; the result is null for a type
    /// never written, but an empty list once all its items have been removed.
    /// </summary>
    public static IList<T> GetItemCache<T>()
    {
      var type = typeof(T);
      if (!CacheDictionary.ContainsKey(type))
      {
        // No caching done yet
        return null;
      }

      return CacheDictionary[type].Values.OfType<T>().ToList();
    }

    public static void ClearCache<T>()
    {
      var type = typeof(T);
      if (!CacheDictionary.ContainsKey(type))
      {
        // No need to clear a cache that doesn't exist.
        return;
      }

      // Dropping the whole entry makes the next GetItemCache<T> return null again, and the next
      // write starts a fresh dictionary.
      CacheDictionary.Remove(type);
    }

    /// <summary>
    /// Unlike GetItemCache, this creates and registers an empty dictionary when the type has none,
    /// so writers always get a live dictionary to change in place.
    /// </summary>
    static IDictionary<int, BaseItem> GetCacheInternal<T>()
    {
      var type = typeof(T);
      if (!CacheDictionary.ContainsKey(type))
      {
        var cache = new Dictionary<int, BaseItem>();
        // No caching done yet, initialize memory cache.
        CacheDictionary.Add(type, cache);
        return cache;
      }

      return CacheDictionary[type];
    }

    /// <summary>
    /// The inner dictionary is looked up once and passed to every Update call; a later item with
    /// the same Id replaces an earlier one.
    /// </summary>
    public static void UpdateCache<T>(IList<T> items) where T : BaseItem
    {
      var cache = GetCacheInternal<T>();
      foreach (var item in items)
      {
        Update(item, cache);
      }
    }

    /// <summary>
    /// UpdateCache supplies cache; a direct call leaves it null and the dictionary for T is fetched
    /// or created. An item with Id 5 replaces whatever the dictionary held under 5, otherwise it is
    /// added.
    /// </summary>
    public static void Update<T>(T item, IDictionary<int, BaseItem> cache = null) where T : BaseItem
    {
      if ( cache == null )
      {
        cache = GetCacheInternal<T>();
      }
      if (cache.ContainsKey(item.Id))
      {
        cache[item.Id] = item;
      }
      else
      {
        cache.Add(item.Id, item);
      }
    }

    /// <summary>
    /// Matching goes through BaseItem.Equals, so an entry is removed when it has the same runtime
    /// type and the same nonzero Id as item, even if it is a different instance; an item with Id 0
    /// matches only itself.
    /// </summary>
    public static void Remove<T>(T item)
    {
      var cache = GetItemCache<T>();
      if (cache != null && cache.Contains(item))
      {
        var entries = CacheDictionary[typeof(T)];
        var entry = entries.First(e => Equals(e.Value, item));
        entries.Remove(entry.Key);
      }
    }

    public static void ClearAllCaches()
    {
      // Swaps in a new empty dictionary instead of clearing the old one, so lists already returned
      // by GetItemCache keep their contents.
      Instance.Value._caches = new Dictionary<Type, IDictionary<int, BaseItem>>();
    }
  }
}
