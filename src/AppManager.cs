/*
 * Loads the level table from the bundled inputdate.json at startup and answers lookups of a
 * level's starting pattern. Awake registers the static instance, reads the file through
 * getTextForStreamingAssets and keeps the parsed entries in idel, which GetLevelBegin then scans.
 * GameData holds the unlocked-level count that gameManager saves and reads.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class GameData
{
    /// <summary>
    /// Unity does not serialize this private field, since it has no SerializeField; gameManager
    /// persists the value by writing the int itself.
    /// </summary>
    private int maxLevel;

    public void SetMaxLevel(int level)
    {
        maxLevel = level;
    }

    public int GetMaxLevel()
    {
        return maxLevel;
    }
}

[System.Serializable]
public class InputData
{
    /// <summary>
    /// JsonUtility maps the JSON key data to this list, so the file's top level must be an object
    /// holding a data array.
    /// </summary>
    public List<InputDataEntry> data;
}
[System.Serializable]
public class InputDataEntry
{
    public int level;
    /// <summary>
    /// Cell letters in row-major order, read by gameManager as n, r, y, g or b over the first 25
    /// characters.
    /// </summary>
    public string start;
}

public class AppManager : MonoBehaviour
{
    private InputData _inputDate = new InputData();
    private static AppManager _instance;
    public static AppManager Instance
    {
        get
        {
            return _instance;
        }
    }

    public string path;
    public InputData inputDate
    {
        get
        {
            return _inputDate;
        }
        set
        {
            _inputDate = value;
        }
    }
    public List<InputDataEntry> idel;
    private void Awake()
    {
        _instance = this;
        path = Application.persistentDataPath + "/Resources/inputdate.json";
        getTextForStreamingAssets("inputdate.json");
        InputData data = JsonUtility.FromJson<InputData>(getTextForStreamingAssets("inputdate.json"));
        // GetLevelBegin scans this list, which is loaded only here, so later writes to the file
        // are not seen until the next Awake.
        idel = data.data;

    }

    public string getTextForStreamingAssets(string path)
    {
        string endpath = "";
        if (Application.platform == RuntimePlatform.Android) 
        {
            endpath = Application.streamingAssetsPath + "/" + path;
        }
        else
        {
            endpath = "file:///" + Application.streamingAssetsPath + "/" + path;
        }
        using WWW www = new WWW(endpath);
        while (!www.isDone) ;
        // The loop above blocks the calling frame until the read finishes; on error an empty
        // string is returned in place of the text.
        if (www.error != null)
        {
            Debug.LogError("error : " + endpath);
            return "";
        }
        return www.text;
    }

    public string GetLevelBegin(int level)
    {
        // The first entry with a matching level wins; null is returned when none matches, which
        // gameManager uses to find the ends of the table.
        foreach (var t in idel)
        {
            if (t.level == level)
            {
                return t.start;
            }
        }
        return null;
    }


}
