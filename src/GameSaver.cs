using System.Security.Cryptography;
using UnityEngine;

public class GameSaver
{
    private static GameSaver _instance;
    /// <summary>
    /// Created on first access and then reused, so every caller shares one saver that reads and
    /// writes the same Statics fields.
    /// </summary>
    public static GameSaver Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameSaver();
            }
            return _instance;
        }
    }

    public void GameFirstLaunch()
    {
        // Without the marker key, the current in-memory Statics values are written as the first
        // save before the marker is set; on later launches the stored values replace them instead.
        if (!PlayerPrefs.HasKey("FirstGame"))
        {
            Instance.SaveGameAll();
            PlayerPrefsElite.SetInt("FirstGame", 1);
        }
        else
        {
            Instance.LoadGameAll();
        }
    }

    /// <summary>
    /// Writes the same five keys that LoadGameAll reads, so keep both lists in step when adding a
    /// saved value.
    /// </summary>
    public void SaveGameAll()
    {
        SaveTutorial();
        SaveLevels();
        SaveRemoveAds();
        SaveRateUs();
        SaveIndexMuseumSelected();
    }

    public void LoadGameAll()
    {
        LoadTutorial();
        LoadLevels();
        LoadRemoveAds();
        LoadRateUs();
        LoadIndexMuseumSelected();
    }

    public void LoadLevels()
    {
        // Each stored array element is one encrypted JSON record, decrypted and parsed in order,
        // so a stored array of three strings yields three LevelPrefs.
        Statics.LevelPrefs = JsonToObjectsArray<LevelPrefs>
               (
                   PlayerPrefsElite.GetStringArray("LevelPrefs")
               );
    }
    public void SaveLevels()
    {
        PlayerPrefsElite.SetStringArray("LevelPrefs", ObjectsToJsonArray(Statics.LevelPrefs));
    }

    public void LoadTutorial()
    {
        Statics.Tutorials = PlayerPrefsElite.GetIntArray("Tutorials");
    }
    public void SaveTutorial()
    {
        PlayerPrefsElite.SetIntArray("Tutorials", Statics.Tutorials);
    }

    public void LoadRemoveAds()
    {
        Statics.RemoveAds = PlayerPrefsElite.GetBoolean("RemoveAds");
    }
    public void SaveRemoveAds()
    {
        PlayerPrefsElite.SetBoolean("RemoveAds", Statics.RemoveAds);
    }

    public void LoadRateUs()
    {
        Statics.RateUs = PlayerPrefsElite.GetBoolean("RateUs");
    }
    public void SaveRateUs()
    {
        PlayerPrefsElite.SetBoolean("RateUs", Statics.RateUs);
    }

    public void LoadIndexMuseumSelected()
    {
        Statics.IndexMuseumSelected = PlayerPrefsElite.GetInt("IndexMuseumSelected");
    }
    public void SaveIndexMuseumSelected()
    {
        PlayerPrefsElite.SetInt("IndexMuseumSelected", Statics.IndexMuseumSelected);
    }



    /// <summary>
    /// Serializes to JSON first and then encrypts the text; JsonToObject undoes these in reverse
    /// order, decrypting before parsing.
    /// </summary>
    private string ObjectToJson(object serializableObject)
    {
        return PlayerPrefsElite.EncryptString(JsonUtility.ToJson(serializableObject));
    }
    private T JsonToObject<T>(string serialized)
    {
        return JsonUtility.FromJson<T>(PlayerPrefsElite.DecryptString(serialized));
    }
    private string[] ObjectsToJsonArray(object[] serializableObjects)
    {
        // The result keeps the input's length and order; an empty input gives an empty array, and
        // a null input throws on Length.
        string[] objSerialized = new string[serializableObjects.Length];

        for (int i = 0; i < serializableObjects.Length; i++)
        {
            objSerialized[i] = ObjectToJson(serializableObjects[i]);
        }

        return objSerialized;
    }
    private T[] JsonToObjectsArray<T>(string[] serialized)
    {
        // Mirrors ObjectsToJsonArray, so element i of the result comes from stored string i.
        T[] objs = new T[serialized.Length];

        for (int i = 0; i < serialized.Length; i++)
        {
            objs[i] = JsonToObject<T>(serialized[i]);
        }
        return objs;
    }
}
