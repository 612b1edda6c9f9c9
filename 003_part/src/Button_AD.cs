/*
 * Shows a link sprite that opens a URL from StringMap on click. It removes itself during Awake
 * when the "Apple_Show" config value is 0 or the URL is empty. GetTextureData is an asset bundle
 * load callback that puts a loaded texture onto a UITexture instead.
 */
using UnityEngine;
using System.Collections.Generic;

public class Button_AD : MonoBehaviour {
    private UITexture Pic;
    private string URL = string.Empty;
    private string TexturePath = "Assets/ArtData/UI/";

	// Use this for initialization
	void Awake () {
        if (System.Convert.ToInt32(Config.instance().Get("Apple_Show")) == 0) {
            DestroyImmediate(this.gameObject);
            return;
        }

        URL = StringMap.instance().Get("AD_URL");
        if(URL == string.Empty)
        {
            DestroyImmediate(this.gameObject);
            return;
        }

        UISprite Pic = GetComponent<UISprite>();
        Pic.spriteName = StringMap.instance().Get("AD_PicName");
        Pic.MakePixelPerfect();

        // MakePixelPerfect runs first so the scale reflects the sprite size; a scale height of 100
        // places the button at y = -50.
        transform.localPosition = new Vector3(0, -transform.localScale.y/2, 0);
	}

    private void GetTextureData(Dictionary<string, object> successPath, List<string> failedPath, object userState) {
        foreach (KeyValuePair<string, object> data in successPath) {
            AssetBundleWrapper assetBundle = data.Value as AssetBundleWrapper;
            GetComponent<UITexture>().mainTexture = Instantiate(assetBundle.Load(StringMap.instance().Get("AD_PicName") + ".png")) as Texture;
            assetBundle.Unload(true);
            GetComponent<UITexture>().MakePixelPerfect();
        }
    }

    void OnClick()
    {
        Application.OpenURL(URL);
    }
}
