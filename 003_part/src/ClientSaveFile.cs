/*
 * Wraps PlayerPrefs with a dirty flag: every setter and delete marks it, and Update calls
 * PlayerPrefs.Save at most once per frame, saving several writes together. instance() returns the
 * component whose Awake ran last, or finds one in the scene, or adds one to a persistent
 * "__ClientSaveFile__" object.
 */
using UnityEngine;

public class ClientSaveFile : MonoBehaviour
{
    bool DirtyFlag = false;
    private static ClientSaveFile _instance = null;

    void Awake()
    {
        _instance = this;
    }

    void Update()
    {
        // Writes made later in the same frame set the flag again and are saved on the next frame.
        if(DirtyFlag)
        {
            Save();
            DirtyFlag = false;
        }
    }

    void OnDirty()
    {
        DirtyFlag = true;
    }

    public static ClientSaveFile instance()
    {
        if (_instance == null && _instance == null)
        {
            _instance = FindObjectOfType(typeof (ClientSaveFile)) as ClientSaveFile;
            if (_instance == null)
            {
                GameObject go = GameObject.Find("__ClientSaveFile__");
                if (go == null)
                {
                    go = new GameObject("__ClientSaveFile__");
                    DontDestroyOnLoad(go);
                }
                _instance = go.AddComponent<ClientSaveFile>();
            }
            
        }
        
        return _instance;
    }

    public void SetInt(string TagName, int Value)
    {
        PlayerPrefs.SetInt(TagName, Value);
        OnDirty();
    }

    /// <summary>
    /// Getters return PlayerPrefs defaults for missing keys: 0, 0.0 or an empty string.
    /// </summary>
    public int GetInt(string TagName)
    {
        return PlayerPrefs.GetInt(TagName);
    }

    public void SetFloat(string TagName, float Value)
    {
        PlayerPrefs.SetFloat(TagName, Value);
        OnDirty();
    }
    public float GetFloat(string TagName)
    {
        return PlayerPrefs.GetFloat(TagName);
    }

    public void SetString(string TagName, string Value)
    {
        PlayerPrefs.SetString(TagName,Value);
        OnDirty();
    }
    public string GetString(string TagName)
    {
        return PlayerPrefs.GetString(TagName);
    }

    public bool HasKey(string TagName)
    {
        return PlayerPrefs.HasKey(TagName);
    }

    public void DeleteKey(string TagName)
    {
        PlayerPrefs.DeleteKey(TagName);
        OnDirty();
    }

    public void DeleteAll(string TagName)
    {
        PlayerPrefs.DeleteAll();
        OnDirty();
    }

    public void Save()
    {
        PlayerPrefs.Save();
    }


	
}
