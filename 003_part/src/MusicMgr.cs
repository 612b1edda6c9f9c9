/*
 * Loads music and reports it through callbacks, and the last instance to run Awake is exposed as a
 * static. DownLoadMusic loads from Resources synchronously and calls the callback at once.
 * MusicMgr_DownloadCallBack handles bundle download results: for each successful path with waiting
 * callbacks, it loads the asset, unloads the bundle, calls each waiter, clears the queue and
 * caches the asset. Waiters on failed paths receive null.
 */
using UnityEngine;
using System.Collections.Generic;


public class MusicMgr : MonoBehaviour
{   
    public static MusicMgr instance;
    public Dictionary<string, object> dMusicAsset = new Dictionary<string, object>();
    Dictionary<string, List<MusicMgrData>> dCallBacks = new Dictionary<string, List<MusicMgrData>>();

    string sMusicPath = "Game_Music/";

    public void DownLoadMusic(string MusicName, MusicCallBack CallBack, object userState = null, bool highPriority = false)
    {
        // Drops everything from the first dot onward, so "Theme.ogg" loads "Game_Music/Theme". A
        // null result is passed to the callback unchanged.
        string MusicCotentPath = sMusicPath + MusicName.Split('.')[0];
        object temp = Resources.Load(MusicCotentPath, typeof(object));
        CallBack(temp, userState);
        
    }

    private void MusicMgr_DownloadCallBack(Dictionary<string, object> successPath,
                                                List<string> failedPath, object userState)
    {
        MusicMgrData MusicMgrdata = (MusicMgrData)userState;

        foreach (KeyValuePair<string, object> data in successPath)
        {
            if (dCallBacks.ContainsKey(data.Key))
            {
                AssetBundleWrapper assetBundle = data.Value as AssetBundleWrapper;

                // The asset name comes from the MusicName in userState, not from each waiter, so
                // every waiter on a path receives the same asset.
                object tempMusic = assetBundle.Load(MusicMgrdata.MusicName.Split('.')[0]);

                //unload
                assetBundle.Unload(false);

                foreach (MusicMgrData object_temp in dCallBacks[data.Key])
                {
                    MusicCallBack CallBack = object_temp.callBack;
                    if (CallBack == null)
                        continue;
                    CallBack(tempMusic, object_temp.UserData);
                }

                dCallBacks.Remove(data.Key);

                if (!dMusicAsset.ContainsKey(data.Key))
                {
                    dMusicAsset.Add(data.Key, tempMusic);
                }


            }

        }

        // Each waiter on a failed path receives null as its asset.
        for (int i = 0; i < failedPath.Count; i++)
        {
            if (dCallBacks.ContainsKey(failedPath[i]))
            {

                foreach (MusicMgrData MD in dCallBacks[failedPath[i]])
                {
                    MusicCallBack MC = MD.callBack;
                    MC(null, MD.UserData);
                }
                dCallBacks.Remove(failedPath[i]);

            }
        }
    }

    void Start()
    {

    }

    void Update()
    {

    }

    void Awake()
    {

        instance = this;

    }

    void OnDestroy()
    {
        dMusicAsset.Clear();
        dCallBacks.Clear();
    }

    public bool MusicIsOn()
    {
        // The setting is stored as an int, and any non-zero value means music is on.
        return System.Convert.ToBoolean(ClientSaveFile.instance().GetInt(Const.m_strBkMusicSetting));
    }
}

class MusicMgrData
{
    public object UserData;
    public string MusicName;
    public MusicCallBack callBack;
}
