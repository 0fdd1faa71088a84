/*
 * Keeps string key-value pairs in memory behind one lazily created shared instance, with a
 * prefs-style API to check, read and write keys over a single dictionary that callers can also
 * swap out through Data.
 */
using System.Collections.Generic;

public class RewiredPlayerPrefsCapture
{
    private static RewiredPlayerPrefsCapture _instance;

    public static RewiredPlayerPrefsCapture Instance => _instance ??= new RewiredPlayerPrefsCapture();

    public Dictionary<string, string> Data { get; set; } = new Dictionary<string, string>();

    public bool HasKey(string key) => Data.ContainsKey(key);

    public string GetString(string key)
    {
        if (!Data.ContainsKey(key))
        {
            // A missing key reads as an empty string, so callers cannot tell it apart from a
            // stored empty value without calling HasKey.
            return "";
        }

        return Data[key];
    }

    public void SetString(string key, string value)
    {
        Data[key] = value;
    }

    public void Save()
    {
    }
}
