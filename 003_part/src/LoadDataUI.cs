using System;
using UnityEngine;
using System.Collections.Generic;

public class LoadDataUI : MonoBehaviour
{

    public static LoadDataUI instance = null;

    /// <summary>
    /// UI 物件
    /// </summary>
    public UILabel LoadingTxt = null;
    /// <summary>
    /// 進度條 動畫
    /// </summary>
    public UIFilledSprite ProgressUI = null;
    /// <summary>
    /// 進度條 文字
    /// </summary>
    public UILabel ProgressWord = null;
    /// <summary>
    /// 進度條 下方文字
    /// </summary>
    public UILabel ProgressDesc = null;
    /// <summary>
    /// 圖片背景 
    /// </summary>
    public UITexture ImgTexture = null;
    /// <summary>
    /// 圖片文字
    /// </summary>
    public UILabel ImgDesc = null;

    private float LastPlayTime = 0f;
    private int AutoPlaySec = 5;

    private bool IsStartPlay = false;
    private int FrameCount = 0;

    /// <summary>
    /// 圖片
    /// </summary>
    private Dictionary<string, Texture> ImgTextureMap = new Dictionary<string, Texture>();

    private string TexturePath = "Assets/ArtData/UI/";

    public UIGrid Grid;

    private StaticTable TipTable;
    private LoadDataUI LoadDataUIObj;
    private Dictionary<string, string> PathMap = new Dictionary<string, string>();
    private List<int> FinalIDList = new List<int>();
    private int ImgIdx = 0;
    /// <summary>
    /// 下載狀態
    /// </summary>
    private class DownloadData
    {
        public int totalCount;
    }

    void OnDestroy()
    {
        LoadDataUIMgr.instance.IsCreteUI = false;
        instance = null;
        foreach (string key in ImgTextureMap.Keys)
        {
            GameObject.DestroyImmediate(ImgTextureMap[key]);
        }

        ImgTextureMap.Clear();

        ImgTextureMap = null;
        ProgressUI = null;
        ProgressWord = null;
        ProgressDesc = null;
        GameObject.Destroy(ImgTexture.material);
        ImgTexture = null;
        ImgDesc.font.verticalSpacing = 0;
        ImgDesc = null;
        Grid = null;
        LoadingTxt = null;
    }

    void Awake()
    {
        instance = this;
    }
    void Start()
    {
        if (instance == null)
        {
            instance = this;
        }

        ImgDesc.font.verticalSpacing = 0;
        //清除所有資源
        Resources.UnloadUnusedAssets();

#if UNITY_IOS || UNITY_ANDROID
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
#endif

        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Device_Input, InputEventCallBack);

        if (!StaticTableMgr.instance.AssetBundleMap.ContainsKey("Other_Tip"))
        {
            LoadDataUIMgr.instance.IsCreteUI = true;
            return;
        }

        TipTable = new StaticTable("Other_Tip");
        if (TipTable.GetRowKeys() == null)
        {
            LoadDataUIMgr.instance.IsCreteUI = true;
            return;
        }

        //確認有圖片的ID
        List<string> ResPathList = new List<string>();
        List<int> keys = new List<int>(TipTable.GetRowKeys());

        for (int i = 0, max = keys.Count; i < max; i++)
        {
            int idx = UnityEngine.Random.Range(0, keys.Count);
            this.FinalIDList.Add(keys[idx]);
            string strPic = TipTable.ReadField_AsString("Other_Tip_Pic", keys[idx]);
            string strTip = TipTable.ReadField_AsString("Other_Tip_Note", keys[idx]);
            if (strPic != string.Empty)
            {
                string ResPath = TexturePath + strPic + ".png";
                ImgTextureMap[strPic] = null;

                ResPathList.Add(ResPath);
                PathMap[ResPath] = strPic;
            }
            keys.RemoveAt(idx);
        }

