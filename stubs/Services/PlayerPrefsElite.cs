// Stand-in for the PlayerPrefsElite encrypted prefs package, written for this project: values are
// AES-encrypted, Base64 strings in PlayerPrefs under the caller's key names.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Each typed setter goes through SetString and each getter through GetString; ints and booleans
/// are stored as invariant-culture text, arrays as JSON, and a missing or unreadable value gives
/// the default or an empty array.
/// </summary>
public static class PlayerPrefsElite
{
    static readonly byte[] _key = SHA256.HashData(Encoding.UTF8.GetBytes("grid-puzzle/prefs"));

    // A fresh IV per value, stored ahead of the cipher text.
    public static string EncryptString(string value)
    {
        byte[] iv = RandomNumberGenerator.GetBytes(16);
        using (Aes aes = Aes.Create())
        {
            aes.Key = _key;
            byte[] data = aes.EncryptCbc(Encoding.UTF8.GetBytes(value), iv);
            byte[] all = new byte[16 + data.Length];
            iv.CopyTo(all, 0);
            data.CopyTo(all, 16);
            return Convert.ToBase64String(all);
        }
    }

    public static string DecryptString(string value)
    {
        byte[] all = Convert.FromBase64String(value);
        using (Aes aes = Aes.Create())
        {
            aes.Key = _key;
            return Encoding.UTF8.GetString(aes.DecryptCbc(all.AsSpan(16), all.AsSpan(0, 16)));
        }
    }

    public static void SetString(string key, string value) { PlayerPrefs.SetString(key, EncryptString(value)); }

    // Missing or unreadable: null.
    public static string GetString(string key)
    {
        if (!PlayerPrefs.HasKey(key)) return null;
        try { return DecryptString(PlayerPrefs.GetString(key)); }
        catch (Exception) { return null; }
    }

    public static void SetInt(string key, int value) { SetString(key, value.ToString(CultureInfo.InvariantCulture)); }

    public static int GetInt(string key, int defaultValue = 0)
    {
        int v;
        return int.TryParse(GetString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
    }

    public static void SetBoolean(string key, bool value) { SetInt(key, value ? 1 : 0); }
    public static bool GetBoolean(string key, bool defaultValue = false) { return GetInt(key, defaultValue ? 1 : 0) == 1; }

    public static void SetIntArray(string key, int[] value) { SetString(key, JsonSerializer.Serialize(value)); }
    public static int[] GetIntArray(string key) { return GetArray<int>(key); }

    public static void SetStringArray(string key, string[] value) { SetString(key, JsonSerializer.Serialize(value)); }
    public static string[] GetStringArray(string key) { return GetArray<string>(key); }

    static T[] GetArray<T>(string key)
    {
        string s = GetString(key);
        try { return (s == null ? null : JsonSerializer.Deserialize<T[]>(s)) ?? new T[0]; }
        catch (JsonException) { return new T[0]; }
    }
}
