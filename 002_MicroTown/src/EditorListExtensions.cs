/*
 * Joins list items into one string with a separator, using ToString or a given converter; an empty
 * list yields the fixed text "-empty-" rather than an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class EditorListExtensions {
    public static string JoinToString<T>(this List<T> list, string seperator = ", ") {
        if (list.Count <= 0) return "-empty-";
        return string.Join(seperator, list.Select(l => l.ToString()).ToArray());
    }
    
    public static string JoinToString<T>(this List<T> list, Func<T, string> toStringMethod, string seperator = ", ") {
        if (list.Count <= 0) return "-empty-";
        return string.Join(seperator, list.Select(toStringMethod).ToArray());
    }
}