        ProgressWord.text = string.Empty;
        string desc = LoadDataUIMgr.instance.Desc;
        LoadDataUIMgr.instance.IsCreteUI = true;
        if (desc != string.Empty)
        {
            ProgressDesc.text = desc;
        }
        else
        {
            ProgressDesc.text = "資料下載中";
        }
        ImgIdx = 0;

        SetImgData();
        Singleton<ResourceMgrEX>.instance().LoadResEX(ResPathList, GetTextureData, null, true, true);
    }

    //取得圖片形態的資料
    private void GetTextureData(Dictionary<string, object> successPath, List<string> failedPath, object userState)
    {
        if (!LoadDataUIMgr.instance.IsCreteUI)
            return;

        foreach (KeyValuePair<string, object> pair in successPath)
        {
            AssetBundleWrapper abw = pair.Value as AssetBundleWrapper;

            UnityEngine.Object clone = abw.Load(PathMap[pair.Key] + ".png");

            if (clone == null)
            {
                clone = abw.Load(PathMap[pair.Key]);
            }

            if (clone == null)
            {
				continue;
			}

            ImgTextureMap[PathMap[pair.Key]] = UnityEngine.Object.Instantiate(clone) as Texture;

            abw.Unload(true);

        }   // End : for

        __init();
    }

    private void __init()
    {
        SetImgData();
        IsStartPlay = true;
    }

    /// <summary>
    /// 滑動換頁
    /// </summary>
    public void InputEventCallBack(string eventName, params object[] args)
    {

        if (FinalIDList.Count == 0)
            return;

        CDTouchData o = (CDTouchData)args[0];

        if (o.phaseState == TouchPhase.Ended)
        {
            if (Vector2.Distance(o.beginPosition, o.touchPosition) > 1f)
            {
                float x = o.touchPosition.x - o.beginPosition.x;
                if (x >= 0)
                {
                    ImgIdx--;
                }
                else
                {
                    ImgIdx++;
                }

                if (ImgIdx < 0)
                    ImgIdx = FinalIDList.Count - 1;

                ImgIdx = ImgIdx % FinalIDList.Count;

                SetImgData();

            }

        }
        LastPlayTime = Time.time;
    }

    private void SetImgData()
    {
        if (ImgTextureMap == null || FinalIDList.Count == 0)
            return;

        int ID = FinalIDList[ImgIdx];
        string strPic = TipTable.ReadField_AsString("Other_Tip_Pic", ID);
        string strTip = TipTable.ReadField_AsString("Other_Tip_Note", ID);

        strTip = TxtColorMgr.TxTColorMap(strTip);

        LoadingTxt.enabled = false;
        if (strPic != string.Empty)
        {
            if (ImgTextureMap.ContainsKey(strPic) && ImgTextureMap[strPic] != null)
            {
                ImgTexture.enabled = true;
                ImgTexture.mainTexture = ImgTextureMap[strPic];
                ImgTexture.transform.localScale = new Vector3(ImgTextureMap[strPic].width, ImgTextureMap[strPic].height, 1);
                ImgDesc.text = strTip;
            }
            else
            {
                LoadingTxt.enabled = true;

                LoadingTxt.text = "載入中..";
                ImgDesc.text = strTip;
            }
        }
        else
        {
            LoadingTxt.enabled = true;

            ImgTexture.enabled = false;
            ImgDesc.text = string.Empty;
            LoadingTxt.text = strTip;
        }
    }

    public void UI_Update(int Count, object UserState)
    {
        float progressValue = ((float)LoadDataUIMgr.instance.initCount / (float)LoadDataUIMgr.instance.TotalCount) * 100;

        if (progressValue > 100)
        {
            progressValue = 100f;
        }

        ProgressWord.text = string.Format("{0}%", (int)progressValue);

        ProgressUI.fillAmount = LoadDataUIMgr.instance.initCount / (float)LoadDataUIMgr.instance.TotalCount;
        ProgressDesc.text = LoadDataUIMgr.instance.Desc;

    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Q) && FinalIDList.Count > 0)
        {
            ImgIdx = (ImgIdx + 1) % FinalIDList.Count;
            SetImgData();
        }
    }

}
