/*
 * Extension helpers on lists and sequences: in-place shuffle, trim and pad, random picks (uniform,
 * by predicate in one pass, or by cumulative weights), and grouping, counting and de-duplication
 * that keep first-seen order by scanning the result list with Equals. Randomness comes from
 * UnityEngine.Random, so these calls advance its shared global state. RandomizedOrder, TrimmedTo
 * and PaddedWith change the given list and return that same list, not a copy. The Extract methods
 * pick one value by minimum, maximum, first match or a supplied comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using Random = UnityEngine.Random;

public static class ListExtensions {
    /// <summary>
    /// Swaps each position with an index drawn from the whole list (Random.Range's integer upper
    /// bound is exclusive); an empty list is left as is.
    /// </summary>
    public static void                       RandomizeOrder  <T          >(this List<T> list) {
        for (int a = 0; a < list.Count; a++) {
            int i = Random.Range(0, list.Count);

            T temp   = list[i];
              list[i] = list[a];
              list[a] = temp;
        }
    }
    
    public static List<T>                    RandomizedOrder <T          >(this List<T> list) {
        list.RandomizeOrder();
        return list;
    }
    
    /// <summary>
    /// Removes items from the end until at most amount remain; zero or a negative amount empties
    /// the list.
    /// </summary>
    public static List<T>                    TrimmedTo       <T          >(this List<T> list, int amount) {
        while (list.Count > amount) list.RemoveAt(list.Count - 1);
        return list;
    }

    public static void                       TrimTo          <T          >(this List<T> list, int amount) {
        while (list.Count > amount) list.RemoveAt(list.Count - 1);
    }

    /// <summary>
    /// Appends the same value until the list holds amount items, so for reference types every new
    /// slot points to one shared object.
    /// </summary>
    public static void                       PadWith         <T          >(this List<T> list, T value, int amount) {
        for (int i = list.Count; i < amount; i++) list.Add(value);
    }
    
    /// <summary>
    /// Trims from the end, then appends a distinct new T() for each missing slot; a negative count
    /// only empties the list.
    /// </summary>
    public static void                       PadOrTrimToNumberOfElements<T>(this List<T> list, int count) where T : new() {
        while (list.Count > count) list.RemoveAt(list.Count - 1);
        while (list.Count < count) list.Add(new T());
    }

    public static void                       TrimToNumberOfElements          <T>(this List<T> list, int count) where T : new() {
        while (list.Count > count) list.RemoveAt(list.Count - 1);
    }
    
    public static void                       PadToNumberOfElements           <T>(this List<T> list, int count) where T : new() {
        while (list.Count < count) list.Add(new T());
    }
    
    public static List<T>                    PaddedWith      <T          >(this List<T> list, T value, int amount) {
        list.PadWith(value, amount);
        return list;
    }
    
    [Pure][CanBeNull]
    public static T                          GetRandom       <T          >([NotNull][ItemCanBeNull] this List<T> list, Func<T, bool> selector) {
        int index = list.GetRandomIndex(selector);
        if (index == -1) return default(T);
        return list[index];
    }

    /// <summary>
    /// Picks one match uniformly in a single pass: the k-th match replaces the choice with a chance
    /// of about 1/k, so with three matches the first survives 1 × 1/2 × 2/3 = 1/3 of the time. The
    /// first match is always taken, and no match returns -1.
    /// </summary>
    [Pure] public static int                 GetRandomIndex  <T>([NotNull][ItemCanBeNull] this List<T> list, Func<T, bool> selector) {
        int index = -1;
        int x     = 0;
        for (int i = 0; i < list.Count; i++) {
            if (selector(list[i])) {
                x++;
                if (Random.value <= (1f / x))
                    index = i;
            }
        }
        return index;
    }
    
    [Pure][CanBeNull]
    public static T                          GetRandom       <T          >([NotNull][ItemCanBeNull] this List<T> list) {
        if (list.Count > 0)
            return list[UnityEngine.Random.Range(0, list.Count)];
        else
            return default(T);
    }

    [Pure][CanBeNull]
    public static T                          GetRandom       <T          >([NotNull][ItemCanBeNull] this IEnumerable<T> enumerable) {
        int count = enumerable.Count();
        if (count == 0) return default(T);

        int     index = UnityEngine.Random.Range(0, count);
        int     i     = 0;
        foreach (var item in enumerable) {
            if (i == index) return item;
            i++;
        }
        throw new InvalidOperationException();
    }
    
    [Pure][NotNull][ItemCanBeNull]
    public static List<T>                    GetRandomByWeights<T>([NotNull][ItemCanBeNull] this List<T> list, int amount, [NotNull] float[] weights, float? totalWeight = null) {
        if (amount == 0)
            return new List<T>();

        // A caller may pass a precomputed total. If that total is above the real sum, r can exceed
        // every s and the draw adds nothing, so fewer than amount items come back.
        if (totalWeight == null) {
            totalWeight = 0f;
            for (int i = 0; i < list.Count; i++)
                totalWeight += weights[i];
        }

        var result = new List<T>(amount);
        
        for (int a = 0; a < amount; a++) {
            float r = Random.value * totalWeight.Value;
            float s = 0f;
    
            for (int i = 0; i < list.Count; i++) {
                s += weights[i];
                if (r <= s) {
                    result.Add(list[i]);
                    break;
                }
            }
        }
        
        return result;
    }
    
    [Pure][CanBeNull]
    public static T                          GetRandomByWeights<T>([NotNull][ItemCanBeNull] this List<T> list, [NotNull] float[] weights, float? totalWeight = null) {
        if (totalWeight == null) {
            totalWeight = 0f;
            for (int i = 0; i < list.Count; i++)
                totalWeight += weights[i];
        }

        float r = Random.value * totalWeight.Value;
        float s = 0f;

        for (int i = 0; i < list.Count; i++) {
            s += weights[i];
            if (r <= s) return list[i];
        }

        // Reached when r exceeds every running sum, as with float rounding or an overstated
        // totalWeight; an empty list throws here because the index is -1.
        return list[list.Count - 1];
    }
    
    [Pure][NotNull]
    public static List<List<T>>              GetDistinctGrouped<T        >([NotNull][ItemCanBeNull] this IEnumerable<T> list, Func<T, object> comparedPropertyLookup) {
        var result = new List<List<T>>();
        
        foreach (T item in list) {
            int existingListIndex = result.FindIndex(sublist => comparedPropertyLookup(sublist[0]).Equals(comparedPropertyLookup(item)));
            if (existingListIndex == -1) result.Add(new List<T> { item });
            else                         result[existingListIndex].Add(item);
        }
        
        return result;
    }

    [Pure][NotNull]
    public static List<(T value, int count)> CountDistinct   <T          >([NotNull][ItemCanBeNull] this IEnumerable<T> list, bool sort = false, Func<T, object> comparedPropertyLookup = null) {
        var result = new List<(T value, int count)>();
        
        foreach (T item in list) {
            int existingIndex = comparedPropertyLookup != null ? result.FindIndex(i => comparedPropertyLookup(i.value).Equals(comparedPropertyLookup(item))) 
                                                               : result.FindIndex(r => r.value.Equals(item));
            
            if (existingIndex == -1) result.Add((item, 1));
            else                     result[existingIndex] = (result[existingIndex].value, result[existingIndex].count + 1);
        }

        // OrderByDescending is stable, so equal counts keep first-seen order.
        if (sort) result = result.OrderByDescending(r => r.count).ToList();
        
        return result;
    }
    
    [Pure][NotNull]
    public static List<(T2 value, int count)> CountDistinctFrom<T1, T2>([NotNull][ItemCanBeNull] this IEnumerable<T1> list, Func<T1, T2> comparedPropertyLookup, bool sort = false) {
        var result = new List<(T2 value, int count)>();
        
        foreach (T1 t1 in list) {
            T2  lookup        = comparedPropertyLookup(t1);
            int existingIndex = result.FindIndex(i => i.value.Equals(lookup));
            
            if (existingIndex == -1) result.Add((lookup, 1));
            else                     result[existingIndex] = (result[existingIndex].value, result[existingIndex].count + 1);
        }

        if (sort) result = result.OrderByDescending(r => r.count).ToList();
        
        return result;
    }

    [Pure][NotNull]
    public static List<T>                    GetDistinct     <T          >([NotNull][ItemCanBeNull] this IEnumerable<T> list, Func<T, object> comparedPropertyLookup = null) {
        var result = new List<T>();
        
        foreach (T item in list) {
            if ((comparedPropertyLookup != null ? result.FindIndex(i => comparedPropertyLookup(i).Equals(comparedPropertyLookup(item))) 
                                                : result.FindIndex(r => r.Equals(item))) == -1)
                result.Add(item);
        }

        return result;
    }

    [Pure][NotNull]
    public static List<T2>                   GetDistinctFrom<T1, T2>([NotNull][ItemCanBeNull] this IEnumerable<T1> list, Func<T1, T2> comparedPropertyLookup) {
        var result = new List<T2>();
        
        foreach (T1 item in list) {
            if (result.IndexOf(comparedPropertyLookup(item)) == -1)
                result.Add(comparedPropertyLookup(item));
        }

        return result;
    }

    [Pure][CanBeNull]
    public static T                          ExtractMin      <T>([NotNull][ItemNotNull] this IEnumerable<T> list, Func<T, float> lookup) where T : class {
        T     minItem = null;
        float min     = 0f;
        
        foreach (T item in list) {
            float itemLockup = lookup(item);
            if (minItem == null || itemLockup < min) {
                minItem = item;
                min     = itemLockup;
            }
        }
        
        return minItem;
    }
    
    [Pure][CanBeNull]
    public static T                          ExtractMax      <T>([NotNull][ItemNotNull] this IEnumerable<T> list, Func<T, float> lookup) where T : class {
        T     maxItem = null;
        float max     = 0f;
        
        foreach (T item in list) {
            float itemLockup = lookup(item);
            if (maxItem == null || itemLockup > max) {
                maxItem = item;
                max     = itemLockup;
            }
        }
        
        return maxItem;
    }

    [Pure][NotNull]
    public static T2 ExtractFirst    <T1, T2>([NotNull][ItemNotNull] this IEnumerable<T1> list, Func<T1, bool> check, Func<T1, T2> selector, T2 defaultValue = default(T2)) {
        foreach (T1 item in list)
            if (check(item))
                return selector(item);
        
        return defaultValue;
    }

    [Pure][NotNull]
    public static T2 ExtractBestMatch<T1, T2>([NotNull][ItemNotNull] this IEnumerable<T1> list, Func<T1, T2> selector, Func<T2, T2, bool> comparison, T2 defaultValue = default(T2)) {
        var result = defaultValue;
        var first  = true;

        // The first item starts the match; after it only the comparison decides.
        foreach (T1 item in list) {
            T2 itemSelector = selector(item);
            if (first || comparison(itemSelector, result))
                result = itemSelector;
            first = false;
        }
        
        return result;
    }
}
