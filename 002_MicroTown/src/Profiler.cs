/*
 * Sample-marking methods with empty bodies; without the DEBUG symbol, calls to them are dropped
 * entirely, including evaluation of their arguments.
 */
using System;
using System.Diagnostics;

// ReSharper disable once CheckNamespace
public static class Profiler {
    [Conditional("DEBUG")]	public static void BeginSample(string name) { }
    [Conditional("DEBUG")]	public static void BeginSample(Type   type) { }
    [Conditional("DEBUG")]	public static void EndSample  (string name) { }
    [Conditional("DEBUG")]	public static void EndSample  (Type   type) { }
}
