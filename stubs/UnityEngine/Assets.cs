// Stand-in for the Unity engine (assets, Resources, renderers, audio, PlayerPrefs, Application, JsonUtility), written for this project.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine;

public class Sprite : Object
{
    public Sprite(string name, float width = 100, float height = 100) { this.name = name; rect = new Rect(0, 0, width, height); }
    public Rect rect { get; }
}

public class AudioClip : Object
{
    public AudioClip(string name, float length = 0) { this.name = name; this.length = length; }
    public float length { get; }
}

public class TextAsset : Object
{
    public TextAsset(string text) { this.text = text; }
    public string text { get; }
}

public class Renderer : Component { }

public class SpriteRenderer : Renderer
{
    public Sprite sprite;
    public int sortingOrder;
}

public class Animator : Behaviour { }
public class Camera : Behaviour { }

// The audio device: playing logs what plays.
public class AudioSource : Behaviour
{
    public AudioClip clip;
    public float volume = 1f;
    public bool loop;
    bool _playing;
    double _end;
    public bool isPlaying => _playing && (loop || Time.Now < _end);

    static string Vol(float v) => v == 1f ? "" : " at volume " + v.ToString(CultureInfo.InvariantCulture);
    public void Play()
    {
        if (clip == null || !isActiveAndEnabled) return;
        _playing = true;
        _end = Time.Now + clip.length;
        Engine.Log("audio: " + clip.name + (loop ? " (loop)" : "") + Vol(volume));
    }
    public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
    {
        if (clip == null || !isActiveAndEnabled) return;
        Engine.Log("audio: " + clip.name + Vol(volume * volumeScale));
    }
    public void Stop()
    {
        if (isPlaying) Engine.Log("audio: stop " + clip.name);
        _playing = false;
    }
}

public static class Resources
{
    internal static readonly Dictionary<string, Object> _cache = new();
    static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

    public static T Load<T>(string path) where T : Object
    {
        if (Engine._prefabs.TryGetValue(path, out var g)) { var r = Pick<T>(g); if (r != null) return r; }
        foreach (var ext in Exts(typeof(T)))
        {
            var f = Path.Combine(Root, path + ext);
            if (File.Exists(f)) return (T)FromFile(typeof(T), f);
        }
        return null;
    }

    public static T[] LoadAll<T>(string path) where T : Object
    {
        var l = new List<T>();
        foreach (var kv in Engine._prefabs)
            if (path == "" || kv.Key.StartsWith(path.TrimEnd('/') + "/")) { var r = Pick<T>(kv.Value); if (r != null) l.Add(r); }
        var dir = Path.Combine(Root, path);
        var exts = Exts(typeof(T));
        if (exts.Length > 0 && Directory.Exists(dir))
        {
            var files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (var f in files) if (Array.IndexOf(exts, Path.GetExtension(f)) >= 0) l.Add((T)FromFile(typeof(T), f));
        }
        return l.ToArray();
    }

    static T Pick<T>(GameObject g) where T : Object => g is T t ? t : g.GetComponent<T>();

    static string[] Exts(Type t) =>
        t == typeof(TextAsset) ? new[] { ".xml", ".txt" } :
        t == typeof(Sprite) ? new[] { ".png" } :
        t == typeof(AudioClip) ? new[] { ".wav" } : Array.Empty<string>();

    static Object FromFile(Type t, string f)
    {
        if (_cache.TryGetValue(f, out var o)) return o;
        var n = Path.GetFileNameWithoutExtension(f);
        byte[] b = t == typeof(TextAsset) ? null : File.ReadAllBytes(f);
        if (t == typeof(TextAsset)) o = new TextAsset(File.ReadAllText(f)) { name = n };
        else if (t == typeof(Sprite))
            o = b.Length >= 24 && b[1] == 'P' ? new Sprite(n, BE(b, 16), BE(b, 20)) : new Sprite(n);
        else
        {
            int rate = b.Length >= 44 ? BitConverter.ToInt32(b, 28) : 0;
            o = new AudioClip(n, rate > 0 ? (b.Length - 44) / (float)rate : 0f);
        }
        return _cache[f] = o;
    }
    static int BE(byte[] b, int i) => b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];
}

public static class Application
{
    static string _data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GameStandIn");
    /// <summary>
    /// Settable here, and PlayerPrefs rereads prefs.json when this path changes; in Unity,
    /// Application.persistentDataPath is read-only.
    /// </summary>
    public static string persistentDataPath { get => _data; set => _data = value; }
    public static string identifier { get; set; } = "com.example.game";
    public static void OpenURL(string url) => Engine.Log("open url: " + url);
}

// Kept in memory, written through to persistentDataPath/prefs.json.
public static class PlayerPrefs
{
    internal static string _file;
    static Dictionary<string, object> _d = new();

    static Dictionary<string, object> Data
    {
        get
        {
            var f = Path.Combine(Application.persistentDataPath, "prefs.json");
            if (f == _file) return _d;
            _file = f;
            _d = new Dictionary<string, object>();
            if (File.Exists(f))
                foreach (var kv in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(f)))
                    _d[kv.Key] = kv.Value.ValueKind == JsonValueKind.Number ? kv.Value.GetInt32() : (object)kv.Value.GetString();
            return _d;
        }
    }
    static void Write()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(_file, JsonSerializer.Serialize(_d));
    }
    /// <summary>
    /// Every set writes the whole file at once, so Save has nothing left to do; Unity keeps changes
    /// in memory until Save is called or the application quits.
    /// </summary>
    static void Set(string key, object v) { Data[key] = v; Write(); }

    public static bool HasKey(string key) => Data.ContainsKey(key);
    public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
    public static void SetInt(string key, int value) => Set(key, value);
    public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
    public static void SetString(string key, string value) => Set(key, value ?? "");
    public static void Save() { }
}

public static class JsonUtility
{
    /// <summary>
    /// System.Text.Json with fields included writes public fields and public properties but not
    /// private [SerializeField] fields, while Unity's JsonUtility takes public and [SerializeField]
    /// fields and never properties.
    /// </summary>
    static readonly JsonSerializerOptions Opt = new JsonSerializerOptions { IncludeFields = true };
    public static string ToJson(object obj) => obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), Opt);
    public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, Opt);
}

public class AndroidJavaProxy
{
    public AndroidJavaProxy(string javaInterface) { this.javaInterface = javaInterface; }
    public string javaInterface { get; }
}
