using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public static class SaveSystem
{
    static Dictionary<string, string> values;

    static string SavePath
    {
        get { return Path.Combine(Application.persistentDataPath, "save.txt"); }
    }

    static Dictionary<string, string> Values
    {
        get
        {
            if (values == null)
            {
                values = File.Exists(SavePath)
                    ? File.ReadLines(SavePath).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
                    : new Dictionary<string, string>();
            }
            return values;
        }
    }

    public static bool HasKey(string key)
    {
        return Values.ContainsKey(key);
    }

    public static string GetString(string key)
    {
        return HasKey(key) ? Values[key] : string.Empty;
    }

    public static void SetString(string key, string value)
    {
        Values[key] = value;
    }

    public static int GetInt(string key)
    {
        return GetInt(key, 0);
    }

    public static int GetInt(string key, int defaultValue)
    {
        return HasKey(key) ? int.Parse(Values[key]) : defaultValue;
    }

    public static void SetInt(string key, int value)
    {
        SetString(key, value.ToString());
    }

    public static void SaveToDisk()
    {
        File.WriteAllLines(SavePath, Values.Select(p => p.Key + "=" + p.Value));
    }
}
